using System;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.Controllers.Library;
using VALNEVIK.Huxley.UI.Framework.Utilities.FileMetadata;
using VALNEVIK.Huxley.UI.Model.Facades.Library;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// The library browser: the library to look in, its folders and company files, and Open, which
    /// answers the chosen company file's name as the dialog's result. The online library offers Sign In
    /// while nobody is signed in online, then lists the files the online service keeps.
    /// </summary>
    public class LibraryBrowserPanel : Panel
    {
        private readonly LibraryBrowserController _controller;
        private readonly ListView _items = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false };

        public LibraryBrowserPanel(LibraryBrowserController controller)
        {
            _controller = controller;
            Dock = DockStyle.Fill;
            _items.Columns.Add("Name", 220);
            _items.Columns.Add("Company", 200);
            _items.Columns.Add("Folder", 300);
            var library = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
            library.Items.AddRange(new object[] { SelectedLibrary.MyLocalLibrary, SelectedLibrary.Online });
            var signIn = new Button { Text = "Sign In", AutoSize = true, Visible = false };
            signIn.Click += (s, e) =>
            {
                if (controller.LogIntoCloud())
                {
                    signIn.Visible = false;
                    controller.UpdateLibraryItems();
                }
            };
            library.SelectedIndexChanged += (s, e) =>
            {
                controller.Model.SelectedLibrary = (SelectedLibrary)library.SelectedItem;
                signIn.Visible = controller.Model.SelectedLibrary == SelectedLibrary.Online && !controller.IsLoggedIntoTheCloud;
            };
            controller.Model.LibraryItemsUpdated += (s, e) => ShowItems();
            _items.ItemActivate += (s, e) => Choose();
            var top = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            top.Controls.Add(new Label { Text = "Library", AutoSize = true, Anchor = AnchorStyles.Left });
            top.Controls.Add(library);
            top.Controls.Add(signIn);
            var open = new Button { Text = "Open", Dock = DockStyle.Bottom };
            open.Click += (s, e) => Choose();
            Controls.Add(_items);
            Controls.Add(top);
            Controls.Add(open);
            library.SelectedItem = SelectedLibrary.MyLocalLibrary;
        }

        private void ShowItems()
        {
            _items.Items.Clear();
            foreach (var item in _controller.Model.LibraryItems.Where(i => i.Type == LibraryItemType.File && i.Name != ".."))
            {
                _items.Items.Add(new ListViewItem(new[] { item.Name, item.CompanyName ?? CompanyName(item), item.ParentPath }) { Tag = item });
            }
        }

        /// <summary>The company's name as a file on this computer records it; none for a file that cannot be read.</summary>
        private static string CompanyName(UILibraryItem item)
        {
            try
            {
                return item.IsOnlineFile ? null : new FileMetadataService(false).GetFileMetaData(item.Path)["CompanyName"];
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>A file of this computer's library is opened by its path; an online file as the controller prepares it.</summary>
        private void Choose()
        {
            var item = _items.SelectedItems.Cast<ListViewItem>().FirstOrDefault()?.Tag as UILibraryItem;
            if (item == null)
            {
                return;
            }
            _controller.Model.SelectedLibraryItem = item;
            var fileName = _controller.Model.SelectedLibrary == SelectedLibrary.Online
                ? _controller.PrepareViewCompanyFile(false, _controller.Context.Presenter)?.FileName
                : item.Path;
            var form = FindForm();
            if (fileName != null && form is GenericView view)
            {
                view.Result = fileName;
                view.DialogResult = DialogResult.OK;
            }
        }
    }
}
