/*
 * Builds the beam grade tree and the section tree for the specification database window from the
 * library collections held by the window. Both methods follow the same order: remember which nodes
 * are expanded, clear the tree, set column widths, re-attach the window's shared handlers, add
 * rows, then restore expansion. Before creating each group of rows, the tree's current column set
 * is switched, and each row then sets a control type per cell index. Each row's Tag holds the beam
 * or section it shows, which gives the shared handlers a way to reach that object.
 */
using Obdanix.Lists;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using Obdanix.Treeview;
using System.Windows;

namespace Obdanix.MetaPiping.Specification
{
    public partial class SpecDatabaseWindow : Window
    {
        /// <summary>
        /// Rebuilds the beam grade tree from m_SpecificationLibrary.Beams, keeping the user's
        /// expanded nodes across the rebuild.
        /// </summary>
        void RefreshBeamSpecificationsTreeView()
        {
            // The whole rebuild runs only when this call returns true; otherwise the tree is left
            // exactly as it was.
            if (MethodDispatcher.DeleteEvent(656))
            {
                // Expansion state is captured before Clear removes the rows that hold it, so it
                // can be reapplied once the new rows exist.
                BeamSpecificationsTreeView.MemorizeExpands();
                BeamSpecificationsTreeView.Clear();
                // Cell widths for the root row's column set and the beam row column set; the beam
                // rows below use cell indexes 0 through 5, matching index 0 plus the five columns
                // added to Columns2.
                BeamSpecificationsTreeView.Columns1[0].Width = 150;
                BeamSpecificationsTreeView.Columns1.Add(new TreeviewColumn("", 20));
                BeamSpecificationsTreeView.Columns2[0].Width = 150;
                BeamSpecificationsTreeView.Columns2.Add(new TreeviewColumn("", 200));
                BeamSpecificationsTreeView.Columns2.Add(new TreeviewColumn("", 200));
                BeamSpecificationsTreeView.Columns2.Add(new TreeviewColumn("", 300));
                BeamSpecificationsTreeView.Columns2.Add(new TreeviewColumn("", 40));
                BeamSpecificationsTreeView.Columns2.Add(new TreeviewColumn("", 20));

                // Removing each handler before adding it means repeated refreshes leave one
                // subscription per handler instead of stacking duplicates that would fire several
                // times.
                this.BeamSpecificationsTreeView.OnInitTextBlock -= InitTextBlock;
                this.BeamSpecificationsTreeView.OnInitTextBox -= InitTextBox;
                this.BeamSpecificationsTreeView.OnInitComboBox -= InitComboBox;
                this.BeamSpecificationsTreeView.OnInitButton -= InitButton;
                this.BeamSpecificationsTreeView.OnTextBoxChanged -= TextBoxChanged;
                this.BeamSpecificationsTreeView.OnComboBoxChanged -= ComboBoxChanged;
                this.BeamSpecificationsTreeView.OnButtonClick -= ButtonClick;

                this.BeamSpecificationsTreeView.OnInitTextBlock += InitTextBlock;
                this.BeamSpecificationsTreeView.OnInitTextBox += InitTextBox;
                this.BeamSpecificationsTreeView.OnInitComboBox += InitComboBox;
                this.BeamSpecificationsTreeView.OnInitButton += InitButton;
                this.BeamSpecificationsTreeView.OnTextBoxChanged += TextBoxChanged;
                this.BeamSpecificationsTreeView.OnComboBoxChanged += ComboBoxChanged;
                this.BeamSpecificationsTreeView.OnButtonClick += ButtonClick;

                // The column set is switched before the root row is created, and the root gets a
                // button in cell 1.
                BeamSpecificationsTreeView.currentColumns = ColumnsIndex.First;
                ExtendedTreeviewItem BeamMaterialGrades = new ExtendedTreeviewItem(BeamSpecificationsTreeView, Reference.MetaPipingResourcesSource_SpecDatabaseTreeViewBeam_MaterialGrades, 0);
                BeamMaterialGrades.SetControlType(0, ControlType.Nonselected);
                BeamMaterialGrades.SetControlType(1, ControlType.Button);
                this.BeamSpecificationsTreeView.Items.Add(BeamMaterialGrades);

                // Switched once here and not again inside the loop, so the header row and every
                // beam row are created while Second is current.
                BeamSpecificationsTreeView.currentColumns = ColumnsIndex.Second;
                // A header row at level 1 whose cells 0 to 4 are all non-selectable; it sets no
                // type for cell 5.
                ExtendedTreeviewItem SectionName = new ExtendedTreeviewItem(BeamSpecificationsTreeView, Reference.MetaPipingResourcesSource_SpecDatabaseTreeViewSection_Name, 1);
                SectionName.SetControlType(0, ControlType.Nonselected);
                SectionName.SetControlType(1, ControlType.Nonselected);
                SectionName.SetControlType(2, ControlType.Nonselected);
                SectionName.SetControlType(3, ControlType.Nonselected);
                SectionName.SetControlType(4, ControlType.Nonselected);
                BeamMaterialGrades.Items.Add(SectionName);

                // One row per beam, added as siblings of the header row; with an empty Beams
                // collection the tree holds only the root and the header.
                foreach (var beam in m_SpecificationLibrary.Beams)
                {
                    // Cells 1 and 2 are text boxes, cell 3 a grade combo box, and cells 4 and 5
                    // buttons; Tag stores the beam for the shared handlers.
                    ExtendedTreeviewItem cTreeViewItem = new ExtendedTreeviewItem(BeamSpecificationsTreeView, beam.Description, 1);
                    cTreeViewItem.Tag = beam;
                    cTreeViewItem.SetControlType(0, ControlType.Nonselected);
                    cTreeViewItem.SetControlType(1, ControlType.Textbox);
                    cTreeViewItem.SetControlType(2, ControlType.Textbox);
                    cTreeViewItem.SetControlType(3, ControlType.Combobox_Grade);
                    cTreeViewItem.SetControlType(4, ControlType.Button);
                    cTreeViewItem.SetControlType(5, ControlType.Button);

                    BeamMaterialGrades.Items.Add(cTreeViewItem);
                }

                // Runs after all rows are added so the remembered nodes exist again to be
                // expanded.
                BeamSpecificationsTreeView.RestoreExpands();
            }
        }

        /// <summary>
        /// Rebuilds the section tree from m_SectionLibrary.Sections, with one row per section and
        /// two detail rows beneath it.
        /// </summary>
        void RefreshSectionTreeView()
        {
            // As with the beam tree, nothing is cleared or rebuilt unless this call returns true.
            if (MethodDispatcher.DeleteEvent(660))
            {
                SectionTreeView.MemorizeExpands();
                SectionTreeView.Clear();
                // Three column sets: the root row, section rows with cells 0 to 2, and detail rows
                // with cells 0 to 2.
                SectionTreeView.Columns1[0].Width = 150;
                SectionTreeView.Columns2[0].Width = 150;
                SectionTreeView.Columns2.Add(new TreeviewColumn("", 256));
                SectionTreeView.Columns2.Add(new TreeviewColumn("", 20));
                SectionTreeView.Columns3[0].Width = 150;
                SectionTreeView.Columns3.Add(new TreeviewColumn("", 256));
                SectionTreeView.Columns3.Add(new TreeviewColumn("", 256));

                // This tree adds VerifyEvent as its image initialiser, which the beam tree does
                // not use; the remove-then-add order again keeps one subscription each.
                SectionTreeView.OnInitTextBlock -= InitTextBlock;
                SectionTreeView.OnInitImage -= VerifyEvent;
                SectionTreeView.OnInitButton -= InitButton;
                SectionTreeView.OnButtonClick -= ButtonClick;
                SectionTreeView.OnInitTextBox -= InitTextBox;

                SectionTreeView.OnInitTextBlock += InitTextBlock;
                SectionTreeView.OnInitImage += VerifyEvent;
                SectionTreeView.OnInitButton += InitButton;
                SectionTreeView.OnButtonClick += ButtonClick;
                SectionTreeView.OnInitTextBox += InitTextBox;

                // The root row is created under the First column set with a single non-selectable
                // cell.
                SectionTreeView.currentColumns = ColumnsIndex.First;
                ExtendedTreeviewItem Sections = new ExtendedTreeviewItem(SectionTreeView, Reference.MetaPipingResourcesSource_SpecDatabaseTreeViewSection_Sections, 0);
                Sections.SetControlType(0, ControlType.Nonselected);
                this.SectionTreeView.Items.Add(Sections);

                // The column set is switched inside the loop because each pass creates rows at two
                // levels; with no sections only the root row remains.
                foreach (var section in this.m_SectionLibrary.Sections)
                {
                    SectionTreeView.currentColumns = ColumnsIndex.Second;
                    ExtendedTreeviewItem cTreeViewItem = new ExtendedTreeviewItem(SectionTreeView, section.Description, 1);
                    cTreeViewItem.Tag = section;
                    cTreeViewItem.SetControlType(0, ControlType.Nonselected);
                    cTreeViewItem.SetControlType(1, ControlType.Nonselected);
                    cTreeViewItem.SetControlType(2, ControlType.Button);
                    Sections.Items.Add(cTreeViewItem);

                    // Each detail row also tags the section, so the section is reachable from
                    // either detail row, not only from its parent row.
                    SectionTreeView.currentColumns = ColumnsIndex.Third;
                    ExtendedTreeviewItem itemSpecification = new ExtendedTreeviewItem(SectionTreeView, Reference.MetaPipingResourcesSource_SpecDatabaseTreeViewSection_SpecificationReference, 2);
                    itemSpecification.Tag = section;
                    itemSpecification.SetControlType(0, ControlType.Nonselected);
                    itemSpecification.SetControlType(1, ControlType.Nonselected);
                    itemSpecification.SetControlType(2, ControlType.Nonselected);
                    cTreeViewItem.Items.Add(itemSpecification);

                    // The group row pairs a sync combo box in cell 1 with an image in cell 2,
                    // which is initialised through the OnInitImage subscription above.
                    ExtendedTreeviewItem itemGroup = new ExtendedTreeviewItem(SectionTreeView, Reference.MetaPipingResourcesSource_SpecDatabaseTreeViewSection_Group, 2);
                    itemGroup.Tag = section;
                    itemGroup.SetControlType(0, ControlType.Nonselected);
                    itemGroup.SetControlType(1, ControlType.Combobox_Sync);
                    itemGroup.SetControlType(2, ControlType.Image);
                    cTreeViewItem.Items.Add(itemGroup);
                }

                // Reapplies the expansion captured before Clear now that every section and detail
                // row has been re-added.
                SectionTreeView.RestoreExpands();
            }
        }
    }
}
