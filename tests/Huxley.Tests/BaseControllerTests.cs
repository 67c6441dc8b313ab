/*
 * A small note entity, with its store service, screen wrapper and controller, runs the base
 * root-entity controller end to end against a company file written to a fresh temporary folder for
 * each test. Every test builds its controllers through Open, which initialises them with the one
 * shared context and an EntityInfo that picks new, edit or empty mode. Saves and deletes go
 * through the controller and are checked through a service made from the same context, or by
 * opening the file again. NoteService supplies the error and the warning the save and delete tests
 * expect, and NoteController records its initialisation hooks in Hooks so their order and state
 * can be asserted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using Xunit;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using ValidationResult = VALNEVIK.Huxley.API.Core.Validation.ValidationResult;

namespace Huxley.Tests
{
    public interface INote : IAggregateRoot
    {
        string Text { get; set; }
    }

    public class Note : INote
    {
        public int Id { get; set; }
        /// <summary>
        /// A note counts as new while its Id is 0, the default for a note built without one.
        /// </summary>
        public bool IsNew => Id == 0;
        public string Text { get; set; }
    }

    public interface INoteService : IBusinessObjectService<INote>
    {
    }

    /// <summary>A note needs a text; a note marked "keep" warns before it is deleted.</summary>
    public class NoteService : StoreService<INote, Note>, INoteService
    {
        public NoteService(CompanyFileDatabase database) : base(database)
        {
        }

        /// <summary>
        /// Yields one error against Text when it is null or empty and nothing otherwise, so "first"
        /// passes while "" gives the error the failing-save test looks for.
        /// </summary>
        protected override IEnumerable<IValidationResult> Validate(INote item)
        {
            if (string.IsNullOrEmpty(item.Text))
            {
                yield return new ValidationResult(Severity.Error, nameof(INote.Text), "A note needs a text.");
            }
        }

        /// <summary>
        /// Only the exact text "keep" yields anything, and as a warning rather than an error, so
        /// the delete goes on to ask whether to proceed; "Keep" or any other text yields nothing.
        /// </summary>
        protected override IEnumerable<IValidationResult> ValidateDelete(INote item)
        {
            if (item.Text == "keep")
            {
                yield return new ValidationResult(Severity.Warning, nameof(INote.Text), "This note is kept.");
            }
        }
    }

    public class UINote : UIEntity<INote>
    {
        public UINote()
        {
        }

        public UINote(INote note) : base(note)
        {
        }

        /// <summary>
        /// Reads and writes go straight to the wrapped note, so the note that is saved is the one
        /// this setter changed; the change is announced only after the note holds the new text.
        /// </summary>
        public string Text
        {
            get { return BusinessObject.Text; }
            set
            {
                BusinessObject.Text = value;
                OnPropertyChanged(nameof(Text));
            }
        }
    }

    public class NoteController : BaseControllerRootEntity<INoteService, INote, UINote>
    {
        /// <summary>
        /// Filled in the order the initialisation hooks run; the first test expects exactly two
        /// entries.
        /// </summary>
        public List<string> Hooks { get; } = new List<string>();

        /// <summary>
        /// Records whether the controller already counts as initialised and whether EntInfo is
        /// still null; the expected "initializing:False:True" shows this hook runs before either is
        /// set.
        /// </summary>
        protected override void OnInitializingController() => Hooks.Add("initializing:" + IsInitialised + ":" + (EntInfo == null));

        protected override void OnAfterInitializedController()
        {
            // The base step runs before the entry is added, and the expected trace has
            // IsInitialised already true at this point.
            base.OnAfterInitializedController();
            Hooks.Add("after:" + IsInitialised);
        }

        /// <summary>
        /// The list is every stored note, which is why DataList holds two after a second save and
        /// ResetData.
        /// </summary>
        protected override IEnumerable<INote> GetDataObjectList() => ObjectService.GetAllItems();

        /// <summary>
        /// Lets the tests pass actions, including ones that throw, through the protected default
        /// handler path.
        /// </summary>
        public bool Perform(Func<bool> action) => PerformActionWithDefaultExceptionHandler(action);
    }

    public class BaseControllerTests : IDisposable
    {
        /// <summary>
        /// A unique folder per test class instance; xUnit makes a new instance for each test, so no
        /// two tests share a file.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "huxley-tests-" + Guid.NewGuid().ToString("N"));
        private readonly UIContext _context;

        public BaseControllerTests()
        {
            // Every controller and service in a test shares this context, and so the same
            // Notes.json.
            _context = new UIContext(CompanyFileDatabase.Create(Path.Combine(_folder, "Notes.json")), null);
        }

        public void Dispose()
        {
            // The recursive delete removes Notes.json along with the folder.
            Directory.Delete(_folder, true);
        }

        private NoteController Open(EntityInfo info)
        {
            var controller = new NoteController();
            controller.InitializeController(_context, info);
            return controller;
        }

        [Fact]
        public void Initialisation_runs_its_hooks_in_order_and_refuses_a_null_context()
        {
            var refused = new NoteController();
            // A null context is refused before any hook runs, which is why Hooks stays empty.
            var error = Assert.Throws<HuxleyUIException>(() => refused.InitializeController(null, EntityInfo.Empty));
            Assert.Equal(UIExceptionCode.UIContextIsNull, error.Code);
            Assert.Empty(refused.Hooks);

            var controller = Open(EntityInfo.Empty);
            Assert.Equal(new[] { "initializing:False:True", "after:True" }, controller.Hooks);
            Assert.Same(_context, controller.Context);
        }

        [Fact]
        public void A_new_record_is_saved_then_loaded_in_edit_mode_and_reset_reloads_the_list()
        {
            var adding = Open(new EntityInfo(null, null, EditMode.New));
            adding.DataRecord.Text = "first";
            Assert.True(adding.TrackedPropertiesHaveChanged);
            // SaveChanges takes a sequence of records; here it is only the one new note.
            adding.SaveChanges(new[] { adding.DataRecord });

            // Single also proves that the save wrote exactly one note.
            var stored = _context.CreateService<INoteService>().GetAllItems().Single();
            var editing = Open(new EntityInfo(null, stored.Id, EditMode.Edit));
            Assert.Equal("first", editing.DataRecord.Text);
            Assert.Single(editing.DataList);

            // Injecting a freshly wrapped note lets the same adding controller add a second
            // record.
            adding.InvokeInjectDataRecord(new UINote(new Note { Text = "second" }));
            adding.SaveChanges(new[] { adding.DataRecord });
            // The editing controller loaded its list with one note when it opened; ResetData
            // reloads it through GetDataObjectList and so sees both.
            editing.ResetData();
            Assert.Equal(2, editing.DataList.Count);

            // A second context over the same file shows that both notes reached the disk, in the
            // order they were added.
            var reopened = new UIContext(CompanyFileDatabase.Open(Path.Combine(_folder, "Notes.json")), null);
            Assert.Equal(new[] { "first", "second" }, reopened.CreateService<INoteService>().GetAllItems().Select(n => n.Text));
        }

        [Fact]
        public void A_record_that_fails_validation_is_not_saved()
        {
            var controller = Open(new EntityInfo(null, null, EditMode.New));
            controller.DataRecord.Text = "";
            // The first attempt has no listener; the second attaches one to ActionValidationResult
            // to capture the Text error, and both throw.
            Assert.Throws<HuxleyUIValidationException>(() => controller.SaveChanges(new[] { controller.DataRecord }));

            var heard = new List<IUIValidationResult>();
            controller.ActionValidationResult += heard.Add;
            Assert.Throws<HuxleyUIValidationException>(() => controller.SaveChanges(new[] { controller.DataRecord }));
            Assert.Contains(heard, r => r.Severity == Severity.Error && r.PropertyName == nameof(INote.Text));
            // Neither failed attempt left a note behind.
            Assert.Empty(_context.CreateService<INoteService>().GetAllItems());
        }

        [Fact]
        public void A_delete_that_warns_is_cancelled_when_the_user_declines()
        {
            var service = _context.CreateService<INoteService>();
            var kept = service.InsertItem(new Note { Text = "keep" });
            var controller = Open(new EntityInfo(null, kept.Id, EditMode.Edit));
            // Declining the warning from ValidateDelete makes the delete throw
            // DeleteCancelledByUser and leaves the note stored.
            controller.OnDeleteWarningsNotification += args => args.Proceed = false;

            var error = Assert.Throws<HuxleyUIException>(() => controller.DeleteItem(controller.DataRecord));
            Assert.Equal(UIExceptionCode.DeleteCancelledByUser, error.Code);
            Assert.NotNull(service.GetItemById(kept.Id));

            // Both handlers are now attached; a multicast delegate runs them in the order they
            // were added, so this one sets Proceed last and the delete goes ahead.
            controller.OnDeleteWarningsNotification += args => args.Proceed = true;
            controller.DeleteItem(controller.DataRecord);
            Assert.Null(service.GetItemById(kept.Id));
        }

        [Fact]
        public void The_default_exception_handler_swallows_only_what_it_handles()
        {
            var controller = Open(EntityInfo.Empty);
            // The handler answers whether it dealt with the exception.
            controller.DefaultExceptionHandler = e => e is InvalidOperationException;

            // A handled exception makes Perform return false instead of throwing, an unhandled one
            // comes back out, and an action that succeeds has its own result passed through.
            Assert.False(controller.Perform(() => throw new InvalidOperationException()));
            Assert.Throws<ArgumentException>(() => controller.Perform(() => throw new ArgumentException()));
            Assert.True(controller.Perform(() => true));
        }
    }
}
