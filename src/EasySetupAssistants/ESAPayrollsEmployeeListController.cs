/*
 * Lists employee card lookups for a payroll setup page, loaded on a background worker, and deletes
 * a selected card in two steps: a first delete that may return warnings, then, if the user
 * confirms through the delete-warnings event, a second delete. Validation exceptions from the
 * service are turned into UI validation exceptions, and anything else passes up unchanged.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.API.Services.Core;
using System;

namespace VALNEVIK.Huxley.UI.Controllers.EasySetupAssistants
{
    public class ESAPayrollsEmployeeListController : BaseControllerBusinessObject<IPresentationLookupService, ICardLookup, UICardLookup>
    {
        public ESAPayrollsEmployeeListController()
        {
            LoadDataOnBackgroundWorker = true;
        }

        protected override IEnumerable<ICardLookup> GetDataObjectList()
        {
            return ObjectService.GetAllEmployeeLookups();
        }

        protected override void CallServiceDelete(IUIObject objectToDelete)
        {
            // Objects that are not UICardLookup are ignored, so nothing is deleted and no
            // exception is raised.
            var card =objectToDelete as UICardLookup;
            if (card != null)
            {
                try
                {
                    IEnumerable<IValidationResult> validationResults;
                    // When this returns true the card is gone and the method ends; when false, the
                    // results it produced are handed to listeners of the delete-warnings event.
                    if (!CardService.DeleteItem(card.Id, out validationResults))//first try with no confirmation
                    {
                        //let's deal with warnings
                        var warningsConfirmationEventArgs = new WarningsConfirmationEventArgs(validationResults);
                        OnDeleteWarningsRaised(warningsConfirmationEventArgs);

                        if (warningsConfirmationEventArgs.Proceed)
                        {
                            CardService.DeleteItem(card.Id);//all good, no exception and no need to process the return value?
                        }
                        else
                        {
                            // The handler below catches this cancellation too, but it is not a
                            // validation exception, so it is rethrown unchanged.
                            throw new HuxleyUIException(UIExceptionCode.DeletionCancelled);
                        }
                    }
                }
                catch (Exception ex)
                {
                    var exception = ex as VALNEVIK.Huxley.API.HuxleyValidationException;
                    if (exception != null)
                    {
                        var forceContinue = false;
                        // forceContinue is filled by ProcessValidationException but is not read
                        // here.
                        throw new HuxleyUIValidationException(ProcessValidationException(exception, out forceContinue));
                    }
                    throw;
                }
            }
        }

        private IIntCardService CardService
        {
            // The service is requested from the context on each access rather than kept in a
            // field.
            get { return Context.CreateService<IIntCardService>(); }
        }
    }
}
