/*
 * Keeps an undo/redo history of model-editing commands and tracks whether the current study has
 * unsaved model changes on disk. Commands enter through AddCommand, are applied by RedoNextCommand
 * and reverted by UndoLastCommand. Each step notifies the host's command observers, and also its
 * model observers when the command asks for a reload. A pending model file in the study directory,
 * named instance.mpsmodel or <study>.mpsmodel, marks unsaved changes: its presence enables the
 * tracked Save buttons, and CommitModelFiles renames it and its reload companion to their
 * committed names and refreshes backups of four data files. Initialize must run before SetModel,
 * SaveClick or CommitModelFiles, and SetApplication before any command runs, because those methods
 * read the project model and the application.
 */
using Obdanix.Helper;
using MetaPiping;
using Obdanix.SDK;
using Obdanix.Wrappers;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    public class CommandController
    {
        /// <summary>
        /// Host application. It must also implement IObdanixPluginRegistry, because
        /// NotifyModelChangedByCommand casts it to that interface to find the observers.
        /// </summary>
        private IObdanixApplication m_Application;
        private CommandList m_CommandList;
        /// <summary>
        /// Index of the last applied command, from -1 (none applied) to Count - 1. Entries above it
        /// are undone commands that RedoNextCommand can apply again.
        /// </summary>
        private int m_CurrentIndex;
        private ProjectModel m_ProjectModel;
        /// <summary>
        /// Only Save buttons are kept here, so that enable/disable and image changes reach them.
        /// Undo and Redo buttons are not tracked and rely on the bounds checks in UndoLastCommand
        /// and RedoNextCommand.
        /// </summary>
        private List<RibbonButton> m_RibbonButtons;
        /// <summary>
        /// Model handed to every observer on each notification; set by SetModel.
        /// </summary>
        public Model model;

        /// <summary>
        /// An empty history; the model plug-in (ModelController) creates the one instance at start
        /// and hands it to every command observer.
        /// </summary>
        public CommandController()
        {
            m_CommandList = new CommandList();
            m_CurrentIndex = -1;
            m_RibbonButtons = new List<RibbonButton>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetApplication(IObdanixApplication application)
        {
            m_Application = application;
        }

        /// <summary>
        /// Stores the model and sets the Save buttons from disk: enabled with the "ready" image if
        /// a pending model file exists, otherwise disabled. instance.mpsmodel is checked first, and
        /// &lt;study&gt;.mpsmodel only when it is missing, so for a study named Pipe1 with both
        /// files present, instance.mpsmodel decides. Reads m_ProjectModel, so Initialize must have
        /// run.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetModel(Model aModel)
        {
            model = aModel;

            string l_Directory = m_ProjectModel.GetCurrentStudyDirectory();
            string fileName = m_ProjectModel.GetCurrentStudy().StudyName;
            string fullPath = Path.Combine(l_Directory, "instance.mpsmodel");
            if (!File.Exists(fullPath))
            {
                fullPath = Path.Combine(l_Directory, fileName + ".mpsmodel");
            }
            if (File.Exists(fullPath))
            {
                ShowNeedToSaveButton();
            }
            else
            {
                foreach(RibbonButton ribbonButton in m_RibbonButtons)
                {
                    ribbonButton.LargeImageSource = WPFUtils.CreateBitmapImage("save_anotate.bmp");
                    ribbonButton.IsEnabled = false;
                    ribbonButton.InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Clears the history and resets the index to -1, so commands recorded for a previous
        /// project cannot be undone against the new one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize(ProjectModel aProjectModel)
        {
            m_CommandList.Clear();
            m_CurrentIndex = -1;
            m_ProjectModel = aProjectModel;
        }

        /// <summary>
        /// Discards every undone command above the current index, appends the new one and applies
        /// it at once through RedoNextCommand. Example: with 5 commands and index 2, indices 4 and
        /// then 3 are removed, the new command lands at index 3, is redone, and the index becomes
        /// 3.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddCommand(BaseCommand aCommand)
        {
            for (int i = m_CommandList.Count - 1; i > m_CurrentIndex; i--)
            {
                m_CommandList.RemoveAt(i);
            }
            m_CommandList.Add(aCommand);
            RedoNextCommand();
        }

        /// <summary>
        /// Creates a Save button that starts disabled and registers it, so that later save-state
        /// changes update it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RibbonButton AddSaveRibbonButton(RibbonGroup aRibbonGroup)
        {
            RibbonButton saveRibbonButton;
            saveRibbonButton = new RibbonButton();
            saveRibbonButton.LargeImageSource = WPFUtils.CreateBitmapImage("save_anotate.bmp");
            saveRibbonButton.Label = "Save";
            saveRibbonButton.Click += SaveClick;
            saveRibbonButton.IsEnabled = false;
            aRibbonGroup.Items.Add(saveRibbonButton);
            m_RibbonButtons.Add(saveRibbonButton);
            return saveRibbonButton;
        }

        /// <summary>
        /// Unlike the Save button, this one is not registered, so it never gets disabled; a click
        /// with nothing to undo does nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RibbonButton AddUndoRibbonButton(RibbonGroup aRibbonGroup)
        {
            RibbonButton undoRibbonButton;
            undoRibbonButton = new RibbonButton();
            undoRibbonButton.SmallImageSource = WPFUtils.CreateBitmapImage("undocal.bmp");
            undoRibbonButton.Label = "Undo";
            undoRibbonButton.Click += UndoClick;
            aRibbonGroup.Items.Add(undoRibbonButton);
            return undoRibbonButton;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RibbonButton AddRedoRibbonButton(RibbonGroup aRibbonGroup)
        {
            RibbonButton redoRibbonButton;
            redoRibbonButton = new RibbonButton();
            redoRibbonButton.SmallImageSource = WPFUtils.CreateBitmapImage("redocal.bmp");
            redoRibbonButton.Label = "Redo";
            redoRibbonButton.Click += RedoClick;
            aRibbonGroup.Items.Add(redoRibbonButton);
            return redoRibbonButton;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UndoClick(object sender, RoutedEventArgs e)
        {
            UndoLastCommand();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RedoClick(object sender, RoutedEventArgs e)
        {
            RedoNextCommand();
        }

        /// <summary>
        /// Applies the command just above the current index, if there is one, then advances the
        /// index. Redo runs before the increment, so if it throws, the index still points at the
        /// last applied command. Observers are then notified, and Save is enabled if the command
        /// changes saved data.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RedoNextCommand()
        {
            if (m_CurrentIndex < m_CommandList.Count - 1)
            {
                BaseCommand l_Command = m_CommandList[m_CurrentIndex + 1];
                l_Command.Redo();
                m_CurrentIndex++;

                NotifyModelChangedByCommand(l_Command.NeedToReloadModelAfterCommand, l_Command);
                if (l_Command.NeedToSaveModelAfterCommand)
                {
                    ShowNeedToSaveButton();
                }
            }
        }

        /// <summary>
        /// Reverts the command at the current index and steps back; at index -1 nothing happens.
        /// The undone command's own reload and save flags drive the notification, as on redo.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UndoLastCommand()
        {
            if (m_CurrentIndex > -1)
            {
                BaseCommand l_Command = m_CommandList[m_CurrentIndex];
                l_Command.Undo();
                m_CurrentIndex--;

                NotifyModelChangedByCommand(l_Command.NeedToReloadModelAfterCommand, l_Command);
                if (l_Command.NeedToSaveModelAfterCommand)
                {
                    ShowNeedToSaveButton();
                }
            }
        }

        /// <summary>
        /// Every command observer hears of each applied or undone command. Model observers are told
        /// only when the command's reload flag is set, always as a Design-model change with false
        /// as the third argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyModelChangedByCommand(bool aCommandNeedToReloadModelAfterCommand, BaseCommand aCommand)
        {
            PrepareModelForObservers(model);
            foreach (IObdanixCommandObserver modelObserver in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixCommandObserver>())
            {
                modelObserver.ModelChangedByCommand(model, aCommand);
            }
            if (aCommandNeedToReloadModelAfterCommand)
            {
                foreach (IObdanixModelObserver modelObserver in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixModelObserver>())
                {
                    modelObserver.ModelChanged(model, ModelType.Design, false);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PrepareModelForObservers(Model aMode)
        {
        }

        /// <summary>
        /// Commits only if a pending model file exists, found by the same two-step lookup as in
        /// SetModel; otherwise the click does nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveClick(object sender, RoutedEventArgs e)
        {
            string l_Directory = m_ProjectModel.GetCurrentStudyDirectory();

            string fileName = m_ProjectModel.GetCurrentStudy().StudyName;
            string fullPath = Path.Combine(l_Directory, "instance.mpsmodel");

            if (!File.Exists(fullPath))
            {
                fullPath = Path.Combine(l_Directory, fileName + ".mpsmodel");
            }

            if (File.Exists(fullPath))
            {
                CommitModelFiles();
            }
        }

        /// <summary>
        /// Reports saved when no project is loaded, or when neither instance.mpsmodel nor
        /// &lt;study&gt;.mpsmodel exists; a pending file of either name means unsaved changes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsModelSaved()
        {
            if (m_ProjectModel != null)
            {
                string l_Directory = m_ProjectModel.GetCurrentStudyDirectory();
                string fileName = m_ProjectModel.GetCurrentStudy().StudyName;
                string fullPath = Path.Combine(l_Directory, "instance.mpsmodel");
                if (!File.Exists(fullPath))
                {
                    fullPath = Path.Combine(l_Directory, fileName + ".mpsmodel");
                }

                return !File.Exists(fullPath);
            }

            return true;
        }

        /// <summary>
        /// Resolves a pending model file left on disk. With none, stale data backups are removed
        /// and true is returned. With one, the user chooses: Yes commits it as Save does, removes
        /// the data backups and returns true; No deletes the pending and reload-backup files, moves
        /// each existing data backup over its data file, and returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CheckSavedModel()
        {
            if (m_ProjectModel == null)
            {
                return true;
            }

            string l_Directory = m_ProjectModel.GetCurrentStudyDirectory();

            string fileName = m_ProjectModel.GetCurrentStudy().StudyName;
            string unloadedPath = Path.Combine(l_Directory, fileName + ".Unloaded");
            string reloadedPath = Path.Combine(l_Directory, fileName + ".Reloaded");
            string backupPath = Path.Combine(l_Directory, fileName + ".mpsmodel");
            string reloadBackupPath = Path.Combine(l_Directory, fileName + ".Reload.mpsmodel");

            // Same fallback rule as in CommitModelFiles: a pending fixed-name model file takes
            // precedence, and otherwise the fixed "instance" names apply only when none of the four
            // study-named files exist.
            if (File.Exists(Path.Combine(l_Directory, "instance.mpsmodel")) || (!File.Exists(backupPath) && !File.Exists(reloadBackupPath) && !File.Exists(unloadedPath) && !File.Exists(reloadedPath)))
            {
                backupPath = Path.Combine(l_Directory, "instance.mpsmodel");
                reloadBackupPath = Path.Combine(l_Directory, "Reload.instance.mpsmodel");
            }

            // Four data files and their backup copies, named through AnnotationInterpreter. These
            // names must match those built in CommitModelFiles.
            string dataPath1 = Path.Combine(l_Directory, AnnotationInterpreter.HiddenString(124));
            string dataPath2 = Path.Combine(l_Directory, AnnotationInterpreter.HiddenString(128));
            string dataPath3 = Path.Combine(l_Directory, AnnotationInterpreter.HiddenString(132));
            string dataPath4 = Path.Combine(l_Directory, AnnotationInterpreter.HiddenString(136));
            string dataBackupPath1 = Path.Combine(l_Directory, AnnotationInterpreter.HiddenString(140));
            string dataBackupPath2 = Path.Combine(l_Directory, AnnotationInterpreter.HiddenString(144));
            string dataBackupPath3 = Path.Combine(l_Directory, AnnotationInterpreter.HiddenString(148));
            string dataBackupPath4 = Path.Combine(l_Directory, AnnotationInterpreter.HiddenString(152));

            if (File.Exists(backupPath))
            {
                if (MessageBox.Show(m_Application.GetTranslated("Model was not properly saved! Click No and save model. Click Yes to reload saved model!"), "Missing model file!", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    CommitModelFiles();

                    if (File.Exists(dataBackupPath1))
                    {
                        File.Delete(dataBackupPath1);
                    }
                    if (File.Exists(dataBackupPath2))
                    {
                        File.Delete(dataBackupPath2);
                    }
                    if (File.Exists(dataBackupPath3))
                    {
                        File.Delete(dataBackupPath3);
                    }
                    if (File.Exists(dataBackupPath4))
                    {
                        File.Delete(dataBackupPath4);
                    }
                    return true;
                }

                // On the No path, the uncommitted model is discarded and the data files are rolled
                // back to the copies made at the last commit.
                File.Delete(backupPath);
                File.Delete(reloadBackupPath);

                if (File.Exists(dataBackupPath1))
                {
                    // The target is deleted first because File.Move fails when the destination
                    // already exists.
                    File.Delete(dataPath1);
                    File.Move(dataBackupPath1, dataPath1);
                    File.Delete(dataBackupPath1);
                }
                if (File.Exists(dataBackupPath2))
                {
                    File.Delete(dataPath2);
                    File.Move(dataBackupPath2, dataPath2);
                    File.Delete(dataBackupPath2);
                }
                if (File.Exists(dataBackupPath3))
                {
                    File.Delete(dataPath3);
                    File.Move(dataBackupPath3, dataPath3);
                    File.Delete(dataBackupPath3);
                }
                if (File.Exists(dataBackupPath4))
                {
                    File.Delete(dataPath4);
                    File.Move(dataBackupPath4, dataPath4);
                    File.Delete(dataBackupPath4);
                }
                return false;
            }

            // No pending model: the backups from the last commit are no longer needed for a
            // rollback and are removed.
            if (File.Exists(dataBackupPath1))
            {
                File.Delete(dataBackupPath1);
            }
            if (File.Exists(dataBackupPath2))
            {
                File.Delete(dataBackupPath2);
            }
            if (File.Exists(dataBackupPath3))
            {
                File.Delete(dataBackupPath3);
            }
            if (File.Exists(dataBackupPath4))
            {
                File.Delete(dataBackupPath4);
            }

            return true;
        }

        /// <summary>
        /// Enables every tracked Save button and switches it to the "ready" image.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowNeedToSaveButton()
        {
            foreach (RibbonButton ribbonButton in m_RibbonButtons)
            {
                ribbonButton.LargeImageSource = WPFUtils.CreateBitmapImage("save_anotate_ready.bmp");
                ribbonButton.IsEnabled = true;
                ribbonButton.InvalidateVisual();
            }
        }

        /// <summary>
        /// The pending model file must exist, since File.Move throws otherwise; SaveClick and
        /// CheckSavedModel both check this before calling.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CommitModelFiles()
        {
            string l_Directory = m_ProjectModel.GetCurrentStudyDirectory();

            string fileName = m_ProjectModel.GetCurrentStudy().StudyName;
            string backupPath = Path.Combine(l_Directory, fileName + ".mpsmodel");
            string unloadedPath = Path.Combine(l_Directory, fileName + ".Unloaded");
            string reloadBackupPath = Path.Combine(l_Directory, fileName + ".Reload.mpsmodel");
            string reloadedPath = Path.Combine(l_Directory, fileName + ".Reloaded");

            // When the fixed-name pending model file exists, or no study-named file of any of the
            // four kinds exists, the fixed "instance" names are used instead. This must choose the
            // same set that SetModel, SaveClick and IsModelSaved detected.
            if (File.Exists(Path.Combine(l_Directory, "instance.mpsmodel")) || (!File.Exists(backupPath) && !File.Exists(unloadedPath) && !File.Exists(reloadBackupPath) && !File.Exists(reloadedPath)))
            {
                backupPath = Path.Combine(l_Directory, "instance.mpsmodel");
                unloadedPath = Path.Combine(l_Directory, AnnotationInterpreter.HiddenString(168));
                reloadBackupPath = Path.Combine(l_Directory, "Reload.instance.mpsmodel");
                reloadedPath = Path.Combine(l_Directory, AnnotationInterpreter.HiddenString(172));
            }

            string dataPath1 = Path.Combine(l_Directory, AnnotationInterpreter.HiddenString(124));
            string dataPath2 = Path.Combine(l_Directory, AnnotationInterpreter.HiddenString(128));
            string dataPath3 = Path.Combine(l_Directory, AnnotationInterpreter.HiddenString(132));
            string dataPath4 = Path.Combine(l_Directory, AnnotationInterpreter.HiddenString(136));
            string dataBackupPath1 = Path.Combine(l_Directory, AnnotationInterpreter.HiddenString(140));
            string dataBackupPath2 = Path.Combine(l_Directory, AnnotationInterpreter.HiddenString(144));
            string dataBackupPath3 = Path.Combine(l_Directory, AnnotationInterpreter.HiddenString(148));
            string dataBackupPath4 = Path.Combine(l_Directory, AnnotationInterpreter.HiddenString(152));

            // An older committed file is removed first, because File.Move does not overwrite an
            // existing destination.
            if (File.Exists(unloadedPath))
            {
                File.Delete(unloadedPath);
            }

            File.Move(backupPath, unloadedPath);
            File.Delete(backupPath);

            // The reload companion is optional and is promoted only when present.
            if (File.Exists(reloadBackupPath))
            {
                if (File.Exists(reloadedPath))
                {
                    File.Delete(reloadedPath);
                }
                File.Move(reloadBackupPath, reloadedPath);
                File.Delete(reloadBackupPath);
            }

            // Old backups are deleted first because File.Copy without the overwrite flag fails on
            // an existing target. Each of the four data files must exist, or its copy throws.
            // Afterwards the backups hold the state that CheckSavedModel restores on No.
            if (File.Exists(dataBackupPath1))
            {
                File.Delete(dataBackupPath1);
            }
            if (File.Exists(dataBackupPath2))
            {
                File.Delete(dataBackupPath2);
            }
            if (File.Exists(dataBackupPath3))
            {
                File.Delete(dataBackupPath3);
            }
            if (File.Exists(dataBackupPath4))
            {
                File.Delete(dataBackupPath4);
            }

            File.Copy(dataPath1, dataBackupPath1);
            File.Copy(dataPath2, dataBackupPath2);
            File.Copy(dataPath3, dataBackupPath3);
            File.Copy(dataPath4, dataBackupPath4);

            // Leaves the buttons in the same disabled state that SetModel sets when no pending
            // file exists.
            foreach (RibbonButton ribbonButton in m_RibbonButtons)
            {
                ribbonButton.LargeImageSource = WPFUtils.CreateBitmapImage("save_anotate.bmp");
                ribbonButton.IsEnabled = false;
                ribbonButton.InvalidateVisual();
            }

            // If the study records an OriginalFre path lying directly in the study directory
            // (compared as exact strings from Path.GetDirectoryName), that file is replaced by a
            // copy of the committed reload file. An empty value or a path elsewhere is left alone.
            string patternToMatch = m_ProjectModel.GetCurrentStudy().OriginalFre;

            if ("" != patternToMatch)
            {
                if (Path.GetDirectoryName(patternToMatch) == l_Directory)
                {
                    if (File.Exists(patternToMatch))
                    {
                        File.Delete(patternToMatch);
                    }
                    File.Copy(reloadedPath, patternToMatch);
                }
            }
        }
    }
}
