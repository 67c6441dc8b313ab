/*
 * Contract for the print-or-email advices screen. One call builds a container from separate e-mail
 * and print filters, and the cached objects can be reset.
 */
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.DTO;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface IPrintAdvicesEmailContext : IUIContext, IUIContainerProcessContext
    {
        bool IsPrintAdvicesEmailContext { get; }
        IPrintAdvicesEmailContainer GetPrintAdvicesBothContainer(PrintAdvicesFilterDTO emailFilter, PrintAdvicesFilterDTO printFilter);
        void ResetCachedObjects();
    }
}
