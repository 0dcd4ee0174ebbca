/*
 * Measures the offset and straight-line distance between two picked nodes and draws guide lines in
 * the 3D scene. The host supplies the application and selection controller, and InitializePage
 * arms the page. After that, each selection change runs SelectionChanged, which tracks the last
 * two distinct picks in m_Node and m_Node_saved. Once a pair exists, it reselects exactly those
 * nodes and fills the coordinate, delta and distance fields in the model's length unit.
 * DrawOverlay reads the same two fields.
 */
using System;
using Obdanix.SDK;
using Obdanix.Helper;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using devDept.Eyeshot;
using System.Windows.Controls;
using System.Drawing;
using Obdanix.MetaPiping.Conception.Configurations;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for MeasurePage.xaml
    /// </summary>
    public partial class MeasurePage : Page, Conception.IObdanixLeftPage
    {

        public MeasurePage()
        {
            InitializeComponent();
            m_TitlePageRef = new TitlePage("", "");
            TitleFrame.NavigationService.Navigate(m_TitlePageRef);
            m_MessagePageRef = new MessagePage();
            MessageFrame.NavigationService.Navigate(m_MessagePageRef);
            // Keeps the designed height so SelectionChanged can collapse MeasureFrame to 0 and
            // later restore it.
            m_MeasureHeight = MeasureFrame.Height;
        }
        IObdanixApplication m_MPApplicationRef;
        SelectionController m_SelectionController;

        TitlePage m_TitlePageRef;
        MessagePage m_MessagePageRef;

        /// <summary>
        /// Set by InitializePage and cleared by FinalizePage; SelectionChanged and DrawOverlay do
        /// nothing while it is false.
        /// </summary>
        Boolean m_IsActive;

        Double m_MeasureHeight;

        /// <summary>
        /// m_Node is the latest pick and the start point of the next measurement; m_Node_saved is
        /// the pick before it, null until a pair has been measured.
        /// </summary>
        Node m_Node;
        Node m_Node_saved;

        public void SetApplication(IObdanixApplication application)
        {
            m_MPApplicationRef = application;
        }

        public void SetSelectionController(SelectionController aSelectionController)
        {
            m_SelectionController = aSelectionController;
        }

        public void TranslateAll()
        {
            m_TitlePageRef.SetTitle(m_MPApplicationRef.GetTranslated("Measure"));
            m_TitlePageRef.SetDescription(m_MPApplicationRef.GetTranslated("Measure the distance between two nodes"));
            m_MessagePageRef.SetMessage(m_MPApplicationRef.GetTranslated("Select two nodes"));
        }

        public void InitializePage()
        {
            // Without a selection controller the page is left inactive, so selection changes and
            // overlays are ignored.
            if (m_SelectionController == null)
                return;

            m_Node = null;
            m_Node_saved = null;

            m_IsActive = true;

            SelectionChanged();
        }

        public void FinalizePage()
        {
            m_IsActive = false;
        }

        public void SelectionChanged()
        {
            String lUnitLabelString;
            Node lNew;

            if (!ParamsDatabaseConfig.InvokeReponse(92))
                return;

            if (m_SelectionController == null)
                return;

            if (!m_IsActive)
                return;

            Int32 digit = 3;

            // Only the first entry of a one- or two-item selection is used; a larger or empty
            // selection, or a first entry that is not a node, resets the page.
            if (m_SelectionController.selectedList.Count > 0 && m_SelectionController.selectedList.Count <= 2)
                lNew = m_SelectionController.selectedList[0] as Node;
            else
                lNew = null;

            if (lNew == null)
            {
                // Shows the prompt, hides the results and forgets both picks.
                MessageFrame.Height = 40;
                MeasureFrame.Height = 0;
                m_Node = null;
                m_Node_saved = null;
                return;
            }

            // Re-picking a tracked node changes nothing; this also covers the two-node selection
            // rebuilt below, whose first entry is the start node.
            if (m_Node == lNew || m_Node_saved == lNew)
                return;

            // The first pick is stored and the page waits for a second one.
            if (m_Node == null)
            {
                m_Node = lNew;
                return;
            }

            Node lNodeFrom = m_Node;
            Node m_NodeTo = lNew;

            MessageFrame.Height = 0;

            m_SelectionController.UnselectList();
            m_SelectionController.AddNodeToSelection(lNodeFrom);
            m_SelectionController.AddNodeToSelection(m_NodeTo);

            MeasureFrame.Height = m_MeasureHeight;

            NodeName1Text.Text = ParamsDatabaseConfig.HiddenString(116) + lNodeFrom.Name;
            X1Text.Text = StrUtils.Format(m_SelectionController.model.Units.ConvertFromMKS(UNIT.Length, lNodeFrom.Coor.X), 1, 3);
            Y1Text.Text = StrUtils.Format(m_SelectionController.model.Units.ConvertFromMKS(UNIT.Length, lNodeFrom.Coor.Y), 1, 3);
            Z1Text.Text = StrUtils.Format(m_SelectionController.model.Units.ConvertFromMKS(UNIT.Length, lNodeFrom.Coor.Z), 1, 3);

            NodeName2Text.Text = ParamsDatabaseConfig.HiddenString(120) + m_NodeTo.Name;
            X2Text.Text = StrUtils.Format(m_SelectionController.model.Units.ConvertFromMKS(UNIT.Length, m_NodeTo.Coor.X), 1, 3);
            Y2Text.Text = StrUtils.Format(m_SelectionController.model.Units.ConvertFromMKS(UNIT.Length, m_NodeTo.Coor.Y), 1, 3);
            Z2Text.Text = StrUtils.Format(m_SelectionController.model.Units.ConvertFromMKS(UNIT.Length, m_NodeTo.Coor.Z), 1, 3);

            // Deltas are signed, from the start node to the new node; for example (0,0,0) to
            // (3,4,0) gives dx 3, dy 4, dz 0 and a distance of 5.
            Double dx = m_SelectionController.model.Units.ConvertFromMKS(UNIT.Length, m_NodeTo.Coor.X - lNodeFrom.Coor.X);
            Double dy = m_SelectionController.model.Units.ConvertFromMKS(UNIT.Length, m_NodeTo.Coor.Y - lNodeFrom.Coor.Y);
            Double dz = m_SelectionController.model.Units.ConvertFromMKS(UNIT.Length, m_NodeTo.Coor.Z - lNodeFrom.Coor.Z);
            Double lDist = Math.Sqrt(dx * dx + dy * dy + dz * dz);

            lUnitLabelString = m_SelectionController.model.Units.GetUnitLabel(UNIT.Length);
            // Values are rounded to digit (3) decimals, so 1.23456 shows as 1.235, followed by the
            // unit label.
            DX.Text = String.Format(ParamsDatabaseConfig.HiddenString(124), Math.Round(dx, digit), lUnitLabelString);
            DY.Text = String.Format(ParamsDatabaseConfig.HiddenString(124), Math.Round(dy, digit), lUnitLabelString);
            DZ.Text = String.Format(ParamsDatabaseConfig.HiddenString(124), Math.Round(dz, digit), lUnitLabelString);
            Dist.Text = String.Format(ParamsDatabaseConfig.HiddenString(124), Math.Round(lDist, digit), lUnitLabelString);

            // Shifts the pair so the next pick measures from this node: picks A, B, C measure A to
            // B, then B to C.
            m_Node_saved = m_Node;
            m_Node = lNew;
        }

        public void DrawOverlay(Object aScene, DrawController aDrawController)
        {
            if (!ParamsDatabaseConfig.InvokeReponse(96))
                return;

            if (!m_IsActive)
                return;

            if (m_Node == null)
                return;

            // Solid line for the last measured pair; with only one pick this is skipped.
            if (m_Node_saved != null)
            {
                aDrawController.DrawMonoColorLineOverlay(
                        m_Node.Coor.X, m_Node.Coor.Y, m_Node.Coor.Z,
                        m_Node_saved.Coor.X, m_Node_saved.Coor.Y, m_Node_saved.Coor.Z,
                        Color.Salmon, 2.0f);
            }

            ((Design)aScene).RenderContext.SetLineStipple(1, 0x0F0F, ((Design)aScene).Viewports[0].Camera);
            ((Design)aScene).RenderContext.EnableLineStipple(true);

            // Rubber-band line in screen space from the latest node to the mouse; the mouse Y is
            // flipped against the scene height so both points share the same vertical origin.
            devDept.Geometry.Point3D startPoint = ((Design)aScene).WorldToScreen(m_Node.Coor.X, m_Node.Coor.Y, m_Node.Coor.Z);
            double mouse_x = aDrawController.mouseLocation.X;
            Size Y;
            Y = ((Design)aScene).Size;
            devDept.Geometry.Point3D finalPoint = new devDept.Geometry.Point3D(mouse_x, Y.Height - aDrawController.mouseLocation.Y, 0);

            aDrawController.DrawMonoColorLineOverlay2D(startPoint, finalPoint, Color.Salmon, 2.0f);
        }
    }
}
