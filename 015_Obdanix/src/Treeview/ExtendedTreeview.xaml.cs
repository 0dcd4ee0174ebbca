/*
 * A TreeView whose rows are ExtendedTreeviewItem grids, laid out from one of the column sets
 * selected through currentColumns. Rows build their cell controls and forward each control's
 * events to the public raise methods here, which pass them on to the caller's On... events, so the
 * caller fills and reacts to the cells. The tree also snapshots and restores which named rows are
 * expanded, and moves between sibling rows. A hidden placeholder button serves as an insert
 * target: a right-click computes an InsertPosition from the row under the mouse and positions the
 * button, and clicking the button raises OnInsertButtonClick for that position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using Obdanix.SDK;
namespace Obdanix.Treeview
{
    /// <summary>
    /// Interaction logic for ExtendedTreeview.xaml
    /// </summary>
    /// 
    public partial class ExtendedTreeview : TreeView
    {
        /// <summary>
        /// Apart from OnExpand, every event here carries the row, the cell's control, the row's
        /// ItemName and the cell's column index, and is raised through the matching public method
        /// further down.
        /// </summary>
        public delegate void InitTextBlockHandler(ExtendedTreeviewItem sender, TextBlock aText, string aItemName, int aColumnIndex);
        public event InitTextBlockHandler OnInitTextBlock;
        public delegate void InitTextBoxHandler(ExtendedTreeviewItem sender, TextBox aEdit, string aItemName, int aColumnIndex);
        public event InitTextBoxHandler OnInitTextBox;
        public delegate void InitComboBoxHandler(ExtendedTreeviewItem sender, ComboBox aCombo, string aItemName, int aColumnIndex);
        public event InitComboBoxHandler OnInitComboBox;
        public delegate void InitButtonHandler(ExtendedTreeviewItem sender, Button aButton, string aItemName, int aColumnIndex);
        public event InitButtonHandler OnInitButton;
        public delegate void InitCheckBoxHandler(ExtendedTreeviewItem sender, CheckBox aCheckBox, string aItemName, int aColumnIndex);
        public event InitCheckBoxHandler OnInitCheckBox;
        public delegate void InitImageHandler(ExtendedTreeviewItem sender, Image aImage, string aItemName, int aColumnIndex);
        public event InitImageHandler OnInitImage;

        public delegate void TextBoxChangedHandler(ExtendedTreeviewItem sender, TextBox aEdit, string aItemName, int aColumnIndex);
        public event TextBoxChangedHandler OnTextBoxChanged;
        public delegate void ComboBoxChangedHandler(ExtendedTreeviewItem sender, ComboBox aCombo, string aItemName, int aColumnIndex);
        public event ComboBoxChangedHandler OnComboBoxChanged;
        public delegate void ButtonClickHandler(ExtendedTreeviewItem sender, Button aButton, string aItemName, int aColumnIndex);
        public event ButtonClickHandler OnButtonClick;
        public delegate void CheckBoxCheckHandler(ExtendedTreeviewItem sender, CheckBox aCheckBox, string aItemName, int aColumnIndex);
        public event CheckBoxCheckHandler OnCheckBoxCheck;
        public delegate void ExpandHandler(ExtendedTreeviewItem sender, string aItemName);
        public event ExpandHandler OnExpand;
        public delegate void InsertButtonClickHandler(ExtendedTreeviewItem sender, Button aButton, string aItemName, int aColumnIndex);
        public event InsertButtonClickHandler OnInsertButtonClick;
        public delegate void DoubleClickTextBlockHandler(ExtendedTreeviewItem sender, TextBlock aText, string aItemName, int aColumnIndex);
        public event DoubleClickTextBlockHandler OnDoubleClickTextBlock;

        /// <summary>
        /// Columns returns the set that currentColumns.GetColumns resolves, and each row reads it
        /// once, in its constructor, to build its grid.
        /// </summary>
        public List<TreeviewColumn> Columns1;
        public List<TreeviewColumn> Columns2;
        public List<TreeviewColumn> Columns3;
        public List<TreeviewColumn> Columns4;
        public List<TreeviewColumn> Columns5;
        public List<TreeviewColumn> Columns6;
        public List<TreeviewColumn> Columns7;
        public List<TreeviewColumn> Columns8;
        public List<TreeviewColumn> Columns9;
        public List<TreeviewColumn> Columns10;
        public ColumnsIndex currentColumns;
        public List<TreeviewColumn> Columns { get { return currentColumns.GetColumns(this); } }

        /// <summary>
        /// Names of rows found expanded by the last MemorizeExpands; only the keys matter, since
        /// every stored value is true.
        /// </summary>
        Dictionary<string, bool> m_ExpandSnapshot = new Dictionary<string, bool>();
        double m_MouseY0;
        bool dragging = false;
        /// <summary>
        /// Shared insert placeholder; it becomes an item of the tree only when the first
        /// placeholder is shown, and is then kept and toggled between Visible and Hidden.
        /// </summary>
        Button DummyButton;
        /// <summary>
        /// Placeholder position used by both the right-click and click handlers; the right-click
        /// handler assigns it.
        /// </summary>
        InsertPosition candidate;
        bool m_Busy = false;
        bool m_virtualized = false;

        public ExtendedTreeview()
        {
            InitializeComponent();
            // Must run before any row is created, because rows size their grid from Columns.
            InitColumns();
            DummyButton = new Button();
            DummyButton.Visibility = Visibility.Hidden;
            DummyButton.Click += OnDummyButtonClick;
            // Previewed, so the tree sees a right-button release before the rows under the mouse
            // do.
            this.PreviewMouseRightButtonUp += OnTreePreviewMouseRightButtonUp;
        }

        /// <summary>
        /// Turning on sets item-based scrolling and container recycling and applies the template at
        /// once; turning off disables virtualizing, also when grouping, and resets the gradient
        /// background to null.
        /// </summary>
        public void ForceVirtualization(bool aValue)
        {
            m_virtualized = aValue;
            if (aValue)
            {
                VirtualizingPanel.SetIsVirtualizing(this, true);
                VirtualizingPanel.SetScrollUnit(this, ScrollUnit.Item);
                VirtualizingPanel.SetVirtualizationMode(this, VirtualizationMode.Recycling);
                this.ApplyTemplate();
                this.Background = new LinearGradientBrush(Color.FromArgb(120, 201, 233, 252), Colors.White, 90);
            }
            else
            {
                VirtualizingPanel.SetIsVirtualizing(this, false);
                VirtualizingPanel.SetIsVirtualizingWhenGrouping(this, false);
                this.Background = null;
            }
        }

        /// <summary>
        /// Resets every column set to its first column alone, which the callers widen and follow
        /// with their own columns, and selects set 1. Columns10 is not recreated, so it keeps any
        /// earlier list or stays null.
        /// </summary>
        public void InitColumns()
        {
            Columns1 = new List<TreeviewColumn>();
            Columns2 = new List<TreeviewColumn>();
            Columns3 = new List<TreeviewColumn>();
            Columns4 = new List<TreeviewColumn>();
            Columns5 = new List<TreeviewColumn>();
            Columns6 = new List<TreeviewColumn>();
            Columns7 = new List<TreeviewColumn>();
            Columns8 = new List<TreeviewColumn>();
            Columns9 = new List<TreeviewColumn>();

            foreach (List<TreeviewColumn> columns in new[] { Columns1, Columns2, Columns3, Columns4, Columns5, Columns6, Columns7, Columns8, Columns9 })
                columns.Add(new TreeviewColumn("", 200));

            currentColumns = ColumnsIndex.C1;
        }

        public void Clear()
        {
            // Columns are reset before the rows are removed; rows created afterwards size their
            // grids from the reset set, which holds one 200-wide column until the caller adds
            // more.
            InitColumns();
            Items.Clear();
        }

        /// <summary>
        /// Each raise method checks for a subscriber and passes its arguments through unchanged, so
        /// a cell event with no handler does nothing.
        /// </summary>
        public void InitTextBlock(ExtendedTreeviewItem sender, TextBlock aText, string aItemName, int aColumnIndex) { if (OnInitTextBlock != null) OnInitTextBlock(sender, aText, aItemName, aColumnIndex); }
        public void InitTextBox(ExtendedTreeviewItem sender, TextBox aEdit, string aItemName, int aColumnIndex) { if (OnInitTextBox != null) OnInitTextBox(sender, aEdit, aItemName, aColumnIndex); }
        public void InitComboBox(ExtendedTreeviewItem sender, ComboBox aCombo, string aItemName, int aColumnIndex) { if (OnInitComboBox != null) OnInitComboBox(sender, aCombo, aItemName, aColumnIndex); }
        public void InitButton(ExtendedTreeviewItem sender, Button aButton, string aItemName, int aColumnIndex) { if (OnInitButton != null) OnInitButton(sender, aButton, aItemName, aColumnIndex); }
        public void InitCheckBox(ExtendedTreeviewItem sender, CheckBox aCheckBox, string aItemName, int aColumnIndex) { if (OnInitCheckBox != null) OnInitCheckBox(sender, aCheckBox, aItemName, aColumnIndex); }
        public void InitImage(ExtendedTreeviewItem sender, Image aImage, string aItemName, int aColumnIndex) { if (OnInitImage != null) OnInitImage(sender, aImage, aItemName, aColumnIndex); }
        public void TextBoxChanged(ExtendedTreeviewItem sender, TextBox aEdit, string aItemName, int aColumnIndex) { if (OnTextBoxChanged != null) OnTextBoxChanged(sender, aEdit, aItemName, aColumnIndex); }
        public void ComboBoxChanged(ExtendedTreeviewItem sender, ComboBox aCombo, string aItemName, int aColumnIndex) { if (OnComboBoxChanged != null) OnComboBoxChanged(sender, aCombo, aItemName, aColumnIndex); }
        public void ButtonClick(ExtendedTreeviewItem sender, Button aButton, string aItemName, int aColumnIndex) { if (OnButtonClick != null) OnButtonClick(sender, aButton, aItemName, aColumnIndex); }
        public void CheckBoxCheck(ExtendedTreeviewItem sender, CheckBox aCheckBox, string aItemName, int aColumnIndex) { if (OnCheckBoxCheck != null) OnCheckBoxCheck(sender, aCheckBox, aItemName, aColumnIndex); }
        public void DoubleClickTextBlock(ExtendedTreeviewItem sender, TextBlock aText, string aItemName, int aColumnIndex) { if (OnDoubleClickTextBlock != null) OnDoubleClickTextBlock(sender, aText, aItemName, aColumnIndex); }
        public void ExpandItem(ExtendedTreeviewItem sender, string aItemName) { if (OnExpand != null) OnExpand(sender, aItemName); }
        public void InsertButtonClick(ExtendedTreeviewItem sender, Button aButton, string aItemName, int aColumnIndex) { if (OnInsertButtonClick != null) OnInsertButtonClick(sender, aButton, aItemName, aColumnIndex); }
        /// <summary>
        /// Acts on the Insert key only. From a Button cell it raises OnInsertButtonClick with that
        /// button, and from a TextBox with a null button, in both cases with column index 2
        /// whatever the cell's column, and marks the key handled. Other keys, other controls, and
        /// Insert with no subscriber pass through.
        /// </summary>
        public void KeyDown2(ExtendedTreeviewItem sender, FrameworkElement aControl, KeyEventArgs e)
        {
            if (e.Key == Key.Insert)
            {
                if (OnInsertButtonClick != null)
                {
                    if (aControl is Button)
                    {
                        OnInsertButtonClick(sender, ((Button)aControl), GetItemName(sender), 2);
                        e.Handled = true;
                    }
                    else
                        if (aControl is TextBox)
                    {
                        OnInsertButtonClick(sender, null, GetItemName(sender), 2);
                        e.Handled = true;
                    }
                }
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Returns the siblings of the selected row rather than the whole tree. These are the
        /// top-level rows when the selection sits directly in the tree, otherwise the children of
        /// its parent row, and an empty list when nothing is selected. Items of other types, such
        /// as the placeholder button, are left out.
        /// </summary>
        public List<ExtendedTreeviewItem> GetAllItems()
        {
            List<ExtendedTreeviewItem> items = new List<ExtendedTreeviewItem>();
            ExtendedTreeviewItem currentSelectedItem = SelectedItem as ExtendedTreeviewItem;

            if (ReferenceEquals(currentSelectedItem, null)) return items;
            if (ReferenceEquals(currentSelectedItem.Parent, this))
            {
                for (int i = 0; i < Items.Count; i++)
                {
                    if (Items[i] is ExtendedTreeviewItem)
                        items.Add((ExtendedTreeviewItem)Items[i]);
                }
            }
            else
            {
                ExtendedTreeviewItem parent = (ExtendedTreeviewItem)currentSelectedItem.Parent;
                for (int i = 0; i < parent.Items.Count; i++)
                {
                    if (parent.Items[i] is ExtendedTreeviewItem)
                        items.Add((ExtendedTreeviewItem)parent.Items[i]);
                }
            }
            return items;
        }

        /// <summary>
        /// Returns the sibling after sender, or sender itself when it is last or not found; with
        /// top-level rows A, B, C, NextItem(B) gives C and NextItem(C) gives C.
        /// </summary>
        public ExtendedTreeviewItem NextItem(ExtendedTreeviewItem sender)
        {
            if (ReferenceEquals(sender.Parent, this))
            {
                for (int i = 0; i < Items.Count; i++)
                {
                    if (ReferenceEquals(Items[i], sender))
                    {
                        // Removing and re-inserting at the same index leaves the order unchanged
                        // before the neighbour is read.
                        Items.RemoveAt(i);
                        Items.Insert(i, sender);
                        return i + 1 < Items.Count ? (ExtendedTreeviewItem)Items[i + 1] : sender;

                    }
                }
                return sender;
            }
            else
            {
                // For nested items the lookup scans the parent's Items by ItemName; a
                // non-ExtendedTreeviewItem in them makes the cast throw.
                ItemCollection siblings = ((ExtendedTreeviewItem)sender.Parent).Items;
                for (int i = 0; i < siblings.Count; i++)
                {
                    ExtendedTreeviewItem item = ((ExtendedTreeviewItem)(siblings[i]));
                    // With duplicate names, the first sibling carrying the name decides the
                    // result.
                    if (item.ItemName == sender.ItemName)
                        return i + 1 < siblings.Count ? (ExtendedTreeviewItem)siblings[i + 1] : sender;
                }
                return sender;
            }
        }

        /// <summary>
        /// The sibling before sender, or sender itself when it is first or not found; with A, B, C,
        /// PreviousItem(A) gives A.
        /// </summary>
        public ExtendedTreeviewItem PreviousItem(ExtendedTreeviewItem sender)
        {
            if (ReferenceEquals(sender.Parent, this))
            {
                for (int i = 0; i < Items.Count; i++)
                {
                    if (ReferenceEquals(Items[i], sender))
                    {
                        Items.RemoveAt(i);
                        Items.Insert(i, sender);
                        return i > 0 ? (ExtendedTreeviewItem)Items[i - 1] : sender;

                    }
                }
                return sender;
            }
            else
            {
                ItemCollection siblings = ((ExtendedTreeviewItem)sender.Parent).Items;
                for (int i = 0; i < siblings.Count; i++)
                {
                    ExtendedTreeviewItem item = ((ExtendedTreeviewItem)(siblings[i]));
                    if (item.ItemName == sender.ItemName)
                        return i > 0 ? (ExtendedTreeviewItem)siblings[i - 1] : sender;
                }
                return sender;
            }
        }

        public string GetItemName(ExtendedTreeviewItem item)
        {
            // A null row gives a null name, which is what the insert events then carry.
            return item == null ? null : item.ItemName;
        }

        private void ExpandItemSubtree(ExtendedTreeviewItem item)
        {
            item.ExpandSubtree();
        }

        public void MemorizeExpands()
        {
            // Walks every row with an explicit stack, replacing the old snapshot. Unnamed rows are
            // not recorded, but their children are still visited. Rows sharing a name share one
            // entry, so one expanded row marks all of them for RestoreExpands.
            m_ExpandSnapshot = new Dictionary<string, bool>();
            Stack<ItemsControl> pending = new Stack<ItemsControl>();
            pending.Push(this);
            while (pending.Count > 0)
            {
                ItemsControl current = pending.Pop();
                foreach (object child in current.Items)
                {
                    ExtendedTreeviewItem item = child as ExtendedTreeviewItem;
                    if (item == null) continue;
                    if (item.IsExpanded && item.ItemName != null)
                        m_ExpandSnapshot[item.ItemName] = true;
                    pending.Push(item);
                }
            }
        }

        private void RestoreItemExpand(ExtendedTreeviewItem item)
        {
            if (m_ExpandSnapshot.ContainsKey(item.ItemName))
                item.IsExpanded = true;
        }

        /// <summary>
        /// Only ever expands: a row whose name is in the snapshot gets IsExpanded set, and other
        /// rows keep their state. Unlike MemorizeExpands, an unnamed row is skipped together with
        /// its whole subtree.
        /// </summary>
        public void RestoreExpands()
        {
            Stack<ItemsControl> pending = new Stack<ItemsControl>();
            pending.Push(this);
            while (pending.Count > 0)
            {
                ItemsControl current = pending.Pop();
                foreach (object child in current.Items)
                {
                    ExtendedTreeviewItem item = child as ExtendedTreeviewItem;
                    if (item == null || item.ItemName == null) continue;
                    // Expanding raises the row's Expanded handler and so the caller's OnExpand;
                    // the row is pushed afterwards, so children that handler adds are visited when
                    // it is popped.
                    RestoreItemExpand(item);
                    pending.Push(item);
                }
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree. It returns the element itself when it is a
        /// ScrollViewer, else the first one found among its descendants in child order, or null;
        /// children that are not UIElements end their branch.
        /// </summary>
        public ScrollViewer GetScrollViewer(UIElement element)
        {
            if (element == null) return null;
            if (element is ScrollViewer) return (ScrollViewer)element;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                ScrollViewer result = GetScrollViewer(VisualTreeHelper.GetChild(element, i) as UIElement);
                if (result != null) return result;
            }
            return null;
        }

        /// <summary>
        /// The container of the last item may not exist yet under virtualization; UpdateLayout
        /// may generate it before the second lookup, and when it does not the tree's scroll
        /// viewer is scrolled to its end instead.
        /// </summary>
        public void ScrollToEnd()
        {
            if (Items.Count == 0) return;
            var container = this.ItemContainerGenerator.ContainerFromIndex(Items.Count - 1);
            if (container == null)
                this.UpdateLayout();
            container = this.ItemContainerGenerator.ContainerFromIndex(Items.Count - 1);
            if (container is TreeViewItem item)
                item.BringIntoView();
            else
                GetScrollViewer(this)?.ScrollToEnd();
        }

        /// <summary>
        /// Raises the Init events of the top-level rows again, and of all rows when recursive.
        /// </summary>
        public void RefreshControls(bool recursive = true)
        {
            foreach (object item in Items)
                if (item is ExtendedTreeviewItem)
                    ((ExtendedTreeviewItem)item).RefreshControls(recursive);
        }

        /// <summary>
        /// The row whose cell control at aColumnIndex is aElement, or null.
        /// </summary>
        public ExtendedTreeviewItem FindItemAtColumnBasedOnUIElement(UIElement aElement, int aColumnIndex)
        {
            // Flattens all rows depth first, each top-level row followed by its descendants, and
            // compares by reference, so the first match in that order wins; insert buttons never
            // match because GetControlAtColumn skips them.
            List<ExtendedTreeviewItem> items = new List<ExtendedTreeviewItem>();
            foreach (object child in Items)
            {
                ExtendedTreeviewItem item = child as ExtendedTreeviewItem;
                if (item == null) continue;
                items.Add(item);
                item.FillItemList(items);
            }
            return items.FirstOrDefault(item => ReferenceEquals(item.GetControlAtColumn(aColumnIndex), aElement));
        }

        private void OnTreePreviewMouseRightButtonUp(object sender, MouseEventArgs e)
        {
            // The candidate is the insertable row under the mouse.
            DependencyObject element = e.OriginalSource as DependencyObject;
            // Climbs from the clicked element to the enclosing row; a click outside any row leaves
            // element null and hides the placeholder.
            while (element != null && !(element is ExtendedTreeviewItem))
                element = VisualTreeHelper.GetParent(element);
            // OnMovingMouse gives null for rows that are not Insertable, which also hides the
            // placeholder.
            candidate = element == null ? null : ((ExtendedTreeviewItem)element).OnMovingMouse(e);
            ShowInsertPlaceholder(candidate);
        }

        /// <summary>
        /// With a null position the placeholder is hidden; otherwise it is shown over column position.Col
        /// of the row.
        /// </summary>
        private void ShowInsertPlaceholder(InsertPosition position)
        {
            // Relative to the root of the window or popup that hosts this tree.
            Point relativePoint = this.TransformToAncestor(PresentationSource.FromVisual(this).RootVisual)
                          .Transform(new Point(0, 0));
            if (position != null)
            {
                AddPlaceholderAndHideInsertButtons();

                // The left edge starts at the tree's offset in its root. For each column before
                // position.Col, column 0 subtracts 30, column 1 adds its width minus 20, and later
                // columns add their full width. With widths 200, 100, 80, an offset of 0 and
                // position.Col 3, that is -30 + 80 + 80 = 130.
                double px0 = relativePoint.X;

                for (int Col = 0; Col < position.Col; Col++)
                {
                    if (Col > 1)
                        px0 += Columns[Col].Width;
                    else
                        if (Col == 1)
                        px0 += Columns[Col].Width - 20;
                    else
                        if (position.Col > 1)
                        px0 -= 30;
                    else
                        px0 -= 30;
                }

                DummyButton.Visibility = Visibility.Visible;
                // A column-1 placeholder is 30 wider than its column; with the widths above it is
                // 130 wide and starts at -30.
                DummyButton.Width = position.Col == 1 ? Columns[position.Col].Width + 30 : Columns[position.Col].Width;
                // Height follows the row, and the top comes from the row grid's Y in tree
                // coordinates taken in OnMovingMouse.
                DummyButton.Height = position.Item.ActualHeight;
                DummyButton.Margin = new Thickness(px0, position.Y, 0, 0);

                // Stores the position on the button, but OnDummyButtonClick reads candidate, not Tag.
                DummyButton.Tag = position;
            }
            else
                DummyButton.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Adds the placeholder to the tree's items once, then makes the selected row's siblings
        /// non-insertable and hides their insert buttons; with no selected row, no row changes. The
        /// cast of each grid's last child relies on SetControlType inserting cells before the
        /// insert button.
        /// </summary>
        private void AddPlaceholderAndHideInsertButtons()
        {
            if (!Items.Contains(DummyButton)) Items.Add(DummyButton);
            foreach (ExtendedTreeviewItem item in GetAllItems())
            {
                // Rows marked here return null from OnMovingMouse, so a later right-click on one
                // of them hides the placeholder.
                item.Insertable = false;
                ((Button)((ExtendedGrid)item.Header).Children[((ExtendedGrid)item.Header).Children.Count - 1]).Visibility = Visibility.Hidden;
            }
        }


        /// <summary>
        /// Raises the insert event for the row and column stored by the last right-click, with the
        /// placeholder as the button, then hides the placeholder; candidate stays set.
        /// </summary>
        private void OnDummyButtonClick(object sender, RoutedEventArgs e)
        {
            if (candidate != null)
            {
                if (OnInsertButtonClick != null)
                    OnInsertButtonClick(candidate.Item, DummyButton, GetItemName(candidate.Item), candidate.Col);
            }
            DummyButton.Visibility = Visibility.Hidden;
        }

    }
}
