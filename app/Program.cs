/*
 * Starts the desktop program: it builds the main window and the presenter that opens every screen
 * inside it, gives the presenter the application and the window its controller, then runs the
 * window, opening the file named by the first command-line argument once the window is first
 * shown.
 */
using System;
using System.Windows.Forms;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.UI.Controllers.Application;

namespace VALNEVIK.Huxley.App
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Creates a WPF Application object, which sets System.Windows.Application.Current for
            // the process; it is never run, because the Windows Forms loop at the end drives the
            // program.
            new System.Windows.Application();
            var mainWindow = new MainWindow();
            var presenter = new UIViewPresenter(mainWindow, UIContextFactory.Create);
            // Set before the controller is made, because the controller is given
            // presenter.Application.
            presenter.SetApplication(new UIApplication());
            mainWindow.Presenter = presenter;
            mainWindow.Controller = new CSMDIParentController(presenter, presenter.MessageBoxAlert, mainWindow.ViewModel, MainWindow.ActivationCheckerFactory, presenter.Application);
            if (args.Length > 0)
            {
                mainWindow.Shown += (s, e) => mainWindow.Open(args[0]);
            }
            Application.Run(mainWindow);
        }
    }
}
