/*
 * Lets the user split one selected pipe, beam or bend, either at a single distance from a chosen
 * end (an angle in degrees for a bend) or into a given number of equal parts. SelectionChanged
 * stores the selected element and its two reference nodes in fields. The input handlers recompute
 * the cut point, part count and Cut button state from those fields and request a redraw.
 * DrawOverlay reads the same fields to mark the nodes, the cut point or the part boundaries.
 * Cut_Click hands a CutCommandEx or CutNCommandEx to the command controller and clears the
 * selection. The application, selection and draw controllers are set through the Set methods
 * before InitializePage.
 */
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Conception.Configurations;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Selection;
using Obdanix.SDK;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using GeometryHelper = Obdanix.Helper.Geometry;
using DrawController = Obdanix.MetaPiping.Draw.DrawController;


namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for CutPage.xaml
    /// </summary>
    public partial class CutPage : Page, IObdanixLeftPage
    {

        /// <summary>
        /// Only the title and message frames are filled here, with empty pages whose text
        /// TranslateAll writes later; the controllers arrive afterwards through the Set methods.
        /// </summary>
        public CutPage(CommandController aCommandController)
        {
            InitializeComponent();
            m_CommandController = aCommandController;
            titlePage = new TitlePage("", "");
            TitleFrame.NavigationService.Navigate(titlePage);
            messagePage = new MessagePage();
            MessageFrame.NavigationService.Navigate(messagePage);
        }
        IObdanixApplication m_Application;
        CommandController m_CommandController;
        DrawController m_DrawController;
        SelectionController m_SelectionController;
        TitlePage titlePage;
        MessagePage messagePage;
        /// <summary>
        /// Holds the single cut point that Dist_SelectionChanged computes in distance mode and
        /// DrawOverlay draws; it is updated in place, not replaced.
        /// </summary>
        devDept.Geometry.Point3D m_contextPoint = new devDept.Geometry.Point3D();
        Element m_Element;
        bool m_IsActive;
        /// <summary>
        /// True when ModeComboBox's index is below 1, so index 0 and also no selection (-1) both
        /// mean a single cut; false means splitting into m_PartCount parts.
        /// </summary>
        bool m_CutAtDistance;
        /// <summary>
        /// For a pipe or beam this is the straight distance between Node1 and Node2 in model units;
        /// for a bend it is the bend angle in degrees, so every comparison against it for a bend is
        /// in degrees.
        /// </summary>
        double m_Length;
        int m_PartCount;
        /// <summary>
        /// These start as the element's own end nodes, but checking cbIntersection replaces them
        /// with Node3 of an adjacent bend, so they can differ from m_Element.Node1 and Node2;
        /// Cut_Click compares them for that reason.
        /// </summary>
        Node Node1;
        Node Node2;
        public void SetApplication(IObdanixApplication application)
        {
            m_Application = application;
        }
        public void SetSelectionController(SelectionController aSelectionController)
        {
            m_SelectionController = aSelectionController;
        }
        public void SetDrawController(DrawController aDrawController)
        {
            m_DrawController = aDrawController;
        }
        /// <summary>
        /// Both combo boxes are cleared before the items are added, so repeated calls do not
        /// duplicate entries; item order matters because index 0 is read as distance mode and as
        /// measuring from the start.
        /// </summary>
        public void TranslateAll()
        {
            if (m_Application == null)
            {
                return;
            }
            titlePage.Title.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(836));
            titlePage.Description.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(840));
            messagePage.Message.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(844));
            ModeComboBox.Items.Clear();
            ModeComboBox.Items.Add(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(848)));
            ModeComboBox.Items.Add(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(852)));
            FromComboBox.Items.Clear();
            FromComboBox.Items.Add(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(856)) + ParamsDatabaseConfig.HiddenString(860));
            FromComboBox.Items.Add(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(856)) + ParamsDatabaseConfig.HiddenString(864));
        }
        /// <summary>
        /// Without a selection controller the page stays inactive; otherwise it becomes active and
        /// SelectionChanged runs at once so the panel matches whatever is already selected.
        /// </summary>
        public void InitializePage()
        {
            if (m_SelectionController == null)
            {
                return;
            }
            // Lets the tooltip with the unit label appear even while the Dist box is disabled.
            Dist.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Dist.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Length);
            m_IsActive = true;
            SelectionChanged();
        }
        /// <summary>
        /// Only the flag is cleared; SelectionChanged and DrawOverlay then do nothing until
        /// InitializePage runs again.
        /// </summary>
        public void FinalizePage()
        {
            m_IsActive = false;
        }
        public void SelectionChanged()
        {
            if (m_SelectionController == null)
            {
                return;
            }
            if (!m_IsActive)
            {
                return;
            }
            // Cleared first so a previous element is neither drawn nor cut when the new selection
            // does not qualify.
            m_Element = null;
            if (m_SelectionController.selectedList.Count == 1)
            {
                MessageFrame.Height = 0;
                CutPanel.Visibility = Visibility.Visible;
                // The intersection option starts hidden and unchecked and is shown only below, for
                // a pipe that has a bend on either end; beams and bends never get it.
                cbIntersection.Visibility = Visibility.Hidden;
                cbIntersection.IsChecked = false;
                object selected = m_SelectionController.selectedList[0];
                // Any other single selection falls through to the message panel below.
                if (selected is Pipe || selected is Beam || selected is Bend)
                {
                    m_Element = (Element)selected;
                    Node1 = m_Element.Node1;
                    Node2 = m_Element.Node2;
                    DistText.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(868));
                    Dist.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Length);
                    if (m_Element is Pipe)
                    {
                        Element oppositeElem1 = ModelHelper.FindOppositeElement(Node1, m_Element);
                        if (oppositeElem1 is Bend)
                        {
                            cbIntersection.Visibility = Visibility.Visible;
                        }
                        Element oppositeElem2 = ModelHelper.FindOppositeElement(Node2, m_Element);
                        if (oppositeElem2 is Bend)
                        {
                            cbIntersection.Visibility = Visibility.Visible;
                        }
                    }
                    // Forces distance mode and measuring from the start each time an element is
                    // picked; when the mode index actually changes, ModeComboBox_SelectionChanged
                    // runs and sets m_CutAtDistance and the default Dist text.
                    ModeComboBox.SelectedItem = -1;
                    ModeComboBox.SelectedIndex = 0;
                    FromComboBox.SelectedIndex = 0;
                    Bend bend = m_Element as Bend;
                    if (bend != null)
                    {
                        // A bend's length is its angle in degrees, e.g. an Angle of π/2 gives 90.
                        m_Length = GeometryHelper.RadianToDegree(bend.Angle);
                        // Rounds to two decimals: 47.12389 × 100 = 4712.389, rounded to 4712,
                        // divided back to 47.12.
                        Length.Text = (System.Math.Round(m_Length * 100d) / 100d).ToString() + ParamsDatabaseConfig.HiddenString(184) + m_SelectionController.model.Units.GetUnitLabel(UNIT.Angle);
                        LengthText.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(872));
                        Dist.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Angle);
                        DistText.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(876));
                    }
                    else
                    {
                        // Straight length from the node coordinates, e.g. nodes at (0,0,0) and
                        // (3,4,0) give 5.
                        Vector3D vector3D = new Vector3D(Node2.Coor.X - Node1.Coor.X, Node2.Coor.Y - Node1.Coor.Y, Node2.Coor.Z - Node1.Coor.Z);
                        m_Length = vector3D.Length;
                        Length.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.Length, System.Math.Round(m_Length * 100d) / 100d, 20, false) + ParamsDatabaseConfig.HiddenString(184) + m_SelectionController.model.Units.GetUnitLabel(UNIT.Length);
                        LengthText.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(880));
                    }
                    Dist.Text = ParamsDatabaseConfig.HiddenString(148);
                    // Redraw so the overlay shows the newly selected element's nodes.
                    m_DrawController.InvalidateScene(false);
                    return;
                }
            }
            // Reached for zero or several selected items or an unsupported type: the cut panel is
            // hidden and the message shown, and m_Element stays null so drawing and cutting do
            // nothing.
            if (m_Application != null)
            {
                messagePage.Message.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(884));
            }
            MessageFrame.Height = 40;
            CutPanel.Visibility = Visibility.Hidden;
            m_DrawController.InvalidateScene(false);
        }
        /// <summary>
        /// Called on each redraw; marks both reference nodes, then either the cut point with an
        /// arrow back to the chosen end, or the interior boundaries between equal parts.
        /// </summary>
        public void DrawOverlay(object aScene)
        {
            if (m_DrawController == null)
            {
                return;
            }
            if (!m_IsActive)
            {
                return;
            }
            if (m_Element == null)
            {
                return;
            }
            m_DrawController.DrawSquareOverlay(Node1.Coor.X, Node1.Coor.Y, Node1.Coor.Z, 10, Color.Cyan, 2);
            m_DrawController.DrawSquareOverlay(Node2.Coor.X, Node2.Coor.Y, Node2.Coor.Z, 10, Color.Cyan, 2);
            if (m_CutAtDistance)
            {
                bool fromStart = FromComboBox.SelectedIndex == 0;
                m_DrawController.DrawSquareOverlay(m_contextPoint.X, m_contextPoint.Y, m_contextPoint.Z, 10, Color.Cyan, 2);
                if (fromStart)
                {
                    m_DrawController.DrawArrowOverlay(m_contextPoint.X, m_contextPoint.Y, m_contextPoint.Z, Node1.Coor.X, Node1.Coor.Y, Node1.Coor.Z, Color.Cyan, 1, 0.25);
                }
                else
                {
                    m_DrawController.DrawArrowOverlay(m_contextPoint.X, m_contextPoint.Y, m_contextPoint.Z, Node2.Coor.X, Node2.Coor.Y, Node2.Coor.Z, Color.Cyan, 1, 0.25);
                }
                return;
            }
            // A part count of 1 or less has no interior boundaries, and the return also avoids
            // dividing by zero below.
            if (m_PartCount <= 1)
            {
                return;
            }
            // For a bend partLength would be in degrees; only the straight branch uses it.
            double partLength = m_Length / m_PartCount;
            Vector3D axis = new Vector3D(0, 0, 0);
            Point3D center = new Point3D(0, 0, 0);
            double partAngle = 0;
            Bend bend = m_Element as Bend;
            if (bend != null)
            {
                partAngle = bend.Angle / m_PartCount;
                axis = Vector3D.CrossProduct(bend.DL1, bend.DL2);
                axis.Normalize();
                Vector3D toCenter = Vector3D.CrossProduct(axis, bend.DL1);
                toCenter.Normalize();
                center = ((Element)bend).Node1.Coor + toCenter * bend.Radius;
            }
            double x = 0;
            double y = 0;
            double z = 0;
            // Draws m_PartCount − 1 interior points, e.g. 4 parts give 3 squares.
            for (int i = 0; i < m_PartCount - 1; i++)
            {
                if (bend != null)
                {
                    Point3D start = ((Element)bend).Node1.Coor;
                    // Rotates the bend's start node about the center by (i + 1) shares of the
                    // angle, in degrees; a 90° bend in 3 parts gives points at 30° and 60°.
                    GeometryHelper.RotateAroundAxis(start.X, start.Y, start.Z, center.X, center.Y, center.Z, axis.X, axis.Y, axis.Z, GeometryHelper.RadianToDegree((i + 1) * partAngle), out x, out y, out z);
                }
                else
                {
                    // (i + 1) × partLength / m_Length equals (i + 1) / m_PartCount, so a 6-unit
                    // segment in 3 parts gives points 2 and 4 from Node1; the nodes may be the
                    // extended bend nodes when cbIntersection is checked.
                    x = Node1.Coor.X + (i + 1) * (Node2.Coor.X - Node1.Coor.X) * partLength / m_Length;
                    y = Node1.Coor.Y + (i + 1) * (Node2.Coor.Y - Node1.Coor.Y) * partLength / m_Length;
                    z = Node1.Coor.Z + (i + 1) * (Node2.Coor.Z - Node1.Coor.Z) * partLength / m_Length;
                }
                m_DrawController.DrawSquareOverlay(x, y, z, 10, Color.Cyan, 1);
            }
        }
        /// <summary>
        /// Also called with null arguments by the other handlers to recompute the state. Cut is
        /// disabled first, so every early return leaves it disabled.
        /// </summary>
        private void Dist_SelectionChanged(object sender, RoutedEventArgs e)
        {
            bool fromStart = FromComboBox.SelectedIndex == 0;
            Cut.IsEnabled = false;
            if (m_Element == null)
            {
                return;
            }
            double value;
            if (m_Element is Bend || !m_CutAtDistance)
            {
                // A bend value (plain degrees) or a part count is taken with no unit conversion.
                // If the text cannot be parsed, the value is 0.
                double.TryParse(Dist.Text, out value);
            }
            else
            {
                // The text is read in display units and converted to model units so that it
                // compares with m_Length.
                value = m_SelectionController.model.Units.ConvertToMKS(UNIT.Length, Dist.Text);
            }
            if (!m_CutAtDistance)
            {
                // The count is truncated, so "3.7" gives 3, and Cut is enabled only for more than
                // one part.
                m_PartCount = (int)value;
                Cut.IsEnabled = m_PartCount > 1;
                m_DrawController.InvalidateScene(false);
                return;
            }
            // A value at or past the full length is replaced by half of it and written back to
            // Dist: a 5-unit pipe with 7 entered becomes 2.5, and a 90° bend with 120 entered
            // becomes 45.
            if (value >= m_Length)
            {
                Bend limitBend = m_Element as Bend;
                if (limitBend != null)
                {
                    value = GeometryHelper.RadianToDegree(limitBend.Angle / 2d);
                    Dist.Text = (System.Math.Round(value * 100d) / 100d).ToString();
                }
                else
                {
                    value = m_Length / 2d;
                    Dist.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.Length, value, 20, false);
                }
            }
            Bend bend = m_Element as Bend;
            if (bend != null)
            {
                Vector3D axis = Vector3D.CrossProduct(bend.DL1, bend.DL2);
                axis.Normalize();
                Vector3D toCenter = Vector3D.CrossProduct(axis, bend.DL1);
                toCenter.Normalize();
                Point3D center = ((Element)bend).Node1.Coor + toCenter * bend.Radius;
                double bendAngle = GeometryHelper.RadianToDegree(bend.Angle);
                // Rotation is always measured from Node1, so a value from the end is turned
                // around: on a 90° bend, 30 from the end means rotating 60 from the start.
                double angle = fromStart ? value : bendAngle - value;
                Point3D start = ((Element)bend).Node1.Coor;
                GeometryHelper.RotateAroundAxis(start.X, start.Y, start.Z, center.X, center.Y, center.Z, axis.X, axis.Y, axis.Z, angle, out double lX, out double lY, out double lZ);
                m_contextPoint.X = lX; m_contextPoint.Y = lY; m_contextPoint.Z = lZ;
            }
            else if (fromStart)
            {
                // Linear interpolation by the fraction value / m_Length, from Node1 forward or,
                // below, from Node2 back.
                m_contextPoint.X = Node1.Coor.X + (Node2.Coor.X - Node1.Coor.X) * value / m_Length;
                m_contextPoint.Y = Node1.Coor.Y + (Node2.Coor.Y - Node1.Coor.Y) * value / m_Length;
                m_contextPoint.Z = Node1.Coor.Z + (Node2.Coor.Z - Node1.Coor.Z) * value / m_Length;
            }
            else
            {
                m_contextPoint.X = Node2.Coor.X - (Node2.Coor.X - Node1.Coor.X) * value / m_Length;
                m_contextPoint.Y = Node2.Coor.Y - (Node2.Coor.Y - Node1.Coor.Y) * value / m_Length;
                m_contextPoint.Z = Node2.Coor.Z - (Node2.Coor.Z - Node1.Coor.Z) * value / m_Length;
            }
            Cut.IsEnabled = true;
            m_DrawController.InvalidateScene(false);
        }
        /// <summary>
        /// The distance is read again from Dist rather than taken from m_contextPoint; for a bend
        /// an end-referenced value becomes the bend angle minus that value.
        /// </summary>
        private void Cut_Click(object sender, RoutedEventArgs e)
        {
            if (m_Element == null)
            {
                return;
            }
            if (m_CutAtDistance)
            {
                bool fromStart = FromComboBox.SelectedIndex == 0;
                Bend bend = m_Element as Bend;
                double distance;
                if (bend != null)
                {
                    double.TryParse(Dist.Text, out distance);
                    if (!fromStart)
                    {
                        distance = GeometryHelper.RadianToDegree(bend.Angle) - distance;
                    }
                }
                else
                {
                    distance = m_SelectionController.model.Units.ConvertToMKS(UNIT.Length, Dist.Text);
                }
                // A zero distance, including text that cannot be parsed, does nothing.
                if (distance == 0.0)
                {
                    return;
                }
                if (cbIntersection.IsChecked.Value)
                {
                    // Each offset is the gap between the extended reference node and the element's
                    // own end node, and is zero when that end was not extended. The distance must
                    // fall strictly inside the element's own part, e.g. with an offset of 1 and a
                    // DL length of 4, only values between 1 and 5 pass.
                    double offset1 = GeometryHelper.Distance(Node1.Coor.X, Node1.Coor.Y, Node1.Coor.Z, m_Element.Node1.Coor.X, m_Element.Node1.Coor.Y, m_Element.Node1.Coor.Z);
                    double offset2 = GeometryHelper.Distance(Node2.Coor.X, Node2.Coor.Y, Node2.Coor.Z, m_Element.Node2.Coor.X, m_Element.Node2.Coor.Y, m_Element.Node2.Coor.Z);
                    if (fromStart)
                    {
                        if (distance <= offset1 || distance >= offset1 + m_Element.DL.Length)
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (distance <= offset2 || distance >= offset2 + m_Element.DL.Length)
                        {
                            return;
                        }
                    }
                }
                // The reference node passed is the element's own end node, not the extended one.
                // After queuing the command, the selection is cleared and the plugins are told
                // about the empty selection.
                CutCommandEx cutCommand = new CutCommandEx(m_SelectionController.model, m_Element, fromStart ? m_Element.Node1 : m_Element.Node2, distance, "", cbIntersection.IsChecked.Value);
                m_CommandController.AddCommand(cutCommand);
                m_SelectionController.UnselectList();
                m_SelectionController.NotifyAllPluginsFromSelectionChanged();
                return;
            }
            // When splitting with intersection, the first part must be longer than the gap at each
            // extended end, or a boundary would fall outside the element. For example, an extended
            // length of 10 in 4 parts gives 2.5, which fails against a gap of 3.
            if (cbIntersection.IsChecked.Value)
            {
                double partLength = GeometryHelper.Distance(Node1.Coor.X, Node1.Coor.Y, Node1.Coor.Z, Node2.Coor.X, Node2.Coor.Y, Node2.Coor.Z) / m_PartCount;
                if (Node1 != m_Element.Node1)
                {
                    double offset1 = GeometryHelper.Distance(Node1.Coor.X, Node1.Coor.Y, Node1.Coor.Z, m_Element.Node1.Coor.X, m_Element.Node1.Coor.Y, m_Element.Node1.Coor.Z);
                    if (partLength <= offset1)
                    {
                        return;
                    }
                }
                if (Node2 != m_Element.Node2)
                {
                    double offset2 = GeometryHelper.Distance(Node2.Coor.X, Node2.Coor.Y, Node2.Coor.Z, m_Element.Node2.Coor.X, m_Element.Node2.Coor.Y, m_Element.Node2.Coor.Z);
                    if (partLength <= offset2)
                    {
                        return;
                    }
                }
            }
            CutNCommandEx cutNCommand = new CutNCommandEx(m_SelectionController.model, m_Element, m_PartCount, cbIntersection.IsChecked.Value);
            m_CommandController.AddCommand(cutNCommand);
            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
        }
        /// <summary>
        /// Moves each reference node to the far node of an adjacent bend, or puts both back on the
        /// element's own nodes. It then recomputes m_Length and the shown length, resets Dist to
        /// the mode's default text and reruns Dist_SelectionChanged.
        /// </summary>
        private void cbIntersection_Click(object sender, RoutedEventArgs e)
        {
            if (cbIntersection.IsChecked.Value)
            {
                Element oppositeElem1 = ModelHelper.FindOppositeElement(Node1, m_Element);
                if (oppositeElem1 != null)
                {
                    Bend bend1 = oppositeElem1 as Bend;
                    if (bend1 != null)
                    {
                        Node1 = bend1.Node3;
                    }
                }
                Element oppositeElem2 = ModelHelper.FindOppositeElement(Node2, m_Element);
                if (oppositeElem2 != null)
                {
                    Bend bend2 = oppositeElem2 as Bend;
                    if (bend2 != null)
                    {
                        Node2 = bend2.Node3;
                    }
                }
            }
            else
            {
                Node1 = m_Element.Node1;
                Node2 = m_Element.Node2;
            }
            Vector3D vector3D = new Vector3D(Node2.Coor.X - Node1.Coor.X, Node2.Coor.Y - Node1.Coor.Y, Node2.Coor.Z - Node1.Coor.Z);
            m_Length = vector3D.Length;
            Length.Text = m_SelectionController.model.Units.ConvertFromMKSToString(UNIT.Length, System.Math.Round(m_Length * 100d) / 100d, 20, false) + ParamsDatabaseConfig.HiddenString(184) + m_SelectionController.model.Units.GetUnitLabel(UNIT.Length);
            // The mode is read again here so the Dist default matches the current combo choice.
            m_CutAtDistance = ModeComboBox.SelectedIndex < 1;
            Dist.Text = (m_CutAtDistance ? ParamsDatabaseConfig.HiddenString(148) : ParamsDatabaseConfig.HiddenString(888));
            Dist_SelectionChanged(null, null);
        }
        /// <summary>
        /// Changing the reference end moves the cut point, so the cut point is recomputed.
        /// </summary>
        private void FromComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Dist_SelectionChanged(null, null);
        }
        /// <summary>
        /// The end choice is shown only in distance mode, where the label and unit follow the
        /// element type (angle for a bend, length otherwise). Part mode hides it and clears the
        /// tooltip because a part count has no unit.
        /// </summary>
        private void ModeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_CutAtDistance = ModeComboBox.SelectedIndex < 1;
            if (m_CutAtDistance)
            {
                FromComboBox.Visibility = Visibility.Visible;
                FromText.Visibility = Visibility.Visible;
                if (m_Element is Bend)
                {
                    DistText.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(876));
                    Dist.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Angle);
                }
                else
                {
                    DistText.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(868));
                    Dist.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Length);
                }
                Dist.Text = ParamsDatabaseConfig.HiddenString(148);
            }
            else
            {
                FromComboBox.Visibility = Visibility.Hidden;
                FromText.Visibility = Visibility.Hidden;
                DistText.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(892));
                Dist.Text = ParamsDatabaseConfig.HiddenString(888);
                Dist.ToolTip = "";
            }
            m_DrawController.InvalidateScene(false);
        }
    }
}
