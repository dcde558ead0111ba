// Stand-in for the grid items source provider and data column of Telerik UI for WPF, which no
// registry here serves. It holds only what the program's files use: the provider carries the
// items a RadMultiColumnComboBox lists and the columns the XAML declares; the columns are kept
// but not drawn.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows.Data;

namespace Telerik.Windows.Controls
{
    public class GridViewItemsSourceProvider
    {
        private IEnumerable itemsSource;

        /// <summary>The items to list. The combo box that holds this provider shows them as soon
        /// as they are set.</summary>
        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                itemsSource = value;
                ItemsSourceChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public Collection<GridViewDataColumn> Columns { get; } = new Collection<GridViewDataColumn>();

        public bool AutoGenerateColumns { get; set; } = true;

        internal event EventHandler ItemsSourceChanged;
    }

    public class GridViewDataColumn
    {
        public BindingBase DataMemberBinding { get; set; }

        public object Header { get; set; }
    }
}
