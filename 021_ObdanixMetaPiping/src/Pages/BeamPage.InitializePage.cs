/*
 * Opens and closes the beam editing panel. InitializePage fills the section combobox from the
 * out-of-spec beam specifications, starts the next-node and label sub-pages, refreshes the panel
 * through SelectionChanged, and puts a unit label tooltip on each scantling, section and offset
 * field. FinalizePage reverses the page state: it clears m_HasValues, redraws the scene once if
 * m_HasChanged is set, closes four sub-pages, and may call CutHoveredBeam. m_HasValues is set true
 * only after both early exits in InitializePage pass, and FinalizePage sets it false on every
 * call.
 */
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Conception.Configurations;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Layers;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Specification;
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Graphics;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using Vector3D = System.Windows.Media.Media3D.Vector3D;
using static Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig;


namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for BeamPage.xaml
    /// </summary>
    public partial class BeamPage : Page, IObdanixLeftPage
    {
        public void InitializePage()
        {
            // When InvokeReponse(224) returns true, nothing on the page is touched and m_HasValues
            // keeps its previous value.
            if (InvokeReponse(224))
            {
                return;
            }

            // Every step below reads selectionController.model, so nothing can be filled without it.
            if (selectionController == null)
            {
                return;
            }

            // FinalizePage sets this flag back to false.
            m_HasValues = true;

            // The label offset is 0.1 along the model's vertical axis: (0, 0, 0.1) when ZVertical
            // is true, otherwise (0, 0.1, 0).
            textOverlayOffset = selectionController.model.ZVertical ? new Vector3D(0, 0, 0.1) : new Vector3D(0, 0.1, 0);

            // Clear section list
            SectionCombobox.Items.Clear();

            // Because the items are cleared first, a second call rebuilds the list instead of
            // appending to it. Each beam specification adds one entry in the order of Beams, so
            // two specifications with the same SectionName show up as two entries.
            foreach (BeamSpecificationModel i in specController.outofspecSpecification.Beams)
            {
                SectionCombobox.Items.Add(i.SectionName);
            }
            nextNodePage.InitializePage();
            // Labels
            #region LABELS

            labelPage.InitializePage();
            // SelectionChanged runs only after the section list is rebuilt and both sub-pages are
            // initialized.
            SelectionChanged();

            // Units   
            // Scantling units
            Length.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.Length);
            // E takes the force label and D3 the angle label, while D1 and D2 take the diameter
            // label.
            E.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.Force);
            D1.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.Diameter);
            D2.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.Diameter);
            D3.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.Angle);

            HT.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.Diameter);
            TW.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.Diameter);
            BF.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.Diameter);
            TF.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.Diameter);

            AR.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.SectionArea);
            XS.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.SectionArea);
            YS.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.SectionArea);
            IX.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.SectionInertia);
            IY.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.SectionInertia);
            IT.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.SectionInertia);

            HTextbox.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.Diameter);
            BTextbox.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.Diameter);
            TWTextbox.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.Diameter);
            TFTextbox.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.Diameter);

            // Offset value is in LENGTH
            Offset1Textbox.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.Diameter);
            Offset2Textbox.ToolTip = selectionController.model.Units.GetUnitLabel(UNIT.Diameter);

            // Ensures that the unit is shown even when the field is disabled
            Length.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            E.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            D1.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            D2.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            D3.SetValue(ToolTipService.ShowOnDisabledProperty, true);

            HT.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            TW.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            BF.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            TF.SetValue(ToolTipService.ShowOnDisabledProperty, true);

            AR.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            XS.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            YS.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            IX.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            IY.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            IT.SetValue(ToolTipService.ShowOnDisabledProperty, true);

            HTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            BTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            TWTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            TFTextbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);

            Offset1Textbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Offset2Textbox.SetValue(ToolTipService.ShowOnDisabledProperty, true);

            #endregion
        }

        /// <summary>
        /// Can be called after an InitializePage that returned early, because the flags are reset
        /// and the sub-pages are closed before selectionController is checked. It also closes
        /// orientationPage and insertionPage, which InitializePage does not open.
        /// </summary>
        public void FinalizePage()
        {
            m_HasValues = false;

            if (m_HasChanged)
            {
                // The flag is cleared before the redraw, so a second FinalizePage call with no new
                // change does not invalidate the scene again.
                m_HasChanged = false;
                drawController.InvalidateScene(false);
            }

            // Close the sub pages
            labelPage.FinalizePage();
            // The sub-pages are closed in a fixed order: label, next node, orientation, insertion.
            nextNodePage.FinalizePage();
            orientationPage.FinalizePage();
            insertionPage.FinalizePage();

            if (selectionController == null)
            {
                return;
            }

            // The comparison runs only when nothing is selected, selectedBeam is null, the
            // left mouse button is recorded, hoveredBeamDistance is non-zero and
            // hoveredBeamPoint exists.
            if (selectionController.selectedList.Count == 0
                && selectedBeam == null
                && selectionController.mouseButton == System.Windows.Input.MouseButton.Left
                && hoveredBeamDistance != 0
                && hoveredBeamPoint != null)
            {
                // CutHoveredBeam runs last, after the sub-pages are closed and after any scene
                // invalidation triggered by m_HasChanged.
                CutHoveredBeam();
            }
        }


        void ManageSingleton()
        {

        }
    }
}
