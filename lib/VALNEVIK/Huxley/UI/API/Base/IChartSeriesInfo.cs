using System.Drawing;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>One chart series: its data and the members of each data row that give argument and value.</summary>
    public interface IChartSeriesInfo
    {
        string Name { get; set; }
        object DataSource { get; set; }
        string ArgumentDataMember { get; set; }
        string ValueDataMember { get; set; }
        Color[] Colors { get; set; }
    }
}
