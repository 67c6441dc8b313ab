/*
 * Declares the window manager that screens call to open views by type, either as modeless windows
 * or as dialogs that return an object. Screens also use it to query, reactivate, hide or close
 * open forms. It tracks the active company file and raises ActiveCompanyFileChanged, and it also
 * handles forced logout, wait animations and the application reference.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>Opens screens: each view type finds its controller, which is initialised and shown.</summary>
    public interface IUIViewPresenter
    {
        IUICompanyFile ActiveCompanyFile { get; }
        void ShowUIView(UIViewType viewType, EntityInfo entityInfo);
        void ShowUIView(UIViewType viewType, EntityInfo entityInfo, BeginNotificationRefreshMethod refreshMethod);
        object ShowUIViewDialog(UIViewType viewType, EntityInfo entityInfo);
        object ShowUIViewDialog(UIViewType viewType, EntityInfo entityInfo, object owner, BeginNotificationRefreshMethod refreshMethod);
        object ShowUIViewDialog(UIViewType viewType);
        object ShowUIViewDialog(UIViewType viewType, EntityInfo entityInfo, IUIContext context);
        object ShowUIViewDialog(BeginNotificationRefreshMethod refreshMethod, UIViewType viewType, EntityInfo entityInfo);
        event EventHandler ActiveCompanyFileChanged;
        bool IsForcedCompanyLogout { get; }
        IUIProductProfile ProductProfile { get; }
        IUIContext GetNewContext(UIViewType viewType);
        /// <summary>
        /// The wait animation comes back as an IDisposable so it can be scoped with a using block.
        /// The optional flags choose whether the form is disabled, whether a spinner shows, topmost
        /// placement and the title.
        /// </summary>
        IDisposable CreateWaitAnimation(string message, bool disableForm = false, bool showSpinner = true, bool topMost = false, string title = null);
        bool HasFormsOpen(UIViewType viewType);
        bool HasFormsOpen();
        void RemoveCompanyFile(IUICompanyFile companyFile);
        /// <summary>
        /// Because of params, callers can pass any number of view types to exclude, including none.
        /// </summary>
        bool HasFormsOpenExceptTypes(params UIViewType[] viewTypes);
        bool ReactivateFirstFormOfType(UIViewType viewType, object id = null);
        void CloseEntityFormIfOpen(UIViewType viewType, Type entityType, object id);
        object GetOpenFormOfType(UIViewType viewType);
        string GetActiveFormName();
        void HideConfirmationMessageOnOpenWindows();
        void HideAllModalsExcept(params Form[] forms);
        void ShowHiddenModals();
        /// <summary>
        /// Returns a task of bool, so callers must await it before acting on the outcome.
        /// </summary>
        Task<bool> CloseAllFormsExcept(params Form[] forms);
        void InvokeForceCompanyLogout(string localCopyFileName = null);
        void RefreshActiveCompanyFile();
        void EndWorkingScreen();
        void SetApplication(IUIApplication application);
    }
}
