/*
 * Shows a colour list and a comment text box, and raises OnChanged with the selected colour's
 * index and the current text whenever either changes. Picking a colour also tints the text box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Reflection;

using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Pages;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Diagrams.Core;


namespace Obdanix.MetaPiping.Pages
{
	/// <summary>
	/// Interaction logic for Graph_Comment_Page.xaml
	/// </summary>
	public partial class Graph_Comment_Page : Page
	{
		public delegate void CommentChangeHander(int aColorIndex, String aComment);
		public event CommentChangeHander OnChanged;


		public Graph_Comment_Page()
		{
			InitializeComponent();
		}

		private void Colors_SelectionChanged(object sender, SelectionChangedEventArgs args)
		{
			// Each list item must be a static Color property (PropertyInfo), read with a null
			// target and no index arguments.
			Color lColor = (Color)(Colors.SelectedItem as PropertyInfo).GetValue(null, null);
			Edit.Background = new SolidColorBrush(lColor);
			if (OnChanged != null)
			{
				OnChanged((int)Colors.SelectedIndex, Edit.Text);
			}
		}


		private void Edit_TextChanged(object sender, TextChangedEventArgs args)
		{
			if (OnChanged != null)
			{
				// Before any colour is picked, SelectedIndex is -1, and that value is passed on
				// unchanged.
				OnChanged((int)Colors.SelectedIndex, Edit.Text);
			}
		}
	}
}
