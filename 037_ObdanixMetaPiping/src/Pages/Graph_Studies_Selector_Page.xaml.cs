/*
 * Lets the user pick studies under a base directory through a modal SelectStudiesWindow. The
 * chosen study paths are shown relative to that directory in StudiesTextBox and reported, with
 * their IDs, to subscribers of OnFileChange. InitializeFilesAndIds seeds the window with the
 * current names and IDs before it opens. The filter and selectionType fields are passed to the
 * window unchanged.
 */
using Obdanix.SDK;
using Obdanix.MetaPiping.Project;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for Graph_Studies_Selector_Page.xaml
    /// </summary>
    public partial class Graph_Studies_Selector_Page : Page
    {
        ///<summary>File change event handler</summary>
        public delegate void FileChangeHander(List<string> files, List<int> ids);
        ///<summary>File change event</summary>
        public event FileChangeHander? OnFileChange;
        IObdanixApplication? application;

        string directory = "";
        public ObdanixModuleFilter filter = ObdanixModuleFilter.None;
        public ProjectSelectionType selectionType = ProjectSelectionType.OneStudy;
        List<string> names = new List<string>();
        List<int> ids = new List<int>();

        public Graph_Studies_Selector_Page(IObdanixApplication aApplication, string aDirectory)
        {
            InitializeComponent();
            application = aApplication;
            // A null directory becomes an empty string, which StartCandidate treats as having no
            // directory: it skips the dialog and raises no event.
            directory = aDirectory ?? "";
        }

        /// <summary>File or Id set change event, name list, id list</summary>
        public void InitializeFilesAndIds(List<string> aNames, List<int> aIDs)
        {
            // The lists are kept as given, not copied, and handed to the window each time it
            // opens.
            names = aNames;
            ids = aIDs;
        }

        /// <summary>Button or confirmation press method</summary>
        /// <param name="sender">Control that triggered this call</param>
        /// <param name="e">Routed event args</param>
        private void StartCandidate(object sender, RoutedEventArgs e)
        {
            SelectStudiesWindow? window = null;

            Nullable<bool> result = false;
            List<string>? selectedStudyDirectories = null;
            List<int>? selectedIDs = null;
            // The box is cleared before the dialog opens, so cancelling leaves it empty.
            StudiesTextBox.Clear();
            if (directory != "")
            {
                // Make the window modal
                window = new SelectStudiesWindow(application, filter, selectionType, directory, names, ids);
                result = window.ShowDialog();


                // Process data if done successfully
                if (result == true)
                {
                    selectedStudyDirectories = window.GetSelectedStudyDirectories();
                    selectedIDs = window.GetSelectedStudyIDs();
                }
                else 
                {
                    if (OnFileChange != null)
                    {
                        // A cancelled or closed dialog reports empty lists, so listeners drop the
                        // previous selection.
                        OnFileChange.Invoke(new List<string>(), new List<int>());
                    }
                }
            }

            // A confirmed dialog with no studies selected raises no event and leaves the box
            // empty.
            if (selectedStudyDirectories != null && selectedStudyDirectories.Count > 0)
            {
                List<string> studyNames = new List<string>();

                foreach (string file in selectedStudyDirectories)
                {
                    string path = Path.GetFullPath(file).TrimEnd(Path.DirectorySeparatorChar);
                    string dir = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar);
                    // The +1 skips the separator after the base directory; for example, directory
                    // C:\Data and path C:\Data\Run1\StudyA give Run1\StudyA.
                    string name = path.Substring(dir.Length + 1);
                    studyNames.Add(name);
                }

                StudiesTextBox.Text = string.Join(Environment.NewLine, studyNames);
                if (OnFileChange != null)
                {
                    OnFileChange.Invoke(studyNames, selectedIDs);
                }
            }
        }
    }
}
