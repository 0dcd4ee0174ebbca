/*
 * A modal window lets the user edit a list of colour entries, each a comma-separated string of a
 * name followed by red, green and blue values. The constructor copies the list and builds a tree
 * view with one row per entry, tagged with the entry's index. The tree view's callbacks use that
 * index to fill in the name text and the swatch button. Clicking a swatch opens a colour picker,
 * rewrites that entry and rebuilds the tree. ShowModal returns the edited list on OK and null
 * otherwise.
 */
#pragma warning disable CS0108
using Obdanix.Controls;
using Obdanix.Treeview;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Obdanix.MetaPiping.Draw
{
    public partial class PipingColorWindow : Window
    {
        #region Membres
        private List<string> m_ColorList;
        /// <summary>
        /// Held by reference and copied each time it is applied, so edits made after a reset never
        /// reach this list.
        /// </summary>
        private List<string> _DefaultColorList;
        #endregion
        #region Constructeurs

        public PipingColorWindow(List<string> aColorList, List<string> aDefaultColorList)
        {
            InitializeComponent();
            // A copy of the caller's list is kept, so edits made through the colour picker reach
            // the caller only through the list returned on OK.
            this.m_ColorList = new List<string>(aColorList);
            this._DefaultColorList = aDefaultColorList;

            SetupTreeView();
        }
        #endregion
        #region Méthodes
        public List<string> ShowModal()
        {
            // DialogResult is set by the OK and Cancel handlers, and closing the window any other
            // way also yields false, so the result is never null here.
            bool? result = this.ShowDialog();

            if (result.Value == true)
                return m_ColorList;
            else
                return null;
        }
        private void Button_Click_OK(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
        private void Button_Click_Cancel(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // The checkbox works as a one-shot reset: it replaces all edits with a fresh copy of
            // the defaults, rebuilds the rows, and unchecks itself so the next click resets again.
            if (DefaultCheckBox.IsChecked == true)
            {
                m_ColorList = new List<string>(this._DefaultColorList);
                SetupTreeView();
                DefaultCheckBox.IsChecked = false;
            }
        }
        /// <summary>
        /// Returns the text before the first comma, so "Pipe, 255, 0, 0" gives "Pipe", and a string
        /// with no comma is returned whole.
        /// </summary>
        private string GetNomColorFromXML(string aStr)
        {
            string[] _Temp = aStr.Split(',');

            return _Temp[0];
        }
        private System.Windows.Media.Color GetMediaColorFromStr(string aStr)
        {
            // Fields after the name carry the leading space written by the ", " format. Byte.Parse
            // accepts surrounding whitespace, so " 255" parses to 255. An entry with fewer than
            // four fields, or a value above 255, throws.
            string[] _Temp = aStr.Split(',');
            byte _R = Byte.Parse(_Temp[1]);
            byte _G = Byte.Parse(_Temp[2]);
            byte _B = Byte.Parse(_Temp[3]);

            return System.Windows.Media.Color.FromRgb(_R, _G, _B);
        }
        /// <summary>
        /// Gives the same channels as the WPF colour, but as the System.Drawing colour that the
        /// picker's DrawingColor uses.
        /// </summary>
        private System.Drawing.Color GetColorFromStr(string aStr)
        {
            string[] _Temp = aStr.Split(',');
            int _R = int.Parse(_Temp[1]);
            int _G = int.Parse(_Temp[2]);
            int _B = int.Parse(_Temp[3]);

            return System.Drawing.Color.FromArgb(_R, _G, _B);
        }
        private void SetupTreeView()
        {
            TreeView.Clear();

            TreeView.Columns1[0].Width = 250;
            TreeView.Columns1.Add(new TreeviewColumn("Draw Provider", 40));

            // The tree is rebuilt after every change. Each handler is removed before it is added
            // so that it stays registered only once, and one click opens only one picker.
            TreeView.OnInitTextBlock -= ReadColumn0;
            TreeView.OnInitTextBlock += ReadColumn0;

            TreeView.OnInitButton -= OnInitColumn3;
            TreeView.OnInitButton += OnInitColumn3;

            TreeView.OnButtonClick -= OnButtonClick;
            TreeView.OnButtonClick += OnButtonClick;

            TreeView.currentColumns = ColumnsIndex.Columns1;

            for (int i = 0; i < m_ColorList.Count; i++)
            {
                ExtendedTreeviewItem _Item = new ExtendedTreeviewItem(TreeView, "World entity", 0);
                // The list index kept in Tag is how all three callbacks find the entry for a row.
                _Item.Tag = i;
                _Item.SetControlType(0, Obdanix.SDK.ControlType.ButtonAndTextbox);
                _Item.SetControlType(1, Obdanix.SDK.ControlType.Button);

                TreeView.Items.Add(_Item);
            }
        }
        private void ReadColumn0(ExtendedTreeviewItem item, TextBlock tb, string currentString, int currentColumns)
        {
            int _Value = (int)item.Tag;
            string _StrColor = m_ColorList[_Value];
            tb.Text = GetNomColorFromXML(_StrColor);
        }
        private void OnInitColumn3(ExtendedTreeviewItem item, Button btn, string currentString, int currentColumns)
        {
            int _Value = (int)item.Tag;
            string _StrColor = m_ColorList[_Value];
            btn.Background = new SolidColorBrush(GetMediaColorFromStr(_StrColor));
            btn.BorderBrush = Brushes.Black;
            btn.Content = "";
            btn.Margin = new Thickness(0, 0, 0, 1);
        }
        private void OnButtonClick(ExtendedTreeviewItem item, Button btn, string currentString, int currentColumns)
        {
            int _Value = (int)item.Tag;
            string _StrColor = m_ColorList[_Value];
            ColorWindow _ColorWindow = new ColorWindow();
            _ColorWindow.DrawingColor = GetColorFromStr(_StrColor);
            bool? result = _ColorWindow.ShowDialog();

            if (result.Value == true)
            {
                // Keeps the name and writes the channels in the "name, R, G, B" form that the
                // parsers read back. For example, "Pipe, 255, 0, 0" with (0, 128, 255) picked
                // becomes "Pipe, 0, 128, 255".
                m_ColorList[_Value] = string.Format("{0}, {1}, {2}, {3}", GetNomColorFromXML(_StrColor), ((System.Drawing.Color)_ColorWindow.DrawingColor).R.ToString(), ((System.Drawing.Color)_ColorWindow.DrawingColor).G.ToString(), ((System.Drawing.Color)_ColorWindow.DrawingColor).B.ToString());
                SetupTreeView();
            }
        }
        #endregion
    }
}
