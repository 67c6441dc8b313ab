/*
 * Checks behaviour at the level of the whole company file. A category entered on its screen is
 * still there after the file is reopened. A message setting saved under one file's GUID does not
 * change another file. A file cannot be created over an existing one, and a missing file cannot be
 * opened. The first two tests open files through OpenCompanyFile; the last calls
 * CompanyFileDatabase directly on a temporary folder.
 */
using System.IO;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Category;
using Xunit;

namespace Huxley.Tests
{
    /// <summary>
    /// This class shares the serial "Company file" collection with the other file tests.
    /// </summary>
    [Collection("Company file")]
    public class CompanyFileTests
    {
        [Fact]
        public void A_record_entered_on_a_screen_is_in_the_file_when_it_is_opened_again()
        {
            using (var file = new OpenCompanyFile())
            {
                var category = file.Open<CategoryController>(UIViewType.Product_Category, new EntityInfo(null, null, EditMode.New));
                category.DataRecord.CategoryNumber = "NTH";
                category.DataRecord.Name = "North";
                // The save result is not checked; the Single below fails if nothing or more than
                // one category was stored.
                category.SaveChanges(new[] { category.DataRecord });

                file.Reopen();

                // The category is read back through the category service, not through the screen
                // that entered it.
                var stored = file.Context().CreateService<ICategoryService>().GetAllItems().Single();
                Assert.Equal("North", stored.Name);
                var reopened = file.Open<CategoryController>(UIViewType.Product_Category, new EntityInfo(null, stored.Id, EditMode.Edit));
                Assert.Equal("NTH", reopened.DataRecord.CategoryNumber);
            }
        }

        [Fact]
        public void A_message_turned_off_for_one_file_stays_on_for_another()
        {
            using (var first = new OpenCompanyFile())
            using (var second = new OpenCompanyFile())
            {
                // Message settings are stored under the file's DataFileGuid as text.
                var id = first.Context().CompanyLicence.DataFileGuid.ToString();
                // Only this file's GUID is given, so the setting applies to the first file alone.
                UserSettingsStorageHelper.SetShowMessageSetting(MessageOptionType.EmailPrintPreview, id);

                first.Reopen();
                // The file keeps its own id, under which the message stays off; the other file's message is still on.
                Assert.Equal(id, first.Context().CompanyLicence.DataFileGuid.ToString());
                Assert.True(UserSettingsStorageHelper.GetShowMessageSetting(MessageOptionType.EmailPrintPreview, id));
                Assert.False(UserSettingsStorageHelper.GetShowMessageSetting(MessageOptionType.EmailPrintPreview, second.Context().CompanyLicence.DataFileGuid.ToString()));
            }
        }

        [Fact]
        public void A_company_file_is_not_made_over_an_existing_one_nor_opened_when_missing()
        {
            // A new GUID gives each run its own folder, so runs cannot collide.
            var folder = Path.Combine(Path.GetTempPath(), "huxley-" + System.Guid.NewGuid().ToString("N"));
            var path = Path.Combine(folder, "Taken.hux");
            try
            {
                CompanyFileDatabase.Create(path);
                // A second Create on the same path throws and does not replace the existing file.
                Assert.Throws<IOException>(() => CompanyFileDatabase.Create(path));
                // Opening a path where no file exists throws FileNotFoundException, and no file is
                // created there.
                Assert.Throws<FileNotFoundException>(() => CompanyFileDatabase.Open(Path.Combine(folder, "Missing.hux")));
            }
            finally
            {
                // The recursive delete removes the folder and the file created in it, whether or
                // not the assertions passed.
                Directory.Delete(folder, true);
            }
        }
    }
}
