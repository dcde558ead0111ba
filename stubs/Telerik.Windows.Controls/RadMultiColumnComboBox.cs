// Stand-in for the multi-column combo box of Telerik UI for WPF, which no registry here serves.
// It holds only what the program's files use, and is a plain WPF ComboBox inside a host
// control: it lists the items of its ItemsSourceProvider (one line per item, shown through
// DisplayMemberPath) and passes the selection members through to that ComboBox. The provider's
// columns are not drawn.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls
{
    /// <summary>How typing in the box finds an item. Search makes the box editable, so typed
    /// text picks the first item whose shown text starts with it.</summary>
    public enum AutoCompleteMode
    {
        None,
        Search
    }

    /// <summary>Raised after the selection of a RadMultiColumnComboBox has changed.</summary>
    public class SelectionChangeEventArgs : EventArgs
    {
    }

    public delegate void SelectionChangeEventHandler(object sender, SelectionChangeEventArgs e);

    public class RadMultiColumnComboBox : ContentControl
    {
        private readonly ComboBox comboBox = new ComboBox();
        private GridViewItemsSourceProvider itemsSourceProvider;
        private AutoCompleteMode autoCompleteMode = AutoCompleteMode.None;
        private double dropDownWidth = double.NaN;

        public RadMultiColumnComboBox()
        {
            Focusable = false;
            IsTabStop = false;
            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            VerticalContentAlignment = VerticalAlignment.Stretch;
            comboBox.SelectionChanged += OnInnerSelectionChanged;
            Content = comboBox;
        }

        public event SelectionChangeEventHandler SelectionChanged;

        /// <summary>Where the listed items come from. Setting a provider, or setting the
        /// provider's ItemsSource later, lists its items.</summary>
        public GridViewItemsSourceProvider ItemsSourceProvider
        {
            get { return itemsSourceProvider; }
            set
            {
                if (itemsSourceProvider != null)
                {
                    itemsSourceProvider.ItemsSourceChanged -= OnProviderItemsSourceChanged;
                }
                itemsSourceProvider = value;
                if (itemsSourceProvider != null)
                {
                    itemsSourceProvider.ItemsSourceChanged += OnProviderItemsSourceChanged;
                }
                comboBox.ItemsSource = itemsSourceProvider?.ItemsSource;
            }
        }

        public string DisplayMemberPath
        {
            get { return comboBox.DisplayMemberPath; }
            set { comboBox.DisplayMemberPath = value; }
        }

        public string SelectedValuePath
        {
            get { return comboBox.SelectedValuePath; }
            set { comboBox.SelectedValuePath = value; }
        }

        public object SelectedValue
        {
            get { return comboBox.SelectedValue; }
            set { comboBox.SelectedValue = value; }
        }

        public int SelectedIndex
        {
            get { return comboBox.SelectedIndex; }
            set { comboBox.SelectedIndex = value; }
        }

        public object SelectedItem
        {
            get { return comboBox.SelectedItem; }
            set { comboBox.SelectedItem = value; }
        }

        public AutoCompleteMode AutoCompleteMode
        {
            get { return autoCompleteMode; }
            set
            {
                autoCompleteMode = value;
                comboBox.IsEditable = value == AutoCompleteMode.Search;
            }
        }

        /// <summary>The least width of the drop-down list; NaN leaves it as wide as the box.</summary>
        public double DropDownWidth
        {
            get { return dropDownWidth; }
            set
            {
                dropDownWidth = value;
                Style itemStyle = null;
                if (!double.IsNaN(value))
                {
                    itemStyle = new Style(typeof(ComboBoxItem));
                    itemStyle.Setters.Add(new Setter(MinWidthProperty, value));
                }
                comboBox.ItemContainerStyle = itemStyle;
            }
        }

        /// <summary>Moves the keyboard focus into the box.</summary>
        public new bool Focus()
        {
            return comboBox.Focus();
        }

        private void OnProviderItemsSourceChanged(object sender, EventArgs e)
        {
            comboBox.ItemsSource = itemsSourceProvider.ItemsSource;
        }

        private void OnInnerSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The inner box's routed event stops here, so selectors around this control do not
            // take it for their own.
            e.Handled = true;
            SelectionChanged?.Invoke(this, new SelectionChangeEventArgs());
        }
    }
}
