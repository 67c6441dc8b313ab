/*
 * Holds a company's outgoing email sender name, reply-to and copy addresses, delivery option and
 * ChangeCtr. Unlike most entities here, it has no IsNew.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class CompanySendEmailProfile : ICompanySendEmailProfile
    {
        public int Id { get; set; }
        public string FromName { get; set; }
        public string ReplyToEmail { get; set; }
        public string CctoEmail { get; set; }
        public ContentDelivery SendEmailOption { get; set; }
        public int ChangeCtr { get; set; }
    }
}
