using System.Collections.Generic;
using System.Windows;

namespace Obdanix.Treeview
{
    public enum ColumnsIndex
    {
        Columns1 = 1,
        Columns2 = 2,
        Columns3 = 3,
        Columns4 = 4,
        Columns5 = 5,
        Columns6 = 6,
        Columns7 = 7,
        Columns8 = 8,
        Columns9 = 9,
        Columns10 = 10,
        C1 = Columns1
    }

    public static class ColumnsIndexExtensions
    {
        /// <summary>
        /// The column set of the tree that the index names.
        /// </summary>
        public static List<TreeviewColumn> GetColumns(this ColumnsIndex aIndex, ExtendedTreeview aTreeview)
        {
            switch (aIndex)
            {
                case ColumnsIndex.Columns1: return aTreeview.Columns1;
                case ColumnsIndex.Columns2: return aTreeview.Columns2;
                case ColumnsIndex.Columns3: return aTreeview.Columns3;
                case ColumnsIndex.Columns4: return aTreeview.Columns4;
                case ColumnsIndex.Columns5: return aTreeview.Columns5;
                case ColumnsIndex.Columns6: return aTreeview.Columns6;
                case ColumnsIndex.Columns7: return aTreeview.Columns7;
                case ColumnsIndex.Columns8: return aTreeview.Columns8;
                case ColumnsIndex.Columns9: return aTreeview.Columns9;
                case ColumnsIndex.Columns10: return aTreeview.Columns10;
                default: return null;
            }
        }
    }
}
