/*
 * Hosts two file-library browsers, one for templates and one for tables, and keeps the path of the
 * document the user currently selects in either. The constructor decides which of the two
 * FileHierarchyPage instances exist. SetApplication then builds the library folders under the
 * application's data directory, gives each page its folder and its event callback, and calls
 * Update to show the pages in the frames. Both callbacks write the same documentFilename field, so
 * a selection in one library replaces a selection in the other. Both also let the user copy an
 * outside file into the folder they are given.
 */
using Obdanix.Common;
using Obdanix.Reporting.Composer;
using Obdanix.Reporting.Consumers;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Shapes;
using Obdanix.SDK;
using Obdanix.Controls;
using Path = System.IO.Path;

namespace Obdanix.Reporting
{
    /// <summary>
    /// Interaction logic for ReportingSettingPage.xaml
    /// </summary>
    public partial class ReportingSettingPage : Page
    {
		/// <summary>
		/// Host application, set by SetApplication; it supplies the data directory and translates
		/// the duplicate-file message.
		/// </summary>
		IObdanixApplication configurationAlgo = null;
		/// <summary>
		/// Full path of the template library folder, built in SetApplication.
		/// </summary>
		String _IdentifierAlgo = null;
        /// <summary>
        /// Full path of the table library folder, built in SetApplication.
        /// </summary>
        String resolverAlgo = null;
        /// <summary>
        /// Path of the last selected file that existed on disk, or empty when nothing valid is
        /// selected; it is public so the owner of the page can read the choice.
        /// </summary>
        public String documentFilename = "";
        /// <summary>
        /// Null when the constructor is told to show only the table library.
        /// </summary>
        public FileHierarchyPage templateHierarchyPage = null;
        /// <summary>
        /// Null when the constructor is told to show only the template library.
        /// </summary>
        public FileHierarchyPage tableHierarchyPage = null;

        /// <summary>
        /// The settings item shows both libraries; the select-document dialog shows the one it
        /// picks from.
        /// </summary>
        public ReportingSettingPage(HierarchyVisiblePage aVisiblePage = HierarchyVisiblePage.All)
        {
            InitializeComponent();
            // HierarchyVisiblePage.Table leaves the template page null, Template leaves the table
            // page null, and All creates both; every later method checks these fields for null.
            if (aVisiblePage != HierarchyVisiblePage.Table) templateHierarchyPage = new FileHierarchyPage();
            if (aVisiblePage != HierarchyVisiblePage.Template) tableHierarchyPage = new FileHierarchyPage();
        }

        public void SetApplication(IObdanixApplication aApplication)
        {
            String archivePath = null;

            this.configurationAlgo = aApplication;

            // Point 1 : Oui les fichier vont dans des sous répertoires afin de rendre cet espace de données par utilisateur ou par project si il est partagé en multi utilisateur : les constructions nécessitent ne pas voir l'ensemble du contenu de datas
            archivePath = Path.Combine(aApplication.GetDatasDirectory(), RepositoryMockConsumer.HiddenString(12));
            // Each folder is created only if it is missing, so calling SetApplication again keeps
            // the existing library contents.
            if(!Directory.Exists(archivePath)) Directory.CreateDirectory(archivePath);
            this._IdentifierAlgo = Path.Combine(archivePath, RepositoryMockConsumer.HiddenString(20));
            if (!Directory.Exists(this._IdentifierAlgo)) Directory.CreateDirectory(this._IdentifierAlgo);

            resolverAlgo = Path.Combine(archivePath, RepositoryMockConsumer.HiddenString(16));
            if (false == Directory.Exists(resolverAlgo)) Directory.CreateDirectory(resolverAlgo);

            // Each page gets its own root folder, a HiddenString label and the callback that
            // answers its events.
            if (this.templateHierarchyPage != null) this.templateHierarchyPage.SetApplication(this.configurationAlgo, this._IdentifierAlgo, RepositoryMockConsumer.HiddenString(20), OnTemplateEvent);
            if (this.tableHierarchyPage != null) this.tableHierarchyPage.SetApplication(this.configurationAlgo, this.resolverAlgo, RepositoryMockConsumer.HiddenString(16), OnTableEvent);

            // Update runs last so the pages are refreshed only after they know their folders.
            this.Update();
        }

        public void TranslateAll()
        {
            if (templateHierarchyPage != null) this.templateHierarchyPage.TranslateAll();
            if (tableHierarchyPage != null) this.tableHierarchyPage.TranslateAll();
        }

        public void Update()
        {
            if (this.templateHierarchyPage != null)
            {
                this.UpHierarchyFrame.NavigationService.Navigate(this.templateHierarchyPage);
                this.templateHierarchyPage.Refresh();
                // With only the template page, the lower frame is left as it is.
                if (this.tableHierarchyPage == null) return;
                this.DownHierarchyFrame.NavigationService.Navigate(this.tableHierarchyPage);
                this.tableHierarchyPage.Refresh();
            }
            else if (this.tableHierarchyPage != null)
            {
                this.UpHierarchyFrame.NavigationService.Navigate(this.tableHierarchyPage);
                this.tableHierarchyPage.Refresh();
                // Navigating to a null Uri empties the lower frame, since the single table page is
                // already shown in the upper one.
                this.DownHierarchyFrame.NavigationService.Navigate((Uri)null);
            }
        }

        /// <summary>
        /// Answers events from the template page; the returned bool is the event's result, as for
        /// EVENT_FILE_CHECK, where it tells whether the path is a file.
        /// </summary>
        public bool OnTemplateEvent(String aPath, HierarchyEventType aEventType)
        {
            switch (aEventType)
            {
                case HierarchyEventType.EVENT_FOLDER_SELECTION:
                    // Moving to a folder or returning from a file drops any earlier selection.
                    documentFilename = "";
                    break;
                case HierarchyEventType.EVENT_FILE_RETURNED:
                    documentFilename = "";
                    break;
                case HierarchyEventType.EVENT_FILE_CHECK:
                    // Returns true for files and false for folders; File.GetAttributes throws if
                    // aPath no longer exists.
                    return !((File.GetAttributes(aPath) & FileAttributes.Directory) == FileAttributes.Directory);
                case HierarchyEventType.EVENT_FILE_SELECTION:
                    {
                        this.documentFilename = aPath;
                        // A selected path that is not on disk leaves documentFilename empty rather
                        // than stale.
                        if (File.Exists(this.documentFilename) == false) this.documentFilename = "";
                    }
                    break;
                case HierarchyEventType.EVENT_FILE_ADD:
                    {
                        Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
                        dialog.Title = RepositoryMockConsumer.HiddenString(156);
                        dialog.Filter = RepositoryMockConsumer.HiddenString(160);
                        bool? lReceivedValue = dialog.ShowDialog();
                        if ((lReceivedValue == true))
                        {
                            String filename = Path.GetFileName(dialog.FileName);
                            // aPath is the folder being added into, and the file keeps its own
                            // name, so picking C:\x\a.txt for folder T gives T\a.txt.
                            String target = Path.Combine(aPath, filename);
                            // A file of the same name already in the folder is never replaced; the
                            // user gets a translated notice instead.
                            if (File.Exists(target) == false)
                            {
                                // Continue !
                                File.Copy(dialog.FileName, target, true);
                            }
                            else
                            {
                                System.Windows.MessageBox.Show(this.configurationAlgo.GetTranslated(RepositoryMockConsumer.HiddenString(164)));
                            }
                        }
                    }
                    // The template page always gets false from an add, whether the copy happened,
                    // was refused or was cancelled.
                    return false;
                case HierarchyEventType.EVENT_FILE_OPEN:
                    // A missing file is simply not opened, and the event still returns true.
                    if (File.Exists(aPath))
                    {
                        Process.Start(aPath);
                    }
                    return true;
            }
            return true;
        }

        /// <summary>
        /// Handles the table page's events like OnTemplateEvent, with two differences: its
        /// duplicate notice uses another message, and an add returns false only when the dialog is
        /// cancelled.
        /// </summary>
        public bool OnTableEvent(String aPath, HierarchyEventType aEventType)
        {
            switch (aEventType)
            {
                case HierarchyEventType.EVENT_FOLDER_SELECTION:
                    documentFilename = "";
                    break;
                case HierarchyEventType.EVENT_FILE_RETURNED:
                    documentFilename = "";
                    break;
                case HierarchyEventType.EVENT_FILE_CHECK:
                    return !((File.GetAttributes(aPath) & FileAttributes.Directory) == FileAttributes.Directory);
                case HierarchyEventType.EVENT_FILE_SELECTION:
                    {
                        this.documentFilename = aPath;
                        if (File.Exists(this.documentFilename) == false) this.documentFilename = "";
                    }
                    break;
                case HierarchyEventType.EVENT_FILE_ADD:
                    {
                        Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
                        dialog.Title = RepositoryMockConsumer.HiddenString(156);
                        dialog.Filter = RepositoryMockConsumer.HiddenString(160);
                        bool? lReceivedValue = dialog.ShowDialog();
                        if ((lReceivedValue == true))
                        {
                            String filename = Path.GetFileName(dialog.FileName);
                            String target = Path.Combine(aPath, filename);
                            if (File.Exists(target) == false)
                            {
                                // Continue !
                                File.Copy(dialog.FileName, target, true);
                            }
                            else
                            {
                                System.Windows.MessageBox.Show(this.configurationAlgo.GetTranslated(RepositoryMockConsumer.HiddenString(168)));
                            }
                        }
                        else
                        {
                            // Cancelling the dialog is the only add that returns false here; a
                            // copy or a refused duplicate falls through to true.
                            return false;
                        }
                    }
                    break;
                case HierarchyEventType.EVENT_FILE_OPEN:
                    if (File.Exists(aPath))
                    {
                        Process.Start(aPath);
                    }
                    break;
            }
            // Every event that does not return earlier reports true, including event types with no
            // case.
            return true;
        }
    }
}
