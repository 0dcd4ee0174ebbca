using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Obdanix.SDK;

namespace Obdanix.Treeview
{
    /// <summary>
    /// Tree row whose header is an ExtendedGrid; it reports expansion to its owner tree and removes
    /// itself when Delete is pressed.
    /// </summary>
    public class ExtendedTreeviewItem : TreeViewItem
    {
        public ExtendedTreeview ownerTreeview;
        public string ItemName;
        private ExtendedGrid m_Grid;
        /// <summary>
        /// Nesting depth as given by the creator; nothing here checks it against the real parent
        /// chain.
        /// </summary>
        public int Level;
        public object Tag2;
        public object Tag3;
        public object Tag4;
        public object Tag5;
        public string _InternalName;
        /// <summary>
        /// Cleared by the owner tree when it shows its insert placeholder.
        /// </summary>
        public bool Insertable;
        public ExtendedTreeviewItem(ExtendedTreeview aOwnerTreeview, string aItemName, int aLevel)
        {
            ownerTreeview = aOwnerTreeview;
            ItemName = aItemName;
            Level = aLevel;

            Style s = new Style();
            s.TargetType = typeof(ExtendedTreeviewItem);
            // The negative horizontal margin pulls the row two pixels past each side.
            s.Setters.Add(new Setter(Grid.MarginProperty, new Thickness(-2, 0, -2, 0)));
            this.Style = s;
            this.Expanded += OnExpanded;
            this.KeyDown += OnKeyDown;
            // Kept out of tab order so keyboard focus moves between the cell controls, not the
            // rows.
            this.IsTabStop = false;
            this.PreviewMouseLeftButtonUp += ManageComparator;
            this.PreviewMouseLeftButtonDown += SetupComparator;
            this.AllowDrop = true;
            this.Drop += AssetComparator;
            this.MouseLeftButtonUp += SortComparator;
        }

        public void SetControlType(int aColumnIndex, ControlType aType)
        {
            // Throws if m_Grid is unset or aColumnIndex is out of range.
            if (ReferenceEquals(m_Grid.ColumnDefinitions[aColumnIndex].Tag, null))
                m_Grid.ColumnDefinitions[aColumnIndex].Tag = new List<DispatcherOperation>();
        }

        /// <summary>
        /// Recursion casts every child to ExtendedTreeviewItem, so any other item type in Items
        /// throws.
        /// </summary>
        public void RefreshControls(bool recursive = true)
        {
            if (recursive)
                foreach (var item in this.Items)
                    ((ExtendedTreeviewItem)item).RefreshControls(recursive);
        }

        public UIElement GetControlAtColumn(int aColumnIndex)
        {
            return null;
        }

        /// <summary>
        /// Cancels the selection; meant to be attached as a handler.
        /// </summary>
        public void SelectionChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            this.IsSelected = false;
        }

        private void ManageComparator(object e, MouseButtonEventArgs p)
        {
        }

        private void SetupComparator(object e, MouseButtonEventArgs p)
        {
        }

        private void AssetComparator(object e, RoutedEventArgs p)
        {
        }

        private void SortComparator(object e, RoutedEventArgs p)
        {
        }

        /// <summary>
        /// Marked handled so the Expanded event does not bubble to ancestor items and report them
        /// as expanded too.
        /// </summary>
        protected void OnExpanded(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            ownerTreeview.ExpandItem(this, ItemName);
        }

        protected void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                // A top-level item's Parent is the tree itself; any deeper item's Parent is
                // assumed to be another ExtendedTreeviewItem.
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
        }

        public void ShowHorizontalLines(bool aValue)
        {
        }

        public string GetItemName(ExtendedTreeviewItem item)
        {
            return null;
        }

        public void FillItemList(List<ExtendedTreeviewItem> aList)
        {
        }

        public InsertPosition OnMovingMouse(MouseEventArgs e)
        {
            return null;
        }
    }
}
