/*
 * Builds a tree of script buttons from a directory hierarchy. Refresh clears the tree and calls
 * AddScriptItems on the root directory, which then calls itself for deeper folders. Each
 * subdirectory that holds a script file becomes a button row, but only if the script's type,
 * button location and module match the requested ones. Any other subdirectory becomes a silver
 * folder header and is searched recursively. Every button shares the caller's click handler and
 * carries its script directory in Tag, while IsEmpty reports whether anything matched.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Obdanix.Script;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Layers;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Conception.Configurations;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for PythonTabPage.xaml
    /// </summary>
    public partial class PythonTabPage : Page
    {
        #region private variables
        private Obdanix.SDK.IObdanixApplication _Application;

        private PythonViewModel _ViewModel;

        /// <summary>
        /// InitializeComponent creates the XAML-declared treeview that IsEmpty and Refresh rely on,
        /// so it has to run before either is called.
        /// </summary>
        public PythonTabPage(PythonViewModel aViewModel)
        {
            InitializeComponent();
            _ViewModel = aViewModel;
        }
        #endregion

        #region public properties
        #endregion

        #region private methods
        #endregion

        #region public methods
        public void SetApplication(Obdanix.SDK.IObdanixApplication aApplication)
        {
            _Application = aApplication;
        }

        public void TranslateAll()
        {
        }

        /// <summary>
        /// Only top-level items are counted. Folder nodes are added only when something matched
        /// beneath them, so zero here means no matching script anywhere in the scanned tree.
        /// </summary>
        public bool IsEmpty()
        {
            return (treeview.Items.Count == 0);
        }

        /// <summary>
        /// Clearing first keeps repeated refreshes from stacking duplicate nodes; aClickEvent is
        /// attached to every button created during this pass.
        /// </summary>
        public void Refresh(string aScriptDirectory, Obdanix.Script.ScriptType aScriptType, Obdanix.Script.ButtonLocation aButtonLocation, Obdanix.SDK.ObdanixModule aObdanixModule, RoutedEventHandler aClickEvent)
        {
            treeview.Items.Clear();
            this.AddScriptItems(treeview.Items, aScriptDirectory, aScriptType, aButtonLocation, aObdanixModule, aClickEvent);
        }

        private void AddScriptItems(ItemCollection aItems, string aDir, Obdanix.Script.ScriptType aScriptType, Obdanix.Script.ButtonLocation aButtonLocation, Obdanix.SDK.ObdanixModule aObdanixModule, RoutedEventHandler aClickEvent)
        {
            // Only subdirectories are examined; files lying directly in aDir are never turned into
            // items. A missing aDir makes Directory.GetDirectories throw, which propagates out of
            // Refresh.
            var subDirs = Directory.GetDirectories(aDir);
            for (int i = 0; i < subDirs.Length; i++)
            {
                var dir = subDirs[i];
                // A subdirectory is classified by whether it contains the script file named by
                // ParamsDatabaseConfig.HiddenString.
                var scriptFile = System.IO.Path.Combine(dir, ParamsDatabaseConfig.HiddenString(1692));
                ScriptModel script = new ScriptModel(ScriptType.Python, Obdanix.SDK.ObdanixModule.PIPERELIEFVALVE18TH);
                // A directory with a script file is treated as a leaf: its own subdirectories are
                // not searched, even when the script fails the filters below.
                if (File.Exists(scriptFile))
                {
                    script.LoadFromFile(scriptFile);
                    // Scripts failing any of the three checks add nothing, so the folder holding
                    // them may end up empty and be dropped.
                    if (script.Type == aScriptType && script.ButtonLocation == aButtonLocation)
                    {
                        if (script.Module == aObdanixModule)
                        {
                            var node = new TreeViewItem();

                            var grid = new Grid()
                            {
                                MinHeight = 64,
                                MinWidth = 560
                            };

                            // Row layout: 64-unit button column, 20-unit gap, and the description
                            // taking the remaining width.
                            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(64) });
                            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(20) });
                            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

                            var button = new Button()
                            {
                                Width = 64,
                                Height = 64,
                                Background = System.Windows.Media.Brushes.Transparent,
                                BorderBrush = System.Windows.Media.Brushes.Transparent
                            };
                            Grid.SetColumn(button, 0);

                            BitmapImage bitmap = new BitmapImage();
                            var image = new Image()
                            {
                                Width = 64,
                                Height = 64
                            };
                            var imagefile = System.IO.Path.Combine(dir, script.ButtonImage);
                            // If the image file is missing, the button still appears, showing an
                            // Image with no source.
                            if (File.Exists(imagefile))
                            {
                                bitmap.BeginInit();
                                // OnLoad reads the whole bitmap into memory at EndInit, so the
                                // image file is not held open afterwards.
                                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                                bitmap.UriSource = new Uri(imagefile, UriKind.Absolute);
                                bitmap.EndInit();
                                image.Source = bitmap;
                            }
                            // The shared click handler can read Tag to learn which script
                            // directory was pressed.
                            button.Tag = dir;
                            button.Click += aClickEvent;

                            button.Content = image;
                            grid.Children.Add(button);

                            // Width NaN means automatic sizing, so the read-only description fills
                            // the star column.
                            var text = new TextBox()
                            {
                                AcceptsReturn = true,
                                TextWrapping = TextWrapping.Wrap,
                                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                                Width = Double.NaN,
                                Height = 64,
                                Text = script.ButtonDescription,
                                IsReadOnly = true,
                                Background = System.Windows.Media.Brushes.Transparent,
                                BorderBrush = System.Windows.Media.Brushes.Transparent
                            };
                            Grid.SetColumn(text, 2);
                            grid.Children.Add(text);

                            node.Header = grid;
                            aItems.Add(node);
                        }
                    }
                }
                else
                {
                    // A directory without a script file is shown as a grouping header labelled
                    // with its folder name.
                    var node = new TreeViewItem();

                    var grid = new Grid()
                    {
                        MinHeight = 20,
                        MinWidth = 560,
                        Background = System.Windows.Media.Brushes.Silver
                    };

                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

                    var dirText = new TextBlock()
                    {
                        Text = Path.GetFileName(dir)
                    };
                    Grid.SetColumn(dirText, 0);
                    grid.Children.Add(dirText);

                    node.Header = grid;
                    // Recursion fills the header's children first, so the emptiness check below
                    // sees the final result.
                    this.AddScriptItems(node.Items, dir, aScriptType, aButtonLocation, aObdanixModule, aClickEvent);
                    // Folders with no matching script anywhere beneath them are discarded; kept
                    // ones start expanded so their buttons are visible immediately.
                    if (node.Items.Count > 0)
                    {
                        node.IsExpanded = true;
                        aItems.Add(node);
                    }
                }
            }
        }
        #endregion
    }
}
