/*
 * Lists the files in a directory whose extension is in a given list and whose base name matches
 * the current study or is "log". Double-clicking an entry opens it in the configured text editor.
 * SetProjectViewModel must be called first, because both listing and opening read the study name,
 * directory and editor from that model.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using Obdanix.MetaPiping.Project;
using System.IO;
using System.Diagnostics;


namespace Obdanix.MetaPiping.Pages
{
	/// <summary>
	/// Interaction logic for Graph_Result_Page.xaml
	/// </summary>
	public partial class Graph_Result_Page : Page
	{
		private ProjectViewModel mProjectViewModel;


		public Graph_Result_Page()
		{
			InitializeComponent();
		}

		public void SetProjectViewModel(ProjectViewModel aProjectViewModel)
		{
			this.mProjectViewModel = aProjectViewModel;
		}

		public void ShowResultFiles(String directory, List<String> filters)
		{
			// Determine current study name.
			String lCurrentStudyName = mProjectViewModel.GetCurrentStudyName();

			// Flush any leftovers.
			listView.Items.Clear();

			// Add only those files "the same" as the current study.
			if (Directory.Exists(directory))
			{
				// Lists only the top-level files of the directory, not subfolders.
				foreach (String lPath in Directory.GetFiles(directory))
				{
					String lBasename = Path.GetFileNameWithoutExtension(lPath);
					String lExtension = Path.GetExtension(lPath);
					// Extensions keep their leading dot and are compared exactly, so the filter
					// ".txt" matches "a.txt" but not "a.TXT".
					if (filters.IndexOf(lExtension) > -1)
					{
						// Only the last extension is stripped: with study "run1", "run1.out" and
						// "log.out" are listed, but "run10.out" and "run1.x.out" are not.
						if (lBasename == lCurrentStudyName || lBasename == "log")
						{
							listView.Items.Add(Path.GetFileName(lPath));
						}
					}
				}
			}
		}


		private void listView_MouseDoubleClick(object sender, MouseButtonEventArgs args)
		{
			String lCommandLine = "";

			if (listView.SelectedItem != null)
			{
				// The path is quoted so it stays one argument if it contains spaces. It is built
				// from the study directory, not the directory passed to ShowResultFiles.
				lCommandLine = "\"" + Path.Combine(mProjectViewModel.GetCurrentStudyDirectory(), listView.SelectedItem as string) + "\"";
			}

			// With no selection, the editor is still started, with an empty argument.
			Process.Start(mProjectViewModel.GetTextEditorFilename(), lCommandLine);
		}
	}
}
