/*
 * Backs the Set Item Prices list. Rows come from the container in SetItemPricesListContext, and
 * the pricing-shortcut settings live in the session under StoreKeys.ItemPricingShortcut.
 * ApplyPricingShortcuts uses those settings to rewrite CurrentPrice on the rows from their cost.
 * On save, SetContainerWithObjectsToProcess copies each dirty row's CurrentPrice into its business
 * object's SellPrice and sends only those rows; after a successful save the dirty flags are reset.
 * SetItemPricesShortcutController writes the same session entry, so settings chosen there drive
 * the calculation here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems;

namespace VALNEVIK.Huxley.UI.Controllers.InventoryItems
{
    public class SetItemPricesListController : BaseControllerBusinessObject<IPresentationInventoryService, ISetItemPriceSummary, UISetItemPricesList>
    {
        public SetItemPricesListController()
        {
            LoadDataOnBackgroundWorker = true;
        }

        #region Controller Specific Methods

        /// <summary>
        /// Hard cast: a base context of any other type throws InvalidCastException here.
        /// </summary>
        public new SetItemPricesListContext Context { get { return (SetItemPricesListContext)base.Context; } }

        protected override IEnumerable<ISetItemPriceSummary> GetDataObjectList()
        {
            var container = this.Context.GetContainerObject();

            // A null container gives a null list, not an empty one.
            return (container != null) ? container.ItemPriceList : null;
        }

        public void SaveSetItemPriceSetting(PricingBasisForCalc basisForCalc)
        {
            var Parameter = (UIItemPricingShortcut)Context.SessionStore.GetObject(StoreKeys.ItemPricingShortcut);

            // The first save creates and stores a shortcut object. Later saves only set
            // BasisForCalc on the object the store returns, leaving its other settings as they
            // were.
            if (Parameter == null)    
            {
                Parameter = new UIItemPricingShortcut() { BasisForCalc = basisForCalc };
                Context.SessionStore.SetObject(StoreKeys.ItemPricingShortcut, Parameter);
            }
            else
            {
                Parameter.BasisForCalc = basisForCalc;
            }
        }

        public PricingBasisForCalc RetriveSetItemPriceSetting()
        {
            // A new UIItemPricingShortcut is passed as the fallback for when nothing has been
            // stored.
            var Parameter = (UIItemPricingShortcut)Context.SessionStore.GetObject(StoreKeys.ItemPricingShortcut, new UIItemPricingShortcut());
            return Parameter.BasisForCalc;
        }

        public UIItemPricingShortcut RetrivePricingShortcutSetting()
        {
            var Parameter = (UIItemPricingShortcut)Context.SessionStore.GetObject(StoreKeys.ItemPricingShortcut, new UIItemPricingShortcut());
            return Parameter;
        } 

        public IEnumerable<KeyValuePair<int, string>> GetBasisForCalcList()
        {
            // Pairs each cost basis enum value, as an int, with its display text for a picker.
            var theList = new List<KeyValuePair<int, string>>();
            theList.Add(new KeyValuePair<int, string>((int)PricingBasisForCalc.AverageCost, "Average Cost"));
            theList.Add(new KeyValuePair<int, string>((int)PricingBasisForCalc.LastCost, "Last Cost"));
            return theList;
        }


        public bool VerifySelectedItemToApply()
        {
            // Only the Selected apply method needs at least one ticked row; All and Ignore always
            // pass.
            if (RetrivePricingShortcutSetting().ApplyMethod == PricingApplyMethod.Selected)
                return DataList.Any(item=> item.Selected);

            return true;
        }

        public void ApplyPricingShortcuts()
        {
            // Divisor that turns the percentage settings into fractions.
            int percentToDecimal = 100;
            var parameter = RetrivePricingShortcutSetting();
            // Ignore leaves every price unchanged.
            if (parameter.ApplyMethod == PricingApplyMethod.Ignore)
                return;
            bool bAll = (parameter.ApplyMethod == PricingApplyMethod.All);

            decimal currSellPrice = default(decimal);
            decimal calcSellPrice = default(decimal);
            decimal finalCalcPrice = default(decimal);
            decimal workValue = default(decimal);
            decimal newSellPrice = default(decimal);
            decimal roundTo = default(decimal);
            decimal pricingVal = default(decimal);

            // roundTo is the price step the result is cut to. A pricing method other than the
            // three below, or a RoundTo multiple of 0, leaves it at 0, and every eligible item's
            // price is then set to 0.
            switch (parameter.PricingMethod)
            {
                case PricingMethod.DollarAccount:
                    roundTo = 0.001M;
                    break;
                case PricingMethod.RoundTo:
                    roundTo = (decimal)(parameter.PriceMultipleValue);
                    break;
                case PricingMethod.EndWith:
                    pricingVal = (decimal)(parameter.PriceEndInValue);
                    // A zero ending is replaced by 0.0001 so Log10 stays finite. The step is ten
                    // to the power of the ending's integer digit count: 0.99 gives about -0.004
                    // plus 1, truncated to 0, so step 1; 25 gives 2.398, truncated to 2, so step
                    // 100.
                    if (pricingVal == 0 )
                        pricingVal = 0.0001M;
                    roundTo = (decimal)Math.Pow(10, (int)((Math.Log10((double)pricingVal))+1));
                    break;
            }


            foreach (var itemToApply in this.DataList)
            {
                // Cost basis for the row. Rows with no cost or a negative cost are skipped, and so
                // are unselected rows unless the apply method is All.
                decimal? baseValue = (parameter.BasisForCalc == PricingBasisForCalc.AverageCost) ? itemToApply.AvgCost : itemToApply.LastCost;
                if  (baseValue.HasValue)                
                    if (baseValue >= 0.0M) // low limit
                    if (bAll || itemToApply.Selected) // if ignore - go directly to next item
                    {
                        if (roundTo == 0)
                        {
                            itemToApply.CurrentPrice = 0;
                            continue;
                        }

                        // The current price, rounded to 4 places, is kept as the fallback for a
                        // negative result. calcSellPrice first holds the rounded cost and is
                        // reused later for the final price.
                        currSellPrice = Math.Round(itemToApply.CurrentPrice, 4, MidpointRounding.AwayFromZero);
                        calcSellPrice = Math.Round((decimal)(baseValue), 4, MidpointRounding.AwayFromZero);

                        switch (parameter.CalcMethod)
                        {
                            case PricingCalcMethod.GrossProfitDollars:
                                // Skips the item when the result would be zero or less: with cost
                                // 10, a profit of -10 is skipped and a profit of 5 gives 15.
                                if (parameter.GrossProfitValue <= -calcSellPrice)
                                    continue; // Gross profit cannot be lower thn negative Base Value
                                else
                                    finalCalcPrice = (decimal)(calcSellPrice + parameter.GrossProfitValue);
                                break;
                            case PricingCalcMethod.PercentMargin:
                                // Margin is a share of the selling price: base 60 at 40% gives 60
                                // / 0.6 = 100. A margin of 100% has no finite price, so the item is skipped.
                                if (calcSellPrice <= 0.0M || (decimal)(parameter.PercentMarginValue) == percentToDecimal) // low limit
                                    continue; // Base Value must be greater than zero
                                else
                                    finalCalcPrice = (decimal)(calcSellPrice / (1- ((decimal)(parameter.PercentMarginValue)/percentToDecimal)) );
                                break;
                            case PricingCalcMethod.PercentMarkup:
                                // Markup is a share of the cost: cost 60 at 25% gives 60 * 1.25 =
                                // 75.
                                if (calcSellPrice <= 0.0M) // low limit
                                    continue; // Base Value must be greater than zero
                                else
                                    finalCalcPrice = (decimal)(calcSellPrice * (1 + ((decimal)(parameter.PercentMarkupValue)/percentToDecimal)));
                                break;
                        }

                        // Cuts the price down to a whole multiple of the step: 12.37 with a step
                        // of 0.25 is 49.48 steps, truncated to 49, giving 12.25.
                        newSellPrice = roundTo * (decimal)Math.Truncate((decimal)(finalCalcPrice / roundTo));
                        // EndWith adds the ending to the cut value and drops one step if that
                        // overshoots. For example, 12.37 with ending 0.99 and step 1 gives 12 +
                        // 0.99 = 12.99, which is above 12.37, so the result is 11.99. A small
                        // price can go negative this way: 0.50 gives -0.01.
                        if (parameter.PricingMethod == PricingMethod.EndWith)
                        {
                            newSellPrice += (decimal)pricingVal;
                            if (newSellPrice > finalCalcPrice) // if entered "EndWith" value makes it bigger we need to move it down
                                newSellPrice -= roundTo;
                        }
                        // RoundDown keeps the cut value. RoundToNearest adds back the remainder
                        // rounded to whole steps: 12.40 with step 0.25 leaves 0.15, which is 0.6
                        // steps, rounded to 1, giving 12.50. RoundUp adds one full step, so 12.25
                        // becomes 12.50.
                        switch (parameter.RoundingMethod)
                        {
                            case PricingRoundMethod.RoundDown:
                                workValue = newSellPrice;
                                break;
                            case PricingRoundMethod.RoundToNearest:
                                workValue = newSellPrice +
                                       Math.Round((finalCalcPrice - newSellPrice) / roundTo, MidpointRounding.AwayFromZero) * roundTo;
                                break;
                            case PricingRoundMethod.RoundUp:
                                workValue = newSellPrice + roundTo;
                                break;
                        }
                        // Rounded to 3 places. A negative result, such as -0.01 from the EndWith
                        // example under RoundDown, falls back to the item's current price.
                        calcSellPrice = Math.Round((decimal)(workValue), 3, MidpointRounding.AwayFromZero);
                        if (calcSellPrice < 0.0M) // low limit
                            calcSellPrice = currSellPrice;

                        itemToApply.CurrentPrice = calcSellPrice;
                    }
            }
        }

        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            // Base processing runs first. A container that is not ISetItemPricesListContainer gets
            // nothing more, not even the validation results below.
            base.SetContainerWithObjectsToProcess(container, results);

            var dataContainer = container as ISetItemPricesListContainer;
            if (dataContainer == null)
            {
                return;
            }

            // The container's list is replaced with dirty rows only, so unchanged prices are not
            // sent. Each row's CurrentPrice is copied into its business object's SellPrice before
            // the row is added.
            dataContainer.ItemPriceList = new List<ISetItemPriceSummary>();

            foreach (var item in this.DataList)
            {
                if (item.IsDirty)
                {
                    var currentSellPrice = item.BusinessObject;
                    currentSellPrice.SellPrice = item.CurrentPrice;
                    dataContainer.ItemPriceList.Add(currentSellPrice);
                }
            }

            var datarecord = this.DataRecord;
            if (datarecord != null)
            {
                // Local validation results of the current record are appended to the caller's
                // list.
                results.AddRange(datarecord.ValidationResultsLocal());
            }
        }

        protected override void OnProcessContainerSuccess()
        {
            base.OnProcessContainerSuccess();
            // Clearing the dirty flags after a successful save keeps the next save from sending
            // the same rows again.
            foreach (var item in this.DataList)
            {
                (item).ResetIsDirty();
            }
        }

        #endregion
    }
}
