/*
 * Declares a check over an activity slip list that can move grid focus through a callback.
 */
namespace VALNEVIK.Huxley.UI.Controllers.TimeBilling
{
    using System;

    using VALNEVIK.Huxley.UI.Model.Facades.TimeBilling;

    public interface IMultipleActivitySlipsVeryLittleInformationAlert
    {
        bool Handled(UIActivitySlipList dataList, Action<string, int> setFocusedGridCell);
    }
}
