using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    public class TaxInformationController : BaseController
    {
        UITaxInfomationList _list;
        IUITaxInformationList _source;

        protected override void OnAfterInitializedController()
        {
            _source = (IUITaxInformationList)EntInfo.Parameters[0];
            _list = new UITaxInfomationList(_source);
            base.OnAfterInitializedController();
        }

        public bool IsDisplayOnly
        {
            get
            {
                // Defaults to display-only when the second parameter is absent.
                if (EntInfo.Parameters.Length >= 2)
                    return Convert.ToBoolean(EntInfo.Parameters[1]);
                return true;
            }
        }

        public bool IsHistorical
        {
            // Historical when the first parameter is a historical sale or purchase.
            get { return (EntInfo.Parameters[0] is UIHistoricalSale || EntInfo.Parameters[0] is UIHistoricalPurchase); }
        }

        public UITaxInfomation[] DataList
        {
            get { return _list.Values.ToArray(); }
        }

        public decimal TaxTotal
        {
            get { return _list.Values.Sum(a => a.TaxAmount); }
        }

        public void Recalculate()
        {
            foreach (UITaxInfomation i in _list.Values)
            {
                // Totals are zeroed and rebuilt from the lines' own components, with debit/credit
                // and collected signs applied the same way as below.
                i.ZeroOutTaxAmount();
                i.IsDirty = true;
            }

            foreach (IUITaxInfomationListItem listItem in _source.GetListItems())
            {
                if (listItem == null) continue;

                listItem.CalculateTaxAmount();
                decimal sign = decimal.One;

                //do not amend sign if line is not a GenearlAccountingEventLine
                UIGeneralAccountingEventLine lineItem = listItem as UIGeneralAccountingEventLine;
                if (lineItem != null)
                {
                    //handle signage for debit/credit, refunds, collected
                    if (lineItem.IsCredit)
                    {
                        if (!lineItem.IsCollected)
                            sign = decimal.MinusOne;
                    }
                    else
                    {
                        if (lineItem.IsCollected)
                            sign = decimal.MinusOne;
                    }

                }

                if (listItem.TaxComponents != null)
                    foreach (var component in listItem.TaxComponents)
                        _list[component.LinkedTaxCode.Id].AppendAmounts(decimal.Zero, decimal.Zero, (component.Amount * sign));
            }

            // The list is rebuilt from the source after the recalculation.
            _list = new UITaxInfomationList(_source);
        }

        public bool IsTaxInclusive
        {
            get
            {
                // Defaults to tax-inclusive when the third parameter is absent.
                if (EntInfo.Parameters.Length >= 3)
                    return Convert.ToBoolean(EntInfo.Parameters[2]);
                return true;
            }
        }

        public void ApplyNewTaxRates()
        {
            // Display-only screens never write changed tax amounts back to the lines.
            if (IsDisplayOnly) return;

            bool dirty = false;

            //Looks to see if any of the taxcodes are dirty
            //Dirty taxcodes means there is a difference between the list in the controller and the items the entered in the USI and need refreshing
            foreach (UITaxInfomation i in _list)
                if (i.IsDirty) { dirty = true; break; }

            // Nothing is redistributed unless at least one tax code was marked dirty.
            if (!dirty) return;

            ProcessNewTaxRates();
        }

        public void ProcessNewTaxRates()
        {
            
            //Create a dictionary to hold the dirty taxcodes id and there original sign (debit/credit associated with the sign that(I think) needs to be applied
            Dictionary<int, decimal> signEffectOnTaxAmount = new Dictionary<int, decimal>();

            //Dictionary to hold taxcode id and the remaining tax amount of that taxcode
            Dictionary<int, decimal> originalDirtyTaxcodeTaxableAmountsDictionary = new Dictionary<int, decimal>();

            //Dictionary to hold taxcode id and the sum of taxbasisamounts of all impacted items
            Dictionary<int, decimal> originalDirtyTaxcodeTaxBasisTotalsDictionary = new Dictionary<int, decimal>();

            //Dictionary to hold taxcode id and the taxbasisamounts of of all impacted items
            Dictionary<int, decimal> newDirtyTaxcodeTaxBasisTotalsDictionary = new Dictionary<int, decimal>();

            //Dictionary to hold the taxableamounts of all impacted items
            Dictionary<int, decimal> newDirtyTaxcodeTaxableAmountsDictionary = new Dictionary<int, decimal>();

            Dictionary<int, UITaxTransactionComponent> taxComponentByTaxcodeIdDict = new Dictionary<int, UITaxTransactionComponent>();

            // Every dictionary is keyed by the same tax code ids as the list, so indexing by a
            // component's code assumes that code is present in the list.
            foreach (int key in _list.Keys)
            {
                UITaxInfomation taxInfo = _list[key]; // get info object
                originalDirtyTaxcodeTaxableAmountsDictionary.Add(key, taxInfo.TaxAmount);
                originalDirtyTaxcodeTaxBasisTotalsDictionary.Add(key, taxInfo.TaxableAmount);
                newDirtyTaxcodeTaxBasisTotalsDictionary.Add(key, decimal.Zero);
                newDirtyTaxcodeTaxableAmountsDictionary.Add(key, decimal.Zero);
            }
            
            //Loop through all debit and credit items in the USI
            //OfType<UIGeneralAccountingEventLine>() only uses debit/credit items in the USI - not tax forms
            foreach (UIGeneralAccountingEventLine item in _source.GetListItems().OfType<UIGeneralAccountingEventLine>())
            {
                // Lines without a tax transaction add nothing to either the debit or the credit
                // basis total.
                if (item.TaxTransaction == null) continue;
                {
                    foreach (UITaxTransactionComponent component in item.TaxTransaction.Component)
                    {
                        //If credit, include the TaxBasisAmount into CreditAmount else 0
                        newDirtyTaxcodeTaxBasisTotalsDictionary[component.BusinessObject.TaxCodeId] +=
                            item.IsCredit ? -component.TaxBasisAmount : decimal.Zero;
                        //If debit, include the TaxBasisAmount into DebitAmount else 0
                        newDirtyTaxcodeTaxableAmountsDictionary[component.BusinessObject.TaxCodeId] +=
                            item.IsCredit ? decimal.Zero : component.TaxBasisAmount;
                    }

                }
            }

            //This Loop calculates the new tax amounts for all items
            bool? isCollected = null;
            foreach (IUITaxInfomationListItem listItem in _source.GetListItems())
            {
                if (listItem == null) continue;
                if (listItem.TaxComponents == null) continue;

                //Calculates the new taxable amounts for each of the line items with a tax component
                foreach (UITaxTransactionComponent component in listItem.TaxComponents)
                {

                    // Starts as the whole tax total for the code, so a line whose divisor below is
                    // zero keeps the full total rather than a share.
                    decimal newTaxAmount = _list[component.LinkedTaxCode.Id].TaxAmount; // TaxAmount of the taxcode (separate var to not modify)

                    // When the original taxable total for this code is zero, the amount is spread
                    // by the sign of each line's taxable amount instead of by its share of the
                    // total.
                    if (originalDirtyTaxcodeTaxBasisTotalsDictionary[component.LinkedTaxCode.Id] != decimal.Zero)
                        {

                        //////////////////////////////////////////////////////////////////////////////////////
                        //START OF CALCULATION LOGIC
                        //////////////////////////////////////////////////////////////////////////////////////
                        //Divides the line items respective credit/debit amounts associated with the tax component's taxcodeid with the total credit/debit amounts 
                        //associated with the taxcodeid of the tax component to determine the percentage of the total;
                        //
                        //Multiplies that percentage with the original tax total of the taxcodeid to obtain the new tax amount for the tax component.
                        //
                        //For some reason, when the last line that affects a taxcode is deleted, the calculation produces will be slightly out 
                        //of rounding (by one cent). Workaround is to negate the outstanding amount from the last line item


                        var rlistItem = listItem as UIGeneralAccountingEventLine;
                        if (rlistItem != null)
                        {
                            if (rlistItem.IsCredit)
                            {
                                // Credit lines are weighed against the credit basis total, which
                                // was summed as negated basis amounts, so the ratio keeps the sign
                                // of the basis amount over that negated total.
                                decimal creditTotal = newDirtyTaxcodeTaxBasisTotalsDictionary[component.LinkedTaxCode.Id];
                                // Example: basis 40 of a credit total of -100 with a tax total of
                                // 10 gives -4.00.
                                if (creditTotal != decimal.Zero)
                                    newTaxAmount = Math.Round(component.TaxBasisAmount/creditTotal*
                                                              _list[component.LinkedTaxCode.Id].TaxAmount, 2, MidpointRounding.AwayFromZero);
                            }
                            else
                            {
                                decimal debitTotal = newDirtyTaxcodeTaxableAmountsDictionary[component.LinkedTaxCode.Id];
                                if (debitTotal != decimal.Zero)
                                    newTaxAmount = Math.Round(component.TaxBasisAmount / debitTotal *
                                                              _list[component.LinkedTaxCode.Id].TaxAmount, 2, MidpointRounding.AwayFromZero);
                            }
                        }
                        else
                        {
                            // Lines that are not debit/credit lines share the total in proportion
                            // to their taxable amount against the taxable total held in the list.
                            decimal appliedtaxbaseamount = originalDirtyTaxcodeTaxBasisTotalsDictionary[component.LinkedTaxCode.Id];
                            if (appliedtaxbaseamount != decimal.Zero)
                                    newTaxAmount = Math.Round(listItem.TaxableAmount / appliedtaxbaseamount * _list[component.LinkedTaxCode.Id].TaxAmount, 2, MidpointRounding.AwayFromZero);
                        }
                    }
                    else
                    {
                        int linkedTaxCodeId = component.LinkedTaxCode.Id;
                        // gets all components in the USI
                        int taxCodeCount = _source.GetListItems().Sum(a => a.TaxComponents == null ? 0 : a.TaxComponents.Count(b => b.LinkedTaxCode.Id == linkedTaxCodeId));
                        //debitSum gets the taxableamount for all lines if the currently selected tax component is applied
                        decimal debitSum = _source.GetListItems().Sum(a => a.TaxComponents == null ? decimal.Zero : (a.TaxComponents.Count(b => b.LinkedTaxCode.Id == linkedTaxCodeId) > 0 && a.TaxableAmount > decimal.Zero ? a.TaxableAmount : decimal.Zero));
                        decimal creditSum = _source.GetListItems().Sum(a => a.TaxComponents == null ? decimal.Zero : (a.TaxComponents.Count(b => b.LinkedTaxCode.Id == linkedTaxCodeId) > 0 && a.TaxableAmount < decimal.Zero ? a.TaxableAmount : decimal.Zero));
                        if (listItem.TaxableAmount > decimal.Zero)
                        {
                            if (debitSum != decimal.Zero)
                                newTaxAmount = Math.Round(listItem.TaxableAmount / debitSum * _list[component.LinkedTaxCode.Id].TaxAmount / 2, 2, MidpointRounding.AwayFromZero);
                        }
                        else if (listItem.TaxableAmount < decimal.Zero)
                        {
                            if (creditSum != decimal.Zero)
                                newTaxAmount = Math.Round(listItem.TaxableAmount / creditSum * _list[component.LinkedTaxCode.Id].TaxAmount / 2, 2, MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            // Zero-amount lines split the total evenly across every component
                            // linked to the code; a code used three times with a total of 10 gives
                            // 3.33 each.
                            decimal taxCount = Convert.ToDecimal(taxCodeCount);
                            if (taxCount != decimal.Zero)
                                newTaxAmount = Math.Round(_list[component.LinkedTaxCode.Id].TaxAmount / taxCount, 2, MidpointRounding.AwayFromZero);
                        }
                    }

                    ////////////////////////////////////////////////////////////////////////////////////
                    // END OF CALCULATION LOGIC
                    ////////////////////////////////////////////////////////////////////////////////////


                    //Set the new tax amounts in the line items to the calculated amounts
                    UIGeneralAccountingEventLine lineItem = listItem as UIGeneralAccountingEventLine;
                    // Multiplier that turns the stored component amount back into the sign used by
                    // the tax total: -1 for credits, flipped again when collected.
                    decimal item = decimal.One;
                    //If line item is collected it is a refund and so we must calculate the collected amount rather than the debit/credit amount.
                    if (lineItem != null)
                    {
                        isCollected = lineItem.IsCollected;
                        //Calculate the correct multiple to the new amount 
                        if (lineItem.IsCredit)
                        {
                            item = decimal.MinusOne;
                        }
                        if (isCollected.Value)
                        {
                            item = -item;
                        }

                        // Collected lines store the amount negated, and the remaining balance
                        // below is reduced by the amount times the multiplier.
                        component.Amount = isCollected.Value
                            ? -newTaxAmount
                            : newTaxAmount;
                        //Dec the amount pertaining to the taxcode id                      
                        originalDirtyTaxcodeTaxableAmountsDictionary[component.LinkedTaxCode.Id] -= component.Amount*item;

                    }
                    else
                    {
                        component.Amount = newTaxAmount;
                        originalDirtyTaxcodeTaxableAmountsDictionary[component.LinkedTaxCode.Id] -= newTaxAmount;
                    }

                    // Only the first component seen for each code is kept; the rounding leftover
                    // is added to it later.
                    if (!taxComponentByTaxcodeIdDict.ContainsKey(component.LinkedTaxCode.Id))
                        taxComponentByTaxcodeIdDict.Add(component.LinkedTaxCode.Id, component);

                    // The multiplier of the first component seen is kept per code and used later
                    // to give the leftover its sign.
                    if (!signEffectOnTaxAmount.ContainsKey(component.LinkedTaxCode.Id))
                        signEffectOnTaxAmount.Add(component.LinkedTaxCode.Id, item);
                }
            }

            //This Loop is used to resolve the issue of rounding precision loss.
            //Problem is that when calculating, in cases where the last line containing a taxcode has tax1 or tax2 applied, the amount will be out by a sum
            //equal to the debit (if tax1 or tax2 are -ve) or equal to the credit (if tax1 or tax2 are +ve)
            //
            //Problem arises from the fact that the new tax amounts are rounded to 2 decimal places so rounding errors cause offsets when summed with the 
            //original taxamount of that taxcode
            //This for loop calculates the difference and applies it to the first component impacted by that taxcode.
            foreach (int taxcodeId in originalDirtyTaxcodeTaxableAmountsDictionary.Keys)
            {
                if (originalDirtyTaxcodeTaxableAmountsDictionary[taxcodeId] == decimal.Zero) continue;
                // isCollected is set once any debit/credit line has been processed, so when any
                // such line exists every code's leftover goes through the stored multiplier.
                if (isCollected.HasValue)
                    taxComponentByTaxcodeIdDict[taxcodeId].Amount += originalDirtyTaxcodeTaxableAmountsDictionary[taxcodeId] * signEffectOnTaxAmount[taxcodeId];
                else
                    taxComponentByTaxcodeIdDict[taxcodeId].Amount += originalDirtyTaxcodeTaxableAmountsDictionary[taxcodeId];
            }

            //Update the tax amounts of each of the taxinfo in the list.
            foreach (IUITaxInfomationListItem listItem in _source.GetListItems())
            {
                if (listItem != null)
                    listItem.CalculateTaxableAmount();
            }
        }
    }
}
