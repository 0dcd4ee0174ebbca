/*
 * A WPF page that lets the user give the selected pipings a soil from the model, create a new
 * soil, or edit an existing one. The host passes the controllers to the constructor and must call
 * SetApplication and SetSelectionController before SelectionChanged, since later code uses both
 * without null checks. SelectionChanged rebuilds the combo from the selection, and setting its
 * index raises SoilCombo_SelectionChanged. That handler prepares m_ModifiedSoil and calls
 * InitTreeview, whose callbacks show the soil's values and write user edits back into it. The two
 * buttons wrap the result in a SetSoilCommand or ModifySoilCommand for the command controller,
 * then refresh the property panel and clear the selection.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Conception.Configurations;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using Obdanix.Treeview;
using CommandController = Obdanix.MetaPiping.Core.CommandController;
using SelectionController = Obdanix.MetaPiping.Selection.SelectionController;

namespace Obdanix.MetaPiping.Pages
{
    public partial class SoilPage : Page
    {

        /// <summary>
        /// Receives the command and property-page controllers; the application interface and
        /// selection controller arrive later through their setters.
        /// </summary>
        public SoilPage(CommandController aCommandController, IPropertyPageController aPropertyPageController)
        {
            // Builds the XAML controls (SoilCombo, SoilTreeView, NewSoilPanel, ModifySoilButton),
            // which every other method uses, so it runs before anything else in the constructor.
            InitializeComponent();
            m_CommandController = aCommandController;
            m_PropertyPageController = aPropertyPageController;
        }
        /// <summary>
        /// Defines a shadow of the applications interface after its initialisation
        /// </summary>
        private IObdanixApplication m_Application;
        /// <summary>
        /// Defines the selection controller
        /// </summary>
        private SelectionController m_SelectionController;
        /// <summary>
        /// Defines the last command used
        /// </summary>
        private CommandController m_CommandController;
        /// <summary>
        /// Defines the commons properties for panels
        /// </summary>
        private IPropertyPageController m_PropertyPageController;
        /// <summary>
        /// Define the currently selected pipings
        /// </summary>
        private List<Piping> m_Pipings = new List<Piping>();
        /// <summary>
        /// Define a soil that can be modified on the proxy
        /// </summary>
        private Soil m_ModifiedSoil;
        /// <summary>
        /// Define the soil standing for several different soils in the selection
        /// </summary>
        private Soil m_NullSoil;
        /// <summary>
        /// Define whether a new soil is being created
        /// </summary>
        private bool m_NewSoil;
        /// <summary>
        /// Define whether the treeview is fully initialised
        /// </summary>
        private bool m_TreeviewReady;

        /// <summary>
        /// Set interface link
        /// </summary>
        /// <param name="aApplication">Obdanix interface of the application</param>
        public void SetApplication(IObdanixApplication aApplication)
        {
            // Every translated caption, combo entry and message box goes through this reference,
            // and none of those paths checks it for null.
            m_Application = aApplication;
        }

        /// <summary>
        /// Translate the page
        /// </summary>
        public void TranslateAll()
        {
            // Returns at once; the page's text is translated when the combo items and treeview
            // textblocks are built, not here.
            return;
        }

        /// <summary>
        /// Set model link
        /// </summary>
        /// <param name="aSelectionController">Plugin selection controller of the application</param>
        public void SetSelectionController(SelectionController aSelectionController)
        {
            // Until this is set, SelectionChanged returns without doing anything, and the handlers
            // that read model or selectedList would fail.
            m_SelectionController = aSelectionController;
        }

        /// <summary>
        /// Refresh the page according to the selected pipings
        /// </summary>
        public void SelectionChanged()
        {
            // The rest of the method runs only when InvokeReponse(1248) returns true.
            if (!ParamsDatabaseConfig.InvokeReponse(1248))
                return;
            // Without a selection controller there is no selection to read, so the page keeps its
            // previous state.
            if (m_SelectionController == null)
                return;
            // Resets all per-selection state before rebuilding. Clearing the items also resets
            // SelectedIndex to -1, which SoilCombo_SelectionChanged ignores.
            m_Pipings.Clear();
            SoilCombo.Items.Clear();
            // Gives the last combo entry its tag, but SoilCombo_SelectionChanged replaces it with
            // a fresh Soil when that entry is picked.
            m_ModifiedSoil = new Soil();
            // A new marker instance is made on each call, and the click handlers find it by
            // reference, so only combo items built in this call match it.
            m_NullSoil = new Soil { Label = ParamsDatabaseConfig.HiddenString(1364) };
            m_NewSoil = false;

            // Keeps only the Piping objects in the selection; other selected objects are skipped
            // without any message.
            foreach (object selected in m_SelectionController.selectedList)
            {
                Piping pipe = selected as Piping;
                if (pipe != null)
                    m_Pipings.Add(pipe);
            }

            // With no piping selected, the combo stays empty and the modify button is hidden;
            // NewSoilPanel keeps its current visibility.
            if (m_Pipings.Count <= 0)
            {
                ModifySoilButton.Visibility = Visibility.Hidden;
                return;
            }

            // Holds the distinct soils of the selected pipings in first-seen order. The entries
            // can include null for pipings whose Soil is null.
            List<Soil> soils = GetSelectedSoils();
            // Combo layout, top to bottom: an optional mixed-selection entry tagged m_NullSoil
            // (only if the pipings differ), one entry tagged null, one entry per model soil, and a
            // final entry tagged m_ModifiedSoil.
            if (soils.Count > 1)
                SoilCombo.Items.Add(new ComboBoxItem { Content = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(0)), Tag = m_NullSoil });
            // A null tag is an allowed choice: SoilButton_Click passes it on to SetSoilCommand
            // unchanged.
            SoilCombo.Items.Add(new ComboBoxItem { Content = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(76)), Tag = null });
            foreach (Soil soil in m_SelectionController.model.Soils)
            {
                SoilCombo.Items.Add(new ComboBoxItem { Content = soil.Label, Tag = soil });
            }
            // SoilCombo_SelectionChanged treats this entry as the new-soil entry because of its
            // position (the last index), not because of its tag, so it must stay last.
            SoilCombo.Items.Add(new ComboBoxItem { Content = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1368)), Tag = m_ModifiedSoil });
            // Picks the initial entry. With several distinct soils this is index 0, the
            // mixed-selection entry. With a single soil at model index 2 it is 2 + 1 = 3, because
            // one null-tagged entry comes before the model soils. Setting the index raises
            // SelectionChanged on the combo.
            SoilCombo.SelectedIndex = soils.Count > 0 ? soils.Count > 1 ? 0 : m_SelectionController.model.Soils.IndexOf(soils[0]) + 1 : 0;
        }

        /// <summary>
        /// Retrieve the distinct soils of the selected pipings
        /// </summary>
        private List<Soil> GetSelectedSoils()
        {
            // Uses List.Contains, which compares with Equals. Three pipings with soils A, B, A
            // give [A, B], and several null soils collapse into one null entry.
            var x = new List<Soil>();
            foreach (Piping p in m_Pipings)
                if (!x.Contains(p.Soil))
                    x.Add(p.Soil);
            return x;
        }

        /// <summary>
        /// Assign the chosen soil to the selected pipings
        /// </summary>
        private void SoilButton_Click(object sender, RoutedEventArgs e)
        {
            // The assignment goes ahead only when InvokeReponse(1252) returns true.
            if (!ParamsDatabaseConfig.InvokeReponse(1252))
                return;
            // With nothing selected there is nothing to assign; the command controller is not
            // touched.
            if (m_Pipings.Count <= 0)
                return;

            // m_NewSoil is true only while the last combo entry is selected, and m_ModifiedSoil
            // then holds the soil being created from the treeview inputs.
            if (m_NewSoil)
            {
                // The new soil's label must differ from every model soil's label. SoilExists
                // compares with exact string equality, so a label that differs only in case counts
                // as new.
                if (SoilExists(m_ModifiedSoil.Label))
                {
                    MessageBox.Show(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1372)));
                    return;
                }
                // The command receives the m_ModifiedSoil instance itself and the live m_Pipings
                // list, not a snapshot of either.
                var t = new SetSoilCommand(m_SelectionController.model, m_ModifiedSoil, m_Pipings);
                m_CommandController.AddCommand(t);
            }
            else
            {
                // The tag can be null (the null-tagged entry), a model soil, or m_NullSoil; the
                // new-soil entry never reaches this branch.
                Soil soil = (Soil)((ComboBoxItem)SoilCombo.SelectedItem).Tag;
                // m_NullSoil only marks a selection with mixed soils, so it is never assigned; the
                // user sees a message and nothing changes.
                if (soil == m_NullSoil)
                {
                    MessageBox.Show(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1376)));
                    return;
                }
                // An empty label brings up a message, but there is no return, so the assignment
                // below still runs.
                if (soil != null && soil.Label == "")
                    MessageBox.Show(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1380)));
                // soil may be null here, and the null is passed to SetSoilCommand as is.
                var t = new SetSoilCommand(m_SelectionController.model, soil, m_Pipings);
                m_CommandController.AddCommand(t);
            }
            // Refreshes the property panel first, then clears the selection and notifies all
            // plugins. Both paths above, including the new-soil one, end in the same three steps.
            m_PropertyPageController.FillProperties(PropertyType.Soil);
            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
        }

        /// <summary>
        /// Apply the modifications to the selected soil
        /// </summary>
        private void ModifySoilButton_Click(object sender, RoutedEventArgs e)
        {
            // Passes the soil chosen in the combo as the target and m_ModifiedSoil as the edited
            // values. The button is visible only when m_ModifiedSoil came from DeepClone of a
            // model soil. Unlike the assign button, this handler has no InvokeReponse or
            // empty-selection guard.
            var t = new ModifySoilCommand(m_SelectionController.model, (Soil)((ComboBoxItem)SoilCombo.SelectedItem).Tag, m_ModifiedSoil);
            m_CommandController.AddCommand(t);
            m_PropertyPageController.FillProperties(PropertyType.Soil);
            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
        }

        /// <summary>
        /// Check the existency of a soil label into the model
        /// </summary>
        private bool SoilExists(string sequence)
        {
            // Linear scan over the model soils with ordinal, case-sensitive equality. An empty
            // model returns false.
            foreach (Soil soil in m_SelectionController.model.Soils)
            {
                if (soil.Label == sequence)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Init the soil according to the selected soil into the control
        /// </summary>
        private void SoilCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Unlike the other guards, this one returns when InvokeReponse(1256) is true.
            if (ParamsDatabaseConfig.InvokeReponse(1256))
                return;
            // An index of -1 happens right after SelectionChanged clears the items; there is then
            // no item to read.
            if (SoilCombo.SelectedIndex == -1)
                return;

            // Cleared for every choice so that only the last entry puts the assign button into
            // create mode.
            m_NewSoil = false;
            // The last entry starts a new soil. A fresh Soil replaces any earlier edits, shows the
            // input panel and hides the modify button, since there is no existing soil to modify
            // yet.
            if (SoilCombo.SelectedIndex == SoilCombo.Items.Count - 1)
            {
                m_NewSoil = true;
                m_ModifiedSoil = new Soil();
                NewSoilPanel.Visibility = Visibility.Visible;
                ModifySoilButton.Visibility = Visibility.Hidden;
            }
            else
            {
                // Any other entry: the tag is null, m_NullSoil or a model soil.
                Soil soil = (Soil)((ComboBoxItem)SoilCombo.SelectedItem).Tag;
                // Neither the null-tagged entry nor the mixed-selection marker has values to edit,
                // so m_ModifiedSoil becomes null and both controls below are hidden.
                if (soil == null || soil == m_NullSoil)
                    m_ModifiedSoil = null;
                else
                    m_ModifiedSoil = (Soil)soil.DeepClone();
                NewSoilPanel.Visibility = m_ModifiedSoil != null ? Visibility.Visible : Visibility.Hidden;
                ModifySoilButton.Visibility = m_ModifiedSoil != null ? Visibility.Visible : Visibility.Hidden;
            }

            // InitTreeview's callbacks read m_ModifiedSoil without a null check, so the tree is
            // rebuilt only when there is a soil to show.
            if (m_ModifiedSoil == null)
            {
                return;
            }
            InitTreeview();
        }

        /// <summary>
        /// Init treeview content
        /// </summary>
        private void InitTreeview()
        {
            // The treeview is rebuilt only when InvokeReponse(1260) returns false.
            if (ParamsDatabaseConfig.InvokeReponse(1260))
                return;

            // While m_TreeviewReady is false, OnTextBoxChanged ignores events. This stops the initial
            // filling of the textboxes from being written back into m_ModifiedSoil as user edits.
            m_TreeviewReady = false;
            // Stores which nodes are expanded before Clear; RestoreExpands at the end of the
            // method reapplies that state to the rebuilt items.
            SoilTreeView.MemorizeExpands();
            SoilTreeView.Clear();
            // Four column sets: Columns1 has one wide column for headers, Columns2 a caption plus
            // one 240-wide input, Columns3 a caption plus four 60-wide cells, and Columns4 a
            // caption plus two.
            SoilTreeView.Columns1[0].Width = 300;
            SoilTreeView.Columns2[0].Width = 75;
            SoilTreeView.Columns2.Add(new TreeviewColumn(ParamsDatabaseConfig.HiddenString(1384), 240));
            SoilTreeView.Columns3[0].Width = 75;
            SoilTreeView.Columns3.Add(new TreeviewColumn(ParamsDatabaseConfig.HiddenString(1384), 60));
            SoilTreeView.Columns3.Add(new TreeviewColumn(ParamsDatabaseConfig.HiddenString(1384), 60));
            SoilTreeView.Columns3.Add(new TreeviewColumn(ParamsDatabaseConfig.HiddenString(1384), 60));
            SoilTreeView.Columns3.Add(new TreeviewColumn(ParamsDatabaseConfig.HiddenString(1384), 60));
            SoilTreeView.Columns4[0].Width = 75;
            SoilTreeView.Columns4.Add(new TreeviewColumn(ParamsDatabaseConfig.HiddenString(1384), 60));
            SoilTreeView.Columns4.Add(new TreeviewColumn(ParamsDatabaseConfig.HiddenString(1384), 60));

            // Removing each handler before adding it means it stays attached exactly once, however
            // many times InitTreeview runs; without this, each rebuild would add another call per
            // event.
            SoilTreeView.OnInitTextBlock -= SoilTreeView_OnInitTextBlock;
            SoilTreeView.OnInitTextBox -= SoilTreeView_OnInitTextBox;
            SoilTreeView.OnTextBoxChanged -= SoilTreeView_OnTextBoxChanged;
            SoilTreeView.OnInitTextBlock += SoilTreeView_OnInitTextBlock;
            SoilTreeView.OnInitTextBox += SoilTreeView_OnInitTextBox;
            SoilTreeView.OnTextBoxChanged += SoilTreeView_OnTextBoxChanged;

            // Each item takes the column set that is current when it is created. The string passed
            // to each item is the key that the three callbacks compare their text argument
            // against.
            SoilTreeView.currentColumns = ColumnsIndex.Columns2;
            // Label row: a caption, then one textbox bound to m_ModifiedSoil.Label.
            var v1 = new ExtendedTreeviewItem(SoilTreeView, ParamsDatabaseConfig.HiddenString(1388), EnumTreeviewItem.BoolShapeItem);
            v1.SetControlType(0, ControlType.TextBlock);
            v1.SetControlType(1, ControlType.InputTextBox);
            SoilTreeView.Items.Add(v1);

            SoilTreeView.currentColumns = ColumnsIndex.Columns1;
            // A Columns1 row with a single textblock serves as a section header; OnInitTextBlock
            // gives it a translated title.
            var v2 = new ExtendedTreeviewItem(SoilTreeView, ParamsDatabaseConfig.HiddenString(1392), EnumTreeviewItem.BoolShapeItem);
            v2.SetControlType(0, ControlType.TextBlock);
            SoilTreeView.Items.Add(v2);

            SoilTreeView.currentColumns = ColumnsIndex.Columns3;
            // Caption row for the four values below it; OnInitTextBlock fills columns 1 to 4 with
            // names and unit tooltips.
            var v3 = new ExtendedTreeviewItem(SoilTreeView, ParamsDatabaseConfig.HiddenString(1396), EnumTreeviewItem.BoolShapeItem);
            v3.SetControlType(0, ControlType.TextBlock);
            v3.SetControlType(1, ControlType.TextBlock);
            v3.SetControlType(2, ControlType.TextBlock);
            v3.SetControlType(3, ControlType.TextBlock);
            v3.SetControlType(4, ControlType.TextBlock);
            SoilTreeView.Items.Add(v3);

            // Input row under those captions: columns 1 to 4 edit Lk, Lf, Nk and Nf.
            var v4 = new ExtendedTreeviewItem(SoilTreeView, ParamsDatabaseConfig.HiddenString(1400), EnumTreeviewItem.BoolShapeItem);
            v4.SetControlType(0, ControlType.TextBlock);
            v4.SetControlType(1, ControlType.InputTextBox);
            v4.SetControlType(2, ControlType.InputTextBox);
            v4.SetControlType(3, ControlType.InputTextBox);
            v4.SetControlType(4, ControlType.InputTextBox);
            SoilTreeView.Items.Add(v4);

            SoilTreeView.currentColumns = ColumnsIndex.Columns1;
            // Second section header, again on the single-column layout.
            var v5 = new ExtendedTreeviewItem(SoilTreeView, ParamsDatabaseConfig.HiddenString(1404), EnumTreeviewItem.BoolShapeItem);
            v5.SetControlType(0, ControlType.TextBlock);
            SoilTreeView.Items.Add(v5);

            SoilTreeView.currentColumns = ColumnsIndex.Columns3;
            // Caption row whose tooltips use the density unit for columns 1 to 3 and the linear
            // friction force unit for column 4.
            var v6 = new ExtendedTreeviewItem(SoilTreeView, ParamsDatabaseConfig.HiddenString(1408), EnumTreeviewItem.BoolShapeItem);
            v6.SetControlType(0, ControlType.TextBlock);
            v6.SetControlType(1, ControlType.TextBlock);
            v6.SetControlType(2, ControlType.TextBlock);
            v6.SetControlType(3, ControlType.TextBlock);
            v6.SetControlType(4, ControlType.TextBlock);
            SoilTreeView.Items.Add(v6);

            // Input row: columns 1 to 4 edit Kh, Ku, Kd and Ff, in the units named by the caption
            // row above.
            var v7 = new ExtendedTreeviewItem(SoilTreeView, ParamsDatabaseConfig.HiddenString(1412), EnumTreeviewItem.BoolShapeItem);
            v7.SetControlType(0, ControlType.TextBlock);
            v7.SetControlType(1, ControlType.InputTextBox);
            v7.SetControlType(2, ControlType.InputTextBox);
            v7.SetControlType(3, ControlType.InputTextBox);
            v7.SetControlType(4, ControlType.InputTextBox);
            SoilTreeView.Items.Add(v7);

            SoilTreeView.currentColumns = ColumnsIndex.Columns1;
            // Third section header.
            var v8 = new ExtendedTreeviewItem(SoilTreeView, ParamsDatabaseConfig.HiddenString(1416), EnumTreeviewItem.BoolShapeItem);
            v8.SetControlType(0, ControlType.TextBlock);
            SoilTreeView.Items.Add(v8);

            SoilTreeView.currentColumns = ColumnsIndex.Columns3;
            // Caption row; all four tooltips use the density unit.
            var v9 = new ExtendedTreeviewItem(SoilTreeView, ParamsDatabaseConfig.HiddenString(1420), EnumTreeviewItem.BoolShapeItem);
            v9.SetControlType(0, ControlType.TextBlock);
            v9.SetControlType(1, ControlType.TextBlock);
            v9.SetControlType(2, ControlType.TextBlock);
            v9.SetControlType(3, ControlType.TextBlock);
            v9.SetControlType(4, ControlType.TextBlock);
            SoilTreeView.Items.Add(v9);

            // Input row: columns 1 to 4 edit Gh, Gu, Gd and Gf.
            var v10 = new ExtendedTreeviewItem(SoilTreeView, ParamsDatabaseConfig.HiddenString(1424), EnumTreeviewItem.BoolShapeItem);
            v10.SetControlType(0, ControlType.TextBlock);
            v10.SetControlType(1, ControlType.InputTextBox);
            v10.SetControlType(2, ControlType.InputTextBox);
            v10.SetControlType(3, ControlType.InputTextBox);
            v10.SetControlType(4, ControlType.InputTextBox);
            SoilTreeView.Items.Add(v10);

            SoilTreeView.currentColumns = ColumnsIndex.Columns1;
            // Fourth section header.
            var v11 = new ExtendedTreeviewItem(SoilTreeView, ParamsDatabaseConfig.HiddenString(1428), EnumTreeviewItem.BoolShapeItem);
            v11.SetControlType(0, ControlType.TextBlock);
            SoilTreeView.Items.Add(v11);

            SoilTreeView.currentColumns = ColumnsIndex.Columns4;
            // The two-value rows use Columns4, so only columns 1 and 2 exist besides the caption.
            var v12 = new ExtendedTreeviewItem(SoilTreeView, ParamsDatabaseConfig.HiddenString(1432), EnumTreeviewItem.BoolShapeItem);
            v12.SetControlType(0, ControlType.TextBlock);
            v12.SetControlType(1, ControlType.TextBlock);
            v12.SetControlType(2, ControlType.TextBlock);
            SoilTreeView.Items.Add(v12);

            // Input row: column 1 edits Dm and column 2 edits Db.
            var v13 = new ExtendedTreeviewItem(SoilTreeView, ParamsDatabaseConfig.HiddenString(1436), EnumTreeviewItem.BoolShapeItem);
            v13.SetControlType(0, ControlType.TextBlock);
            v13.SetControlType(1, ControlType.InputTextBox);
            v13.SetControlType(2, ControlType.InputTextBox);
            SoilTreeView.Items.Add(v13);

            SoilTreeView.RestoreExpands();
            // Set last, after every textbox has been filled, so later keystrokes count as edits.
            m_TreeviewReady = true;
        }

        /// <summary>
        /// Fill the textblocks with currently needed textual content
        /// </summary>
        private void SoilTreeView_OnInitTextBlock(ExtendedTreeviewItem item, TextBlock view, string text, int column)
        {
            // Textblocks are styled and filled only when InvokeReponse(1264) returns false.
            if (ParamsDatabaseConfig.InvokeReponse(1264))
                return;
            // The foreground is set before the null check, so even textblocks without a key are
            // drawn in white.
            view.Foreground = new SolidColorBrush(Colors.White);
            if (text == null)
                return;

            // Each section header and the label row's caption get one translated title, whatever
            // the column.
            if (text == ParamsDatabaseConfig.HiddenString(1388))
            {
                view.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1440));
            }
            else if (text == ParamsDatabaseConfig.HiddenString(1392))
            {
                view.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1444));
            }
            else if (text == ParamsDatabaseConfig.HiddenString(1404))
            {
                view.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1448));
            }
            else if (text == ParamsDatabaseConfig.HiddenString(1416))
            {
                view.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1452));
            }
            else if (text == ParamsDatabaseConfig.HiddenString(1428))
            {
                view.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1456));
            }
            else if (text == ParamsDatabaseConfig.HiddenString(1396))
            {
                // Column 0 of a caption row, or any column outside 1 to 4, takes the default
                // branch and keeps its text.
                switch (column)
                {
                    case 1:
                        // Tooltip example: a unit label "u", the separator s and a translated
                        // description d give the tooltip "u" + s + d.
                        view.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1460));
                        // Each tooltip is built from the unit label of the current unit system,
                        // then the separator from HiddenString(1464), then the translated
                        // description.
                        view.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Dimensionless) + ParamsDatabaseConfig.HiddenString(1464) + m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1468));
                        break;
                    case 2:
                        view.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1472));
                        view.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Dimensionless) + ParamsDatabaseConfig.HiddenString(1464) + m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1476));
                        break;
                    case 3:
                        view.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1480));
                        // Columns 3 and 4 have no unit prefix because their values, Nk and Nf, are
                        // integers shown and parsed without unit conversion.
                        view.ToolTip = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1484));
                        break;
                    case 4:
                        view.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1488));
                        view.ToolTip = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1492));
                        break;
                    default:
                        return;
                }
            }
            else if (text == ParamsDatabaseConfig.HiddenString(1408))
            {
                switch (column)
                {
                    case 1:
                        view.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1496));
                        view.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Density) + ParamsDatabaseConfig.HiddenString(1464) + m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1500));
                        break;
                    case 2:
                        view.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1504));
                        view.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Density) + ParamsDatabaseConfig.HiddenString(1464) + m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1508));
                        break;
                    case 3:
                        view.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1512));
                        view.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Density) + ParamsDatabaseConfig.HiddenString(1464) + m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1516));
                        break;
                    case 4:
                        view.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1520));
                        // Column 4 is the only one in this row that uses the linear friction force
                        // unit, matching Ff in the input row.
                        view.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.LinearFrictionForce) + ParamsDatabaseConfig.HiddenString(1464) + m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1524));
                        break;
                    default:
                        return;
                }
            }
            else if (text == ParamsDatabaseConfig.HiddenString(1420))
            {
                switch (column)
                {
                    case 1:
                        view.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1528));
                        view.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Density) + ParamsDatabaseConfig.HiddenString(1464) + m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1532));
                        break;
                    case 2:
                        view.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1536));
                        view.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Density) + ParamsDatabaseConfig.HiddenString(1464) + m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1540));
                        break;
                    case 3:
                        view.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1544));
                        view.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Density) + ParamsDatabaseConfig.HiddenString(1464) + m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1548));
                        break;
                    case 4:
                        view.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1552));
                        view.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Density) + ParamsDatabaseConfig.HiddenString(1464) + m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1556));
                        break;
                    default:
                        return;
                }
            }
            else if (text == ParamsDatabaseConfig.HiddenString(1432))
            {
                // Only columns 1 and 2 exist in this Columns4 row; any other column leaves the
                // textblock unchanged.
                if (column == 1)
                {
                    view.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1560));
                    view.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Dimensionless) + ParamsDatabaseConfig.HiddenString(1464) + m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1564));
                }
                else if (column == 2)
                {
                    view.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1568));
                    view.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Dimensionless) + ParamsDatabaseConfig.HiddenString(1464) + m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1572));
                }
            }
        }

        /// <summary>
        /// Fill text inside textboxes
        /// </summary>
        private void SoilTreeView_OnInitTextBox(ExtendedTreeviewItem item, TextBox view, string text, int column)
        {
            // Textboxes are filled only when InvokeReponse(1268) returns false. InitTreeview runs
            // only when m_ModifiedSoil is not null, so this method can read it directly.
            if (ParamsDatabaseConfig.InvokeReponse(1268))
                return;

            if (text == ParamsDatabaseConfig.HiddenString(1388))
            {
                // The label is shown raw, with no unit conversion.
                view.Text = m_ModifiedSoil.Label;
            }
            else if (text == ParamsDatabaseConfig.HiddenString(1400))
            {
                switch (column)
                {
                    // Values are stored in MKS and converted to the model's current unit system
                    // for display; OnTextBoxChanged converts them back with ConvertToMKS using the
                    // same unit.
                    case 1: view.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.Dimensionless, m_ModifiedSoil.Lk, 20, false);
                        break;
                    case 2: view.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.Dimensionless, m_ModifiedSoil.Lf, 20, false);
                        break;
                    // Nk and Nf are integers, shown with ToString and no unit conversion.
                    case 3: view.Text = m_ModifiedSoil.Nk.ToString();
                        break;
                    case 4: view.Text = m_ModifiedSoil.Nf.ToString();
                        break;
                }
            }
            else if (text == ParamsDatabaseConfig.HiddenString(1412))
            {
                switch (column)
                {
                    // Columns 1 to 3 use the density unit, and column 4 (Ff) uses the linear
                    // friction force unit, matching the tooltips.
                    case 1: view.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.Density, m_ModifiedSoil.Kh, 20, false);
                        break;
                    case 2: view.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.Density, m_ModifiedSoil.Ku, 20, false);
                        break;
                    case 3: view.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.Density, m_ModifiedSoil.Kd, 20, false);
                        break;
                    case 4: view.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.LinearFrictionForce, m_ModifiedSoil.Ff, 20, false);
                        break;
                }
            }
            else if (text == ParamsDatabaseConfig.HiddenString(1424))
            {
                switch (column)
                {
                    // All four columns use the density unit.
                    case 1: view.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.Density, m_ModifiedSoil.Gh, 20, false);
                        break;
                    case 2: view.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.Density, m_ModifiedSoil.Gu, 20, false);
                        break;
                    case 3: view.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.Density, m_ModifiedSoil.Gd, 20, false);
                        break;
                    case 4: view.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.Density, m_ModifiedSoil.Gf, 20, false);
                        break;
                }
            }
            else if (text == ParamsDatabaseConfig.HiddenString(1436))
            {
                // Only columns 1 and 2 exist in this row, and both are shown as dimensionless
                // values.
                if (column == 1)
                    view.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.Dimensionless, m_ModifiedSoil.Dm, 20, false);
                else if (column == 2)
                    view.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.Dimensionless, m_ModifiedSoil.Db, 20, false);
            }
        }

        /// <summary>
        /// Pick text from textboxes according to column
        /// </summary>
        private void SoilTreeView_OnTextBoxChanged(ExtendedTreeviewItem item, TextBox view, string text, int column)
        {
            // Edits are stored only when InvokeReponse(1272) returns true.
            if (!ParamsDatabaseConfig.InvokeReponse(1272))
                return;
            // Ignores the change events raised while InitTreeview fills the textboxes, so only
            // user edits reach m_ModifiedSoil.
            if (!m_TreeviewReady)
                return;

            int scale;
            double dscale;
            // Each keystroke updates m_ModifiedSoil at once; nothing reaches the model until one
            // of the buttons sends a command.
            if (text == ParamsDatabaseConfig.HiddenString(1388))
            {
                m_ModifiedSoil.Label = view.Text;
            }
            else if (text == ParamsDatabaseConfig.HiddenString(1400))
            {
                // Text that cannot be parsed stores 0. Both parses run on the same text: "2.5"
                // gives dscale 2.5 but scale 0, so typing 2.5 in the Nk column stores 0.
                // double.TryParse uses the current culture's decimal separator.
                if (!double.TryParse(view.Text, out dscale))
                    dscale = 0;
                if (!int.TryParse(view.Text, out scale))
                    scale = 0;
                switch (column)
                {
                    // The typed value is in the display unit and is converted to MKS before it is
                    // stored, the reverse of ConvertFromMKSToString in OnInitTextBox.
                    case 1: m_ModifiedSoil.Lk = m_SelectionController.model.Units.ConvertToMKS(UNIT.Dimensionless, dscale);
                        break;
                    case 2: m_ModifiedSoil.Lf = m_SelectionController.model.Units.ConvertToMKS(UNIT.Dimensionless, dscale);
                        break;
                    // Nk and Nf take the integer parse directly, with no unit conversion.
                    case 3: m_ModifiedSoil.Nk = scale;
                        break;
                    case 4: m_ModifiedSoil.Nf = scale;
                        break;
                }
            }
            else if (text == ParamsDatabaseConfig.HiddenString(1412))
            {
                // Text that cannot be parsed becomes 0 before conversion, as in the row above.
                if (!double.TryParse(view.Text, out dscale))
                    dscale = 0;
                switch (column)
                {
                    case 1: m_ModifiedSoil.Kh = m_SelectionController.model.Units.ConvertToMKS(UNIT.Density, dscale);
                        break;
                    case 2: m_ModifiedSoil.Ku = m_SelectionController.model.Units.ConvertToMKS(UNIT.Density, dscale);
                        break;
                    case 3: m_ModifiedSoil.Kd = m_SelectionController.model.Units.ConvertToMKS(UNIT.Density, dscale);
                        break;
                    // Ff uses the linear friction force unit, unlike the density columns before
                    // it.
                    case 4: m_ModifiedSoil.Ff = m_SelectionController.model.Units.ConvertToMKS(UNIT.LinearFrictionForce, dscale);
                        break;
                }
            }
            else if (text == ParamsDatabaseConfig.HiddenString(1424))
            {
                // Text that cannot be parsed becomes 0; all four columns convert from the density
                // unit.
                if (!double.TryParse(view.Text, out dscale))
                    dscale = 0;
                switch (column)
                {
                    case 1: m_ModifiedSoil.Gh = m_SelectionController.model.Units.ConvertToMKS(UNIT.Density, dscale);
                        break;
                    case 2: m_ModifiedSoil.Gu = m_SelectionController.model.Units.ConvertToMKS(UNIT.Density, dscale);
                        break;
                    case 3: m_ModifiedSoil.Gd = m_SelectionController.model.Units.ConvertToMKS(UNIT.Density, dscale);
                        break;
                    case 4: m_ModifiedSoil.Gf = m_SelectionController.model.Units.ConvertToMKS(UNIT.Density, dscale);
                        break;
                }
            }
            else if (text == ParamsDatabaseConfig.HiddenString(1436))
            {
                // Text that cannot be parsed becomes 0. Only columns 1 (Dm) and 2 (Db) are
                // written; other columns are ignored.
                if (!double.TryParse(view.Text, out dscale))
                    dscale = 0;
                if (column == 1)
                    m_ModifiedSoil.Dm = m_SelectionController.model.Units.ConvertToMKS(UNIT.Dimensionless, dscale);
                else if (column == 2)
                    m_ModifiedSoil.Db = m_SelectionController.model.Units.ConvertToMKS(UNIT.Dimensionless, dscale);
            }
        }
    }
}
