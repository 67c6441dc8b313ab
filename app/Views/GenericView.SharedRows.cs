/*
 * Wraps a binding list whose rows may be of several runtime types so that a grid binding to it
 * gets one set of columns that fits every row. Of decides whether to wrap. GetItemProperties
 * builds the columns from the types actually present. Every other member passes straight through
 * to the wrapped list, so edits, sorting and change events act on the list itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace VALNEVIK.Huxley.App.Views
{
    public partial class GenericView
    {
        /// <summary>
        /// A binding list whose item type is an interface or base class, so its rows may be of several types (the readiness check's
        /// employer, employee and payroll category rows; an employee's pay's wage, tax and entitlement lines): rows of one type show as that type's; rows of several show the properties
        /// their types share, the item type's first, each read on the row's own type. All else is the list's own.
        /// </summary>
        private sealed class SharedRows : IBindingList, ITypedList
        {
            private readonly IBindingList _rows;
            private readonly Type _itemType;

            private SharedRows(IBindingList rows, Type itemType)
            {
                _rows = rows;
                _itemType = itemType;
            }

            public static IList Of(IList list)
            {
                // Takes the argument of the first IList<T> the list's type implements. For a
                // BindingList<IPayLine>, that is IPayLine. A list with no generic IList<T> gives
                // null here and is returned unwrapped.
                var itemType = list.GetType().GetInterfaces().Concat(new[] { list.GetType() }).Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>)).Select(i => i.GetGenericArguments()[0]).FirstOrDefault();
                // Wraps only when the list supports binding and the item type is an interface or
                // abstract, or when some non-null row is of another type. A list whose rows are
                // all exactly its item type comes back as it was.
                return list is IBindingList rows && itemType != null && (itemType.IsInterface || itemType.IsAbstract || rows.Cast<object>().Any(r => r != null && r.GetType() != itemType)) ? new SharedRows(rows, itemType) : list;
            }

            /// <summary>The list shown.</summary>
            public IList Rows => _rows;

            /// <summary>
            /// An empty name, whatever accessors are passed.
            /// </summary>
            public string GetListName(PropertyDescriptor[] listAccessors) => "";

            public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
            {
                // The distinct runtime types of the rows now in the list, with nulls ignored, so
                // the columns follow the contents at the moment the grid asks.
                var types = _rows.Cast<object>().Where(r => r != null).Select(r => r.GetType()).Distinct().ToList();
                // With no rows, or rows of only one type, the columns are those ListBindingHelper
                // gives for the wrapped list itself.
                if (types.Count < 2)
                {
                    return ListBindingHelper.GetListItemProperties(_rows);
                }
                // GetProperties on an interface leaves out the properties of the interfaces it
                // extends, so those are added here. The first row type's properties come last, so
                // the item type's properties take the lead in column order.
                var named = (_itemType.IsInterface ? new[] { _itemType }.Concat(_itemType.GetInterfaces()) : new[] { _itemType }).SelectMany(t => t.GetProperties()).Concat(types[0].GetProperties());
                // Keeps a property only if every row type has a public, non-indexed property of
                // that name and type. GroupBy keeps the first of each name, so the item type's
                // property wins over the row type's. For rows of A (Name, Amount) and B (Name,
                // Amount, Rate) under an interface with Name, the columns are Name, then Amount.
                var shared = named.Where(p => p.GetIndexParameters().Length == 0 && types.All(t => t.GetProperties().Any(o => o.Name == p.Name && o.PropertyType == p.PropertyType))).GroupBy(p => p.Name).Select(g => g.First());
                // A column counts as writable only if every row type's first property of that name
                // has a public setter. One read-only type makes the column read-only for all rows.
                return new PropertyDescriptorCollection(shared.Select(p => (PropertyDescriptor)new SharedProperty(p, types.All(t => t.GetProperties().First(o => o.Name == p.Name).GetSetMethod() != null))).ToArray());
            }

            public object this[int index] { get => _rows[index]; set => _rows[index] = value; }

            public bool AllowEdit => _rows.AllowEdit;

            public bool AllowNew => _rows.AllowNew;

            public bool AllowRemove => _rows.AllowRemove;

            public bool IsSorted => _rows.IsSorted;

            public ListSortDirection SortDirection => _rows.SortDirection;

            public PropertyDescriptor SortProperty => _rows.SortProperty;

            public bool SupportsChangeNotification => _rows.SupportsChangeNotification;

            public bool SupportsSearching => _rows.SupportsSearching;

            public bool SupportsSorting => _rows.SupportsSorting;

            public bool IsFixedSize => _rows.IsFixedSize;

            public bool IsReadOnly => _rows.IsReadOnly;

            public int Count => _rows.Count;

            public bool IsSynchronized => _rows.IsSynchronized;

            public object SyncRoot => _rows.SyncRoot;

            public event ListChangedEventHandler ListChanged
            {
                // Handlers are attached to the wrapped list itself, so it raises the events and is
                // their sender.
                add { _rows.ListChanged += value; }
                remove { _rows.ListChanged -= value; }
            }

            public void AddIndex(PropertyDescriptor property) => _rows.AddIndex(property);

            public object AddNew() => _rows.AddNew();

            public void ApplySort(PropertyDescriptor property, ListSortDirection direction) => _rows.ApplySort(property, direction);

            public int Find(PropertyDescriptor property, object key) => _rows.Find(property, key);

            public void RemoveIndex(PropertyDescriptor property) => _rows.RemoveIndex(property);

            public void RemoveSort() => _rows.RemoveSort();

            public int Add(object value) => _rows.Add(value);

            public void Clear() => _rows.Clear();

            public bool Contains(object value) => _rows.Contains(value);

            public int IndexOf(object value) => _rows.IndexOf(value);

            public void Insert(int index, object value) => _rows.Insert(index, value);

            public void Remove(object value) => _rows.Remove(value);

            public void RemoveAt(int index) => _rows.RemoveAt(index);

            public void CopyTo(Array array, int index) => _rows.CopyTo(array, index);

            public IEnumerator GetEnumerator() => _rows.GetEnumerator();
        }
    }
}
