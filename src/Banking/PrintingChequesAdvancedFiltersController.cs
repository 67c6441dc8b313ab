/*
 * Backs the advanced filter dialog for cheque printing by taking the filter object passed in as
 * the first entity parameter. It offers the cheque type choices with localised text. On saving, it
 * marks the printing container to save the form template, copies the chosen form's name into it,
 * and adds the filter's validation results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Banking;

public class PrintingChequesAdvancedFiltersController : BaseControllerBusinessObject<IUIPrintChequesFilter, UIPrintChequesFilter>
{
    private UIPrintChequesFilter _chequesFilter;
    public PrintingChequesContext Context => (PrintingChequesContext)base.Context;

    public UIPrintChequesFilter ChequesFilter
    {
        get
        {
            // The parameter is cast with as, so a first parameter of another type gives null, and
            // the lookup is tried again on the next read.
            if (_chequesFilter == null && EntInfo.Parameters != null && EntInfo.Parameters.Count() > 0)
            {
                _chequesFilter = EntInfo.Parameters[0] as UIPrintChequesFilter;
            }
            return _chequesFilter;
        }
        set { _chequesFilter = value; }
    }

    public IList GetChequeTypeFilterEnumList()
    {
        // Enum.GetValues returns the values ordered by their underlying value, so the list follows
        // that order.
        Array arr = Enum.GetValues(typeof(ChequeTypeFilter));
        List<KeyValuePair<ChequeTypeFilter, string>> kvList =
            new List<KeyValuePair<ChequeTypeFilter, string>>();
        foreach (ChequeTypeFilter v in arr)
        {
            kvList.Add(new KeyValuePair<ChequeTypeFilter, string>(v, v.GetLocalisedText(ProductProfile)));
        }

        return kvList;
    }

    protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
    {
        base.SetContainerWithObjectsToProcess(container, results);
        var cheqCont = container as IPrintingChequesContainer;
        // Only printing containers receive the filter settings; other containers keep just the
        // base handling, which always runs first.
        if (cheqCont == null)
            return;

        cheqCont.IsSaveFormTemplate = true;
        if (_chequesFilter.SelectedFormforCheque != null)
        {
            cheqCont.FormName = ChequesFilter.SelectedFormforCheque.FormTemplateName;
        }

        // This reads the backing field, so ChequesFilter must have been read before saving.
        // Validation runs before the results are gathered so that they are current.
        Validate(_chequesFilter);
        results.AddRange(_chequesFilter.ValidationResults());
    }
}
