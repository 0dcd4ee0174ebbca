/*
 * Provides a side page for changing the length or the direction of one selected piping element,
 * with two input modes chosen in a combo box. SetApplication, SetSelectionController and
 * SetDrawController must supply the host objects before InitializePage runs. InitializePage marks
 * the page active and reads the selection through SelectionChanged. SelectionChanged and
 * UpdatePanels fill the shared start and end points, the reducer axes and the input fields. The
 * change buttons read those fields back and send a ChangeElementLengthCommand or
 * ChangeDirectionCommand to the command controller, then clear the selection. DrawOverlay draws an
 * arrow between the same two points while the page is active.
 */
using Obdanix.Helper;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Pages;
using Obdanix.MetaPiping.Selection;
using Obdanix.SDK;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using static Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig;
using DrawController = Obdanix.MetaPiping.Draw.DrawController;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for ChangeLengthPage.xaml
    /// </summary>
    public partial class ChangeLengthPage : Page, IObdanixLeftPage
    {

        public ChangeLengthPage(CommandController aCommandController)
        {
            // Builds the XAML controls first, because the title and message frames and both panels
            // must exist before they are used below.
            InitializeComponent();
            commandController = aCommandController;
            titlePage = new TitlePage("", "");
            TitleFrame.NavigationService.Navigate(titlePage);
            messagePage = new MessagePage();
            MessageFrame.NavigationService.Navigate(messagePage);
            // Keeps the designed panel heights, because UpdatePanels hides a panel by setting its
            // height to 0 and later restores it from these values.
            lengthPanelHeight = LengthPanel.Height;
            directionPanelHeight = DirectionPanel.Height;
        }
        private IObdanixApplication application;
        private CommandController commandController;
        private SelectionController selectionController;
        private DrawController drawController;
        private TitlePage titlePage;
        private MessagePage messagePage;
        /// <summary>
        /// Set by InitializePage and cleared by FinalizePage; SelectionChanged and DrawOverlay do
        /// nothing while it is false.
        /// </summary>
        private bool isInitializing;
        private double lengthPanelHeight;
        private double directionPanelHeight;
        private Element element;
        /// <summary>
        /// Measurement end points for the selected element, filled by UpdatePanels; they stay at
        /// the element's nodes unless a bend is attached.
        /// </summary>
        private Point3D startPoint;
        private Point3D endPoint;
        /// <summary>
        /// Frame across a reducer's direction, built in SelectionChanged and reused by
        /// ChangeDirection to place the rim point at the chosen angle.
        /// </summary>
        private Vector3D xAxis;
        private Vector3D yAxis;
        /// <summary>
        /// Reducer direction vector from ModelHelper.CalculateReducerDirection; its length is the
        /// length the page shows for a reducer.
        /// </summary>
        private Vector3D direction;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetApplication(IObdanixApplication application)
        {
            this.application = application;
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

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TranslateAll()
        {
            // Without the application no translation is possible, so the texts stay as they are.
            if (application == null)
                return;

            titlePage.Title.Text = application.GetTranslated(HiddenString(740));
            titlePage.Description.Text = application.GetTranslated(HiddenString(744));
            messagePage.Message.Text = application.GetTranslated(HiddenString(748));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitializePage()
        {
            // The page is set up only when InvokeReponse(720) succeeds and both controllers have
            // been set; otherwise isInitializing stays false and the page stays inactive.
            if (!InvokeReponse(720))
                return;
            if (selectionController == null)
                return;
            if (drawController == null)
                return;

            if (drawController.currentModule == ObdanixModule.MetaPiping)
            {
                application.SetHelpTopic(HelpTopic.DesignCalculationFunctionsChangeMetaPipingElementLength);
            }
            else
            {
                application.SetHelpTopic(HelpTopic.DesignCalculationFunctionsChangePlantElementLength);
            }
            // Must be set before SelectionChanged, which returns at once while this flag is false.
            isInitializing = true;

            // Runs before the combo box is filled, so UpdatePanels here sees the combo box's
            // previous SelectedIndex, or -1 when it is empty; at -1 it changes neither panel
            // height.
            SelectionChanged();

            ModeComboBox.Items.Clear();
            ModeComboBox.Items.Add(application.GetTranslated(HiddenString(752)));
            ModeComboBox.Items.Add(application.GetTranslated(HiddenString(756)));
            // Index 0 is the length mode and index 1 the direction mode, matching the two branches
            // in UpdatePanels.
            ModeComboBox.SelectedIndex = 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FinalizePage()
        {
            // After this, SelectionChanged and DrawOverlay do nothing until InitializePage runs
            // again.
            isInitializing = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SelectionChanged()
        {
            Element e = null;
            Vector3D d;
            double length;
            Reducer reducer;
            double l1, l2, l3;
            Point3D center;
            double angle;
            Vector3D dir1, dir2;
            double sign;
            double eccentricity, distance;

            if (InvokeReponse(724))
                return;
            if (selectionController == null)
                return;
            if (!isInitializing)
                return;

            // Cleared first so that a rejected selection leaves no element for the change handlers
            // or the overlay.
            element = null;
            AngleNew.Visibility = Visibility.Hidden;
            tbAngle.Visibility = Visibility.Hidden;
            if (selectionController.selectedList.Count == 1)
            {
                e = selectionController.selectedList[0] as Element;
            }
            // Only a single selected element that is not a Bend can be edited; otherwise a message
            // is shown and the edit panel is hidden.
            if ((e == null) || (e is Bend))
            {
                if (application != null)
                {
                    messagePage.Message.Text = application.GetTranslated(HiddenString(760));
                }
                MessageFrame.Height = 40;
                ChangeLengthPanel.Visibility = Visibility.Hidden;
                return;
            }

            element = e;
            UpdatePanels();
            MessageFrame.Height = 0;
            ChangeLengthPanel.Visibility = Visibility.Visible;

            // Node-to-node offset between the measurement points; its components fill the
            // direction fields and its length is the default length.
            d = endPoint - startPoint;
            length = d.Length;
            reducer = element as Reducer;
            if (reducer != null)
            {
                direction = ModelHelper.CalculateReducerDirection(reducer);
                // The angle logic runs only when the reducer direction differs from this offset by
                // more than 0.0001, which means its second end is offset from the direction line.
                if (!Geometry.Equal(d.X, d.Y, d.Z, direction.X, direction.Y, direction.Z, 0.0001))
                {
                    length = direction.Length;
                    if (selectionController.model.ZVertical)
                    {
                        // The x axis is perpendicular to both the vertical axis and the reducer
                        // direction: Z when the model is Z-vertical, otherwise Y.
                        xAxis = Vector3D.CrossProduct(Geometry.Zdirection, direction);
                    }
                    else
                    {
                        xAxis = Vector3D.CrossProduct(Geometry.Ydirection, direction);
                    }

                    // A zero cross product means the reducer runs along the vertical axis, so the
                    // fixed frame below is used instead.
                    if (xAxis.LengthSquared != 0)
                    {
                        yAxis = Vector3D.CrossProduct(direction, xAxis);
                        xAxis.Normalize();
                        yAxis.Normalize();
                    }
                    else
                    {
                        if (selectionController.model.ZVertical)
                        {
                            // sign flips the second axis when the reducer points down the vertical
                            // axis, so the frame keeps the same handedness for both senses.
                            sign = Vector3D.AngleBetween(Geometry.Zdirection, direction) == 0 ? 1 : -1;
                        }
                        else
                        {
                            sign = Vector3D.AngleBetween(Geometry.Ydirection, direction) == 0 ? -1 : 1;
                        }
                        xAxis = Geometry.Xdirection;
                        yAxis = selectionController.model.ZVertical ? sign * Geometry.Ydirection : sign * Geometry.Zdirection;
                    }

                    // center is the end of the direction line; the angle is the angle at center
                    // between the xAxis ray and endPoint.
                    center = startPoint + direction;
                    angle = Geometry.AngleInRadianBetween3Points(center + xAxis, center, endPoint);
                    angle = Geometry.RadianToDegree(angle);
                    dir1 = direction;
                    dir2 = Vector3D.CrossProduct(xAxis, new Vector3D(endPoint.X - center.X, endPoint.Y - center.Y, endPoint.Z - center.Z));
                    dir1.Normalize();
                    dir2.Normalize();
                    // AngleInRadianBetween3Points gives an unsigned angle; when xAxis crossed with
                    // the center-to-end vector does not point along the direction, the angle is
                    // taken as 360 - angle, so the result covers 0 to 360.
                    if (angle != 0 && !Geometry.Equal(dir1.X, dir1.Y, dir1.Z, dir2.X, dir2.Y, dir2.Z, 0.0001))
                    {
                        angle = 360 - angle;
                    }
                    // When the second section is the larger one the angle is turned half a turn,
                    // e.g. 270 becomes 450 and then 90.
                    if (reducer.Section2.Diameter > reducer.Section.Diameter)
                    {
                        angle += 180;
                        if (angle >= 360)
                        {
                            angle -= 360;
                        }
                    }

                    // Half the diameter difference, e.g. diameters 0.2 and 0.1 give 0.05; the
                    // angle field appears only when endPoint lies that far from center, as
                    // compared by Compare.Equal with 0.0001.
                    eccentricity = Math.Abs((reducer.Section2.Diameter - reducer.Section.Diameter) / 2.0);
                    distance = Geometry.Distance(center.X, center.Y, center.Z, endPoint.X, endPoint.Y, endPoint.Z);
                    if (Compare.Equal(eccentricity, distance, 0.0001))
                    {
                        AngleNew.Visibility = Visibility.Visible;
                        tbAngle.Visibility = Visibility.Visible;
                        tbAngle.Text = StrUtils.Format(angle, 1.0, 2);
                    }
                }
            }

            // The read-only label shows the length, the separator from HiddenString(184) and the
            // unit label, while tbLength holds the editable number.
            TextValue.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Length, length, 20) + HiddenString(184) + selectionController.model.Units.GetUnitLabel(UNIT.Length);
            tbLength.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Length, length, 20);
            cbShift1.IsChecked = true;
            // The direction fields always show the node-to-node offset, even for a reducer whose
            // shown length comes from its direction vector.
            l1 = d.X;
            l2 = d.Y;
            l3 = d.Z;
            tbDX.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Length, l1, 20);
            tbDY.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Length, l2, 20);
            tbDZ.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Length, l3, 20);
            cbShift2.IsChecked = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnChange(object sender, RoutedEventArgs e)
        {
            string tag;
            tag = ((Button)sender).Tag as string;
            if (tag == null)
                return;

            // Button tags are compared with the same HiddenString values that label the two mode
            // entries, so each button selects its path by tag.
            if (tag == HiddenString(752))
            {
                // The angle field is visible only for a reducer whose end offset matches its
                // eccentricity, and then the length button rebuilds the direction from length and
                // angle.
                if (AngleNew.Visibility == Visibility.Visible)
                {
                    ChangeDirection(true);
                }
                else
                {
                    ChangeLength();
                }
            }
            else if (tag == HiddenString(756))
            {
                ChangeDirection(false);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ChangeLength()
        {
            double ed;
            Vector3D os;
            bool? isElementShift1;
            List<Node> nodeList;
            double maxLength;
            Element oppositeElement;
            ChangeElementLengthCommand b;

            if (!InvokeReponse(728))
                return;
            if (element == null)
                return;

            // The entry is converted to model units before any check; a negative or non-numeric
            // result, which makes the negated comparison true, is rejected.
            ed = selectionController.model.Units.ConvertToMKS(UNIT.Length, tbLength.Text);
            if (!(ed >= 0))
            {
                MessageBox.Show(application.GetTranslated(HiddenString(776)));
                return;
            }

            os = endPoint - startPoint;
            // An unchanged length adds no command and only clears the selection.
            if (ed == os.Length)
            {
                selectionController.UnselectList();
                selectionController.NotifyAllPluginsFromSelectionChanged();
                return;
            }
            // From here ed is the change in length, e.g. 2.0 changed to 2.5 gives 0.5; an entry of
            // 0 is left as 0 and is not turned into minus the length.
            if (ed != 0)
            {
                ed -= os.Length;
            }

            isElementShift1 = cbShift1.IsChecked;
            // In shift mode the elements past Node1 must be collectable by FillNextNodes; if they
            // are not, a message is shown and nothing changes.
            if (isElementShift1.Value)
            {
                nodeList = new List<Node>();
                if (!ModelHelper.FillNextNodes(element.Node1, element, nodeList, element.Node1))
                {
                    MessageBox.Show(application.GetTranslated(HiddenString(764)));
                    return;
                }
                b = new ChangeElementLengthCommand(selectionController.model, element, ed, true);
                commandController.AddCommand(b);
                selectionController.UnselectList();
                selectionController.NotifyAllPluginsFromSelectionChanged();
                return;
            }

            // Negative sentinel: it stays only when the element beyond Node2 is a Bend, so the
            // test below fails and the bend message is shown.
            maxLength = -9.9999999e+07;
            oppositeElement = ModelHelper.FindOppositeElement(element.Node2, element);
            if (oppositeElement == null)
            {
                // With nothing beyond Node2 the limit is large enough to accept any realistic
                // change.
                maxLength = 9.9999999e+07;
            }
            else if (!(oppositeElement is Bend))
            {
                maxLength = oppositeElement.DL.Length;
            }

            // Without shift the next element takes up the change, so the change must be smaller
            // than its DL length, e.g. 0.5 is accepted against a 1.0 pipe and 1.2 is refused.
            if (ed < maxLength)
            {
                b = new ChangeElementLengthCommand(selectionController.model, element, ed, false);
                commandController.AddCommand(b);
                selectionController.UnselectList();
                selectionController.NotifyAllPluginsFromSelectionChanged();
            }
            else if (maxLength == -9.9999999e+07)
            {
                MessageBox.Show(application.GetTranslated(HiddenString(768)));
            }
            else
            {
                MessageBox.Show(application.GetTranslated(HiddenString(772)));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ChangeDirection(bool useAngle = false)
        {
            double dx, dy, dz;
            Reducer reducer;
            double length;
            Vector3D dir;
            double angle, x, y;
            Point3D p1, p2;
            double ox, oy, oz;
            Point3D node1;
            ChangeDirectionCommand e1;
            bool? isElementShift2;
            List<Node> nodeList;

            if (!InvokeReponse(732))
                return;
            if (element == null)
                return;

            // Refused when either end leads through a Bend straight into another Bend, as checked
            // by CanChangeDirection.
            if (!CanChangeDirection())
            {
                MessageBox.Show(application.GetTranslated(HiddenString(780)));
                return;
            }

            if (useAngle)
            {
                // Only reached from OnChange when the angle field is visible, which
                // SelectionChanged allows only for a Reducer, so the cast holds there.
                reducer = (Reducer)element;
                length = selectionController.model.Units.ConvertToMKS(UNIT.Length, tbLength.Text);
                if (!(length > 0))
                {
                    MessageBox.Show(application.GetTranslated(HiddenString(776)));
                    return;
                }
                dir = direction;
                dir.Normalize();
                if (!double.TryParse(tbAngle.Text, out angle))
                {
                    // An unreadable angle is taken as 0 degrees, meaning along xAxis.
                    angle = 0;
                }

                angle = Geometry.DegreeToRadian(angle);
                // Point on the first section's rim at the given angle in the xAxis/yAxis plane; p2
                // is that rim point moved by the entered length along the direction.
                x = reducer.Section.Diameter / 2.0 * Math.Cos(angle);
                y = reducer.Section.Diameter / 2.0 * Math.Sin(angle);
                node1 = reducer.Node1.Coor;
                p1 = new Point3D(node1.X + xAxis.X * x + yAxis.X * y, node1.Y + xAxis.Y * x + yAxis.Y * y, node1.Z + xAxis.Z * x + yAxis.Z * y);
                p2 = new Point3D(p1.X + length * dir.X, p1.Y + length * dir.Y, p1.Z + length * dir.Z);
                // Vector from the rim back toward the axis, scaled by the ratio of diameters, so
                // p2 plus it is the second section's centre with its rim at p2; e.g. node1 at the
                // origin, diameters 0.2 and 0.1, angle 0, xAxis X, direction Z, length 1 give p1
                // (0.1,0,0), offset (-0.05,0,0) and a result of (0.05,0,1).
                ox = (node1.X - p1.X) * reducer.Section2.Diameter / reducer.Section.Diameter;
                oy = (node1.Y - p1.Y) * reducer.Section2.Diameter / reducer.Section.Diameter;
                oz = (node1.Z - p1.Z) * reducer.Section2.Diameter / reducer.Section.Diameter;
                dx = p2.X + ox - node1.X;
                dy = p2.Y + oy - node1.Y;
                dz = p2.Z + oz - node1.Z;
            }
            else
            {
                dx = selectionController.model.Units.ConvertToMKS(UNIT.Length, tbDX.Text);
                dy = selectionController.model.Units.ConvertToMKS(UNIT.Length, tbDY.Text);
                dz = selectionController.model.Units.ConvertToMKS(UNIT.Length, tbDZ.Text);
            }

            // A displacement with every component below 1e-9 would have no direction, so it is
            // refused.
            if (Math.Abs(dx) < 1e-09 && Math.Abs(dy) < 1e-09 && Math.Abs(dz) < 1e-09)
            {
                MessageBox.Show(application.GetTranslated(HiddenString(788)));
                return;
            }

            // In shift mode the elements beyond Node1 must be collectable before the command is
            // built.
            isElementShift2 = cbShift2.IsChecked;
            if (isElementShift2.Value)
            {
                nodeList = new List<Node>();
                if (!ModelHelper.FillNextNodes(element.Node1, element, nodeList, element.Node1))
                {
                    MessageBox.Show(application.GetTranslated(HiddenString(784)));
                    return;
                }
            }

            isElementShift2 = cbShift2.IsChecked;
            // The displacement is in model units and the shift flag comes from the second
            // checkbox.
            e1 = new ChangeDirectionCommand(selectionController.model, element, dx, dy, dz, isElementShift2.Value);
            commandController.AddCommand(e1);
            selectionController.UnselectList();
            selectionController.NotifyAllPluginsFromSelectionChanged();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CanChangeDirection()
        {
            Element selectedElement;
            Bend bend;
            Bend curved;

            // Also reports false when InvokeReponse(736) succeeds or no element is selected.
            if (InvokeReponse(736))
                return false;
            if (element == null)
                return false;

            // Looks past Node1: when the neighbour is a Bend, its far node is found by choosing
            // the bend node that is not shared with the element.
            selectedElement = ModelHelper.FindOppositeElement(element.Node1, element);
            bend = selectedElement as Bend;
            if (bend != null)
            {
                selectedElement = ModelHelper.FindOppositeElement(bend.Node1 == element.Node1 ? bend.Node2 : bend.Node1, bend);
                if (selectedElement is Bend)
                    return false;
            }

            // The same check at Node2; two bends in a row at either end block a direction change.
            selectedElement = ModelHelper.FindOppositeElement(element.Node2, element);
            curved = selectedElement as Bend;
            if (curved != null)
            {
                selectedElement = ModelHelper.FindOppositeElement(curved.Node1 == element.Node2 ? curved.Node2 : curved.Node1, curved);
                if (selectedElement is Bend)
                    return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdatePanels()
        {
            Element e;
            Bend end;
            Element oppositeElement;
            Bend n2;
            int ny;

            if (!InvokeReponse(740))
                return;

            // Defaults to the element's own nodes; an attached Bend at either end moves that point
            // to the bend's Node3 coordinate.
            startPoint = element.Node1.Coor;
            endPoint = element.Node2.Coor;

            e = ModelHelper.FindOppositeElement(element.Node1, element);
            end = e as Bend;
            if (end != null)
            {
                startPoint = end.Node3.Coor;
            }

            oppositeElement = ModelHelper.FindOppositeElement(element.Node2, element);
            n2 = oppositeElement as Bend;
            if (n2 != null)
            {
                endPoint = n2.Node3.Coor;
            }

            // Index 0 shows the length panel and 1 the direction panel, and sets the matching help
            // topic; any other index, such as -1, changes nothing.
            ny = ModeComboBox.SelectedIndex;
            if (ny == 0)
            {
                if (drawController.currentModule == ObdanixModule.MetaPiping)
                {
                    application.SetHelpTopic(HelpTopic.DesignCalculationFunctionsChangeMetaPipingElementLength);
                }
                else
                {
                    application.SetHelpTopic(HelpTopic.DesignCalculationFunctionsChangePlantElementLength);
                }
                LengthPanel.Height = lengthPanelHeight;
                DirectionPanel.Height = 0;
            }
            else if (ny == 1)
            {
                if (drawController.currentModule == ObdanixModule.MetaPiping)
                {
                    application.SetHelpTopic(HelpTopic.DesignCalculationFunctionsChangeMetaPipingElementLengthUsingDirection);
                }
                else
                {
                    application.SetHelpTopic(HelpTopic.DesignCalculationFunctionsChangePlantElementLengthUsingDirection);
                }
                LengthPanel.Height = 0;
                DirectionPanel.Height = directionPanelHeight;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnModeChanged(object sender, SelectionChangedEventArgs e)
        {
            Vector3D d;
            double sj;
            Reducer h;
            double wh, ey, fe;

            if (InvokeReponse(744))
                return;
            if (element == null)
                return;

            // Recomputes the points and refills every field from the model, so values typed in the
            // other mode are dropped.
            UpdatePanels();
            d = endPoint - startPoint;
            sj = d.Length;
            h = element as Reducer;
            // A reducer's shown length comes from its direction vector; unlike SelectionChanged,
            // the angle field is left as it is.
            if (h != null)
            {
                direction = ModelHelper.CalculateReducerDirection(h);
                sj = direction.Length;
            }
            TextValue.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Length, sj, 20) + HiddenString(184) + selectionController.model.Units.GetUnitLabel(UNIT.Length);
            tbLength.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Length, sj, 20);
            cbShift1.IsChecked = true;
            wh = d.X;
            ey = d.Y;
            fe = d.Z;
            tbDX.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Length, wh, 20);
            tbDY.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Length, ey, 20);
            tbDZ.Text = selectionController.model.Units.ConvertFromMKSToString(UNIT.Length, fe, 20);
            cbShift2.IsChecked = true;
            // Asks for a redraw so DrawOverlay shows the arrow for the current points.
            drawController.InvalidateScene(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawOverlay(object aScene)
        {
            if (!isInitializing)
                return;
            if (element == null)
                return;

            // Arrow between the two measurement points, endPoint passed first, in blue with the
            // last two values given to DrawArrowOverlay.
            drawController.DrawArrowOverlay(endPoint.X, endPoint.Y, endPoint.Z, startPoint.X, startPoint.Y, startPoint.Z, Color.Blue, 1, 0.25);
        }

    }
}
