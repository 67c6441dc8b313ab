using System;
using System.IO;
using VALNEVIK.Huxley.App;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Huxley.Tests
{
    /// <summary>
    /// A company file made in a folder of its own and opened in the program's main window, whose
    /// presenter opens screens as the program does.
    /// </summary>
    public sealed class OpenCompanyFile : IDisposable
    {
        private readonly System.Threading.SynchronizationContext _testContext = System.Threading.SynchronizationContext.Current;

        /// <summary>Work the screens start in the background reports back through the window's message loop, as in the program.</summary>
        public OpenCompanyFile()
        {
            System.Threading.SynchronizationContext.SetSynchronizationContext(new System.Windows.Forms.WindowsFormsSynchronizationContext());
            Folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "huxley-" + Guid.NewGuid().ToString("N"));
            Path = System.IO.Path.Combine(Folder, "Company.hux");
            Window = new MainWindow();
            Presenter = new UIViewPresenter(Window, UIContextFactory.Create);
            Window.Presenter = Presenter;
            Presenter.SetApplication(new UIApplication());
            Presenter.SetActiveCompanyFile(CompanyFileDatabase.Create(Path));
        }

        public string Folder { get; }
        public string Path { get; }
        public MainWindow Window { get; }
        public UIViewPresenter Presenter { get; }

        /// <summary>A new session over the open file, as a screen of that type gets.</summary>
        public IUIContext Context(UIViewType viewType = UIViewType.CSMDIParent) => Presenter.GetNewContext(viewType);

        /// <summary>Opens the screen through the presenter and answers its controller.</summary>
        public T Open<T>(UIViewType viewType, EntityInfo entityInfo = null) where T : class, IController
        {
            Presenter.ShowUIView(viewType, entityInfo ?? EntityInfo.Empty);
            return (Presenter.GetOpenFormOfType(viewType) as GenericView)?.Controller as T;
        }

        /// <summary>Closes every screen and the file, then opens the file again from disk.</summary>
        public void Reopen()
        {
            Presenter.HideConfirmationMessageOnOpenWindows();
            Presenter.CloseAllFormsExcept();
            Presenter.SetActiveCompanyFile(null);
            Presenter.SetActiveCompanyFile(CompanyFileDatabase.Open(Path));
        }

        public void Dispose()
        {
            OnlineSignInAndFilesTests.Answering?.Stop();
            Presenter.HideConfirmationMessageOnOpenWindows();
            Presenter.CloseAllFormsExcept();
            Presenter.SetActiveCompanyFile(null);
            Window.Dispose();
            Directory.Delete(Folder, true);
            System.Threading.SynchronizationContext.SetSynchronizationContext(_testContext);
        }
    }
}
