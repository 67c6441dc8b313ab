/*
 * One class backs every create-from-template and prompt-user-to-create action interface, so a
 * single stored record can stand for any template kind. TemplateType tells which kind of template
 * TemplateId refers to, and ScheduleId ties the action to a schedule.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class CreateFromTemplateAction : ICreateFromTemplateAction,
        ICreateGeneralAccountingEventFromTemplateAction, IPromptUserToCreateGeneralAccountingEventFromTemplateAction,
        ICreateCashPaymentEventFromTemplateAction, IPromptUserToCreateCashPaymentEventFromTemplateAction,
        ICreateCashReceiptEventFromTemplateAction, IPromptUserToCreateCashReceiptEventFromTemplateAction,
        ICreateSaleEventFromTemplateAction, IPromptUserToCreateSaleEventFromTemplateAction,
        ICreatePurchaseEventFromTemplateAction, IPromptUserToCreatePurchaseEventFromTemplateAction,
        ICreateSaleOrderFromTemplateAction, IPromptUserToCreateSaleOrderFromTemplateAction,
        ICreateSaleQuoteFromTemplateAction, IPromptUserToCreateSaleQuoteFromTemplateAction,
        ICreatePurchaseOrderFromTemplateAction, IPromptUserToCreatePurchaseOrderFromTemplateAction,
        ICreatePurchaseQuoteFromTemplateAction, IPromptUserToCreatePurchaseQuoteFromTemplateAction,
        ICreateTransferMoneyFromTemplateAction, IPromptUserToCreateTransferMoneyFromTemplateAction
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public int ScheduleId { get; set; }
        public int TemplateId { get; set; }
        public TemplateType TemplateType { get; set; }
        /// <summary>
        /// The flag and the number are independent values; nothing here clears CustomNumber when
        /// UseCustomNumber is false.
        /// </summary>
        public bool UseCustomNumber { get; set; }
        public string CustomNumber { get; set; }
    }
}
