/*
 * Carries one insert target: the row, its column, and the row grid's top-left point in tree
 * coordinates.
 */
using System.Windows;
using System.Windows.Controls;


namespace Obdanix.Treeview
{
    public class InsertPosition
    {
        public ExtendedTreeviewItem Item;
        public double X;
        public double Y;
        public int Col;
    }
}
