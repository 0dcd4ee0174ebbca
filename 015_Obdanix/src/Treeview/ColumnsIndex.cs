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
        Columns10 = 10
    }
}
