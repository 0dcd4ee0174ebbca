/*
 * A tree row whose header is an ExtendedGrid with one grid column per column of the owner's
 * current set, plus a hidden insert button as its last child. SetControlType puts one control in a
 * cell, wires that control's events to the owner's raise methods, and raises the matching Init
 * event for the caller to fill it. RefreshControls raises those Init events again. The owner
 * relies on the insert button staying last, and on OnMovingMouse to find where an insert
 * placeholder should go.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Obdanix.SDK;

namespace Obdanix.Treeview
{
    public class ExtendedTreeviewItem : TreeViewItem
    {
        /// <summary>
        /// Every cell event and the row's expansion are forwarded through this tree.
        /// </summary>
        public ExtendedTreeview ownerTreeview;
        public string ItemName;
        private ExtendedGrid m_Grid;
        /// <summary>
        /// The row's own insert button, kept as the grid's last child.
        /// </summary>
        private Button m_InsertButton;
        /// <summary>
        /// Indentation that a TreeViewItem gives each level; the first column gives it back so the
        /// other columns line up across levels.
        /// </summary>
        private const double LevelIndent = 19;
        public int Level;
        public object Tag2;
        public object Tag3;
        public object Tag4;
        public object Tag5;
        public string _InternalName;
        /// <summary>
        /// Lets hover show the insert button and lets OnMovingMouse return a position; it starts
        /// false, and the owner's placeholder code sets it back to false.
        /// </summary>
        public bool Insertable;
        public ExtendedTreeviewItem(ExtendedTreeview aOwnerTreeview, string aItemName, int aLevel)
        {
            ownerTreeview = aOwnerTreeview;
            ItemName = aItemName;
            Level = aLevel;

            // The style gives the row a margin of -2 left and right; with IsTabStop off, Tab skips
            // the row itself.
            Style s = new Style();
            s.TargetType = typeof(ExtendedTreeviewItem);
            s.Setters.Add(new Setter(Grid.MarginProperty, new Thickness(-2, 0, -2, 0)));
            this.Style = s;
            this.Expanded += OnExpanded;
            this.KeyDown += OnKeyDown;
            this.IsTabStop = false;
            this.PreviewMouseLeftButtonUp += OnItemPreviewMouseLeftButtonUp;
            this.PreviewMouseLeftButtonDown += OnItemPreviewMouseLeftButtonDown;
            this.AllowDrop = true;
            this.Drop += OnItemDrop;
            this.MouseLeftButtonUp += OnItemMouseLeftButtonUp;

            // The row is a grid with one column per column of the owner's current set, which the
            // caller chooses before creating the item.
            m_Grid = new ExtendedGrid();
            List<TreeviewColumn> columns = aOwnerTreeview.Columns ?? new List<TreeviewColumn>();
            for (int i = 0; i < columns.Count; i++)
            {
                // The first column narrows by 19 per level and never below 0: width 200 at level 2
                // gives 200 - 38 = 162, and at level 11 the negative result becomes 0.
                double width = i == 0 ? Math.Max(0, columns[i].Width - aLevel * LevelIndent) : columns[i].Width;
                m_Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(width) });
            }
            m_InsertButton = new Button { Content = "+", Visibility = Visibility.Hidden, HorizontalAlignment = HorizontalAlignment.Right };
            // The insert button shares the last column, right-aligned over that cell, or column 0
            // when there are no columns; its click reports the column it is in at click time.
            Grid.SetColumn(m_InsertButton, Math.Max(0, columns.Count - 1));
            m_InsertButton.Click += (sender, e) => ownerTreeview.InsertButtonClick(this, m_InsertButton, ItemName, Grid.GetColumn(m_InsertButton));
            m_Grid.Children.Add(m_InsertButton);
            // Hover shows the button only while Insertable is true; leaving always hides it.
            m_Grid.MouseEnter += (sender, e) => m_InsertButton.Visibility = Insertable ? Visibility.Visible : Visibility.Hidden;
            m_Grid.MouseLeave += (sender, e) => m_InsertButton.Visibility = Visibility.Hidden;
            this.Header = m_Grid;
        }

        /// <summary>
        /// Creates the control of a cell, wires its events to the owner tree and raises the owner's
        /// Init event so that the caller fills it.
        /// </summary>
        public void SetControlType(int aColumnIndex, ControlType aType)
        {
            // Throws if aColumnIndex is out of range.
            if (ReferenceEquals(m_Grid.ColumnDefinitions[aColumnIndex].Tag, null))
                m_Grid.ColumnDefinitions[aColumnIndex].Tag = new List<DispatcherOperation>();

            UIElement previous = GetControlAtColumn(aColumnIndex);
            // Replacing the old control keeps one cell control per column, which
            // GetControlAtColumn relies on.
            if (previous != null)
                m_Grid.Children.Remove(previous);

            FrameworkElement control = CreateControl(aColumnIndex, aType);
            Grid.SetColumn(control, aColumnIndex);
            // Inserting at Count - 1 keeps the insert button as the last child, which the owner's
            // AddPlaceholderAndHideInsertButtons casts.
            m_Grid.Children.Insert(m_Grid.Children.Count - 1, control);
            InitControl(control, aColumnIndex);
        }

        private FrameworkElement CreateControl(int aColumnIndex, ControlType aType)
        {
            // Several type names share each control; any kind not listed falls to the default
            // case.
            switch (aType)
            {
                case ControlType.Edit:
                case ControlType.File:
                case ControlType.Memo:
                case ControlType.TextBox:
                case ControlType.TEXTBOX:
                case ControlType.Textbox:
                case ControlType.InputTextBox:
                case ControlType.TextBoxEditX:
                case ControlType.Editable:
                case ControlType.Decimal:
                case ControlType.Numeric:
                    TextBox edit = new TextBox();
                    if (aType == ControlType.Memo)
                    {
                        edit.AcceptsReturn = true;
                        edit.TextWrapping = TextWrapping.Wrap;
                    }
                    // Subscribed before the Init event, so the value the caller fills in is
                    // reported as a change too.
                    edit.TextChanged += (sender, e) => ownerTreeview.TextBoxChanged(this, edit, ItemName, aColumnIndex);
                    // Only TextBox and Button cells report keys, and KeyDown2 acts on Insert
                    // alone.
                    edit.KeyDown += (sender, e) => ownerTreeview.KeyDown2(this, edit, e);
                    return edit;
                case ControlType.Combo:
                case ControlType.ComboBox:
                case ControlType.COMBOBOX:
                case ControlType.Combobox:
                case ControlType.Combobox_Grade:
                case ControlType.Combobox_Sync:
                case ControlType.ColorList:
                    ComboBox combo = new ComboBox();
                    // Subscribed before the Init event, so a selection set by the caller's Init
                    // handler is reported too.
                    combo.SelectionChanged += (sender, e) => ownerTreeview.ComboBoxChanged(this, combo, ItemName, aColumnIndex);
                    return combo;
                case ControlType.Button:
                case ControlType.BUTTON:
                    Button button = new Button();
                    button.Click += (sender, e) => ownerTreeview.ButtonClick(this, button, ItemName, aColumnIndex);
                    button.KeyDown += (sender, e) => ownerTreeview.KeyDown2(this, button, e);
                    return button;
                case ControlType.Checkbox:
                case ControlType.CheckBox:
                    CheckBox check = new CheckBox();
                    // Click comes from user clicks, not from setting IsChecked, so a state filled
                    // in by the Init handler reports nothing.
                    check.Click += (sender, e) => ownerTreeview.CheckBoxCheck(this, check, ItemName, aColumnIndex);
                    return check;
                case ControlType.Image:
                case ControlType.IMAGE:
                case ControlType.Pictogram:
                case ControlType.RoleImage:
                    // Images raise no events after their Init.
                    return new Image();
                default:
                    // Labels and the other kinds show a text.
                    TextBlock text = new TextBlock();
                    text.MouseLeftButtonDown += (sender, e) =>
                    {
                        if (e.ClickCount == 2)
                            ownerTreeview.DoubleClickTextBlock(this, text, ItemName, aColumnIndex);
                    };
                    return text;
            }
        }

        private void InitControl(UIElement aControl, int aColumnIndex)
        {
            // Chooses the Init event by the control's runtime type; controls of any other type
            // raise nothing.
            if (aControl is TextBlock)
                ownerTreeview.InitTextBlock(this, (TextBlock)aControl, ItemName, aColumnIndex);
            else if (aControl is TextBox)
                ownerTreeview.InitTextBox(this, (TextBox)aControl, ItemName, aColumnIndex);
            else if (aControl is ComboBox)
                ownerTreeview.InitComboBox(this, (ComboBox)aControl, ItemName, aColumnIndex);
            else if (aControl is CheckBox)
                ownerTreeview.InitCheckBox(this, (CheckBox)aControl, ItemName, aColumnIndex);
            else if (aControl is Button)
                ownerTreeview.InitButton(this, (Button)aControl, ItemName, aColumnIndex);
            else if (aControl is Image)
                ownerTreeview.InitImage(this, (Image)aControl, ItemName, aColumnIndex);
        }

        public void RefreshControls(bool recursive = true)
        {
            // The Init events run again so that the cells show the caller's current values.
            foreach (UIElement control in m_Grid.Children)
            {
                // The insert button is a Button too and would otherwise raise OnInitButton.
                if (!ReferenceEquals(control, m_InsertButton))
                    InitControl(control, Grid.GetColumn(control));
            }
            if (recursive)
                foreach (var item in this.Items)
                    ((ExtendedTreeviewItem)item).RefreshControls(recursive);
        }

        public UIElement GetControlAtColumn(int aColumnIndex)
        {
            // Scans in child order and returns the first match, skipping the insert button that
            // shares the last column.
            foreach (UIElement control in m_Grid.Children)
            {
                if (!ReferenceEquals(control, m_InsertButton) && Grid.GetColumn(control) == aColumnIndex)
                    return control;
            }
            return null;
        }

        public void SelectionChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            this.IsSelected = false;
        }

        private void OnItemPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void OnItemPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void OnItemDrop(object sender, RoutedEventArgs e)
        {
        }

        private void OnItemMouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
        }

        protected void OnExpanded(object sender, RoutedEventArgs e)
        {
            // Expanded bubbles, so marking it handled keeps ancestor rows from reporting this
            // expansion to the owner as their own.
            e.Handled = true;
            ownerTreeview.ExpandItem(this, ItemName);
        }

        protected void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Delete removes this row and its subtree from its parent, either the tree or a parent
            // row; marking the key handled stops it bubbling to ancestor rows, which would remove
            // themselves as well.
            if (e.Key == Key.Delete)
            {
                e.Handled = true;
                if (ReferenceEquals(this.Parent, ownerTreeview))
                {
                    ownerTreeview.Items.Remove(this);
                }
                else
                    ((ExtendedTreeviewItem)this.Parent).Items.Remove(this);
            }
        }

        public void ShowVerticalLines(bool aValue)
        {
            // Setting the flag makes the grid redraw its divider lines.
            m_Grid.ShowVerticalLines = aValue;
        }

        public void ShowHorizontalLines(bool aValue)
        {
            m_Grid.ShowHorizontalLines = aValue;
        }

        public string GetItemName(ExtendedTreeviewItem item)
        {
            return item == null ? null : item.ItemName;
        }

        /// <summary>
        /// Adds the child rows of this item and of all its descendants, depth first.
        /// </summary>
        public void FillItemList(List<ExtendedTreeviewItem> aList)
        {
            foreach (object child in Items)
            {
                ExtendedTreeviewItem item = child as ExtendedTreeviewItem;
                if (item == null) continue;
                aList.Add(item);
                item.FillItemList(aList);
            }
        }

        /// <summary>
        /// Where an insert placeholder would go for the mouse position: this row and the column
        /// under the mouse, or null when the row takes no insertion.
        /// </summary>
        public InsertPosition OnMovingMouse(MouseEventArgs e)
        {
            if (!Insertable) return null;
            // With actual widths 162, 100 and 80 and the mouse at x = 200, the loop passes column
            // 0 (right edge 162) and stops at column 1 (right edge 262); any x past the
            // second-to-last edge yields the last column.
            Point inGrid = e.GetPosition(m_Grid);
            int column = 0;
            double right = 0;
            for (; column < m_Grid.ColumnDefinitions.Count - 1; column++)
            {
                right += m_Grid.ColumnDefinitions[column].ActualWidth;
                if (inGrid.X < right) break;
            }
            // X and Y are the grid's top-left corner in the owner tree's coordinates, not the
            // mouse point.
            Point inTree = m_Grid.TranslatePoint(new Point(0, 0), ownerTreeview);
            return new InsertPosition { Item = this, Col = column, X = inTree.X, Y = inTree.Y };
        }
    }
}
