/*
 * Lets the user measure between two picked nodes and draws an overlay while doing so. The host
 * injects the application and the selection controller, then calls InitializePage to arm the page
 * and FinalizePage to disarm it. SelectionChanged and DrawOverlay do nothing while the page is
 * disarmed. Each node pick is recorded in lastNode1 and lastNode2, and once two distinct nodes are
 * known the page shows their coordinates, per-axis deltas and straight-line distance in model
 * units. DrawOverlay reads the same two fields to draw the measured segment and a line from the
 * newest node to the mouse.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Obdanix.SDK;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Draw;
using Obdanix.Helper;
using devDept.Eyeshot;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for MeasurePage.xaml
    /// </summary>

    public partial class MeasurePage : Page
    {
        public MeasurePage()
        {
            InitializeComponent();
        }

        private IObdanixApplication m_Application;
        public void SetApplication(IObdanixApplication application)
        {
            m_Application = application;
        }
        SelectionController selectionController;
        public void SetSelectionController(SelectionController aSelectionController)
        {
            selectionController = aSelectionController;
        }
        private TitlePage m_TitlePage;
        private MessagePage m_MessagePage;
        /// <summary>
        /// True between InitializePage and FinalizePage, and gates both selection handling and
        /// overlay drawing.
        /// </summary>
        private bool isInitializing;
        private double savedMeasureFrameHeight;
        /// <summary>
        /// lastNode1 is where the next measurement starts; lastNode2 is the other end of the last
        /// completed measurement and stays null until one is made.
        /// </summary>
        private Node lastNode1;
        private Node lastNode2;

        public void TranslateAll()
        {
            m_TitlePage.SetTitle(m_Application.GetTranslated("$__A23032855E4941A8A3B53255E790477C_CW5"));
            m_TitlePage.SetDescription(m_Application.GetTranslated("$__83787CA43A33435597681B17B109F72F_CW1"));
            m_MessagePage.SetMessage(m_Application.GetTranslated("$__8C0DB2D4B780438CAED0B09742D7EDDD_CW1"));
        }

        public void InitializePage()
        {
            if (selectionController != null)
            {
                // Clearing both nodes before running SelectionChanged makes a node already
                // selected on entry the first pick.
                lastNode1 = null;
                lastNode2 = null;
                isInitializing = true;
                SelectionChanged();
            }
        }

        public void FinalizePage()
        {
            isInitializing = false;
        }

        public void SelectionChanged()
        {
            if (selectionController == null || !isInitializing)
            {
                return;
            }
            int Decimals = 3;
            // Only selections of one or two items are measured, and only the first item is
            // examined; any other count, or a first item that is not a Node, falls through to show
            // the message and forget both picks.
            if(selectionController.selectedList.Count > 0 && selectionController.selectedList.Count <= 2)
            {
                Node node = selectionController.selectedList[0] as Node;
                if(node != null)
                {
                    // Picking either remembered node again changes nothing, so the displayed
                    // result stays.
                    if (lastNode1 == node || lastNode2 == node)
                    {
                        return;
                    }
                    if (lastNode1 == null)
                    {
                        lastNode1 = node;
                        return;
                    }
                    // Example: picking A stores A; picking B then measures A to B; picking C then
                    // measures B to C, because the fields are swapped at the end.
                    Node node1 = lastNode1;
                    Node node2 = node;
                    MessageFrame.Height = 0;
                    // The selection is rebuilt to hold exactly the two measured nodes, so both
                    // stay highlighted.
                    selectionController.UnselectList();
                    selectionController.AddNodeToSelection(node1);
                    selectionController.AddNodeToSelection(node2);

                    MeasureFrame.Height = savedMeasureFrameHeight;
                    NodeName1Text.Text = "Origination Node: "+node1.Name;
                    NodeName2Text.Text = "Distination Node: "+node2.Name;
                    // Coordinates are held in metres and are converted to the model's display
                    // units before formatting.
                    X1Text.Text = StrUtils.Format(selectionController.model.Units.ConvertFromMKS(UNIT.METER, node1.Coor.X), 1d, 3);
                    Y1Text.Text = StrUtils.Format(selectionController.model.Units.ConvertFromMKS(UNIT.METER, node1.Coor.Y), 1d, 3);
                    Z1Text.Text = StrUtils.Format(selectionController.model.Units.ConvertFromMKS(UNIT.METER, node1.Coor.Z), 1d, 3);
                    X2Text.Text = StrUtils.Format(selectionController.model.Units.ConvertFromMKS(UNIT.METER, node2.Coor.X), 1d, 3);
                    Y2Text.Text = StrUtils.Format(selectionController.model.Units.ConvertFromMKS(UNIT.METER, node2.Coor.Y), 1d, 3);
                    Z2Text.Text = StrUtils.Format(selectionController.model.Units.ConvertFromMKS(UNIT.METER, node2.Coor.Z), 1d, 3);

                    // Deltas run from origin to destination, so they are signed; each difference
                    // is taken in metres and then converted.
                    double dx = selectionController.model.Units.ConvertFromMKS(UNIT.METER, node2.Coor.X - node1.Coor.X);
                    double dy = selectionController.model.Units.ConvertFromMKS(UNIT.METER, node2.Coor.Y - node1.Coor.Y);
                    double dz = selectionController.model.Units.ConvertFromMKS(UNIT.METER, node2.Coor.Z - node1.Coor.Z);
                    // Example: dx 3, dy 4 and dz 0 give a distance of 5, shown as "5.000" followed
                    // by the unit label.
                    double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);

                    string label = selectionController.model.Units.GetUnitLabel(UNIT.METER);
                    // With Decimals at 3, the format string becomes "{0:0.000} {1}", which always
                    // shows three decimals.
                    DX.Text = string.Format("{0:0." + new string('0', Decimals) + "} {1}", Math.Round(dx, Decimals), label);
                    DY.Text = string.Format("{0:0." + new string('0', Decimals) + "} {1}", Math.Round(dy, Decimals), label);
                    DZ.Text = string.Format("{0:0." + new string('0', Decimals) + "} {1}", Math.Round(dz, Decimals), label);
                    Dist.Text = string.Format("{0:0." + new string('0', Decimals) + "} {1}", Math.Round(distance, Decimals), label);

                    // The destination becomes the next origin, and the old origin is kept in
                    // lastNode2 so that picking it again is ignored and the overlay can draw the
                    // segment.
                    lastNode2 = node1;
                    lastNode1 = node2;
                    return;
                }
            }
            // Reached for an empty selection, more than two items, or a first item that is not a
            // Node.
            MessageFrame.Height = 40; //Add some extra height
            MeasureFrame.Height = 0;
            lastNode1 = null;
            lastNode2 = null;
        }

        /// <summary>
        /// aScene must be a Design, since it is cast without a check.
        /// </summary>
        public void DrawOverlay(object aScene, DrawController aDrawController)
        {
            if (!isInitializing || lastNode1 == null)
            {
                return;
            }
            // The measured segment is drawn in 3D first, before stippling is switched on for the
            // cursor line that follows.
            if (lastNode2 != null)
            {
                aDrawController.DrawMonoColorLineOverlay(lastNode1.Coor.X, lastNode1.Coor.Y, lastNode1.Coor.Z, lastNode2.Coor.X, lastNode2.Coor.Y, lastNode2.Coor.Z, System.Drawing.Color.Salmon, 2f);
            }
            ((Design)aScene).RenderContext.SetLineStipple(1, 0x0F0F, ((Design)aScene).Viewports[0].Camera);
            ((Design)aScene).RenderContext.EnableLineStipple(true);
            devDept.Geometry.Point3D pt = ((Design)aScene).WorldToScreen(lastNode1.Coor.X, lastNode1.Coor.Y, lastNode1.Coor.Z);
            // Y is taken as the scene height minus the mouse Y, flipping the mouse's vertical axis
            // to match the projected node point, so the line joins the newest node to the cursor.
            devDept.Geometry.Point3D pt1 = new devDept.Geometry.Point3D(aDrawController.mouseLocation.X, ((Design)aScene).Size.Height - aDrawController.mouseLocation.Y, 0d);
            aDrawController.DrawMonoColorLineOverlay2D(pt, pt1, System.Drawing.Color.Salmon, 2f);
        }
    }
}
