/*
 * A WPF page that lists specification library files from the directory the specification view
 * model reports, lets the user add or delete a library, and shows the library picked in the list.
 * SetApplication must run first, because the refresh methods dereference the application and the
 * view models it stores. The text of each list item is the library name that the handlers later
 * pass on to ShowSpecification and to the view model.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Serialization;
using Obdanix.Controls;
using Obdanix.Helper;
using Obdanix.Treeview;
using Microsoft.Win32;
using Newtonsoft.Json;

using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Specification;
using Obdanix.SDK;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for SpecificationPage.xaml
    /// </summary>
    public partial class SpecificationPage : Page
    {
        private IObdanixApplication _application;
        private SpecificationLibraryViewModel _specificationLibraryViewModel;
        private MaterialLibraryViewModel _materialLibraryViewModel;
        private SpecificationLibraryModel _specificationLibraryModel;
        private PipingLibraryViewModel _pipingLibraryViewModel;
        private bool _isUpdating;
        private string _currentLibraryName;
        private ComboBox _firstComboBox;
        private ComboBox _secondComboBox;
        private ComboBox _thirdComboBox;
        private ComboBox _fourthComboBox;
        private ComboBox _fifthComboBox;
        private SolidColorBrush _highlightBrush;
        private string _selectedItemName;
        private Model _model;
        private bool _isDirty;
        private bool _isInitialized;
        private bool _isImperial;
        private PipingLibraryModel _pipingLibraryModel;
        private MaterialLibraryModel _materialLibraryModel;
        private bool _isLoaded;

        /// <summary>
        /// Sets up the highlight brush and an empty Model; the application and the view models stay
        /// null until SetApplication supplies them.
        /// </summary>
        public SpecificationPage()
        {
            InitializeComponent();
            _highlightBrush = new SolidColorBrush(Colors.Blue);
            _model = new Model();
        }

        // A flag the flange-length cell asks for; no file holds it (hidden-flag stand-in: false).
        private static bool LoginGlobal()
        {
            return false;
        }

        public void SetApplication(IObdanixApplication application,
                                  SpecificationLibraryViewModel aSpecificationLibraryViewModel,
                                  MaterialLibraryViewModel aMaterialLibraryViewModel,
                                  PipingLibraryViewModel aPipingLibraryViewModel)
        {
            _application = application;
            _specificationLibraryViewModel = aSpecificationLibraryViewModel;
            _materialLibraryViewModel = aMaterialLibraryViewModel;
            _pipingLibraryViewModel = aPipingLibraryViewModel;
            // The unit flag is read before the list is filled. UpdateImperial also re-shows
            // whatever _currentLibraryName holds at that moment.
            UpdateImperial();
            UpdateSpecificationListView();
        }

        public void UpdateImperial()
        {
            // Only a converted value of exactly 1 sets the imperial flag; a null value converts to
            // 0, which gives false.
            _isImperial = Convert.ToInt32(_application.GetSettingsController().GetSettingValue(Obdanix.Lists.MethodDispatcher.HiddenString(552), Obdanix.Lists.MethodDispatcher.HiddenString(556))) == 1;
            // Re-shows the current library after the unit flag may have changed.
            ShowSpecification(_currentLibraryName);
        }

        public void UpdateSpecificationListView()
        {
            _application.SetHelpTopic(HelpTopic.Specification_Library_Settings);

            // Clearing first keeps repeated refreshes from adding the same files twice.
            SpecificationListView.Items.Clear();

            foreach (var lLibraryFile in FileUtils.GetShortFilenamesInDirectory(_specificationLibraryViewModel.GetSpecificationDirectory()))
            {
                // Path.GetExtension keeps the leading dot, and != is an ordinal, case-sensitive
                // comparison, so files whose extension differs only in case are skipped.
                if (System.IO.Path.GetExtension(lLibraryFile) != Obdanix.Lists.MethodDispatcher.HiddenString(1288))
                    continue;

                // Content is the name without its extension. This plain string is what the delete
                // and selection handlers cast back and use as the library name.
                var lListViewItem =
                    new ListViewItem()
                    {
                        Content = System.IO.Path.GetFileNameWithoutExtension(lLibraryFile)
                    };

                SpecificationListView.Items.Add(lListViewItem);
            }
            // Leaves nothing selected after a refresh; the selection handler ignores the null this
            // produces.
            SpecificationListView.SelectedItem = null;
        }

        private void AddLibraryButton_Click(object sender, RoutedEventArgs e)
        {
            string lLibraryName = new EditWindow().ShowModal(Obdanix.Lists.MethodDispatcher.HiddenString(264),
                                                             Obdanix.Lists.MethodDispatcher.HiddenString(1292),
                                                             string.Empty,
                                                             Obdanix.Lists.MethodDispatcher.HiddenString(516),
                                                             Obdanix.Lists.MethodDispatcher.HiddenString(520));

            // An empty string from the dialog is treated as a cancel, and nothing is changed.
            if (lLibraryName == string.Empty)
                return;

            // Each check shows its message and returns before any list item or library is created,
            // so a rejected name leaves no trace.
            if (!FileUtils.IsValidFilename(lLibraryName, false, false))
            {
                MessageBox.Show(Obdanix.Lists.MethodDispatcher.HiddenString(1300));
                return;
            }

            if (_specificationLibraryViewModel.LibraryExists(lLibraryName))
            {
                MessageBox.Show(Obdanix.Lists.MethodDispatcher.HiddenString(1296));
                return;
            }

            var lLibrary = new ListViewItem
            {
                Content = lLibraryName
            };

            SpecificationListView.Items.Add(lLibrary);
            // Selecting the new item raises SelectionChanged, which already shows the library. The
            // explicit ShowSpecification below then shows it a second time, after AddLibrary has run.
            SpecificationListView.SelectedItem = lLibrary;

            // Creates the library through the view model once its list item already exists and is
            // selected.
            _specificationLibraryViewModel.AddLibrary(lLibraryName);

            ShowSpecification(lLibraryName);
        }

        void DeleteLibraryButton_Click(object sender, RoutedEventArgs e)
        {
            // With no selection there is no name to delete, so the click does nothing.
            if (SpecificationListView.SelectedItem == null)
                return;

            if (MessageBox.Show(Obdanix.Lists.MethodDispatcher.HiddenString(1304),
                                Obdanix.Lists.MethodDispatcher.HiddenString(264),
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                // The cast to string holds because both places that build list items set Content
                // to a string.
                _specificationLibraryViewModel.DeleteLibrary((string)((ListViewItem)SpecificationListView.SelectedItem).Content);

                // Rebuilding the list drops the deleted entry and clears the selection.
                UpdateSpecificationListView();

                // Shows the specification named by a fixed lookup string rather than the deleted
                // library's name.
                ShowSpecification(Obdanix.Lists.MethodDispatcher.HiddenString(9));
            }
        }

        void SpecificationListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null selection, from Clear or from setting SelectedItem to null, is skipped, so
            // refreshing the list does not show a library.
            if (SpecificationListView.SelectedItem != null)
                ShowSpecification((string)((ListViewItem)SpecificationListView.SelectedItem).Content);
        }
    }
}
