// Stands in for the WPF application object (System.Windows.Application in PresentationFramework,
// which Mono does not ship): only the running application and its dispatcher. The dispatcher is
// WindowsBase's, that of the thread that made the application (the first to read Current).
using System.Windows.Threading;

namespace System.Windows
{
    public class Application
    {
        private static Application _current;

        public Application()
        {
            Dispatcher = Dispatcher.CurrentDispatcher;
            _current = this;
        }

        public static Application Current => _current ?? new Application();

        public Dispatcher Dispatcher { get; }
    }
}
