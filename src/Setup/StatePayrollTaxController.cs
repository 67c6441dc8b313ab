/*
 * Edits payroll tax settings per state or territory. It keeps one record per state in DataList,
 * plus a dictionary keyed by state that is rebuilt from DataList whenever a record is added. The
 * selected state lives in static fields, so every instance shares it and the next controller
 * carries it over. Initialization ensures a record exists for the starting state and builds its
 * taxable payroll categories. SetPayrollState copies the current record's settings into the target
 * record before showing it. SetContainerWithObjectsToProcess packs all records, the active one and
 * each state's selected categories, while collecting local validation results.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Setup
{
    #region Namespaces

    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using VALNEVIK.Huxley.API.Configuration;
    using VALNEVIK.Huxley.API.Core;
    using VALNEVIK.Huxley.API.Entities;
    using VALNEVIK.Huxley.API.Entities.PayrollAU;
    using VALNEVIK.Huxley.API.Enums;
    using VALNEVIK.Huxley.API.Enums.Payroll;
    using VALNEVIK.Huxley.API.Services.Core;
    using VALNEVIK.Huxley.API.Services.PayrollAU;
    using VALNEVIK.Huxley.API.ValueObjects;
    using VALNEVIK.Huxley.ApplicationServices.Container;
    using VALNEVIK.Huxley.ApplicationServices.Container.API;
    using VALNEVIK.Huxley.Framework.Annotations;
    using VALNEVIK.Huxley.UI.API.Base;
    using VALNEVIK.Huxley.UI.Context;
    using VALNEVIK.Huxley.UI.Controllers.Base;
    using VALNEVIK.Huxley.UI.Model.Context;
    using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
    using VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories;
    using VALNEVIK.Huxley.UI.Utilities;

    #endregion

    /// <summary>
    /// The StatePayrollTaxController
    /// </summary>
    public class StatePayrollTaxController :
        BaseControllerRootEntity<
            IIntStatePayrollTaxService,
            IStatePayrollTax,
            UIStatePayrollTax>
    {
        #region fields

        /// <summary>
        /// Static, so the selected state outlives this controller and is seen by every instance in
        /// the process.
        /// </summary>
        private static StateAndTerritory _activePayrollState;
        /// <summary>
        /// Set true only by SetPayrollState; until then each constructor resets the state to
        /// NationalEmployee, and initialization may take the state from the container instead.
        /// </summary>
        private static bool _activePayrollStateDefined = false;
        /// <summary>
        /// Lookup view over DataList; both must hold the same records, so additions go through
        /// TryAddStateToDictionary, which rebuilds it.
        /// </summary>
        private readonly Dictionary<StateAndTerritory, UIStatePayrollTax> _statePayrollDictionary;
        /// <summary>
        /// False until OnAfterInitializedController ends; before that, SetPayrollState only records
        /// the state and does not create, copy or inject records.
        /// </summary>
        private bool _controllerInitialized;

        public StatePayrollTaxController()
        {
            if (!_activePayrollStateDefined)
            {
                _activePayrollState = StateAndTerritory.NationalEmployee;
            }

            this._statePayrollDictionary = new Dictionary<StateAndTerritory, UIStatePayrollTax>();
            this._controllerInitialized = false;
        }

        #endregion

        #region properties

        private StatePayrollTaxContext Context => (StatePayrollTaxContext)base.Context;

        public StateAndTerritory ActivePayrollState => _activePayrollState;

        #endregion

        #region methods

        protected override void OnAfterInitializedController()
        {
            // Rebuilt first, so records already loaded into DataList are found and not added again
            // by the calls below.
            this.RebuildDictionaryFromDataList();
            var container = this.Context.GetContainerObject();
            // The starting state is picked in priority order: a state already chosen in this
            // process, then the container's active record, then NationalEmployee. In every branch
            // a record is ensured and its taxable categories are built from the container's
            // allowed list.
            if (_activePayrollStateDefined)
            {
                this.TryAddStateToDictionary(_activePayrollState, container.NewStatePayrollTax);
                this._statePayrollDictionary[_activePayrollState].ConstructTaxablePayrollCategories(
                    container.AllowableTaxablePayrollCategories,
                    container.NewPayrollCategoryRef);
            }
            else if (container.ActiveStatePayrollTax != null)
            {
                //Returning to tab but had previous state selected
                this.TryAddStateToDictionary(container.ActiveStatePayrollTax.State, container.NewStatePayrollTax);
                this._statePayrollDictionary[container.ActiveStatePayrollTax.State].ConstructTaxablePayrollCategories(
                    container.AllowableTaxablePayrollCategories,
                    container.NewPayrollCategoryRef);
                // _controllerInitialized is still false here, so this call only stores the state
                // and sets the defined flag; no settings are copied.
                this.SetPayrollState(container.ActiveStatePayrollTax.State);
            }
            else
            {
                this.TryAddStateToDictionary(StateAndTerritory.NationalEmployee, container.NewStatePayrollTax);
                this._statePayrollDictionary[StateAndTerritory.NationalEmployee].ConstructTaxablePayrollCategories(
                    container.AllowableTaxablePayrollCategories,
                    container.NewPayrollCategoryRef);
                this.SetPayrollState(StateAndTerritory.NationalEmployee);
            }

            // From here on, SetPayrollState creates, copies and injects records.
            this._controllerInitialized = true;
        }

        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            var statePayrollTaxContainer = (IStatePayrollTaxContainer)container;
            // The active state must have a dictionary entry or the indexer throws; initialization
            // ensures one for the starting state.
            statePayrollTaxContainer.ActiveStatePayrollTax = this._statePayrollDictionary[this.ActivePayrollState].BusinessObject;
            statePayrollTaxContainer.StatePayrollTaxes = this._statePayrollDictionary.Values.Select(s => s.BusinessObject).ToList();
            // Rebuilt on every call and keyed by the state's integer value; a state whose
            // categories were never generated gets no entry.
            statePayrollTaxContainer.StateSelectedPayrollCategories = new Dictionary<int, IEnumerable<TaxablePayrollCategoryContainer>>();
            foreach (var state in this._statePayrollDictionary.Values)
            {
                if (state.IsTaxablePayrollCategoryGenerated)
                {
                    // Only selected categories are kept, reduced to id and type; for example, a
                    // state with three categories of which one is selected contributes a one-item
                    // list.
                    var categoryContainers = state.TaxablePayrollCategories
                        .Where(t => t.Selected)
                        .Select(t => new TaxablePayrollCategoryContainer()
                        {
                            PayrollCategoryId = t.PayrollCategoryId,
                            PayrollCategoryType = t.PayrollCategoryType
                        }).ToList();
                    statePayrollTaxContainer.StateSelectedPayrollCategories.Add((int) state.State, categoryContainers);
                }
            }

            // Only records implementing IUIValidatableLocal add results; the others are passed
            // over here.
            foreach (var statePayrollTax in statePayrollTaxContainer.StatePayrollTaxes)
            {
                var localValidatable = statePayrollTax as IUIValidatableLocal;
                if (localValidatable != null)
                {
                    results.AddRange(localValidatable.ValidationResultsLocal());
                }
            }
        }

        private void TryAddStateToDictionary(StateAndTerritory state, IStatePayrollTax newStatePayrollTax = null)
        {
            //Check if dictionary contains the state
            if (!this._statePayrollDictionary.ContainsKey(state))
            {
                // A supplied object is used as it is, otherwise the service creates one; either
                // way its State is overwritten with the requested state before it joins DataList.
                var statePayrollTax = newStatePayrollTax ?? (IStatePayrollTax)this.ObjectService.GetNewItem();
                statePayrollTax.State = state;
                this.DataList.Add(new UIStatePayrollTax(statePayrollTax));
                // Rebuilding keeps the dictionary in step with DataList after the add.
                this.RebuildDictionaryFromDataList();
            }
        }

        public void SetPayrollState(StateAndTerritory state, IStatePayrollTax newStatePayrollTax = null)
        {
            UIStatePayrollTax existingTaxRecord = null;
            // The record of the state being left is captured before any add, so it is the source
            // for the copy below.
            if (this._statePayrollDictionary.ContainsKey(_activePayrollState))
            {
                existingTaxRecord = _statePayrollDictionary[_activePayrollState];
            }

            if (this._controllerInitialized)
            {
                this.TryAddStateToDictionary(state, newStatePayrollTax);

                var newTaxRecord = this._statePayrollDictionary[state];
                // The copy happens whenever the states differ, whether the target record is new or
                // already existed. So switching from NationalEmployee to Victoria overwrites
                // Victoria's ten settings and its taxable categories with NationalEmployee's.
                if (existingTaxRecord != null &&
                    newTaxRecord.State != existingTaxRecord.State)
                {
                    //Copy Setting from existing to new
                    newTaxRecord.ContractorsPayments = existingTaxRecord.ContractorsPayments;
                    newTaxRecord.DeductionReducedByAmount = existingTaxRecord.DeductionReducedByAmount;
                    newTaxRecord.DeductionReducedForEveryAmount = existingTaxRecord.DeductionReducedForEveryAmount;
                    newTaxRecord.FringeBenefits = existingTaxRecord.FringeBenefits;
                    newTaxRecord.GroupNumber = existingTaxRecord.GroupNumber;
                    newTaxRecord.OtherFees = existingTaxRecord.OtherFees;
                    newTaxRecord.PayrollTaxRatePercentage = existingTaxRecord.PayrollTaxRatePercentage;
                    newTaxRecord.RegistrationNumber = existingTaxRecord.RegistrationNumber;
                    newTaxRecord.TaxableWagesExceedAmount = existingTaxRecord.TaxableWagesExceedAmount;
                    newTaxRecord.TaxableWagesExceptionAmount = existingTaxRecord.TaxableWagesExceptionAmount;

                    newTaxRecord.SetTaxablePayrollCategories(existingTaxRecord.TaxablePayrollCategories);
                }

                // Injection and UI setup come after the copy, so the record they receive already
                // carries the copied values.
                this.InvokeInjectDataRecord(this._statePayrollDictionary[state]);
                this.SetupUIModel(this._statePayrollDictionary[state]);
            }
            // Stored even before initialization, and statically, so the next controller instance
            // starts on this state.
            _activePayrollState = state;
            _activePayrollStateDefined = true;
        }

        private void RebuildDictionaryFromDataList()
        {
            this._statePayrollDictionary.Clear();
            foreach (var statePayrollTax in this.DataList)
            {
                // Dictionary.Add throws on a repeated key, so DataList must hold at most one
                // record per state.
                this._statePayrollDictionary.Add(statePayrollTax.State, statePayrollTax);
            }
        }

        protected override IEnumerable<IStatePayrollTax> GetDataObjectList()
        {
            return this.Context.GetStatePayrollTaxContainer().StatePayrollTaxes;
        }

        public override IStatePayrollTax GetDataObject()
        {
            // Without an id there is no single record to load, and null is returned.
            return this.EntInfo.Id != null ? this.ObjectService.GetItemById((int)this.EntInfo.Id) : null;
        }

        /// <summary>
        /// Eight fixed entries in display order, NationalEmployee first, each paired with its text
        /// localised for the current product profile.
        /// </summary>
        public List<KeyValuePair<StateAndTerritory, string>> GetStateAndTerritoryList()
        {
            return (new List<KeyValuePair<StateAndTerritory, string>>
            {
                new KeyValuePair<StateAndTerritory, string>(StateAndTerritory.NationalEmployee, StateAndTerritory.NationalEmployee.GetLocalisedText(this.ProductProfile)),
                new KeyValuePair<StateAndTerritory, string>(StateAndTerritory.NewSouthWales, StateAndTerritory.NewSouthWales.GetLocalisedText(this.ProductProfile)),
                new KeyValuePair<StateAndTerritory, string>(StateAndTerritory.Victoria, StateAndTerritory.Victoria.GetLocalisedText(this.ProductProfile)),
                new KeyValuePair<StateAndTerritory, string>(StateAndTerritory.Queensland, StateAndTerritory.Queensland.GetLocalisedText(this.ProductProfile)),
                new KeyValuePair<StateAndTerritory, string>(StateAndTerritory.WesternAustralia, StateAndTerritory.WesternAustralia.GetLocalisedText(this.ProductProfile)),
                new KeyValuePair<StateAndTerritory, string>(StateAndTerritory.SouthAustralia, StateAndTerritory.SouthAustralia.GetLocalisedText(this.ProductProfile)),
                new KeyValuePair<StateAndTerritory, string>(StateAndTerritory.Tasmania, StateAndTerritory.Tasmania.GetLocalisedText(this.ProductProfile)),
                new KeyValuePair<StateAndTerritory, string>(StateAndTerritory.AustralianCapitalTerritory, StateAndTerritory.AustralianCapitalTerritory.GetLocalisedText(this.ProductProfile))
            });
        }

        /// <summary>
        /// Maps a payroll category's type and its stored contribution setting to one basis; any
        /// unmatched value, including any other type, stays Unknown.
        /// </summary>
        public SuperannuationContributionBasis GetSuperContributionBasis(StatePayrollTaxPayrollCategoryType type, int payrollCategoryId)
        {
            var basis = SuperannuationContributionBasis.Unknown;
            if (type == StatePayrollTaxPayrollCategoryType.SuperExpensePayrollCategory)
            {
                var superExpensePayrollCategory =
                    this.Context.CreateService<IIntSuperannuationExpensePayrollCategoryService>()
                        .GetItemById(payrollCategoryId);

                // Expense categories: three contribution bases map one-to-one, and any other value
                // gives Unknown.
                switch (superExpensePayrollCategory.ExpenseContributionBasis)
                {
                    case ExpensePayrollCategoryContributionBasis.SuperStandardEmployerContributions:
                        basis = SuperannuationContributionBasis.SuperStandardEmployerContributionsFromDeductionCategory;
                        break;
                    case ExpensePayrollCategoryContributionBasis.SuperTopUpSupportEmployerContributions:
                        basis = SuperannuationContributionBasis.SuperTopUpSupportEmployerContributionFromDeductionCategory;
                        break;
                    case ExpensePayrollCategoryContributionBasis.CommonwealthPaid:
                        basis = SuperannuationContributionBasis.SuperGovernmentContributionFromDeductionCategory;
                        break;
                    default:
                        basis = SuperannuationContributionBasis.Unknown;
                        break;
                }
            }
            else if (type == StatePayrollTaxPayrollCategoryType.SuperDeductionAfterTaxPayrollCategory)
            {
                var superDeductionAfterTaxPayrollCategory =
                    this.Context.CreateService<IIntSuperannuationDeductionAfterTaxPayrollCategoryService>()
                        .GetItemById(payrollCategoryId);

                // After-tax deduction categories: only standard employer and top-up support
                // contributions map; any other value leaves Unknown.
                if (superDeductionAfterTaxPayrollCategory.DeductionAfterTaxContributionBasis ==
                    SuperDeductionAfterTaxContributionBasis.StandardEmployerContribution)
                {
                    basis = SuperannuationContributionBasis
                        .SuperStandardEmployerContributionsFromSuperDeductionAfterTaxCategory;
                }
                else if (superDeductionAfterTaxPayrollCategory.DeductionAfterTaxContributionBasis ==
                         SuperDeductionAfterTaxContributionBasis.SuperTopUpSupportEmployerContribution)
                {
                    basis = SuperannuationContributionBasis
                        .SuperTopUpSupportEmployerContributionFromSuperDeductionAfterTaxCategory;
                }
            }
            else if (type == StatePayrollTaxPayrollCategoryType.SuperLumpSumPayrollCategory)
            {
                //no getter service call required as there are no setting for lump sum payroll category contribution
                basis = SuperannuationContributionBasis.SuperGuaranteeFromLumpSumPayrollCategory;
            }

            // For example, SuperDeductionAfterTaxPayrollCategory with a top-up support basis
            // returns SuperTopUpSupportEmployerContributionFromSuperDeductionAfterTaxCategory,
            // while SuperLumpSumPayrollCategory returns SuperGuaranteeFromLumpSumPayrollCategory
            // without loading the category.
            return basis;
        }
        #endregion methods
    }
}
