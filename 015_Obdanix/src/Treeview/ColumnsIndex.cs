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
        // Names the callers use for the sets; None chooses no set, so rows get no columns.
        None = 0,
        C1 = Columns1, Column1 = Columns1, COLUMNS1 = Columns1, TreeviewColumns1 = Columns1, I1 = Columns1, _1 = Columns1,
        One = Columns1, First = Columns1, FIRST = Columns1,
        Column2 = Columns2, COLUMNS2 = Columns2, TreeviewColumns2 = Columns2, I2 = Columns2, _2 = Columns2, _2ctrl = Columns2,
        Two = Columns2, Second = Columns2, SECOND = Columns2,
        Column3 = Columns3, COLUMNS3 = Columns3, TreeviewColumns3 = Columns3, I3 = Columns3, _3 = Columns3, _3ctrl = Columns3,
        Three = Columns3, Third = Columns3, THIRD = Columns3,
        Column4 = Columns4, COLUMNS4 = Columns4, TreeviewColumns4 = Columns4, I4 = Columns4, _4 = Columns4, _4ctrl = Columns4,
        Four = Columns4,
        I5 = Columns5, _5 = Columns5, _5ctrl = Columns5, Five = Columns5,
        I6 = Columns6, _6 = Columns6, _6ctrl = Columns6, Six = Columns6,
        Seven = Columns7, Eight = Columns8,
        // The sets of the piping library page, of the rating page and of the loading tree.
        Header = Columns1, Global = Columns2, GroupPipes = Columns3, Bends = Columns4, ReducerItem = Columns5, TeeToBranchSize = Columns6,
        top = Columns1, temperaturPressureColumns = Columns2, ratingColumns = Columns3, materialColumns = Columns4,
        EXCLINSERT = Columns1, CASES = Columns2, STRESSEVEN = Columns3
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
