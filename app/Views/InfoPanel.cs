using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// A screen whose controller offers values rather than a record: its own values (text, ticks,
    /// numbers; those it lets be set are edited in place), its lists, and what it answers or does
    /// with the values the user gives (a button each, its answer shown beside it). Where the
    /// screen's job is to open other screens, a button opens each.
    /// </summary>
    public class InfoPanel : Panel
    {
        /// <summary>The screens each screen opens, on the parameters it holds, where it says to.</summary>
        private static readonly Dictionary<Type, Func<IController, IEnumerable<(UIViewType View, EntityInfo Info)>>> Opens = new Dictionary<Type, Func<IController, IEnumerable<(UIViewType, EntityInfo)>>>
        {
            { typeof(UI.Controllers.EasySetupAssistants.EasySetupAssistantsCentreController), c => EasySetup((UI.Controllers.EasySetupAssistants.EasySetupAssistantsCentreController)c) },
            { typeof(UI.Controllers.Users.RemindAssignUserRolesController), c => new[] { (UIViewType.UserAccess, new EntityInfo(null, null, EditMode.Edit, ((UI.Controllers.Users.RemindAssignUserRolesController)c).SerialNumber, ((UI.Controllers.Users.RemindAssignUserRolesController)c).DataFileGuid, ((UI.Controllers.Users.RemindAssignUserRolesController)c).IsSyncFile)) } },
        };

        public InfoPanel(IController controller, IMessageBoxAlert alert)
        {
            Dock = DockStyle.Fill;
            AutoScroll = true;
            var fields = new TableLayoutPanel { Dock = DockStyle.Top, ColumnCount = 2, AutoSize = true };
            var type = controller.GetType();
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(p => p.GetIndexParameters().Length == 0 && p.GetGetMethod() != null))
            {
                var value = Read(() => property.GetValue(controller));
                if (IsPlain(property.PropertyType))
                {
                    fields.Controls.Add(new Label { Text = SplitWords(property.Name), AutoSize = true });
                    fields.Controls.Add(Field(property.PropertyType, value, property.GetSetMethod() == null ? null : (Action<object>)(v => ScreenPanels.Perform(alert, Text, () => property.SetValue(controller, v)))));
                }
                else if (value is IList list)
                {
                    fields.Controls.Add(new Label { Text = SplitWords(property.Name), AutoSize = true });
                    fields.Controls.Add(new DataGridView { Name = property.Name, DataSource = list, Width = 400, Height = 160, AllowUserToAddRows = false });
                    foreach (var save in type.GetMethods().Where(m => m.DeclaringType == type && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(list)))
                    {
                        // What the user changed in the list is kept by the controller's way of keeping such a list.
                        ScreenPanels.AddButton(fields, SplitWords(save.Name), () => ScreenPanels.Perform(alert, Text, () => save.Invoke(controller, new object[] { list })));
                        fields.Controls.Add(new Label());
                    }
                }
            }
            foreach (var method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Where(m => !m.IsSpecialName && (m.ReturnType != typeof(void) || m.GetParameters().Length > 0) && (m.ReturnType == typeof(void) || IsPlain(m.ReturnType)) && m.GetParameters().All(p => IsPlain(p.ParameterType)) && !ScreenPanels.IsNoButton(controller, m)))
            {
                if (IsRead(method))
                {
                    // A value the controller reads for the screen (the in tray's e-mail address) is shown as the screen opens.
                    fields.Controls.Add(new Label { Text = SplitWords(method.Name.Substring(3)), AutoSize = true });
                    fields.Controls.Add(Field(method.ReturnType, Read(() => method.Invoke(controller, null)), null));
                    continue;
                }
                AddMethod(fields, controller, method, alert);
            }
            if (Opens.TryGetValue(type, out var opens))
            {
                foreach (var open in opens(controller))
                {
                    ScreenPanels.AddButton(fields, SplitWords(open.View.ToString()), () => controller.Context.Presenter.ShowUIView(open.View, open.Info));
                    fields.Controls.Add(new Label());
                }
            }
            Controls.Add(fields);
        }

        /// <summary>The assistants of the setup centre, the purchases and payroll ones where the product has them.</summary>
        private static IEnumerable<(UIViewType, EntityInfo)> EasySetup(UI.Controllers.EasySetupAssistants.EasySetupAssistantsCentreController centre)
        {
            var views = new List<UIViewType> { UIViewType.ESACustomise, UIViewType.ESAAccounts, UIViewType.ESAPreferences, UIViewType.ESALinkedAccounts, UIViewType.ESABaseCreditTerm, UIViewType.ESASalesHistoricalSales };
            if (centre.ShowPurchase)
            {
                views.Add(UIViewType.ESAPurchase);
            }
            if (centre.ShowPayroll)
            {
                views.Add(UIViewType.ESAPayrolls);
            }
            return views.Select(v => (v, EntityInfo.Empty));
        }

        /// <summary>A field for each value the method takes, and a button that calls it and shows what it answers.</summary>
        private static void AddMethod(TableLayoutPanel fields, IController controller, MethodInfo method, IMessageBoxAlert alert)
        {
            var inputs = method.GetParameters().Select(p =>
            {
                object value = p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : string.Empty;
                var field = Field(p.ParameterType, value, v => value = v);
                field.Name = p.Name;
                return (Field: field, Value: (Func<object>)(() => value), Name: p.Name);
            }).ToList();
            foreach (var input in inputs)
            {
                fields.Controls.Add(new Label { Text = SplitWords(char.ToUpper(input.Name[0]) + input.Name.Substring(1)), AutoSize = true });
                fields.Controls.Add(input.Field);
            }
            var answer = new Label { AutoSize = true, Name = method.Name + "Answer" };
            ScreenPanels.AddButton(fields, SplitWords(char.ToUpper(method.Name[0]) + method.Name.Substring(1)), () => ScreenPanels.Perform(alert, method.Name, () =>
                answer.Text = Convert.ToString(method.Invoke(controller, inputs.Select(i => i.Value()).ToArray()))));
            fields.Controls.Add(answer);
        }

        /// <summary>A method that reads a value, taking nothing: its name begins with Get.</summary>
        private static bool IsRead(MethodInfo method)
        {
            return method.Name.StartsWith("Get") && method.GetParameters().Length == 0 && method.ReturnType != typeof(void);
        }

        private static Control Field(Type type, object value, Action<object> set)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(bool))
            {
                var check = new CheckBox { Checked = value as bool? ?? false, Enabled = set != null };
                check.CheckedChanged += (s, e) => set?.Invoke(check.Checked);
                return check;
            }
            var text = new TextBox { Width = 300, Text = Convert.ToString(value), ReadOnly = set == null };
            text.TextChanged += (s, e) => set?.Invoke(type == typeof(string) ? text.Text : Read(() => Convert.ChangeType(text.Text, type)));
            return text;
        }

        private static bool IsPlain(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type == typeof(string) || type == typeof(bool) || type == typeof(decimal) || type == typeof(Guid) || (type.IsPrimitive && type != typeof(IntPtr)) || type.IsEnum;
        }

        /// <summary>A value the controller cannot give yet (its screen opened without what it needs) shows as none.</summary>
        private static object Read(Func<object> read)
        {
            try
            {
                return read();
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string SplitWords(string name)
        {
            return Regex.Replace(name, "(?<=[a-z])(?=[A-Z])", " ");
        }
    }
}
