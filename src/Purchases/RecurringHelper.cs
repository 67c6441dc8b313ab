/*
 * Turns a recurring schedule entry into a new purchase invoice, order or quote. It loads the
 * schedule's create-from-template action, then the template that action points to, and asks the
 * matching template service to build the document. The three methods follow the same steps and
 * differ only in the template type, action interface and template service they use. Each returns
 * null without calling any service when the schedule is for another template type. Each throws
 * ItemDoesNotExist when the type matches but no document could be built.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Framework.Exception;

namespace VALNEVIK.Huxley.UI.Controllers.Purchases
{
    internal class RecurringHelper
    {
        public static IPurchaseEvent CreatePurchaseEventFromScheduleList(IUIContext context, IScheduleList schedule)
        {
            IPurchaseEvent newPurchaseEvent = null;
            if (schedule.TemplateType == TemplateType.PurchaseInvoice)
            {
                var service = context.CreateService<ICreateFromTemplateActionService>();
                var createPurchaseTemplateAction = service.GetItemById(schedule.ActionId);
                // An action of another kind, including a null lookup result, fails this check and
                // leaves the result null, which the check below turns into an exception.
                if (createPurchaseTemplateAction is ICreatePurchaseEventFromTemplateAction)
                {
                    var purchaseEventTemplateService = context.CreateService<IPurchaseEventTemplateService>();
                    var template = purchaseEventTemplateService.GetItemById(createPurchaseTemplateAction.TemplateId);
                    newPurchaseEvent = purchaseEventTemplateService.CreateEventFromTemplate(template);
                }

                // This is reached only for an invoice schedule, so null here means the action or
                // template did not yield an event, not that the template type was wrong.
                if (newPurchaseEvent == null)
                    throw new HuxleyUIException(UIExceptionCode.ItemDoesNotExist);
            }
            return newPurchaseEvent;
        }

        public static IPurchaseOrder CreatePurchaseOrderFromScheduleList(IUIContext context, IScheduleList schedule)
        {
            IPurchaseOrder newPurchaseOrder = null;
            if (schedule.TemplateType == TemplateType.PurchaseOrder)
            {
                var service = context.CreateService<ICreateFromTemplateActionService>();
                var createPurchaseTemplateAction = service.GetItemById(schedule.ActionId);
                // Same pattern as for invoices: the action must be an order action before its
                // TemplateId is used to load the order template.
                if (createPurchaseTemplateAction is ICreatePurchaseOrderFromTemplateAction)
                {
                    var purchaseOrderTemplateService = context.CreateService<IPurchaseOrderTemplateService>();
                    var template = purchaseOrderTemplateService.GetItemById(createPurchaseTemplateAction.TemplateId);
                    newPurchaseOrder = purchaseOrderTemplateService.CreateEventFromTemplate(template);
                }

                if (newPurchaseOrder == null)
                    throw new HuxleyUIException(UIExceptionCode.ItemDoesNotExist);
            }
            return newPurchaseOrder;
        }

        public static IPurchaseQuote CreatePurchaseQuoteFromScheduleList(IUIContext context, IScheduleList schedule)
        {
            IPurchaseQuote newPurchaseQuote = null;
            if (schedule.TemplateType == TemplateType.PurchaseQuote)
            {
                var service = context.CreateService<ICreateFromTemplateActionService>();
                var createPurchaseTemplateAction = service.GetItemById(schedule.ActionId);
                // Quote schedules use the quote action interface and the quote template service,
                // whose CreateEventFromTemplate builds the quote.
                if (createPurchaseTemplateAction is ICreatePurchaseQuoteFromTemplateAction)
                {
                    var purchaseQuoteTemplateService = context.CreateService<IPurchaseQuoteTemplateService>();
                    var template = purchaseQuoteTemplateService.GetItemById(createPurchaseTemplateAction.TemplateId);
                    newPurchaseQuote = purchaseQuoteTemplateService.CreateEventFromTemplate(template);
                }

                if (newPurchaseQuote == null)
                    throw new HuxleyUIException(UIExceptionCode.ItemDoesNotExist);
            }
            return newPurchaseQuote;
        }
    }
}
