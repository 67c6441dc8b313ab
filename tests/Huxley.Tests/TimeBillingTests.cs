/*
 * Checks that time billing screens keep what they save across a close and reopen of the company
 * file. Each screen is built directly over a session of the file, filled through its DataRecord
 * and saved. It is then rebuilt in edit mode over the stored row after Reopen. Each test first
 * makes one save fail, to show the screen's validation rule, and then saves valid data. The shared
 * "Company file" collection stops these tests from running in parallel with others that use the
 * file.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.App;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.TimeBilling;
using VALNEVIK.Huxley.UI.Framework.Exception;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class TimeBillingTests
    {
        /// <summary>The screen made as the presenter makes it, over a session of the file (time billing screens are not mapped to view types yet).</summary>
        private static T Screen<T>(OpenCompanyFile file, EntityInfo entityInfo) where T : class, IController, new()
        {
            // The new() constraint lets a screen be built without the presenter.
            // InitializeController then binds it to a context made for that controller type and to
            // the entity it should show. DataRecord is read only after this call.
            var controller = new T();
            controller.InitializeController(UIContextFactory.ForController(file.Context(), typeof(T)), entityInfo);
            return controller;
        }

        [Fact]
        public void An_activity_entered_on_the_activity_screen_is_shown_again_after_reopening_and_is_refused_without_a_name()
        {
            using (var file = new OpenCompanyFile())
            {
                var activity = Screen<ActivityDetailController>(file, new EntityInfo(null, null, EditMode.New));
                activity.DataRecord.ActivityId = "CONSULT";
                // Only ActivityId is set, so the save must throw and the message must name the
                // missing name. The same screen is then completed and saved.
                var error = Assert.Throws<HuxleyUIValidationException>(() => activity.SaveChanges(new[] { activity.DataRecord }));
                Assert.Contains("needs a name", error.Message);
                activity.DataRecord.ActivityName = "Consulting";
                Assert.True(activity.SaveChanges(new[] { activity.DataRecord }).SaveSuccess);

                file.Reopen();

                // Single() also shows that the refused save stored nothing: after one failed save
                // and one successful save, exactly one activity exists.
                var stored = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<Activity>().Single();
                var reopened = Screen<ActivityDetailController>(file, new EntityInfo(null, stored.Id, EditMode.Edit));
                Assert.Equal("CONSULT", reopened.DataRecord.ActivityId);
                Assert.Equal("Consulting", reopened.DataRecord.ActivityName);
            }
        }

        [Fact]
        public void Activity_slips_are_numbered_in_turn_and_shown_again_after_reopening_and_are_refused_without_an_activity()
        {
            using (var file = new OpenCompanyFile())
            {
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // The card and the activity are written straight to the database, without screens,
                // so the slip has an activity to refer to.
                database.Table<Card>().Add(new Card { Id = 1, Type = CardType.Employee, CardID = "E1", Name = "Provider" });
                database.Table<Activity>().Add(new Activity { Id = 1, Identifier = "CONSULT", Name = "Consulting", Rate = 90 });
                database.Save();

                // A fresh slip with no activity set is refused before any valid slip is saved.
                var refused = Screen<ActivitySlipController>(file, new EntityInfo(null, null, EditMode.New, 1));
                var error = Assert.Throws<HuxleyUIValidationException>(() => refused.SaveChanges(new[] { refused.DataRecord }));
                Assert.Contains("needs an activity", error.Message);

                // Two slips are saved in turn, with 2 and then 3 units. The expected IDs 00000001
                // and 00000002 show three things: numbering starts at 1 in a file with no slips,
                // it rises by one per saved slip, and it is padded to eight digits. The refused
                // slip took no number.
                foreach (var units in new[] { 2m, 3m })
                {
                    var slip = Screen<ActivitySlipController>(file, new EntityInfo(null, null, EditMode.New, 1));
                    slip.DataRecord.BusinessObject.ActivityId = 1;
                    slip.DataRecord.BusinessObject.Date = DateTime.Today;
                    slip.DataRecord.UnitCount = units;
                    slip.DataRecord.Rate = 90;
                    Assert.True(slip.SaveChanges(new[] { slip.DataRecord }).SaveSuccess);
                }

                file.Reopen();

                // SlipID is a string, so ordering by it follows numeric order only because every
                // ID is padded to the same width.
                var slips = ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<ActivitySlip>().OrderBy(s => s.SlipID).ToList();
                Assert.Equal(new[] { "00000001", "00000002" }, slips.Select(s => s.SlipID));
                Assert.Equal(new[] { 2m, 3m }, slips.Select(s => s.UnitCount));
                var reopened = Screen<ActivitySlipController>(file, new EntityInfo(null, slips[1].Id, EditMode.Edit, 1));
                // The reopened screen shows the stored SlipID as its EventId.
                Assert.Equal("00000002", reopened.DataRecord.EventId);
                Assert.Equal(3m, reopened.DataRecord.UnitCount);
            }
        }
    }
}
