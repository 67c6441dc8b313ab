using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// A record's fields show what the record changes of itself as it tells of it (PropertyChanged): totals that follow
    /// the lines, an account's type that follows its sub-type, the kinds its controller lists by the record.
    /// </summary>
    public partial class GenericView
    {
        private bool _redrawPending;

        /// <summary>
        /// The changes the record tells of redraw the fields once the step that made them is done (never within it, where
        /// the record is half changed); the field being typed in keeps its text.
        /// </summary>
        private void RedrawOnChange(object record)
        {
            if (record is INotifyPropertyChanged notifying)
            {
                notifying.PropertyChanged += (sender, e) =>
                {
                    if (!_redrawPending && IsHandleCreated)
                    {
                        _redrawPending = true;
                        BeginInvoke((Action)Redraw);
                    }
                };
            }
        }

        private void Redraw()
        {
            _redrawPending = false;
            foreach (var field in Controls.OfType<Panel>().SelectMany(Descendants).Where(f => !(f is TextBoxBase && f.ContainsFocus)))
            {
                (field.Tag as Action)?.Invoke();
                foreach (Binding binding in field.DataBindings)
                {
                    // Only a value shown otherwise than the record holds it is read, as reading writes the value back.
                    var shown = TypeDescriptor.GetProperties(field)[binding.PropertyName].GetValue(field);
                    var held = TypeDescriptor.GetProperties(binding.DataSource)[binding.BindingMemberInfo.BindingField].GetValue(binding.DataSource);
                    if (!Equals(shown, held) && !Equals(shown as string, Convert.ToString(held)))
                    {
                        binding.ReadValue();
                    }
                }
            }
        }

        /// <summary>The kinds a field offers, listed anew only where they changed; the record's kind shown again among them.</summary>
        private void ListKindsOf(ComboBox values, Type type, string field = null)
        {
            var kinds = KindsOf(type, field);
            if (!kinds.SequenceEqual(values.Items.Cast<object>()))
            {
                values.Items.Clear();
                values.Items.AddRange(kinds);
                foreach (Binding binding in values.DataBindings)
                {
                    binding.ReadValue();
                }
            }
        }
    }
}
