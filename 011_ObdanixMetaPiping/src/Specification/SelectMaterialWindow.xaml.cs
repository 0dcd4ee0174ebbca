/*
 * Lets the user pick a material library of one type and a material from it, as a modal dialog.
 * ShowModal builds the library root under the application's data directory and gets library names
 * from the spec controller if one is given, or else from that folder. It fills the library combo
 * and selects the first entry, which loads that library and fills the material combo. Selecting a
 * material then sets the material field. ShowModal returns nothing, so the caller reads the public
 * library and material fields afterwards; Cancel nulls them, while OK keeps the last selection.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;

using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using System.IO;

namespace Obdanix.MetaPiping.Specification
{
    /// <summary>
    /// Interaction logic for SelectMaterialWindow.xaml
    /// </summary>
    public partial class SelectMaterialWindow : Window
    {
        public SelectMaterialWindow(MaterialLibraryType aLibraryType)
        {
            InitializeComponent();
            theLibraryType = aLibraryType;
        }

        IObdanixApplication         theObdanixApplication;
        SpecController              theSpecController;
        /// <summary>
        /// Holds library names in the same order as ComboLibrary items, so a selected index maps
        /// straight back to a name.
        /// </summary>
        List<string>                theLibraries;
        /// <summary>
        /// Holds the descriptions in ComboMaterial order, indexed by the material combo's
        /// selection.
        /// </summary>
        List<string>                theDescriptions;
        MaterialLibraryType         theLibraryType;
        string                      theRootPath;
        /// <summary>
        /// These hold the dialog's result, read by the caller after ShowModal returns.
        /// </summary>
        public MaterialLibraryModel library;
        public MaterialModel        material;

        public void ShowModal(IObdanixApplication aApplication, SpecController aSpecController)
        {
            this.theObdanixApplication = aApplication;
            this.theSpecController = aSpecController;

            // With a data directory D, the root becomes D\specs\MaterialLibrary\Material
            // Databases; it is only used when there is no spec controller.
            theRootPath = System.IO.Path.Combine(theObdanixApplication.GetDatasDirectory(), @"specs\MaterialLibrary");
            theRootPath = System.IO.Path.Combine(theRootPath, @"Material Databases");

            // Cleared so values from an earlier call on this window do not carry over.
            this.library = null;
            this.material = null;

            if (this.theSpecController != null)
            {
                this.theLibraries = this.theSpecController.GetMaterialLibrariesName(this.theLibraryType);
            }
            else
            {
                this.theLibraries = MaterialLibraryViewModel.FindLibraries(this.theRootPath, this.theLibraryType);
            }

            this.ComboLibrary.Items.Clear();

            foreach (var a_vAttribute in this.theLibraries)
            {
                this.ComboLibrary.Items.Add(a_vAttribute);
            }

            if (this.ComboLibrary.Items.Count > 0)
            {
                // Selecting index 0 raises ComboLibrary_SelectionChanged, so the first library and
                // its materials are loaded before the dialog appears.
                this.ComboLibrary.SelectedIndex = 0;
            }

            this.ShowDialog();
        }

        public UNITSYSTEM GetLibraryUnitSystem()
        {
            if (this.library == null)
            {
                // Returns the enum's default when no library is loaded, which the caller cannot
                // tell apart from a library that really uses that value.
                return default(UNITSYSTEM);
            }

            return library.Units;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.library = null;

            this.material = null;

            this.DialogResult = false;
            this.Close();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void ComboLibrary_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the items in ShowModal sets the index to -1 and raises this handler, so it
            // returns early then.
            if (this.ComboLibrary.SelectedIndex == -1)
                return;

            if (this.theSpecController != null)
            {
                this.library = this.theSpecController.LoadMaterialLibraryByName(this.theLibraries[this.ComboLibrary.SelectedIndex]);
            }
            else
            {
                this.library = MaterialLibraryViewModel.LoadLibrary(this.theRootPath, this.theLibraries[this.ComboLibrary.SelectedIndex]);
            }

            // Reset first, so a material from the previous library is not kept if the new one has
            // no materials.
            this.material = null;
            this.theDescriptions = this.library.GetAllMaterialDescriptions();
            this.ComboMaterial.Items.Clear();

            foreach (var a_vAttribute in this.theDescriptions)
            {
                this.ComboMaterial.Items.Add(a_vAttribute);
            }

            if (this.ComboMaterial.Items.Count > 0)
            {
                this.ComboMaterial.SelectedIndex = 0;
            }
        }

        private void ComboMaterial_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The Items.Clear above also raises this handler with index -1, before theDescriptions
            // matches the new items.
            if (this.ComboMaterial.SelectedIndex == -1)
                return;

            this.material = this.library.GetMaterialByDescription(this.theDescriptions[this.ComboMaterial.SelectedIndex]);
        }
    }
}
