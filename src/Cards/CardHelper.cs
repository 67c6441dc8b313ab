/*
 * Decides which card context-menu items to hide for a given card type and product. Each private
 * enum names the menu items that belong to one card type, and the static dictionary maps each card
 * type to those names. ChangeSubmenuItemVisibility first asks IsOneOfMenues whether the item's
 * Name belongs only to other card types, then applies product and compliance-region rules that
 * compare the item by reference against the menu item properties. Controller must be set before
 * the call, and the method only ever sets Available to false, so it never re-shows an item hidden
 * by an earlier call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.API.Entities;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Configuration;


namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
    public class CardHelper
    {
        /// <summary>
        /// Member names must match the menu items' Name values exactly, because IsOneOfMenues
        /// compares strings from Enum.GetNames against ToolStripMenuItem.Name.
        /// </summary>
        private enum CustomerMenu
        {
            mnuEnterSales,
            mnuReceivePayments,
            mnuEnterTransaction,
            mnuPrintEmailInvoices,
            mnuPrintEmailStatements,
            mnuPrintJobLists,
            mnuPrintAnalyzeSale,
            mnuEditCreditLimitHold,
            mnuCombineCards,
            mnuAddNewJob,
            mnuViewSalesRegister
        }


        /// <summary>
        /// mnuPrintAnalyzeSale is also listed under CustomerMenu, so on an Employee card
        /// IsOneOfMenues finds it in the card's own list and keeps it.
        /// </summary>
        private enum EmployeeMenu
        {
            mnuPrintEntitlementDetails,
            mnuPrintEmployeePayrollDetails,
            mnuPrintPayrollRegisterDetails,
            mnuPrintAnalyzeSale,
            mnuCreateNewPayrollCategory
        }


        private enum PersonalMenu
        {
            /// <summary>
            /// A name listed here and in other enums, such as mnuCombineCards, is kept for every
            /// card type whose enum lists it.
            /// </summary>
            mnuCombineCards
        }


        private enum SupplierMenu
        {
            mnuPayBill,
            mnuEnterPurchase,
            mnuEnterTransaction,
            mnuPrintEmailPurchaseOrder,
            mnuPrintEmailRemittanceAdvises,
            mnuPrintAnalyzePurchases,
            mnuEditRefundDetails,
            mnuCombineCards,
            mnuViewPurchasesRegister

        }


        /// <summary>
        /// Only Customer, Supplier, Employee and Personal have entries; a type without one, such as
        /// CardType.Undefined, has no list of its own, so any listed name counts as foreign and is
        /// hidden.
        /// </summary>
        private static readonly Dictionary<CardType, string[]> _dictionaryUIControl =
            new Dictionary<CardType, string[]>
                {
                    {CardType.Customer, Enum.GetNames(typeof (CustomerMenu))},
                    {CardType.Supplier, Enum.GetNames(typeof (SupplierMenu))},
                    {CardType.Employee, Enum.GetNames(typeof (EmployeeMenu))},
                    {CardType.Personal, Enum.GetNames(typeof (PersonalMenu))},
                };


        /// <summary>
        /// To access the IController properties and methods from the IView.
        /// </summary>
        public IController Controller { get; set; }

        #region Properties

        /// <summary>
        /// MnuPrintEntitlementDetails.
        /// </summary>
        public ToolStripMenuItem MnuPrintEntitlementDetails { get; set; }

        /// <summary>
        /// MnuPrintEmployeePayrollDetails
        /// </summary>
        public ToolStripMenuItem MnuPrintEmployeePayrollDetails { get; set; }

        /// <summary>
        /// MnuPrintPayrollRegisterDetails
        /// </summary>
        public ToolStripMenuItem MnuPrintPayrollRegisterDetails { get; set; }

        /// <summary>
        /// MnuCreateNewPayrollCategory
        /// </summary>
        public ToolStripMenuItem MnuCreateNewPayrollCategory { get; set; }

        /// <summary>
        /// MnuEnterPurchase
        /// </summary>
        public ToolStripMenuItem MnuEnterPurchase { get; set; }

        /// <summary>
        /// MnuPayBill
        /// </summary>
        public ToolStripMenuItem MnuPayBill { get; set; }

        /// <summary>
        /// MnuViewPurchasesRegister
        /// </summary>
        public ToolStripMenuItem MnuViewPurchasesRegister { get; set; }

        /// <summary>
        /// MnuPrintEmailPurchaseOrder
        /// </summary>
        public ToolStripMenuItem MnuPrintEmailPurchaseOrder { get; set; }

        /// <summary>
        /// MnuEnterTransaction.
        /// </summary>
        public ToolStripMenuItem MnuEnterTransaction { get; set; }

        /// <summary>
        /// MnuEditRefundDetails.
        /// </summary>
        public ToolStripMenuItem MnuEditRefundDetails { get; set; }

        #endregion

        /// <summary>
        /// ChangeSubmenuItemVisibility - identify which menu should be hide based on Card type.
        /// </summary>
        /// <param name="submenuItem"></param>
        /// <param name="type">card type</param>
        public void ChangeSubmenuItemVisibility(ToolStripMenuItem submenuItem, CardType type)
        {
            // Hides an item whose name appears only under other card types; for example mnuPayBill
            // on a Customer card is in SupplierMenu but not CustomerMenu, so it is hidden. Names
            // found in no enum are left alone here.
            if (IsOneOfMenues(type, submenuItem.Name, Controller.ProductCode))
            {
                submenuItem.Available = false;
            }

            //Analyze sales should be visible on the popup menu - US 3101 & US - 3513
            if (Controller.ProductCode == ProductCode.AccRight2010 &&
                type == CardType.Employee &&
                submenuItem.Name ==
                Enum.GetName(typeof(EmployeeMenu), EmployeeMenu.mnuPrintAnalyzeSale))
            {
                // This combination hides Analyze Sales on Employee cards for AccRight2010 and
                // returns early, so the region and product checks below are skipped for it.
                submenuItem.Available = false;
                return;
            }


            // Applies to New Zealand compliance, the Area product and AccRight2010, reading the
            // product code from ProductProfile here rather than from Controller.ProductCode.
            if (Controller.ProductProfile.ComplianceRegion == ComplianceRegion.NewZealand ||
                Controller.ProductProfile.ProductCode == ProductCode.Area ||
                Controller.ProductProfile.ProductCode == ProductCode.AccRight2010)
            {
                // Compares by reference against the assigned properties; a property left null
                // never matches, so its item is not hidden by this rule.
                if (
                    submenuItem == MnuPrintEntitlementDetails ||
                    submenuItem == MnuPrintEmployeePayrollDetails ||
                    submenuItem == MnuPrintPayrollRegisterDetails ||
                    submenuItem == MnuCreateNewPayrollCategory
                    )
                {
                    submenuItem.Available = false;
                }

                if (Controller.ProductCode == ProductCode.AccRight2010)
                {
                    // Within that group, AccRight2010 additionally hides the purchase and
                    // transaction items, whatever the card type.
                    if (
                        submenuItem == MnuEnterPurchase ||
                        submenuItem == MnuPayBill ||
                        submenuItem == MnuViewPurchasesRegister ||
                        submenuItem == MnuPrintEmailPurchaseOrder ||
                        submenuItem == MnuEnterTransaction ||
                        submenuItem == MnuEditRefundDetails
                        )
                    {
                        submenuItem.Available = false;
                    }
                }
            }

        }

        /// <summary>
        /// IsOneOfSupplierMenues
        /// </summary>
        /// <param name="type">card type</param>
        /// <param name="menuName">menu name</param>
        /// <returns>If menu needs to be hidden returns true</returns>
        public static bool IsOneOfMenues(CardType type, string menuName, ProductCode productCode)
        {
            //Analyze sales should be visible on the popup menu - US 3101 & US - 3513
            if (type == CardType.Employee && menuName == Enum.GetName(typeof(EmployeeMenu), EmployeeMenu.mnuPrintAnalyzeSale) &&
                 productCode == ProductCode.AccRight2010)
            {
                // Returns false before the name test below, whose result for an Employee card
                // would also be false since EmployeeMenu lists this name.
                return false;
            }

            // True only when another card type lists the name and the card's own type does not.
            // For a Supplier card, mnuPrintAnalyzeSale is listed under Customer and Employee but
            // not Supplier, giving true; mnuCombineCards on a Personal card gives false.
            return _dictionaryUIControl
                .Where(x => x.Key != type && x.Value != null && x.Value.Contains(menuName)).Any() &&
                !_dictionaryUIControl
                .Where(x => x.Key == type && x.Value != null && x.Value.Contains(menuName)).Any();
        }

    }
}
