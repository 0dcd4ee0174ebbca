/*
 * Holds a column's name and width. Rows copy Width into their grid columns when built, the first
 * one narrowed per level, so later changes reach the placeholder, which reads widths live, but not
 * existing rows.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.Treeview
{
    public class TreeviewColumn
    {
        private string m_Name;

        private double m_Width;

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public double Width
        {
            get { return m_Width; }
            set { m_Width = value; }
        }

        public TreeviewColumn(string aName, double aWidth)
        {
            Name = aName;
            Width = aWidth;
        }
    }
}
