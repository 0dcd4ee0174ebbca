/*
 * Shows a file name with a browse button, a title and an extension filter. A file picked in the
 * dialog is written into the text box and reported through OnFileChange. The Set methods let the
 * host configure the text and enabled state and show whether a typed path exists.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Microsoft.Win32;
using System.IO;

namespace Obdanix.MetaPiping.Pages
{
	/// <summary>
	/// Interaction logic for Graph_File_Page.xaml
	/// </summary>
	public partial class Graph_File_Page : Page
	{
		public delegate void FileChangeHander(string filename);
		public event FileChangeHander OnFileChange;


		public Graph_File_Page()
		{
			InitializeComponent();
		}


		private void Button_Click(object sender, RoutedEventArgs args)
		{
			OpenFileDialog lDialog = new OpenFileDialog();
			// Uses the filter text as both label and pattern, e.g. "*.xml" gives "Project Files
			// (*.xml)|*.xml".
			lDialog.Filter = String.Format("Project Files ({0})|{0}", Filter.Text);
			lDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			// Starts in the Documents folder unless the current text names an existing file, in
			// which case it opens that file's folder.
			if (System.IO.File.Exists(File.Text))
			{
				lDialog.InitialDirectory = Path.GetDirectoryName(File.Text);
			}
			// ShowDialog returns a nullable bool, so Cancel (false) and null both skip the update.
			if (lDialog.ShowDialog() == true)
			{
				// Sets the text directly, so the Navy/Maroon colour from SetFilename is not
				// refreshed here.
				File.Text = lDialog.FileName;
				if (OnFileChange != null)
				{
					OnFileChange(lDialog.FileName);
				}
			}
		}


		public void SetFilename(string aFilename)
		{
			// The colour reflects whether the file exists at the moment of this call only.
			if (System.IO.File.Exists(aFilename))
			{
				File.Foreground = new SolidColorBrush(Colors.Navy);
			}
			else
			{
				File.Foreground = new SolidColorBrush(Colors.Maroon);
			}
			File.Text = aFilename;
		}

		public string GetFilename()
		{
			return File.Text;
		}


		public void SetTitle(string aTitle)
		{
			Title.Text = aTitle;
		}


		public void SetFilter(string aFilter)
		{
			Filter.Text = aFilter;
		}

		public void SetFilterEnabled(bool aValue)
		{
			Filter.IsEnabled = aValue;
		}


		public void SetButtonEnabled(bool aValue)
		{
			Button.IsEnabled = aValue;
		}
	}
}
