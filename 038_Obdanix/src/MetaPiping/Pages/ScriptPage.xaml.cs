/*
 * Hosts a WPF page for browsing, creating and editing per-folder Python scripts. A
 * FileHierarchyPage in HierarchyFrame reports folder events through OnEvent, which sets
 * _CurrentDirectory and _CurrentScript and calls Refresh; Refresh then calls LoadScript to rebuild
 * the title, the settings tree, the requirements editor and the file explorer. Script settings
 * live in a ScriptModel that every handler reloads from the view model's node file, changes and
 * saves back, so the copy on disk is the shared state. The host must call SetApplication and then
 * SetViewModel before any handler runs. Edits in the file editor are tracked by _IsModified, and
 * CheckChanges offers to save them before the selection moves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using Obdanix.SDK;
using Obdanix.Controls;
using Obdanix.Helper;
using Obdanix.Script;
using Telerik.Windows.SyntaxEditor.Core.Text;
using Telerik.Windows.Controls.SyntaxEditor.UI;
using Telerik.Windows.SyntaxEditor.Core.Tagging;

namespace Obdanix.MetaPiping.Pages
{
    public partial class ScriptPage : Page
    {
        /// <summary>
        /// Host application that supplies translation, settings, help, connectivity and the plugin
        /// registry. It must be set through SetApplication before SetViewModel, because
        /// RefreshListView reads it.
        /// </summary>
        private IObdanixApplication _Application;
        /// <summary>
        /// Resolves script, node, requirements and directory paths from the pair
        /// (_CurrentDirectory, _CurrentScript). It also performs script add, import, export and
        /// requirement installs.
        /// </summary>
        private ScriptViewModel _ViewModel;
        /// <summary>
        /// Script currently shown; an empty string means none. After one of the Add handlers it
        /// holds a bare name, but after OnEvent reports an opened script it holds the full folder
        /// path. Both forms are passed to the view model together with _CurrentDirectory.
        /// </summary>
        private string _CurrentScript;
        /// <summary>
        /// Python version read from the script model in LoadScript. It is shown in the title and
        /// passed to InstallRequirements.
        /// </summary>
        private string _PythonVersion;
        /// <summary>
        /// Button settings of a Design script. OnButtonTextChanged fills them from the textboxes
        /// built in LoadScript, and SaveButtonSettings writes them to the model.
        /// </summary>
        private string _ButtonName;
        private string _ButtonDescription;
        private string _ButtonImage;
        /// <summary>
        /// Set from combo indices by OnButtonSelectionChanged. The index is cast straight to the
        /// enum, so the combo order must follow the enum order.
        /// </summary>
        private ButtonLocation _ButtonLocation;
        private ObdanixModule _Module;
        /// <summary>
        /// Connectivity sampled once in SetApplication. InstallRequirements consults this value
        /// rather than checking again.
        /// </summary>
        private bool _IsConnected;
        /// <summary>
        /// Text shown when installing requirements is refused for lack of connection. It stays null
        /// until TranslateAll runs.
        /// </summary>
        private string _OfflineMessage;
        /// <summary>
        /// Becomes true after the file editor's content changes. It is cleared when a file is
        /// opened or saved, when the user declines to save, and when the selection or script is
        /// cleared.
        /// </summary>
        private bool _IsModified;
        /// <summary>
        /// Folder tree hosted in HierarchyFrame; it reports user actions back through OnEvent.
        /// </summary>
        private FileHierarchyPage _HierarchyPage;
        /// <summary>
        /// Folder that contains the current script, or the folder being browsed when no script is
        /// selected.
        /// </summary>
        private string _CurrentDirectory;
        /// <summary>
        /// Enabled states toggled by Refresh: create is enabled only without a current script, and
        /// edit only with one.
        /// </summary>
        private Button _CreateButton;
        private Button _EditButton;

        public ScriptPage()
        {
            // Must run first so that FileEditor exists for InitializeCodeCompletion.
            InitializeComponent();
            // Starts with no script; the empty-string checks in RemoveScript, ExportScript and
            // Refresh rely on this.
            _CurrentScript = "";
            // The hierarchy page is created once here and reused by every RefreshListView call.
            _HierarchyPage = new FileHierarchyPage();
            _CreateButton = new Button();
            _EditButton = new Button();
            InitializeCodeCompletion();
        }

        /// <summary>
        /// Stores the host application and samples internet connectivity once. Later calls to
        /// InstallRequirements use this snapshot.
        /// </summary>
        public void SetApplication(IObdanixApplication application)
        {
            _Application = application;
            _IsConnected = _Application.IsConnectedToInternet();
        }

        /// <summary>
        /// Registers the Scripts checkbox that RefreshListView later reads to decide whether the
        /// help frame is shown. It does nothing when the host offers no settings controller.
        /// </summary>
        public void ApplicationStarted()
        {
            var settings = _Application.GetSettingsController();
            if ( settings != null )
            {
                settings.AddSettingCheckbox("Scripts", "ScriptPage", "Show Scripts", 0);
            }
        }

        /// <summary>
        /// Offers to save unsaved file edits. It returns true whenever edits were pending, whether
        /// the user saved them (SaveFile clears the flag) or discarded them (the flag is cleared
        /// here), and false when nothing was modified. The Opened case in OnEvent uses the result
        /// to decide whether to refresh the folder tree.
        /// </summary>
        public bool CheckChanges()
        {
            if ( _IsModified == true )
            {
                if (MessageBox.Show("Do you want to save the modifications that were made to the script?", "Script?", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                    SaveFile( null, null );
                else
                    _IsModified = false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets up Python highlighting and completion in FileEditor. The tagger is registered only
        /// when it is not already present, which avoids a second registration. Colors are then
        /// bound to number literals, operators and the tagger's own classification type.
        /// </summary>
        private void InitializeCodeCompletion()
        {
            PythonTagger tagger = new PythonTagger( FileEditor );
            if ( !FileEditor.TaggersRegistry.IsTaggerRegistered<ClassificationTag>( tagger ) )
            {
                FileEditor.TaggersRegistry.RegisterTagger<ClassificationTag>( tagger );
            }
            FileEditor.TextFormatDefinitions.AddLast( ClassificationTypes.NumberLiteral, new TextFormatDefinition( new SolidColorBrush( Colors.Red ) ) );
            FileEditor.TextFormatDefinitions.AddLast( ClassificationTypes.Operator, new TextFormatDefinition( new SolidColorBrush( Colors.YellowGreen ) ) );
            FileEditor.TextFormatDefinitions.AddLast( PythonTagger.FruitsClassificationType, new TextFormatDefinition( new SolidColorBrush( Colors.LightCoral ) ) );

            // Builds the completion vocabulary: AddWord adds a top-level name and AddMethod adds a
            // member under it, with the third argument kept as given. ObdanixModule, Script and
            // Environment are the three top-level words. Under ObdanixModule, Workspace and OnSave
            // are each added twice with different third arguments.
            CodeDictionary dict = new CodeDictionary();
            dict.AddWord( "ObdanixModule" );
            dict.AddMethod( "ObdanixModule", "Application", "App" );
            dict.AddMethod( "ObdanixModule", "MetaPiping", "Module" );
            dict.AddMethod( "ObdanixModule", "Workspace", "Module" );
            dict.AddMethod( "ObdanixModule", "Workspace", "App" );
            dict.AddMethod( "ObdanixModule", "Worldship", "Module" );
            dict.AddMethod( "ObdanixModule", "DeviceShare", "Module" );
            dict.AddMethod( "ObdanixModule", "ThermalView", "Module" );
            dict.AddMethod( "ObdanixModule", "Plant", "Module" );
            dict.AddMethod( "ObdanixModule", "Structure", "Module" );
            dict.AddMethod( "ObdanixModule", "PlantRuleEvaluate", "Python" );
            dict.AddMethod( "ObdanixModule", "StructureRuleEvaluate", "Python" );
            dict.AddMethod( "ObdanixModule", "OnDialogClosed", "Python" );
            dict.AddMethod( "ObdanixModule", "StartApplication", "Python" );
            dict.AddMethod( "ObdanixModule", "FinishApplication", "Python" );
            dict.AddMethod( "ObdanixModule", "NewDialog", "Python" );
            dict.AddMethod( "ObdanixModule", "OnOpenProject", "Python" );
            dict.AddMethod( "ObdanixModule", "OnOpenDesign", "Python" );
            dict.AddMethod( "ObdanixModule", "OnOpenFile", "Python" );
            dict.AddMethod( "ObdanixModule", "OnSave", "Python" );
            dict.AddMethod( "ObdanixModule", "OnSave", "Script" );
            dict.AddMethod( "ObdanixModule", "OnSaved", "Python" );
            dict.AddWord( "Script" );
            dict.AddMethod( "Script", "OnOpenDesign", "Script" );
            dict.AddMethod( "Script", "OnOpenFile", "Script" );
            dict.AddMethod( "Script", "ClearFilter", "Script" );
            dict.AddMethod( "Script", "Close", "Script" );
            dict.AddMethod( "Script", "CloseAllDocuments", "Script" );
            dict.AddMethod( "Script", "DataBaseNameAndPath", "Script" );
            dict.AddMethod( "Script", "DeleteSelectedPart", "Script" );
            dict.AddMethod( "Script", "GetActiveDocument", "Script" );
            dict.AddMethod( "Script", "GetModule", "Script" );
            dict.AddMethod( "Script", "GetSelectedDocumentPart", "Script" );
            dict.AddMethod( "Script", "Workspace", "Script" );
            dict.AddMethod( "Script", "GetSelectedPart", "Script" );
            dict.AddMethod( "Script", "IgnoreWarnings", "Script" );
            dict.AddMethod( "Script", "SelectDocumentParts", "Script" );
            dict.AddMethod( "Script", "NewDialog", "Python" );
            dict.AddMethod( "Script", "OnOpenProject", "Python" );
            dict.AddMethod( "Script", "PlantRuleEvaluate", "Script" );
            dict.AddMethod( "Script", "Plant", "Module" );
            dict.AddMethod( "Script", "Structure", "Module" );
            dict.AddWord( "Environment" );
            dict.AddMethod( "Environment", "Application", "Script" );
            // Binds completion to FileEditor with the dictionary built above; the created object
            // is not kept in a field.
            new CodeCompletion( FileEditor, dict );
        }

        /// <summary>
        /// Stores the view model and immediately builds the folder tree, so SetApplication must
        /// already have been called.
        /// </summary>
        public void SetViewModel( ScriptViewModel aScriptViewModel )
        {
            _ViewModel = aScriptViewModel;
            RefreshListView();
        }

        /// <summary>
        /// Resets browsing to the view model's scripts root, points the hierarchy page at it and
        /// shows the page in HierarchyFrame. It then decides whether the help frame is visible.
        /// </summary>
        public void RefreshListView()
        {
            _CurrentDirectory = _ViewModel.scriptsDirectory;

            // The hierarchy page lists the folder with the *.js pattern. It calls OnEvent for
            // changes, openings, creations and file checks.
            _HierarchyPage.SetApplication( _Application, _CurrentDirectory, "*.js", new Func<string, HierarchyEventType, bool>( OnEvent ) );
            // Reference the control for the local script file configurations.
            HierarchyFrame.NavigationService.Navigate( _HierarchyPage );
            _HierarchyPage.SetWidth( 270 );
            _HierarchyPage.Refresh();

            // Help stays visible when no settings controller exists. Otherwise it follows the
            // stored Show Scripts value, where only 1 counts as shown.
            bool showHelp = true;
            var settings = _Application.GetSettingsController();
            if ( settings != null )
            {
                settings.AddSettingCheckbox( "Scripts", "ScriptPage", "Show Scripts", 1 );
                showHelp = ( Convert.ToInt32( settings.GetSettingValue( "Scripts", "Show Scripts" ) ) == 1 );
            }

            if ( showHelp )
            {
                // Give the first help observer a reference to the help frame.
                foreach ( IObdanixScriptHelpObserver observer in ( _Application as IObdanixPluginRegistry ).EnumPluginSupportingInterface<IObdanixScriptHelpObserver>() )
                {
                    // The break stops after the first observer, so further plugins that support
                    // the interface never receive the frame.
                    observer.SetHelpFrame( HelpFrame );
                    break;
                }

                HelpFrame.Visibility = Visibility.Visible;
            }
            else
            {
                HelpFrame.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Caches the translated message that InstallRequirements and ImportScript show.
        /// </summary>
        public void TranslateAll()
        {
            _OfflineMessage = _Application.GetTranslated("JSON Script Files");
        }

        /// <summary>
        /// Asks for a name and creates a Project script in the current folder. An empty answer ends
        /// without change, and an invalid file name or a name already present in _CurrentDirectory
        /// is reported and aborts. On success the new script is loaded, which sets _CurrentScript
        /// to the bare name.
        /// </summary>
        private void AddProjectScript( object sender, RoutedEventArgs e )
        {
            string item = new EditWindow().ShowModal("Script?", "Please enter a script name to add",
                "", "Okay", "Cancel");
            if( item != "" )
            {
                if (!FileUtils.IsValidFilename(item, false))
                {
                    MessageBox.Show( "The script name is not valid." );
                    return;
                }

                if ( _ViewModel.ScriptNameExists( _CurrentDirectory, item ) )
                {
                    MessageBox.Show( "The script already exists." );
                    return;
                }

                _ViewModel.AddNewScript( _CurrentDirectory, item, ScriptType.Project );
                LoadScript(item);
            }
        }

        /// <summary>
        /// Removes the current script's whole folder after confirmation. It does nothing when no
        /// script is selected, when the user answers anything but Yes, or when the folder is
        /// missing.
        /// </summary>
        private void RemoveScript( object sender, RoutedEventArgs e )
        {
            if ( _CurrentScript == "" )
                return;

            if ( MessageBox.Show( "Are you sure you want to remove the Python script?",
                "Script?", MessageBoxButton.YesNo, MessageBoxImage.Exclamation ) != MessageBoxResult.Yes )
                return;

            string item = _ViewModel.GetScriptDirectory( _CurrentDirectory, _CurrentScript );
            if ( Directory.Exists( item ) )
            {
                try
                {
                    // The recursive delete removes the script folder together with every file and
                    // subfolder in it.
                    Directory.Delete( item, true );
                }
                catch
                {
                }
                finally
                {
                    // Runs whether or not the delete succeeded: the page returns to the scripts
                    // root with no script and an empty editor.
                    _CurrentScript = "";
                    _CurrentDirectory = _ViewModel.scriptsDirectory;
                    ClearScript();
                }
            }
        }

        /// <summary>
        /// Follows the same flow as AddProjectScript but creates a Design script. Its tree shows
        /// button settings instead of inputs and outputs.
        /// </summary>
        private void AddDesignScript( object sender, RoutedEventArgs e )
        {
            string item = new EditWindow().ShowModal("Script?", "Please enter an info name to add",
                "", "Okay", "Cancel");
            if (item != "")
            {
                if (!FileUtils.IsValidFilename(item, false))
                {
                    MessageBox.Show("The script name is not valid.");
                    return;
                }

                if (_ViewModel.ScriptNameExists(_CurrentDirectory, item))
                {
                    MessageBox.Show( "The script already exists." );
                    return;
                }

                _ViewModel.AddNewScript(_CurrentDirectory, item, ScriptType.Design);
                LoadScript(item);
            }
        }

        /// <summary>
        /// Follows the same flow as AddProjectScript but creates an Information script. It shows
        /// inputs and outputs like a Project script but hides the requirements panel.
        /// </summary>
        private void AddInformationScript( object sender, RoutedEventArgs e )
        {
            string item = new EditWindow().ShowModal("Script?", "Please enter an information name to add",
                "", "Okay", "Cancel");
            if ( item != "" )
            {
                if (!FileUtils.IsValidFilename(item, false))
                {
                    MessageBox.Show( "The script name is not valid." );
                    return;
                }

                if ( _ViewModel.ScriptNameExists( _CurrentDirectory, item ) )
                {
                    MessageBox.Show( "The script already exists." );
                    return;
                }

                _ViewModel.AddNewScript(_CurrentDirectory, item, ScriptType.Information);
                LoadScript(item);
            }
        }

        /// <summary>
        /// Rebuilds the whole script view for aItem. It reads the script model, shows the panels,
        /// loads the requirements, builds the settings tree by script type, fills the explorer and
        /// opens requirements.txt in the file editor. _CurrentScript is set first because every
        /// path lookup here and in IsScriptType uses it.
        /// </summary>
        private void LoadScript( string aItem )
        {
            _CurrentScript = aItem;

            // Load the model of the selected script.
            var file = _ViewModel.GetScriptNodeFilename( _CurrentDirectory, _CurrentScript );
            // The model holds the type and module given here until LoadFromFile reads the stored
            // ones; the switch below uses the loaded Type.
            ScriptModel info = new ScriptModel(ScriptType.Project, ObdanixModule.Application);
            info.LoadFromFile(file);
            info.SetApplication(_Application);
            _PythonVersion = info.PythonVersion;

            // The script button's menu depends on the script type, so it is rebuilt on every load.
            // CreateContextMenu re-reads the type from disk through IsScriptType.
            ScriptButton.ContextMenu = CreateContextMenu(ScriptButton);

            // All panels are shown first. The requirements panel is hidden again below when no
            // requirements file exists or the script is an Information script.
            Panel1.Visibility = Visibility.Visible;
            Panel2.Visibility = Visibility.Visible;
            Panel3.Visibility = Visibility.Visible;
            explorerTreeView.Visibility = Visibility.Visible;
            scriptTreeView.Visibility = Visibility.Visible;
            requirementsEditor.Visibility = Visibility.Visible;

            // Load the requirements of the script.
            var python = _ViewModel.GetRequirementsFilename( _CurrentDirectory, _CurrentScript );
            // The reader is closed when the using block ends, after the editor's document has been
            // built from it.
            if (File.Exists(python) == true)
            {
                using (StreamReader reader = new StreamReader(python))
                {
                    requirementsEditor.Document = new TextDocument(reader);
                }
            }
            else
            {
                Panel3.Visibility = Visibility.Hidden;
                requirementsEditor.Visibility = Visibility.Hidden;
            }

            // Old nodes are removed so the tree holds only the current script's layout. AddInput
            // and the other add handlers rely on the Inputs root at index 0 and the Outputs root
            // at index 1.
            scriptTreeView.Items.Clear();

            switch (info.Type)
            {
                case ScriptType.Project:
                case ScriptType.Information:
                    {
                        // Information scripts share the Project layout but never show
                        // requirements, and their title prefix differs. Example: for a Project
                        // script named Pump at Python version 3.9, the title is the translated
                        // Project label, then Pump, then [Python3.9].
                        if (info.Type == ScriptType.Information)
                        {
                            Panel3.Visibility = Visibility.Hidden;
                            requirementsEditor.Visibility = Visibility.Hidden;
                            ScriptTitle.Text = _Application.GetTranslated("Information") + aItem + " [Python" + _PythonVersion + "]";
                        }
                        else
                        {
                            ScriptTitle.Text = _Application.GetTranslated("Project") + aItem + " [Python" + _PythonVersion + "]";
                        }

                        scriptText.Text = "Project Script";

                        // Create the root input node.
                        TreeViewItem incoming = new TreeViewItem();
                        // The Inputs root has an icon-and-label header and a null Tag. RemoveNode
                        // uses the null Tag to refuse removing the root.
                        incoming.IsExpanded = true;

                        {
                            StackPanel wrapper = new StackPanel();
                            wrapper.Orientation = Orientation.Horizontal;

                            BitmapImage image = new BitmapImage();
                            image.BeginInit();
                            image.UriSource = new Uri("Assets/InputIcon.png", UriKind.Relative);
                            image.EndInit();

                            Image standardImage = new Image();
                            standardImage.Source = image;
                            standardImage.Width = 16.0;
                            standardImage.Height = 16.0;

                            Label label = new Label();
                            label.Content = "Inputs";

                            wrapper.Children.Add(standardImage);
                            wrapper.Children.Add(label);

                            incoming.Header = wrapper;
                            scriptTreeView.Items.Add(incoming);
                        }

                        // Create the node for each input.
                        foreach (string input in info.Inputs)
                        {
                            // The leaf's Tag marks the node as an input; RemoveNode checks this
                            // exact string to pick the Inputs list.
                            TreeViewItem node = new TreeViewItem();
                            node.Header = input;
                            node.Tag = "Image/icon-add.png";
                            incoming.Items.Add(node);
                        }

                        // Create the root output node.
                        TreeViewItem outgoing = new TreeViewItem();
                        // The Outputs root is built like the Inputs root and added second, so it
                        // sits at index 1.
                        outgoing.IsExpanded = true;

                        {
                            StackPanel wrapper = new StackPanel();
                            wrapper.Orientation = Orientation.Horizontal;

                            BitmapImage image = new BitmapImage();
                            image.BeginInit();
                            image.UriSource = new Uri("Assets/OutputIcon.png", UriKind.Relative);
                            image.EndInit();

                            Image standardImage = new Image();
                            standardImage.Source = image;
                            standardImage.Width = 16.0;
                            standardImage.Height = 16.0;

                            Label label = new Label();
                            label.Content = "Outputs";

                            wrapper.Children.Add(standardImage);
                            wrapper.Children.Add(label);

                            outgoing.Header = wrapper;
                            scriptTreeView.Items.Add(outgoing);
                        }

                        // Create the node for each output.
                        foreach (string output in info.Outputs)
                        {
                            TreeViewItem node = new TreeViewItem();
                            node.Header = output;
                            // The leaf's Tag marks an output. RemoveNode treats any tagged node
                            // whose Tag is not the input icon as an output.
                            node.Tag = "Image/icon-output.png";
                            outgoing.Items.Add(node);
                        }
                    }
                    break;

                // Design scripts get five editable settings instead of inputs and outputs. Each
                // handler is attached before its value is set. When setting Text or SelectedIndex
                // changes the control's initial value, the handler runs and copies the loaded
                // value into the matching field, which SaveButtonSettings writes back.
                case ScriptType.Design:
                    {
                        ScriptTitle.Text = _Application.GetTranslated("Design") + aItem + " [Python" + _PythonVersion + "]";
                        scriptText.Text = "All Requirements";

                        // Create the button name setting.
                        TreeViewItem nameNode = new TreeViewItem();
                        nameNode.IsExpanded = true;

                        {
                            StackPanel wrapper = new StackPanel();
                            wrapper.Orientation = Orientation.Horizontal;

                            Label label = new Label();
                            label.MinWidth = 75.0;
                            label.Content = "Button Name";

                            TextBox textbox = new TextBox();
                            textbox.MinWidth = 300.0;
                            // The Tag selects which field OnButtonTextChanged writes.
                            textbox.Tag = "ComputeName";
                            textbox.TextChanged += OnButtonTextChanged;
                            textbox.Text = info.ButtonName;

                            wrapper.Children.Add(label);
                            wrapper.Children.Add(textbox);

                            nameNode.Header = wrapper;
                            scriptTreeView.Items.Add(nameNode);
                        }

                        // Create the button description setting.
                        TreeViewItem descriptionNode = new TreeViewItem();
                        descriptionNode.IsExpanded = true;

                        {
                            StackPanel wrapper = new StackPanel();
                            wrapper.MinHeight = 50.0;
                            wrapper.Orientation = Orientation.Horizontal;

                            Label label = new Label();
                            label.MinWidth = 75.0;
                            label.MinHeight = 50.0;
                            label.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
                            label.Content = "Button Description";

                            TextBox textbox = new TextBox();
                            textbox.MinWidth = 300.0;
                            textbox.MinHeight = 50.0;
                            // Wrapping and the Return key allow a multi-line description.
                            textbox.TextWrapping = TextWrapping.Wrap;
                            textbox.AcceptsReturn = true;
                            textbox.Tag = "ComputeDescription";
                            textbox.TextChanged += OnButtonTextChanged;
                            textbox.Text = info.ButtonDescription;

                            wrapper.Children.Add(label);
                            wrapper.Children.Add(textbox);

                            descriptionNode.Header = wrapper;
                            scriptTreeView.Items.Add(descriptionNode);
                        }

                        // Create the button image setting.
                        TreeViewItem imageNode = new TreeViewItem();
                        imageNode.IsExpanded = true;

                        {
                            StackPanel wrapper = new StackPanel();
                            wrapper.Orientation = Orientation.Horizontal;

                            Label label = new Label();
                            label.MinWidth = 75.0;
                            label.Content = "Button Image";

                            TextBox textbox = new TextBox();
                            textbox.MinWidth = 300.0;
                            textbox.Tag = "ComputeImage";
                            textbox.TextChanged += OnButtonTextChanged;
                            textbox.Text = info.ButtonImage;

                            wrapper.Children.Add(label);
                            wrapper.Children.Add(textbox);

                            imageNode.Header = wrapper;
                            scriptTreeView.Items.Add(imageNode);
                        }

                        // Create the button location setting.
                        TreeViewItem locationNode = new TreeViewItem();
                        locationNode.IsExpanded = true;

                        {
                            StackPanel wrapper = new StackPanel();
                            wrapper.Orientation = Orientation.Horizontal;

                            Label label = new Label();
                            label.MinWidth = 75.0;
                            label.Content = "Button Location";

                            ComboBox combo = new ComboBox();
                            combo.MinWidth = 300.0;
                            // The combo has five fixed entries, and the selected index becomes the
                            // ButtonLocation value, so index 2 is stored as (ButtonLocation)2.
                            combo.Tag = "ScriptLocation";
                            combo.SelectionChanged += OnButtonSelectionChanged;
                            combo.Items.Add("Location 1");
                            combo.Items.Add("Location 2");
                            combo.Items.Add("Location 3");
                            combo.Items.Add("Location 4");
                            combo.Items.Add("Location 5");
                            // Changing the index from none to the loaded one raises
                            // SelectionChanged, so _ButtonLocation takes the loaded value.
                            combo.SelectedIndex = (int)info.ButtonLocation;

                            wrapper.Children.Add(label);
                            wrapper.Children.Add(combo);

                            locationNode.Header = wrapper;
                            scriptTreeView.Items.Add(locationNode);
                        }

                        // Create the module setting.
                        TreeViewItem moduleNode = new TreeViewItem();
                        moduleNode.IsExpanded = true;

                        {
                            StackPanel wrapper = new StackPanel();
                            wrapper.Orientation = Orientation.Horizontal;

                            Label label = new Label();
                            label.MinWidth = 75.0;
                            label.Content = "Module";

                            ComboBox combo = new ComboBox();
                            combo.MinWidth = 300.0;
                            combo.Tag = "ScriptModule";
                            combo.SelectionChanged += OnButtonSelectionChanged;
                            combo.Items.Add("Application");
                            combo.Items.Add("MetaPiping");
                            // The two entries must match the order of the first ObdanixModule
                            // values, because OnButtonSelectionChanged casts the index back to the
                            // enum.
                            combo.SelectedIndex = (int)info.Module;

                            wrapper.Children.Add(label);
                            wrapper.Children.Add(combo);

                            moduleNode.Header = wrapper;
                            scriptTreeView.Items.Add(moduleNode);
                        }
                    }
                    break;
            }

            // Fill the explorer with the script's directory.
            explorerTreeView.Items.Clear();
            // The explorer is cleared and refilled from the script's folder, which also drops
            // nodes left from a previous script.
            var path = _ViewModel.GetScriptDirectory( _CurrentDirectory, _CurrentScript );
            FillExplorer(null, path);

            // Open the script's main file.
            var main = Path.Combine( _ViewModel.GetScriptDirectory( _CurrentDirectory, _CurrentScript ), "requirements.txt" );
            // When the folder holds requirements.txt, it is opened in the file editor, replacing
            // the previous file and resetting _IsModified.
            if (File.Exists(main) == true)
            {
                OpenFile(main, false);
            }
        }

        /// <summary>
        /// Routes each Design textbox edit into its field by the control's Tag. A tag not listed
        /// leaves every field unchanged.
        /// </summary>
        private void OnButtonTextChanged( object sender, TextChangedEventArgs e )
        {
            var textbox = sender as TextBox;
            var tag = textbox.Tag as string;
            switch ( tag )
            {
                case "ComputeName":
                    {
                        _ButtonName = textbox.Text;
                    }
                    break;

                case "ComputeDescription":
                    {
                        _ButtonDescription = textbox.Text;
                    }
                    break;

                case "ComputeImage":
                    {
                        _ButtonImage = textbox.Text;
                    }
                    break;
            }
        }

        /// <summary>
        /// Routes combo selections into _Module or _ButtonLocation by Tag. SelectedIndex is -1 when
        /// nothing is selected, and that value is cast unchanged.
        /// </summary>
        private void OnButtonSelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            var combox = ( ComboBox ) sender;
            var tag = combox.Tag as string;
            switch ( tag )
            {
                case "ScriptModule":
                    {
                        _Module = ( ObdanixModule )combox.SelectedIndex;
                        break;
                    }

                case "ScriptLocation":
                    {
                        _ButtonLocation = ( ButtonLocation )combox.SelectedIndex;
                        break;
                    }
            }
        }

        /// <summary>
        /// Adds the folder's contents under raiser, or at the explorer's top level when raiser is
        /// null, recursing depth first with subfolders before files. A missing folder adds nothing.
        /// Folder nodes carry no Tag and file nodes carry their full path, which DeleteFile and
        /// OnExplorerSelectionChanged use to tell them apart.
        /// </summary>
        private void FillExplorer( TreeViewItem raiser, String path )
        {
            if ( Directory.Exists(path) == false )
            {
                return;
            }

            // Add the sub directories.
            foreach (string directory in Directory.GetDirectories(path))
            {
                String folder = Path.GetFileName( directory );
                // Python cache and virtual environment folders are left out of the tree.
                if (folder == "__pycache__" || folder == ".venv")
                {
                    continue;
                }

                TreeViewItem descend = new TreeViewItem();
                // Subfolders start collapsed, but their children are still added at once by the
                // recursive call below.
                descend.IsExpanded = false;

                StackPanel wrapper = new StackPanel();
                wrapper.Orientation = Orientation.Horizontal;

                BitmapImage image1 = new BitmapImage();
                image1.BeginInit();
                image1.UriSource = new Uri("Assets/DirectoryIcon.png", UriKind.Relative);
                image1.EndInit();

                Image standardImage1 = new Image();
                standardImage1.Source = image1;
                standardImage1.Width = 16.0;
                standardImage1.Height = 16.0;

                Label label1 = new Label();
                label1.Content = folder;

                wrapper.Children.Add(standardImage1);
                wrapper.Children.Add(label1);
                descend.Header = wrapper;

                if ( raiser != null )
                {
                    raiser.Items.Add(descend);
                }
                else
                {
                    explorerTreeView.Items.Add(descend);
                }

                FillExplorer( descend, directory );
            }

            // Add the files.
            foreach (string file in Directory.GetFiles(path))
            {
                String name = Path.GetFileName( file );
                // The script's node file and requirements file are handled by their own panels, so
                // they are not listed.
                if (name == "script.json" || name == "requirements.txt")
                {
                    continue;
                }

                TreeViewItem node = new TreeViewItem();
                node.Header = name;
                node.Tag = file;

                if ( raiser != null )
                {
                    raiser.Items.Add(node);
                }
                else
                {
                    explorerTreeView.Items.Add(node);
                }
            }
        }

        /// <summary>
        /// Builds the drop-down menu for one of the page's four menu buttons, picked by reference;
        /// any other button gets an empty menu. OnMenuButtonClick opens whichever menu a button
        /// carries.
        /// </summary>
        private ContextMenu CreateContextMenu( Button aButton )
        {
            ContextMenu menu = new ContextMenu();

            if (aButton == this.RequirementButton)
            {
                MenuItem item1 = new MenuItem();
                item1.Header = "Save";
                item1.Click += new RoutedEventHandler( SaveRequirements );
                menu.Items.Add(item1);

                MenuItem item2 = new MenuItem();
                item2.Header = "Install Requirements";
                item2.Click += new RoutedEventHandler( InstallRequirements );
                menu.Items.Add(item2);
            }
            else
            {
                if (aButton == this.ScriptButton)
                {
                    // Design scripts get only Save. The add and remove items, which index the
                    // Inputs and Outputs roots, appear only for the other types.
                    if (IsScriptType(ScriptType.Design))
                    {
                        MenuItem item6 = new MenuItem();
                        item6.Header = "Save";
                        item6.Click += new RoutedEventHandler( SaveButtonSettings );
                        menu.Items.Add(item6);
                    }
                    else
                    {
                        MenuItem input1 = new MenuItem();
                        input1.Header = "Add Input";
                        input1.Click += new RoutedEventHandler( AddInput );
                        menu.Items.Add(input1);

                        MenuItem input2 = new MenuItem();
                        input2.Header = "Add Optional Input";
                        input2.Click += new RoutedEventHandler( AddOptionalInput );
                        menu.Items.Add(input2);

                        MenuItem input3 = new MenuItem();
                        input3.Header = "Add Single Input";
                        input3.Click += new RoutedEventHandler( AddSingleInput );
                        menu.Items.Add(input3);

                        MenuItem input4 = new MenuItem();
                        input4.Header = "Add Pass Input";
                        input4.Click += new RoutedEventHandler( AddPassInput );
                        menu.Items.Add(input4);

                        MenuItem output1 = new MenuItem();
                        output1.Header = "Add Output";
                        output1.Click += new RoutedEventHandler( AddOutput );
                        menu.Items.Add(output1);

                        MenuItem output2 = new MenuItem();
                        output2.Header = "Add Named Output";
                        output2.Click += new RoutedEventHandler( AddNamedOutput );
                        menu.Items.Add(output2);

                        MenuItem output3 = new MenuItem();
                        output3.Header = "Add Passed Output";
                        output3.Click += new RoutedEventHandler( AddPassedOutput );
                        menu.Items.Add(output3);

                        MenuItem item6 = new MenuItem();
                        item6.Header = "Save";
                        item6.Click += new RoutedEventHandler( SaveButtonSettings );
                        menu.Items.Add(item6);

                        MenuItem remove = new MenuItem();
                        remove.Header = "Remove Node";
                        remove.Click += new RoutedEventHandler( RemoveNode );
                        menu.Items.Add(remove);
                    }
                }
                else
                {
                    if (aButton == this.ExplorerButton)
                    {
                        MenuItem item1i = new MenuItem();
                        item1i.Header = "Creating File";
                        item1i.Click += new RoutedEventHandler( CreateFile );
                        menu.Items.Add(item1i);

                        MenuItem item1k = new MenuItem();
                        item1k.Header = "Import File";
                        item1k.Click += new RoutedEventHandler( ImportFile );
                        menu.Items.Add(item1k);

                        MenuItem item2 = new MenuItem();
                        item2.Header = "Publish Script";
                        item2.Click += new RoutedEventHandler( OpenScriptFolder );
                        menu.Items.Add(item2);

                        MenuItem item8 = new MenuItem();
                        item8.Header = "Release File";
                        item8.Click += new RoutedEventHandler( RefreshExplorer );
                        menu.Items.Add(item8);

                        MenuItem item1j = new MenuItem();
                        item1j.Header = "Discarding File";
                        item1j.Click += new RoutedEventHandler( DeleteFile );
                        menu.Items.Add(item1j);
                    }
                    else
                    {
                        if (aButton == this.FileButton)
                        {
                            MenuItem item1i = new MenuItem();
                            item1i.Header = "Save";
                            item1i.Click += new RoutedEventHandler( SaveFile );
                            menu.Items.Add(item1i);
                        }
                    }
                }
            }
            return menu;
        }

        /// <summary>
        /// Writes the whole requirements editor text to the script's requirements file. The file is
        /// truncated, then the text is appended followed by one line terminator. Selecting all is
        /// how the text is read, and the selection is cleared afterwards.
        /// </summary>
        private void SaveRequirements( object sender, RoutedEventArgs e )
        {
            var python = _ViewModel.GetRequirementsFilename(_CurrentDirectory, _CurrentScript);
            requirementsEditor.SelectAll();
            string content = requirementsEditor.Selection.GetSelectedText();
            File.WriteAllText(python, string.Empty);

            using (StreamWriter writer = File.AppendText(python))
            {
                writer.WriteLine( content );
            }

            requirementsEditor.Selection.Clear();
        }

        /// <summary>
        /// Installs the requirements with the script's Python version only when the connectivity
        /// sampled in SetApplication was true. Otherwise it shows the translated offline message.
        /// </summary>
        private void InstallRequirements( object sender, RoutedEventArgs e )
        {
            if (_IsConnected)
            {
                _ViewModel.InstallRequirements(_CurrentDirectory, _CurrentScript, _PythonVersion);
            }
            else
            {
                // Inform the user that an internet connection is required.
                MessageBox.Show(_OfflineMessage);
            }
        }

        /// <summary>
        /// Reloads the script model from disk on every call rather than using cached state. It
        /// returns false before a view model is set.
        /// </summary>
        private bool IsScriptType( ScriptType value )
        {
            if (_ViewModel != null)
            {
                var node = _ViewModel.GetScriptNodeFilename(_CurrentDirectory, _CurrentScript);
                ScriptModel model = new ScriptModel(ScriptType.Project, ObdanixModule.Application);
                model.LoadFromFile(node);

                return (model.Type == value);
            }

            return false;
        }

        /// <summary>
        /// Appends an input to the stored model and mirrors it in the tree. An empty name falls
        /// back to the current input count, so with three inputs stored the new one is named 3. The
        /// tree node goes under scriptTreeView.Items[0], the Inputs root built by LoadScript.
        /// </summary>
        private void AddInput( object sender, RoutedEventArgs e )
        {
            string file = _ViewModel.GetScriptNodeFilename(_CurrentDirectory, _CurrentScript);
            ScriptModel model = new ScriptModel(ScriptType.Project, ObdanixModule.Application);
            model.LoadFromFile(file);
            model.SetApplication(_Application);

            var input = new EditWindow().ShowModal("Script?", _Application.GetTranslated(
                "Please enter the input's name"), "", _Application.GetTranslated("Okay"), _Application.GetTranslated("Cancel"));

            var message = "";
            if (input == "")
            {
                message = String.Format("{0}", model.Inputs.Count);
            }
            else
            {
                message = String.Format("{0}", input);
            }

            model.Inputs.Add(message);
            model.SaveToFile(file);

            TreeViewItem index = new TreeViewItem();
            index.Header = message;
            index.Tag = "Image/icon-add.png";
            ((TreeViewItem)scriptTreeView.Items[0]).Items.Add(index);
        }

        /// <summary>
        /// Follows the AddInput pattern with a generated name: with two inputs stored, the new one
        /// is Named[2].
        /// </summary>
        private void AddNamedInput( object sender, RoutedEventArgs e )
        {
            var file = _ViewModel.GetScriptNodeFilename(_CurrentDirectory, _CurrentScript);
            ScriptModel model = new ScriptModel(ScriptType.Project, ObdanixModule.Application);
            model.LoadFromFile(file);
            model.SetApplication(_Application);

            var message = String.Format("Named[{0}]", model.Inputs.Count);
            model.Inputs.Add(message);
            model.SaveToFile(file);

            TreeViewItem index = new TreeViewItem();
            index.Header = message;
            index.Tag = "Image/icon-add.png";
            ((TreeViewItem)scriptTreeView.Items[0]).Items.Add(index);
        }

        /// <summary>
        /// The generated name is Optional[n], where n is the input count before adding; for
        /// example, Optional[0] on an empty list.
        /// </summary>
        private void AddOptionalInput( object sender, RoutedEventArgs e )
        {
            var file = _ViewModel.GetScriptNodeFilename(_CurrentDirectory, _CurrentScript);
            ScriptModel model = new ScriptModel(ScriptType.Project, ObdanixModule.Application);
            model.LoadFromFile(file);
            model.SetApplication(_Application);

            var message = String.Format("Optional[{0}]", model.Inputs.Count);
            model.Inputs.Add(message);
            model.SaveToFile(file);

            TreeViewItem index = new TreeViewItem();
            index.Header = message;
            index.Tag = "Image/icon-add.png";
            ((TreeViewItem)scriptTreeView.Items[0]).Items.Add(index);
        }

        /// <summary>
        /// The generated name is Single[n], where n is the input count before adding.
        /// </summary>
        private void AddSingleInput( object sender, RoutedEventArgs e )
        {
            var file = _ViewModel.GetScriptNodeFilename(_CurrentDirectory, _CurrentScript);
            ScriptModel model = new ScriptModel(ScriptType.Project, ObdanixModule.Application);
            model.LoadFromFile(file);
            model.SetApplication(_Application);

            var message = String.Format("Single[{0}]", model.Inputs.Count);
            model.Inputs.Add(message);
            model.SaveToFile(file);

            TreeViewItem index = new TreeViewItem();
            index.Header = message;
            index.Tag = "Image/icon-add.png";
            ((TreeViewItem)scriptTreeView.Items[0]).Items.Add(index);
        }

        /// <summary>
        /// The generated name is Pass[n], where n is the input count before adding.
        /// </summary>
        private void AddPassInput( object sender, RoutedEventArgs e )
        {
            var file = _ViewModel.GetScriptNodeFilename(_CurrentDirectory, _CurrentScript);
            ScriptModel model = new ScriptModel(ScriptType.Project, ObdanixModule.Application);
            model.LoadFromFile(file);
            model.SetApplication(_Application);

            var message = String.Format("Pass[{0}]", model.Inputs.Count);
            model.Inputs.Add(message);
            model.SaveToFile(file);

            TreeViewItem index = new TreeViewItem();
            index.Header = message;
            index.Tag = "Image/icon-add.png";
            ((TreeViewItem)scriptTreeView.Items[0]).Items.Add(index);
        }

        /// <summary>
        /// Appends an output named by the current output count, for example 0 for the first output,
        /// and adds it under the Outputs root at index 1.
        /// </summary>
        private void AddOutput( object sender, RoutedEventArgs e )
        {
            var file = _ViewModel.GetScriptNodeFilename(_CurrentDirectory, _CurrentScript);
            ScriptModel model = new ScriptModel(ScriptType.Project, ObdanixModule.Application);
            model.LoadFromFile(file);
            model.SetApplication(_Application);

            var message = String.Format("{0}", model.Outputs.Count);
            model.Outputs.Add(message);
            model.SaveToFile(file);

            TreeViewItem index = new TreeViewItem();
            index.Header = message;
            index.Tag = "Image/icon-output.png";
            ((TreeViewItem)scriptTreeView.Items[1]).Items.Add(index);
        }

        /// <summary>
        /// The generated name is Output[n], where n is the output count before adding; with one
        /// output stored this gives Output[1].
        /// </summary>
        private void AddNamedOutput( object sender, RoutedEventArgs e )
        {
            var file = _ViewModel.GetScriptNodeFilename(_CurrentDirectory, _CurrentScript);
            ScriptModel model = new ScriptModel(ScriptType.Project, ObdanixModule.Application);
            model.LoadFromFile(file);
            model.SetApplication(_Application);

            var message = String.Format("Output[{0}]", model.Outputs.Count);
            model.Outputs.Add(message);
            model.SaveToFile(file);

            TreeViewItem index = new TreeViewItem();
            index.Header = message;
            index.Tag = "Image/icon-output.png";
            ((TreeViewItem)scriptTreeView.Items[1]).Items.Add(index);
        }

        /// <summary>
        /// The generated name is Passed[n], where n is the output count before adding.
        /// </summary>
        private void AddPassedOutput( object sender, RoutedEventArgs e )
        {
            var file = _ViewModel.GetScriptNodeFilename(_CurrentDirectory, _CurrentScript);
            ScriptModel model = new ScriptModel(ScriptType.Project, ObdanixModule.Application);
            model.LoadFromFile(file);
            model.SetApplication(_Application);

            var message = String.Format("Passed[{0}]", model.Outputs.Count);
            model.Outputs.Add(message);
            model.SaveToFile(file);

            TreeViewItem index = new TreeViewItem();
            index.Header = message;
            index.Tag = "Image/icon-output.png";
            ((TreeViewItem)scriptTreeView.Items[1]).Items.Add(index);
        }

        /// <summary>
        /// Removes the selected leaf from the stored model and from the tree. Nothing happens
        /// without a selection or when the selected node has no Tag, which covers both roots. The
        /// header text is what gets removed from the model's list.
        /// </summary>
        private void RemoveNode( object sender, RoutedEventArgs e )
        {
            if (scriptTreeView.SelectedItem == null)
            {
                return;
            }

            // Retrieve the selected node in the tree
            TreeViewItem parent = (TreeViewItem)scriptTreeView.SelectedItem;
            if (parent.Tag == null)
            {
                return;
            }

            var file = _ViewModel.GetScriptNodeFilename(_CurrentDirectory, _CurrentScript);
            ScriptModel model = new ScriptModel(ScriptType.Project, ObdanixModule.Application);
            model.LoadFromFile(file);
            model.SetApplication(_Application);

            // The input icon tag selects the Inputs list; any other tag is treated as an output.
            if ((string)parent.Tag == "Image/icon-add.png")
            {
                model.Inputs.Remove((string)parent.Header);
                model.SaveToFile(file);

                ((TreeViewItem)scriptTreeView.Items[0]).Items.Remove(parent);
            }
            else
            {
                model.Outputs.Remove((string)parent.Header);
                model.SaveToFile(file);

                ((TreeViewItem)scriptTreeView.Items[1]).Items.Remove(parent);
            }
        }

        /// <summary>
        /// Writes the five cached Design settings into a freshly loaded model and saves it, so
        /// every other stored property keeps its value on disk.
        /// </summary>
        private void SaveButtonSettings( object sender, RoutedEventArgs e )
        {
            var file = _ViewModel.GetScriptNodeFilename(_CurrentDirectory, _CurrentScript);
            ScriptModel model = new ScriptModel(ScriptType.Project, ObdanixModule.Application);
            model.LoadFromFile(file);
            model.SetApplication(_Application);
            model.ButtonName = _ButtonName;
            model.ButtonDescription = _ButtonDescription;
            model.ButtonImage = _ButtonImage;
            model.ButtonLocation = _ButtonLocation;
            model.Module = _Module;
            model.SaveToFile(file);
        }

        /// <summary>
        /// Saves the file editor text to the path held in Filename.Tag, which OpenFile sets. It
        /// returns without an open file or when that file is an image. Otherwise the file is
        /// truncated and rewritten with one line terminator appended, and _IsModified is cleared.
        /// CheckChanges calls this with null arguments.
        /// </summary>
        private void SaveFile( object sender, RoutedEventArgs e )
        {
            if (Filename.Tag == null)
            {
                return;
            }

            var filename = (string)Filename.Tag;
            if (FileUtils.IsFilenameAnImage(filename) == true)
            {
                return;
            }

            FileEditor.SelectAll();
            var content = FileEditor.Selection.GetSelectedText();

            File.WriteAllText(filename, string.Empty);

            using (StreamWriter writer = File.AppendText(filename))
            {
                writer.WriteLine(content);
            }

            FileEditor.Selection.Clear();
            _IsModified = false;
        }

        /// <summary>
        /// Creates an empty file in the script folder with the entered name, suggesting script.py.
        /// An empty name or an existing file ends without change; otherwise the explorer is rebuilt
        /// and the new file opened.
        /// </summary>
        private void CreateFile( object sender, RoutedEventArgs e )
        {
            var directory = _ViewModel.GetScriptDirectory( _CurrentDirectory, _CurrentScript );
            var content = new EditWindow().ShowModal("Script?", "Please enter the files name", "script.py", "Okay", "Cancel");
            if ( content == "" )
            {
                return;
            }

            var filename = Path.Combine(directory, content);
            if (File.Exists(filename) == true)
            {
                return;
            }

            // The file is created empty before it is opened, because OpenFile reads it from disk.
            File.WriteAllText(filename, "");

            explorerTreeView.Items.Clear();
            var folder = _ViewModel.GetScriptDirectory( _CurrentDirectory, _CurrentScript );
            FillExplorer( null, folder );

            OpenFile(filename, true);
        }

        /// <summary>
        /// Deletes the selected explorer file. Folder nodes have no Tag and are skipped.
        /// </summary>
        private void DeleteFile( object sender, RoutedEventArgs e )
        {
            if (explorerTreeView.SelectedItem == null)
            {
                return;
            }

            if ( ((TreeViewItem)explorerTreeView.SelectedItem).Tag == null )
            {
                return;
            }

            string file = (string)((TreeViewItem)explorerTreeView.SelectedItem).Tag;
            // requirements.txt is refused because it is the file the editor falls back to after a
            // delete.
            if ( Path.GetFileName(file) == "requirements.txt" )
            {
                return;
            }

            try
            {
                File.Delete(file);
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs whether or not the delete succeeded: the file editor switches to
                // requirements.txt and the explorer is rebuilt from disk.
                var main = Path.Combine( _ViewModel.GetScriptDirectory( _CurrentDirectory, _CurrentScript ), "requirements.txt" );
                OpenFile(main, false);

                explorerTreeView.Items.Clear();
                var path = _ViewModel.GetScriptDirectory( _CurrentDirectory, _CurrentScript );
                FillExplorer(null, path);
            }
        }

        /// <summary>
        /// Copies a chosen file into the script folder under its own file name, then refreshes the
        /// explorer and opens the copy. If a file of that name is already there, nothing is copied.
        /// </summary>
        private void ImportFile( object sender, RoutedEventArgs e )
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Title = "Script?";

            // Set filter for file extension and default file extension.
            dialog.Filter = "JavaScript Documents (.js)|*.js|Python Documents (.py)|*.py|All Documents (*.*)|*.*";

            Nullable<bool> result = dialog.ShowDialog();
            if ( result.GetValueOrDefault() == true )
            {
                string filename = Path.GetFileName(dialog.FileName);
                var target = Path.Combine( _ViewModel.GetScriptDirectory( _CurrentDirectory, _CurrentScript ), filename );
                if ( File.Exists(target) == true )
                {
                    return;
                }

                File.Copy(dialog.FileName, target, true);

                explorerTreeView.Items.Clear();
                var path = _ViewModel.GetScriptDirectory( _CurrentDirectory, _CurrentScript );
                FillExplorer( null, path );

                OpenFile(target, true);
            }
        }

        /// <summary>
        /// Passes the script folder path to Process.Start for the operating system to open.
        /// </summary>
        private void OpenScriptFolder( object sender, RoutedEventArgs e )
        {
            System.Diagnostics.Process.Start( _ViewModel.GetScriptDirectory( _CurrentDirectory, _CurrentScript ) );
        }

        /// <summary>
        /// Rebuilds the explorer from disk, picking up files changed outside the page.
        /// </summary>
        private void RefreshExplorer( object sender, RoutedEventArgs e )
        {
            explorerTreeView.Items.Clear();
            var path = _ViewModel.GetScriptDirectory( _CurrentDirectory, _CurrentScript );
            FillExplorer(null, path);
        }

        /// <summary>
        /// Shared click handler that opens the sender's context menu. The sender must be a Button
        /// that already has one, such as the script button after LoadScript.
        /// </summary>
        private void OnMenuButtonClick( object sender, RoutedEventArgs e )
        {
            var button = sender as Button;
            button.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Shows aFilename either in the image viewer or in the text editor, as decided by
        /// FileUtils.IsFilenameAnImage. It records the full path in Filename.Tag for SaveFile.
        /// </summary>
        private void OpenFile( String aFilename, bool n = true )
        {
            if ( FileUtils.IsFilenameAnImage( aFilename ) == true )
            {
                FileEditor.Visibility = Visibility.Hidden;
                ImageViewer.Visibility = Visibility.Visible;

                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // OnLoad reads the whole image during EndInit and releases the file, so the file
                // can be deleted or overwritten while shown.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = new Uri(aFilename);
                image.EndInit();

                // Scales by pixel size over size in device-independent units, so the image is
                // drawn at one unit per pixel whatever its stored DPI. Example: a 720-pixel-wide
                // image stored at 72 DPI is 960 units wide, giving a scale of 0.75 that brings it
                // back to 720 units.
                Image.LayoutTransform = new ScaleTransform( image.PixelWidth / image.Width, image.PixelHeight / image.Height );
                Image.Source = image;
            }
            else
            {
                FileEditor.Visibility = Visibility.Visible;
                ImageViewer.Visibility = Visibility.Hidden;
                // Clears any earlier image so switching back to text leaves no picture behind.
                Image.Source = null;

                using ( var stream = new StreamReader(aFilename) )
                {
                    FileEditor.Document = new TextDocument(stream);
                }

                FileEditor.MoveCurrentLineToTop();
                // A freshly loaded file counts as unmodified.
                _IsModified = false;
            }

            Filename.Text = Path.GetFileName(aFilename);
            Filename.Tag = aFilename;
        }

        /// <summary>
        /// Runs when the explorer selection moves. CheckChanges comes first, while Filename.Tag
        /// still names the previous file, so answering Yes saves edits to that file rather than to
        /// the new one. A cleared selection or a folder node empties the editor and the file name.
        /// </summary>
        private void OnExplorerSelectionChanged( object sender, RoutedPropertyChangedEventArgs<object> e )
        {
            var item = ( TreeViewItem )e.NewValue;
            CheckChanges();
            if ( item == null )
            {
                FileEditor.Document = new TextDocument();
                Filename.Text = "";
                FileEditor.Visibility = Visibility.Hidden;
                ImageViewer.Visibility = Visibility.Visible;
                Image.Source = null;
                _IsModified = false;
                return;
            }

            if (item.Tag != null)
            {
                string filename = (string)item.Tag;
                OpenFile( filename, true );
            }
            else
            {
                FileEditor.Document = new TextDocument();
                Filename.Text = "";
                FileEditor.Visibility = Visibility.Hidden;
                ImageViewer.Visibility = Visibility.Visible;
                Image.Source = null;
            }

            // Changing the selection always clears the modified flag. Edits not yet saved were
            // offered for saving above.
            _IsModified = false;
        }

        /// <summary>
        /// Exports the current script to a JSON file chosen by the user, starting in the user's
        /// Documents folder. The suggested name is the last path segment of _CurrentScript: a full
        /// path ending in Pump suggests Pump, and a bare name stays as it is.
        /// </summary>
        private void ExportScript( object sender, RoutedEventArgs e )
        {
            if ( _CurrentScript != "" )
            {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                // Set filter for file extension and default file extension.
                dialog.Filter = "JSON Files (.json)|*.json|All Documents (*.*)|*.*";

                dialog.FileName = Path.GetFileName(_CurrentScript);

                Nullable<bool> nullable = dialog.ShowDialog();
                if ( nullable.GetValueOrDefault() == true )
                {
                    _ViewModel.ExportScript( _CurrentDirectory, _CurrentScript, dialog.FileName );
                }
            }
        }

        /// <summary>
        /// Imports a script from a chosen file into the current folder. The script name is the file
        /// name without its extension, so Pump.json imports as Pump. The name must be valid and not
        /// yet present before the view model copies the script in and the folder tree is rebuilt.
        /// </summary>
        private void ImportScript( object sender, RoutedEventArgs e )
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "JSON Files (.json)|*.json|All Documents (*.*)|*.*";
            dialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

            Nullable<bool> result = dialog.ShowDialog();
            if ( result.GetValueOrDefault() == true )
            {
                var filename = Path.GetFileNameWithoutExtension(dialog.FileName);
                if (!FileUtils.IsValidFilename(filename, false))
                {
                    MessageBox.Show("The script name is not valid.");
                }
                else
                {
                    if (_ViewModel.ScriptNameExists(_CurrentDirectory, filename))
                    {
                        MessageBox.Show("The script already exists.");
                    }
                    else
                    {
                        _ViewModel.ImportScript( _CurrentDirectory, dialog.FileName );
                        RefreshListView();
                    }
                }
            }
            else
            {
                MessageBox.Show(_OfflineMessage);
            }
        }

        /// <summary>
        /// Empties every view of the current script and its title without touching the disk.
        /// </summary>
        private void ClearScript()
        {
            // The script is gone, so its unsaved edits are dropped before clearing the explorer
            // would offer to save them.
            _IsModified = false;
            explorerTreeView.Items.Clear();
            scriptTreeView.Items.Clear();
            requirementsEditor.Document = new TextDocument();
            FileEditor.Document = new TextDocument();
            _IsModified = false;
            ScriptTitle.Text = "";
        }

        /// <summary>
        /// Opens the host application's scripting help topic.
        /// </summary>
        private void OnHelpClick( object sender, RoutedEventArgs e )
        {
            _Application.SetHelpTopic( HelpTopic.Scripting );
            _Application.ShowHelp();
        }

        /// <summary>
        /// Marks the file editor as modified on any content change. OpenFile, SaveFile and
        /// selection changes clear the flag again.
        /// </summary>
        private void OnDocumentContentChanged( object sender, TextContentChangedEventArgs e )
        {
            _IsModified = true;
        }

        /// <summary>
        /// Callback passed to the hierarchy page. A folder counts as a script when it contains
        /// requirements.txt. It returns true by default; for isFile it returns whether the folder
        /// is a script, and for Created it returns false after any creation dialog.
        /// </summary>
        public bool OnEvent( string aPath, HierarchyEventType aEventType )
        {
            bool result = true;
            var file = Path.Combine(aPath, "requirements.txt");

            switch (aEventType)
            {
                // Browsing moved to aPath with no script selected, so Refresh hides the script
                // grid.
                case HierarchyEventType.Changed:
                    {
                        _CurrentScript = "";
                        _CurrentDirectory = aPath;
                        Refresh();
                    }
                    break;

                // Browsing returns to the scripts root with no script selected.
                case HierarchyEventType.Resetted:
                    {
                        _CurrentScript = "";
                        _CurrentDirectory = _ViewModel.scriptsDirectory;
                        Refresh();
                    }
                    break;

                case HierarchyEventType.Opened:
                    {
                        // Pending edits are offered for saving before switching, and if there were
                        // any, the folder tree is refreshed.
                        if (CheckChanges() == true)
                        {
                            _HierarchyPage.Refresh();
                        }

                        // A script folder becomes the current script, with its parent as
                        // _CurrentDirectory: opening Scripts\Pump sets the script to that path and
                        // the directory to Scripts. Any other folder is browsed into with no
                        // script selected.
                        if (File.Exists(file))
                        {
                            _CurrentScript = aPath;
                            _CurrentDirectory = Path.GetDirectoryName(aPath);
                        }
                        else
                        {
                            _CurrentScript = "";
                            _CurrentDirectory = aPath;
                        }

                        Refresh();
                    }
                    break;

                case HierarchyEventType.isFile:
                    {
                        result = File.Exists(file);
                    }
                    break;

                case HierarchyEventType.Created:
                    {
                        // The option order maps to the case numbers below. An index of -1 or less
                        // skips creation.
                        List<String> options = new List<String>() { "Project Script", "Design Script", "Information Script" };
                        int index = new ComboWindow().ShowModal("Script?", "Please enter the correct script type",
                            options, 0, "Okay", "Cancel");
                        if (index > -1)
                        {
                            switch (index)
                            {
                                case 0:
                                    AddProjectScript(null, null);
                                    break;

                                case 1:
                                    AddDesignScript(null, null);
                                    break;

                                case 2:
                                    AddInformationScript(null, null);
                                    break;
                            }
                        }

                        // The result is false whether or not a script was created.
                        result = false;
                    }
                    break;
            }
            return result;
        }

        /// <summary>
        /// Shows and reloads the current script, or hides the script grid when there is none. It
        /// also sets which of the create and edit buttons is enabled.
        /// </summary>
        public void Refresh()
        {
            if ( _CurrentScript != "" )
            {
                ScriptGrid.Visibility = Visibility.Visible;
                LoadScript( _CurrentScript );
                _CreateButton.IsEnabled = false;
                _EditButton.IsEnabled = true;
            }
            else
            {
                ScriptGrid.Visibility = Visibility.Hidden;
                ScriptTitle.Text = "";
                _CreateButton.IsEnabled = true;
                _EditButton.IsEnabled = false;
            }
        }
    }
}
