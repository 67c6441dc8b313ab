namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>A view's chart, which makes the series a controller fills.</summary>
    public interface IChart
    {
        IChartSeriesInfo CreateNewSeriesInfo();
    }
}
