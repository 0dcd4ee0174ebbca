/*
 * Hosts a text editor for a card-based input file and keeps it in step with the design model, the
 * selection and the host plugins. The host injects the application, controllers, working directory
 * and model through the setters, and most commands dereference those fields, so the setters must
 * run first. Card commands find the card under the caret with FreReader.ReadCurrentCard, open a
 * dialog on it, and write the result back through ReplaceCard as one undo step. Refresh parses the
 * editor text into a new Model, carries user settings over from the current model, saves the text
 * and the model to the working directory, and then notifies the plugins and the specification
 * controller. A single highlighted line is tracked in highlightedLine and toggled through one
 * registered line style.
 */
using Alternet.Editor.Wpf;
using Alternet.Syntax.Lexer;
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Metal.Dialogs;
using Obdanix.MetaPiping.Metal.Pages;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Specification;
using Obdanix.SDK;
using Obdanix.Templates;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for MetalEditorPage.xaml
    /// </summary>
    
    public partial class MetalEditorPage : System.Windows.Controls.Page
    {
        /// <summary>
        /// Host application; supplies settings and translations, and is cast to
        /// IObdanixPluginRegistry during refresh to enumerate plugins.
        /// </summary>
        private IObdanixApplication application;
        private CommandController commandController;
        private SpecController specController;
        private ProjectModel project;
        private string workingDirectory;
        /// <summary>
        /// Index returned when InitializeComponents registers the highlight style; SetHighlight and
        /// ClearHighlight toggle this style on and off.
        /// </summary>
        private int highlightLineStyle;
        private SelectionController selectionController;
        /// <summary>
        /// Row that currently carries the highlight style, or -1 for none; ClearHighlight toggles
        /// only when this is not -1.
        /// </summary>
        private int highlightedLine;
        /// <summary>
        /// Read from settings in SetWorkingDirectory (15 without a settings controller) and handed
        /// to the SmartCoordinates dialog.
        /// </summary>
        private int coordinatesPrecision;
        /// <summary>
        /// Replaced by a freshly parsed model each time RefreshCommand_Executed completes.
        /// </summary>
        public Model model;
        /// <summary>
        /// Set to true at the start of RefreshCommand_Executed and back to false at its last line.
        /// </summary>
        public bool refreshing;
        private DrawController drawController;
        /// <summary>
        /// Assigned only by SetLeftUpFrame.
        /// </summary>
        public Frame leftUpFrame;
        public MetalEditorPage()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Must run before any other member is used; it installs the lexer, shows the edit margin,
        /// makes tabs insert spaces and registers the highlight style, keeping its index.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitializeComponents(IObdanixApplication aApplication)
        {
            this.application = aApplication;
            this.Editor.Lexer = new FreParser();
            this.Editor.EditMargin.Visible = true;
            ((ITabulation)this.Editor.Lines).UseSpaces = true;
            // No row is highlighted yet, so the first ClearHighlight call does nothing.
            this.highlightedLine = -1;
            // BeyondEol extends the style past the last character, so the whole row appears marked
            // rather than only its text.
            this.highlightLineStyle = this.Editor.LineStyles.AddLineStyle(MappingValueTemplate.HiddenString(0), System.Drawing.Color.Black,
                System.Drawing.Color.Yellow, System.Drawing.Color.Gray, -1, LineStyleOptions.BeyondEol);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCommandController(CommandController aCommandController)
        {
            this.commandController = aCommandController;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetSpecificationController(SpecController aSpecController)
        {
            this.specController = aSpecController;
        }
        /// <summary>
        /// Stores the directory and project used by refresh and printing, then applies four editor
        /// settings from a single settings section. Without a settings controller, fixed defaults
        /// are used instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetWorkingDirectory(string aDirectory, ProjectModel aNewProject)
        {
            IObdanixSettingsController obdanixSettingsController;
            string value;
            this.workingDirectory = aDirectory;
            this.project = aNewProject;
            if ((obdanixSettingsController = this.application.GetSettingsController()) != null)
            {
                // Convert.ToInt32 turns a null setting into 0 and throws on text that is not a
                // number.
                this.coordinatesPrecision = Convert.ToInt32(obdanixSettingsController.GetSettingValue(MappingValueTemplate.HiddenString(4), MappingValueTemplate.HiddenString(8)));
                // The line-number toggle is checked only when the stored value equals 1;
                // tbLineNumbers_Checked and tbLineNumbers_Unchecked turn the toggle state into
                // line-number visibility.
                this.tbLineNumbers.IsChecked = new bool?(Convert.ToInt32(obdanixSettingsController.GetSettingValue(MappingValueTemplate.HiddenString(4), MappingValueTemplate.HiddenString(12))) == 1);
                int num = Convert.ToInt32(obdanixSettingsController.GetSettingValue(MappingValueTemplate.HiddenString(4), MappingValueTemplate.HiddenString(16)));
                // A zero or negative stored size falls back to 14; for example, 0 gives 14 and 12
                // gives 12.
                this.Editor.FontSize = num > 0 ? num : 14;
                value = (string)obdanixSettingsController.GetSettingValue(MappingValueTemplate.HiddenString(4), MappingValueTemplate.HiddenString(20));
                // A help path that does not exist on disk is replaced by an empty string before
                // being handed to PSLibrary.
                if (!File.Exists(value))
                {
                    value = "";
                }
            }
            else
            {
                this.coordinatesPrecision = 15;
                this.tbLineNumbers.IsChecked = true;
                this.Editor.FontSize = 14;
                value = "";
            }
            PSLibrary.SetHelpFile(value);
        }
        /// <summary>
        /// Stores the model and shows the warning button only when Errors is non-null and holds at
        /// least one entry.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDesignModel(Model aModel)
        {
            this.model = aModel;
            this.WarningButton.Visibility = (this.model.Errors == null || this.model.Errors.Count <= 0 ? Visibility.Hidden : Visibility.Visible);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetSelectionController(SelectionController aSelectionController)
        {
            this.selectionController = aSelectionController;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDrawController(DrawController aDrawController)
        {
            this.drawController = aDrawController;
        }
        /// <summary>
        /// Moves the caret to the card of a single selected restraint or element and highlights it.
        /// Exits early when there is no model, the model has no cards, or no selection controller
        /// has been set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SelectionChanged()
        {
            int num;
            int line;
            if (this.model != null)
            {
                if (this.model.Cards.Count != 0)
                {
                    if (this.selectionController != null)
                    {
                        // The old highlight is cleared before the count check, so a multiple or
                        // empty selection leaves no highlighted row.
                        this.ClearHighlight();
                        if (this.selectionController.selectedList.Count == 1)
                        {
                            num = -1;
                            if (this.selectionController.GetSelectionType() == Obdanix.MetaPiping.Selection.SelectionType.Restraint)
                            {
                                // The object's Line is an index into model.Cards, not an editor
                                // row; it stays -1 for any other selection type.
                                num = ((Restraint)this.selectionController.selectedList[0]).Line;
                            }
                            else if (this.selectionController.GetSelectionType() == Obdanix.MetaPiping.Selection.SelectionType.Element)
                            {
                                num = ((Element)this.selectionController.selectedList[0]).Line;
                            }
                            if (num != -1)
                            {
                                line = this.model.Cards[num].BaseLine;
                                this.Editor.Position = new System.Drawing.Point(0, line);
                                this.SetHighlight(line);
                                ((UIElement)this.Editor).Focus();
                                this.HideLeftUpFrame();
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Loads the file with the encoding named by a settings string; a missing file or one with
        /// no lines falls back to ClearEditor(true).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadFreFile(string aFilename)
        {
            if (File.Exists(aFilename))
            {
                this.Editor.Lines.LoadFile(aFilename, Encoding.GetEncoding(MappingValueTemplate.HiddenString(24)));
                if (this.Editor.Lines.Count != 0)
                {
                    this.toolbar.Visibility = Visibility.Visible;
                    // The loaded text replaces every row, so any previously stored highlight row
                    // no longer applies.
                    this.highlightedLine = -1;
                }
                else
                {
                    this.ClearEditor(true);
                }
            }
            else
            {
                this.ClearEditor(true);
            }
        }
        /// <summary>
        /// Leaves the editor holding exactly one line and sets the toolbar's visibility from the
        /// flag.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearEditor(bool aHideToolbar)
        {
            this.Editor.Lines.Clear();
            this.Editor.Lines.Add(MappingValueTemplate.HiddenString(28));
            if (aHideToolbar)
            {
                this.toolbar.Visibility = Visibility.Hidden;
                return;
            }
            this.toolbar.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Returns true only when the text was modified and the user's answer equals
        /// aMessageBoxResult (Yes by default); in that case it first refreshes the model if
        /// aRefreshing is set. Every path ends with Modified false, so a second call returns false
        /// until the text changes again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CheckModifications(string aMessage, bool aRefreshing = true, MessageBoxResult aMessageBoxResult = System.Windows.MessageBoxResult.Yes)
        {
            if (!this.Editor.Source.Modified)
            {
                this.Editor.Source.Modified = false;
                return false;
            }
            // A caller passing No as the expected result makes the refresh run when the user
            // answers No.
            if (MessageBox.Show(aMessage, MappingValueTemplate.HiddenString(32), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != aMessageBoxResult)
            {
                this.Editor.Source.Modified = false;
                return false;
            }
            if (aRefreshing)
            {
                // RefreshCommand_Executed does not read its arguments, so null is passed for both.
                this.RefreshCommand_Executed(null, null);
            }
            this.Editor.Source.Modified = false;
            return true;
        }
        /// <summary>
        /// Removes every line style from the source, not only the highlight, and redraws; the index
        /// is reset so ClearHighlight will not toggle a style that is already gone.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetLineStyles()
        {
            this.highlightedLine = -1;
            this.Editor.Source.LineStyles.Clear();
            this.Editor.Invalidate();
        }
        /// <summary>
        /// ToggleLineStyle flips the style, so toggling a row that lacks it would add it; the -1
        /// guard keeps each toggle paired with a preceding SetHighlight.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearHighlight()
        {
            if (this.highlightedLine != -1)
            {
                this.Editor.Source.LineStyles.ToggleLineStyle(this.highlightedLine, 1, this.highlightLineStyle);
                this.highlightedLine = -1;
            }
        }
        /// <summary>
        /// Does not remove an earlier highlight; callers run ClearHighlight first, because
        /// otherwise the old row keeps its style and is no longer tracked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetHighlight(int line)
        {
            this.Editor.Source.LineStyles.ToggleLineStyle(line, 1, this.highlightLineStyle);
            this.highlightedLine = line;
        }
        /// <summary>
        /// Opens the card editor for the card at the caret row. When called with null arguments
        /// (from EditCardCommand), the mouse position check is skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Editor_PreviewMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            FreCard freCard = null;
            int units = 0;
            char delimiter = '\0';
            bool zVertical = false;
            int firstLine = 0;
            int lastLine = 0;
            this.ClearHighlight();
            int y = this.Editor.Position.Y;
            if (e != null)
            {
                // The click column is compared with the length of the caret row; a click at or
                // past the end of that row returns without setting Handled, so the editor keeps
                // its own double-click behaviour. For example, on a row "ABC" a click at column 3
                // returns.
                System.Drawing.Point point = this.Editor.ScreenToText(Mouse.GetPosition(this.Editor));
                if (point.X >= this.Editor.Lines[y].Length)
                {
                    return;
                }
                e.Handled = true;
            }
            // Besides the card, this yields the file's units and delimiter and the first and last
            // rows the card spans, which ReplaceCard needs.
            FreReader.ReadCurrentCard(y, this.Editor.Strings, out freCard, out units, out delimiter, out zVertical, out firstLine, out lastLine);
            // A null card, or a card with the one excluded name, shows a message instead of the
            // editor.
            if (freCard == null || freCard.Name == MappingValueTemplate.HiddenString(36))
            {
                System.Windows.Forms.MessageBox.Show(MappingValueTemplate.HiddenString(40));
                return;
            }
            this.SetHighlight(y);
            CardEditor cardEditor = new CardEditor(freCard, units, delimiter);
            if (cardEditor.ShowDialog().GetValueOrDefault())
            {
                // On OK the card's rows are rewritten; on cancel the highlight set above is
                // removed.
                this.ReplaceCard(freCard, firstLine, lastLine);
            }
            else
            {
                this.ClearHighlight();
            }
            ((UIElement)this.Editor).Focus();
        }
        /// <summary>
        /// Formats the card with OutputText and swaps it in for rows aFirstLine through aLastLine
        /// inside one undo group, so a single undo restores the old text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReplaceCard(FreCard aCard, int aFirstLine, int aLastLine)
        {
            int lineCount = 0;
            List<string> lines = new List<string>();
            aCard.OutputText(lines, ref lineCount);
            this.Editor.Source.BeginUndoUpdate();
            // The block runs from column 0 of the first row to the end of the last row; for
            // example, rows 10 to 12 give the rectangle (0, 10, length of row 12, 2).
            this.Editor.Source.DeleteBlock(new System.Drawing.Rectangle(0, aFirstLine, this.Editor.Lines[aLastLine].Length, aLastLine - aFirstLine), true);
            // Insertion starts at column 0 of the first deleted row, so the new text takes the old
            // card's place.
            this.Editor.Source.Position = new System.Drawing.Point(0, aFirstLine);
            this.Editor.Source.InsertBlock(lines.ToArray(), true);
            this.Editor.Source.EndUndoUpdate();
            // The highlighted row was among the deleted rows, so the index is dropped.
            this.highlightedLine = -1;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Editor_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }
        /// <summary>
        /// Sets the page title from the application's translation of a fixed key.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TranslateAll()
        {
            this.Title.Text = this.application.GetTranslated(MappingValueTemplate.HiddenString(44));
        }
        /// <summary>
        /// Cut, copy, comment and uncomment are enabled only while the selection is non-empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CutCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !this.Editor.Selection.IsEmpty;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CutCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.Editor.Selection.Cut();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CopyCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !this.Editor.Selection.IsEmpty;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CopyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.Editor.Selection.Copy();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PasteCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Paste is enabled only while the clipboard holds text.
            e.CanExecute = System.Windows.Clipboard.ContainsText();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PasteCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.Editor.Selection.Paste();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HelpCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        /// <summary>
        /// Shows the help topic named after the card at the caret, using the help file set in
        /// SetWorkingDirectory; nothing happens when no card is found there.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HelpCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            FreCard freCard = null;
            int units = 0;
            char delimiter = '\0';
            bool zVertical = false;
            int firstLine = 0;
            int lastLine = 0;
            FreReader.ReadCurrentCard(this.Editor.Position.Y, this.Editor.Strings, out freCard, out units, out delimiter, out zVertical, out firstLine, out lastLine);
            if (freCard != null)
            {
                PSLibrary.ShowHelp(freCard.Name, "");
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CommentCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !this.Editor.Selection.IsEmpty;
        }
        /// <summary>
        /// Inserts the same prefix at column 0 of every selected row, with all inserts grouped as
        /// one undo step.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CommentCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            System.Drawing.Rectangle selectionRect = this.Editor.Selection.SelectionRect;
            this.Editor.Source.BeginUndoUpdate();
            // Bottom is inclusive, so a selection covering rows 3 to 5 prefixes three rows,
            // including row 5 even when the selection ends at its column 0.
            for (int line = selectionRect.Top; line <= selectionRect.Bottom; line++)
            {
                this.Editor.Source.Position = new System.Drawing.Point(0, line);
                this.Editor.Source.InsertBlock(MappingValueTemplate.HiddenString(48), true);
            }
            this.Editor.Source.EndUndoUpdate();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UncommentCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !this.Editor.Selection.IsEmpty;
        }
        /// <summary>
        /// Removes a leading '*' from each selected row that starts with one; other rows are left
        /// unchanged, and the whole pass is one undo step.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UncommentCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            System.Drawing.Rectangle selectionRect = this.Editor.Selection.SelectionRect;
            this.Editor.Source.BeginUndoUpdate();
            for (int line = selectionRect.Top; line <= selectionRect.Bottom; line++)
            {
                // Checking the length first keeps empty rows from being indexed at position 0.
                if (this.Editor.Strings[line].Length != 0 && this.Editor.Strings[line][0] == '*')
                {
                    this.Editor.Source.Position = new System.Drawing.Point(0, line);
                    this.Editor.Source.DeleteRight(1, true);
                }
            }
            this.Editor.Source.EndUndoUpdate();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EditCardCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        /// <summary>
        /// Reuses the double-click path with null arguments, so the card at the caret is edited
        /// regardless of where the mouse is.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EditCardCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.Editor_PreviewMouseDoubleClick(null, null);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NewCardCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        /// <summary>
        /// Lets the user choose a card type, fill it in, and insert it above the caret row as one
        /// undo step.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NewCardCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.ClearHighlight();
            FreCard freCard = new FreCard();
            CardList cardList = new CardList(freCard);
            // The list dialog writes the chosen name into freCard; an empty name is treated the
            // same as a cancel.
            if (cardList.ShowDialog().GetValueOrDefault() && freCard.Name != "")
            {
                int units = 0;
                char delimiter = '\0';
                bool zVertical = false;
                // Units and delimiter come from the file's IDEN card, so the new card is formatted
                // to match the rest of the file.
                FreReader.ReadIDEN(this.Editor.Strings, out units, out delimiter, out zVertical);
                CardEditor cardEditor = new CardEditor(freCard, units, delimiter);
                if (cardEditor.ShowDialog().GetValueOrDefault())
                {
                    int lineCount = 0;
                    List<string> lines = new List<string>();
                    freCard.OutputText(lines, ref lineCount);
                    // A blank row is appended so the inserted card stays separated from the row it
                    // pushes down.
                    lines.Add("");
                    this.Editor.Source.BeginUndoUpdate();
                    // Moving to column 0 of the caret row makes the card land above that row's
                    // existing text instead of splitting it.
                    this.Editor.Source.Position = new System.Drawing.Point(0, this.Editor.Source.Position.Y);
                    this.Editor.Source.InsertBlock(lines.ToArray(), true);
                    this.Editor.Source.EndUndoUpdate();
                }
            }
            ((UIElement)this.Editor).Focus();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        /// <summary>
        /// Rebuilds the model from the editor text, migrates user settings from the current model,
        /// then saves and broadcasts the result. The two message-box paths can abandon the run
        /// before the current model is replaced.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.refreshing = true;
            // Selection and line styles are dropped because the old model's objects and card rows
            // may not exist in the new parse.
            this.selectionController.UnselectList();
            this.ResetLineStyles();
            // The text is parsed with an empty file name, reusing the current model's default room
            // temperature and densities.
            Model newModel = new Model(default(ObdanixModule));
            newModel.ReadFreFile("", this.Editor.Lines, this.model.DefaultRoomTemperature, this.model.DefaultOperatingDensity, this.model.DefaultTestDensity);
            // Only when specifications exist and no longer fit the new model is the user asked; No
            // leaves the current model and the files untouched.
            if (this.model.Specifications.Count != 0 && !this.specController.IsSpecificationCompatible(newModel))
            {
                if (System.Windows.Forms.MessageBox.Show(MappingValueTemplate.HiddenString(52), MappingValueTemplate.HiddenString(32), System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No)
                {
                    return;
                }
                // Accepting discards the specifications, renames sections and materials for the
                // new model, and passes the new model to each metal loader plugin that also
                // observes commands.
                this.model.Specifications.Clear();
                this.specController.RenameSectionsAndMaterialsFromStart(newModel);
                foreach (IObdanixMetalLoader loader in (this.application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixMetalLoader>())
                {
                    IObdanixCommandObserver observer = loader as IObdanixCommandObserver;
                    if (observer != null)
                    {
                        observer.ModelChangedByCommand(newModel, null);
                    }
                }
            }
            // The new model takes over the specifications, which are empty if they were discarded
            // above.
            newModel.Specifications = this.model.Specifications;
            // If the model is out of specification, declining shows a message and stops; accepting
            // deletes three result files from the working directory so outdated results do not
            // remain.
            if (!this.specController.IsOutOfSpecificationCompatible(newModel))
            {
                if (System.Windows.Forms.MessageBox.Show(MappingValueTemplate.HiddenString(56), MappingValueTemplate.HiddenString(32), System.Windows.Forms.MessageBoxButtons.YesNo) != System.Windows.Forms.DialogResult.Yes)
                {
                    System.Windows.Forms.MessageBox.Show(MappingValueTemplate.HiddenString(72));
                    return;
                }
                string resultFile = Path.Combine(this.workingDirectory, MappingValueTemplate.HiddenString(60));
                if (File.Exists(resultFile))
                {
                    File.Delete(resultFile);
                }
                resultFile = Path.Combine(this.workingDirectory, MappingValueTemplate.HiddenString(64));
                if (File.Exists(resultFile))
                {
                    File.Delete(resultFile);
                }
                resultFile = Path.Combine(this.workingDirectory, MappingValueTemplate.HiddenString(68));
                if (File.Exists(resultFile))
                {
                    File.Delete(resultFile);
                }
            }
            // Events and modal sets are carried over as they are, and each modal set's reference
            // case is re-pointed to the new static case with the same Number, or to null when
            // there is none.
            newModel.THFEvents = this.model.THFEvents;
            newModel.ModalSets = this.model.ModalSets;
            foreach (ModalSet modalset in this.model.ModalSets)
            {
                if (modalset.RefCase != null)
                {
                    modalset.RefCase = newModel.StaticCases.Find(sc => sc.Number == modalset.RefCase.Number);
                }
            }
            // Per-case settings are copied by case Number; old cases missing from the new parse
            // are skipped, and new cases keep their parsed values. For example, old static case 3
            // passes its Level to new case 3, while case 4, which exists only in the new model, is
            // unchanged.
            foreach (StaticCase staticCase in this.model.StaticCases)
            {
                StaticCase newCase = newModel.StaticCases.Find(lc => lc.Number == staticCase.Number);
                if (newCase != null)
                {
                    newCase.Level = staticCase.Level;
                    newCase.RelPrecision = staticCase.RelPrecision;
                    newCase.AbsPrecision = staticCase.AbsPrecision;
                }
            }
            foreach (THFCase thfCase in this.model.THFCases)
            {
                THFCase newCase = newModel.THFCases.Find(lc => lc.Number == thfCase.Number);
                if (newCase != null)
                {
                    newCase.Level = thfCase.Level;
                    newCase.ExplicitScheme = thfCase.ExplicitScheme;
                    newCase.TimeStep = thfCase.TimeStep;
                    newCase.ArchiveRate = thfCase.ArchiveRate;
                    newCase.Event = thfCase.Event;
                    newCase.ModalSet = thfCase.ModalSet;
                }
            }
            foreach (RPrimCase rPrimCase in this.model.RPrimCases)
            {
                RPrimCase newCase = newModel.RPrimCases.Find(lc => lc.Number == rPrimCase.Number);
                if (newCase != null)
                {
                    newCase.Level = rPrimCase.Level;
                    newCase.SpatialCombination = rPrimCase.SpatialCombination;
                    newCase.ModalSet = rPrimCase.ModalSet;
                }
            }
            foreach (RSecCase rSecCase in this.model.RSecCases)
            {
                RSecCase newCase = newModel.RSecCases.Find(lc => lc.Number == rSecCase.Number);
                if (newCase != null)
                {
                    newCase.Level = rSecCase.Level;
                    newCase.SpatialCombination = rSecCase.SpatialCombination;
                    newCase.ModalSet = rSecCase.ModalSet;
                }
            }
            foreach (CombiCase combiCase in this.model.CombiCases)
            {
                CombiCase newCase = newModel.CombiCases.Find(lc => lc.Number == combiCase.Number);
                if (newCase != null)
                {
                    newCase.Level = combiCase.Level;
                }
            }
            foreach (StressCase stressCase in this.model.StressCases)
            {
                StressCase newCase = newModel.StressCases.Find(lc => lc.Number == stressCase.Number);
                if (newCase != null)
                {
                    newCase.Level = stressCase.Level;
                }
            }
            // Only tees of the default type are migrated, and only onto a new tee at the node with
            // the same name that also has the default type; L1 and Taper are copied.
            foreach (KeyValuePair<Node, Tee> item in this.model.Tees)
            {
                Tee tee = item.Value;
                if (tee.Type != default(TeeType))
                {
                    continue;
                }
                Node node = newModel.Nodes.Find(n => n.Name == item.Key.Name);
                Tee newTee;
                if (node != null && newModel.Tees.TryGetValue(node, out newTee) && newTee.Type == default(TeeType))
                {
                    newTee.L1 = tee.L1;
                    newTee.Taper = tee.Taper;
                }
            }
            // Global analysis options are copied one to one, since the text parse does not carry
            // them over.
            newModel.BendMeshAngle = this.model.BendMeshAngle;
            newModel.BranchForcesAtSurface = this.model.BranchForcesAtSurface;
            newModel.ThermalCyclesPerElement = this.model.ThermalCyclesPerElement;
            newModel.ResidualRunMoment = this.model.ResidualRunMoment;
            newModel.OutputFatigueAtAllPoints = this.model.OutputFatigueAtAllPoints;
            newModel.OutputEq12And13Always = this.model.OutputEq12And13Always;
            newModel.ExtrapolateFatigueCurves = this.model.ExtrapolateFatigueCurves;
            newModel.ExtrapolateCreepCurves = this.model.ExtrapolateCreepCurves;
            newModel.RB3661_15 = this.model.RB3661_15;
            newModel.ReducerModulus = this.model.ReducerModulus;
            newModel.RB3662_24 = this.model.RB3662_24;
            newModel.RB3662_Relaxation = this.model.RB3662_Relaxation;
            newModel.ConsistentMasses = this.model.ConsistentMasses;
            // Layers are migrated only when more than one exists; elements are matched by the
            // names of both end nodes.
            if (this.model.Layers.Count > 1)
            {
                newModel.Layers = this.model.Layers;
                foreach (Element element in this.model.Elements)
                {
                    if (element.Layer != null)
                    {
                        Element newElement = ModelHelper.FindElementByNodeNames(newModel, element.Node1.Name, element.Node2.Name);
                        if (newElement != null)
                        {
                            newElement.Layer = element.Layer;
                        }
                    }
                }
                foreach (Restraint restraint in this.model.Restraints)
                {
                    if (restraint.Layer == null)
                    {
                        continue;
                    }
                    // Restraints are matched by node name and by position among the node's valid
                    // restraints; for example, the second valid restraint on node N maps to the
                    // second on N in the new model, if that model has at least two.
                    int index = ModelHelper.GetValidRestraintOnNode(restraint.Node, this.model).IndexOf(restraint);
                    Node node = newModel.Nodes.Find(n => n.Name == restraint.Node.Name);
                    if (node == null)
                    {
                        continue;
                    }
                    List<Restraint> newRestraints = ModelHelper.GetValidRestraintOnNode(node, newModel);
                    if (index > -1 && index < newRestraints.Count)
                    {
                        newRestraints[index].Layer = restraint.Layer;
                    }
                }
            }
            // The new model must be current before the command controller is reinitialized and
            // before the files are written.
            this.model = newModel;
            this.commandController.Initialize(this.project);
            string studyName = this.project.GetCurrentStudy().StudyName;
            string oldFreFile = Path.Combine(this.workingDirectory, studyName + MappingValueTemplate.HiddenString(76));
            string freFile = Path.Combine(this.workingDirectory, studyName + MappingValueTemplate.HiddenString(80));
            // The study-named file is written when either study-named variant exists; otherwise a
            // fixed file name is used. For example, if only the file with the first suffix exists,
            // the text is saved under the second suffix.
            if (!File.Exists(oldFreFile) && !File.Exists(freFile))
            {
                freFile = Path.Combine(this.workingDirectory, MappingValueTemplate.HiddenString(84));
            }
            // Saved with the same encoding that LoadFreFile reads.
            this.Editor.Lines.SaveFile(freFile, Encoding.GetEncoding(MappingValueTemplate.HiddenString(24)));
            string oldModelFile = Path.Combine(this.workingDirectory, studyName + MappingValueTemplate.HiddenString(88));
            string modelFile = Path.Combine(this.workingDirectory, studyName + MappingValueTemplate.HiddenString(92));
            if (!File.Exists(oldModelFile) && !File.Exists(modelFile))
            {
                modelFile = Path.Combine(this.workingDirectory, MappingValueTemplate.HiddenString(96));
            }
            this.model.SaveToFile(modelFile);
            // Node numbering starts at 1 and steps by 1 unless the settings provide other values.
            int nodeStart = 1;
            int nodeIncrement = 1;
            IObdanixSettingsController obdanixSettingsController = this.application.GetSettingsController();
            if (obdanixSettingsController != null)
            {
                nodeStart = Convert.ToInt32(obdanixSettingsController.GetSettingValue(MappingValueTemplate.HiddenString(100), MappingValueTemplate.HiddenString(104)));
                nodeIncrement = Convert.ToInt32(obdanixSettingsController.GetSettingValue(MappingValueTemplate.HiddenString(100), MappingValueTemplate.HiddenString(108)));
            }
            ModelHelper.InitializeNodeIndex(this.model, nodeStart, nodeIncrement);
            // Every model observer plugin receives the new model.
            foreach (IObdanixModelObserver observer in (this.application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixModelObserver>())
            {
                observer.ModelChanged(this.model, default(ModelType), false);
            }
            // The specification controller is reloaded for the current study, then its libraries
            // are rebuilt and merged with materials and sections read from its own model
            // reference.
            this.specController.SetCurrentStudy(this.workingDirectory, this.project.GetCurrentStudy());
            this.specController.InitializeSpecificationLibraries();
            this.specController.AddModelMaterialsToMaterialLibrary(this.specController.model.Materials, this.specController.model.Units.UnitSystem);
            this.specController.AddModelSectionsToPipingLibrary(this.specController.model.Sections);
            this.specController.AddModelSectionsToCurrentSpecification();
            this.specController.InitializeSpecificationCombobox();
            this.commandController.ShowNeedToSaveButton();
            ((UIElement)this.Editor).Focus();
            this.refreshing = false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SmartCoordinatesCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SmartCoordinatesCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            FreCard freCard = null;
            int units = 0;
            char delimiter = '\0';
            bool zVertical = false;
            int firstLine = 0;
            int lastLine = 0;
            this.ClearHighlight();
            int y = this.Editor.Position.Y;
            FreReader.ReadCurrentCard(y, this.Editor.Strings, out freCard, out units, out delimiter, out zVertical, out firstLine, out lastLine);
            if (freCard == null)
            {
                return;
            }
            FreCard previousCard = null;
            int previousIDENLength = 0;
            char previousTo = '\0';
            bool previousFlag = false;
            int previousFirstLine = firstLine;
            int previousLastLine = 0;
            do
            {
                // Each pass reads the card that ends just above previousFirstLine, and
                // ReadCurrentCard moves previousFirstLine to that card's first row, so the scan
                // climbs one card per pass until a matching card is found or none remain.
                FreReader.ReadCurrentCard(previousFirstLine - 1, this.Editor.Strings, out previousCard, out previousIDENLength, out previousTo, out previousFlag, out previousFirstLine, out previousLastLine);
            }
            while (previousCard != null && previousCard.Fields.Find(x => x.Name == MappingValueTemplate.HiddenString(368) || x.Name == MappingValueTemplate.HiddenString(372) || x.Name == MappingValueTemplate.HiddenString(376)) == null);
            this.SetHighlight(y);
            // The dialog receives the units, the vertical-axis flag and the configured precision
            // along with both cards.
            SmartCoordinates smartCoordinates = new SmartCoordinates(freCard, previousCard, units, zVertical, this.coordinatesPrecision);
            if (smartCoordinates.ShowDialog().GetValueOrDefault())
            {
                this.ReplaceCard(freCard, firstLine, lastLine);
            }
            else
            {
                this.ClearHighlight();
            }
            ((UIElement)this.Editor).Focus();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SelectCardCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SelectCardCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            FreCard freCard = null;
            int units = 0;
            char delimiter = '\0';
            bool zVertical = false;
            int firstLine = 0;
            int lastLine = 0;
            this.ClearHighlight();
            int y = this.Editor.Position.Y;
            FreReader.ReadCurrentCard(y, this.Editor.Strings, out freCard, out units, out delimiter, out zVertical, out firstLine, out lastLine);
            if (freCard == null)
            {
                return;
            }
            // The selection is cleared before the card type is checked, so every later path leaves
            // it empty unless a match is added below.
            this.selectionController.UnselectList();
            PSCard type;
            // The card name must be a known library card, and the model must have parsed cards,
            // for the BaseLine lookup below.
            if (this.model.Cards.Count == 0 || !PSLibrary.PSCards.TryGetValue(freCard.Name, out type))
            {
                return;
            }
            switch (type.Type)
            {
                case CardType.Members:
                    {
                        // A model object matches when its card starts on the same row as the card
                        // at the caret.
                        Element element = this.model.Elements.Find((Element x) => { return this.model.Cards[x.Line].BaseLine == freCard.BaseLine; });
                        if (element == null)
                        {
                            return;
                        }
                        this.SetHighlight(y);
                        this.selectionController.SetSelectionType(Obdanix.MetaPiping.Selection.SelectionType.Element);
                        this.selectionController.AddElementToSelection(element);
                        break;
                    }
                case CardType.Restraints:
                    {
                        Restraint restraint = this.model.Restraints.Find((Restraint x) => { return this.model.Cards[x.Line].BaseLine == freCard.BaseLine; });
                        if (restraint == null)
                        {
                            return;
                        }
                        this.SetHighlight(y);
                        this.selectionController.SetSelectionType(Obdanix.MetaPiping.Selection.SelectionType.Restraint);
                        this.selectionController.AddRestraintToSelection(restraint);
                        break;
                    }
                default:
                    return;
            }
            // Plugins are notified and the view is centred only after an element or restraint has
            // actually been added.
            this.selectionController.NotifyAllPluginsFromSelectionChanged();
            this.drawController.CenterViewToSelected(this.selectionController.selectedList, true, false);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ZoomInCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ZoomInCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Each step adds one point, capped at 64; for example, 64 stays at 64.
            this.Editor.FontSize = Math.Min(this.Editor.FontSize + 1, 64);
            ((UIElement)this.Editor).Focus();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ZoomOutCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ZoomOutCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Each step removes one point, floored at 8.
            this.Editor.FontSize = Math.Max(this.Editor.FontSize - 1, 8);
            ((UIElement)this.Editor).Focus();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PrintCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PrintCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            PrintDialog printDialog = new PrintDialog();
            Nullable<bool> nullable = printDialog.ShowDialog();
            if (!nullable.GetValueOrDefault())
            {
                return;
            }
            FlowDocument printableAreaWidth = new FlowDocument();
            printableAreaWidth.FontFamily = new System.Windows.Media.FontFamily(MappingValueTemplate.HiddenString(112));
            printableAreaWidth.FontSize = this.Editor.FontSize;
            printableAreaWidth.PagePadding = new System.Windows.Thickness(60, 90, 60, 60);
            printableAreaWidth.TextAlignment = System.Windows.TextAlignment.Left;
            printableAreaWidth.PageHeight = printDialog.PrintableAreaHeight;
            printableAreaWidth.PageWidth = printDialog.PrintableAreaWidth;
            // The column width is the printable width minus 120, equal to the left and right page
            // padding of 60 each, so the text forms a single column filling the page.
            printableAreaWidth.ColumnWidth = printDialog.PrintableAreaWidth - 120;
            printableAreaWidth.IsColumnWidthFlexible = false;
            foreach (string line in this.Editor.Lines)
            {
                Paragraph paragraph = new Paragraph();
                paragraph.Margin = new System.Windows.Thickness(0);
                // Each row becomes its own paragraph holding a non-wrapping TextBlock, so a long
                // row is not broken onto a second printed line.
                paragraph.Inlines.Add(new TextBlock()
                {
                    Text = line,
                    TextWrapping = System.Windows.TextWrapping.NoWrap
                });
                printableAreaWidth.Blocks.Add(paragraph);
            }
            HeaderedFlowDocumentPaginator headeredFlowDocumentPaginator = new HeaderedFlowDocumentPaginator(printableAreaWidth, string.Format(MappingValueTemplate.HiddenString(116), this.project.CurrentStudy, DateTime.Now), 60, 60);
            // The print job is named after the current study.
            printDialog.PrintDocument(headeredFlowDocumentPaginator, this.project.CurrentStudy);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void tbLineNumbers_Checked(object sender, RoutedEventArgs e)
        {
            // Shows or hides line numbers and returns keyboard focus to the editor.
            this.Editor.LineNumbersVisible = true;
            ((UIElement)this.Editor).Focus();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void tbLineNumbers_Unchecked(object sender, RoutedEventArgs e)
        {
            this.Editor.LineNumbersVisible = false;
            ((UIElement)this.Editor).Focus();
        }
        /// <summary>
        /// Shows the model's errors in a modal dialog that receives this page; any highlight left
        /// when the dialog closes is cleared.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WarningButton_Click(object sender, RoutedEventArgs e)
        {
            (new CardWarnings(this, this.model.Errors)).ShowDialog();
            this.ClearHighlight();
            ((UIElement)this.Editor).Focus();
        }
        /// <summary>
        /// Stores the frame in the public leftUpFrame field.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetLeftUpFrame(Frame aLeftUpFrame)
        {
            this.leftUpFrame = aLeftUpFrame;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void HideLeftUpFrame()
        {
        }

    }
}
