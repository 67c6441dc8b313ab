/*
 * Implements the three template hooks of the schedule controller base once, for every entity whose
 * template is a business event template. The template service turns an entity into a template. The
 * save-changes flag is read and written directly on the template, so subclasses add only their
 * caption or extra hooks. The generic constraints make these bodies compile: the service must
 * implement IEventTemplateService for this template and entity pair, and the template must be an
 * IBusinessEventTemplate.
 */
using System.Diagnostics.CodeAnalysis;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions;

namespace VALNEVIK.Huxley.UI.Controllers.RecurringTransactions
{
    public abstract class RecurringTransactionScheduleControllerEventBase<TIEntityToTemplate, TITemplate, TITemplateService, TICreateAction, TICreateActionService, TIPromptUserToCreateAction, TIPromptUserToCreateActionService, TUIRecurringTransactionSchedule, TUICreateAction, TUIPromptUserToCreateAction> : 
        RecurringTransactionScheduleControllerBase<TIEntityToTemplate, TITemplate, TITemplateService, TICreateAction, TICreateActionService, TIPromptUserToCreateAction, TIPromptUserToCreateActionService, TUIRecurringTransactionSchedule, TUICreateAction, TUIPromptUserToCreateAction> 
        where TIEntityToTemplate : class, IAggregateRoot
        where TITemplate : class, IBusinessEventTemplate 
        where TITemplateService : class, IEventTemplateService<TITemplate, TIEntityToTemplate>
        where TICreateAction : class, ICreateFromTemplateAction
        where TICreateActionService : class, IActionServiceBase<TICreateAction>
        where TIPromptUserToCreateAction : class, ICreateFromTemplateAction
        where TIPromptUserToCreateActionService : class, IActionServiceBase<TIPromptUserToCreateAction>
        where TUIRecurringTransactionSchedule : UIRecurringTransactionScheduleBase<TICreateAction, TICreateActionService, TIPromptUserToCreateAction, TIPromptUserToCreateActionService, TUICreateAction, TUIPromptUserToCreateAction>
        where TUICreateAction : UICreateEventFromTemplateAction<TICreateAction, TICreateActionService>, new() 
        where TUIPromptUserToCreateAction : UIPromptUserToCreateEventFromTemplateAction<TIPromptUserToCreateAction, TIPromptUserToCreateActionService>, new()
    {
        // Delegates entirely to TemplateService and returns whatever the service returns,
        // unchanged.
        protected override TITemplate CreateTemplateFromEvent(TIEntityToTemplate ent)
        {
            return TemplateService.CreateTemplateFromEvent(ent);
        }
        // The flag is a nullable bool, so null, true and false are returned as they are, and no
        // default is chosen here.
        protected override bool? GetTemplateSaveChanges(TITemplate t)
        {
            return t.SaveChanges;
        }
        // Writes the value through unchanged, so a null from the caller clears the flag to null
        // rather than to false.
        protected override void SetTemplateSaveChanges(TITemplate t, bool? value)
        {
            t.SaveChanges = value;
        }
    }

}
