/*
 * Sends payroll data to the single-touch payroll service for the current company. It first logs in
 * through an identity authenticator, which is built on first use unless one was injected. It then
 * passes the resulting token to the context's send method.
 */
using System;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Authorisation;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using VALNEVIK.Huxley.Utilities;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll
{
    public class SingleTouchPayrollController
        : BaseControllerBusinessObject<IPresentationPayrollService, IEmployeePaymentEventSummary, UIEmployeePaymentEventSummary>
    {
        /// <summary>
        /// Hides the base Context and casts it. The cast fails if the base context does not
        /// implement ISingleTouchPayrollContext.
        /// </summary>
        public new ISingleTouchPayrollContext Context
        {
            get { return (ISingleTouchPayrollContext)base.Context; }
        }

        private IIdamAuthenticator _idamAuthenticator;

        /// <summary>
        /// Built from the shared IdamClient instance and this controller's context the first time
        /// it is needed.
        /// </summary>
        private IIdamAuthenticator IdamAuthenticator
        {
            get
            {
                if(_idamAuthenticator == null)
                {
                    _idamAuthenticator = new IdamAuthenticator(IdamClient.Instance, Context);
                }

                return _idamAuthenticator;
            }
        }

        public SingleTouchPayrollController()
        {
        }

        /// <summary>
        /// An authenticator passed here is used instead, so the lazy one is never built.
        /// </summary>
        public SingleTouchPayrollController(IIdamAuthenticator idamAuthenticator)
        {
            _idamAuthenticator = idamAuthenticator;
        }

        public void SendToStp()
        {
            CompanyFileInformation companyFileInformation = new CompanyFileInformation
            {
                CompanyFileName = Context.Company.CompanyName
            };

            // The company name is the only detail given to the login.
            string idamAuthToken = IdamAuthenticator.LogInAndGetAuthToken(companyFileInformation);

            // The first entry parameter is read as a DateTime and sent together with the token.
            Context.SendToStp(EntInfo.GetParameter<DateTime>(0), idamAuthToken);
        }
    }
}
