/*
 * Extends the WPF DataGrid with a Sorted event. The event fires after the base sorting step and
 * carries the sorted column, wrapped in the generic ValueEventArgs.
 */
using System;
using System.Windows.Controls;

namespace Visio
{
    public class MyDataGrid : DataGrid
    {
        public event EventHandler<ValueEventArgs<DataGridColumn>> Sorted;

        protected override void OnSorting(DataGridSortingEventArgs eventArgs)
        {
            // Calling base first lets the default sort run before subscribers hear of it.
            base.OnSorting(eventArgs);
            if (Sorted == null) return;
            var c = eventArgs.Column;
            Sorted(this, new ValueEventArgs<DataGridColumn>(c));
        }
    }

    public class ValueEventArgs<T> : EventArgs
    {
        public ValueEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; set; }
    }
}
