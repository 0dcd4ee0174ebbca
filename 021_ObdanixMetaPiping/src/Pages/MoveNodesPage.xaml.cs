/*
 * Provides a side page that lets the user move the selected piping nodes by translation, by
 * rotation about an axis parallel to X, Y or Z, or by mirroring across a plane normal to X, Y or
 * Z. The host must pass in the application and the selection and draw controllers, then call
 * InitializePage; FinalizePage ends the session. While the page is loaded, selection and field
 * changes go through SelectionChanged, ReadStatus and WriteStatus, which rebuild the preview
 * points and helper lines kept in fields. DrawOverlay draws those fields when the scene repaints.
 * CheckStatus turns the same inputs into a MoveNodesCommand and clears the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Drawing;
using devDept.Eyeshot.Entities;
using Obdanix.SDK;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Selection;
using devDept.Geometry;
using Obdanix.MetaPiping.Draw;
using Obdanix.Helper;
using Point3D = System.Windows.Media.Media3D.Point3D;


namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for MoveNodesPage.xaml
    /// </summary>
    public partial class MoveNodesPage : Page, Conception.IObdanixLeftPage
    {

        /// <summary>
        /// The title and description start empty and the message starts with its default text;
        /// TranslateAll fills the real text once an application is set.
        /// </summary>
        public MoveNodesPage(CommandController aCommandController)
        {
            InitializeComponent();
            m_CommandController = aCommandController;
            m_TitlePage = new TitlePage("", "");
            TitleFrame.NavigationService.Navigate(m_TitlePage);
            m_MessagePage = new MessagePage();
            MessageFrame.NavigationService.Navigate(m_MessagePage);
        }
        /// <summary>
        /// Used without a null check in InitializePage and CheckStatus, so SetApplication must run
        /// before either of them.
        /// </summary>
        private IObdanixApplication m_Application; //application;
        private CommandController m_CommandController;
        /// <summary>
        /// InitializePage reads currentModule from this controller without a null check, while the
        /// preview and paste paths skip their work when it is null.
        /// </summary>
        private DrawController m_DrawController;
        private SelectionController m_SelectionController;

        private TitlePage m_TitlePage;
        private MessagePage m_MessagePage;

        /// <summary>
        /// Set by InitializePage and cleared by FinalizePage; while false, SelectionChanged and
        /// DrawOverlay do nothing, so no preview is drawn from a page that is not shown.
        /// </summary>
        private bool m_isPageLoaded;
        /// <summary>
        /// Holds WPF Point3D values through the alias, while the helper lines below use
        /// devDept.Geometry.Point3D; each list entry is the predicted position of one selected
        /// node, in selection order.
        /// </summary>
        private List<Point3D> m_PreviewPoints = new List<Point3D>();
        /// <summary>
        /// These two lines form the cross that marks the mirror plane; both are null outside mirror
        /// mode or when the bend check fails.
        /// </summary>
        private Line m_FirstPlaneLine;
        private Line m_SecondPlaneLine;
        /// <summary>
        /// Runs from the rotation center to the center plus the unit axis, so it is always one
        /// model unit long.
        /// </summary>
        private Line m_AxisLine;

        public void SetApplication(IObdanixApplication application)
        {
            this.m_Application = application;
        }

        public void SetSelectionController(SelectionController aSelectionController)
        {
            this.m_SelectionController = aSelectionController;
        }

        public void SetDrawController(DrawController aDrawController)
        {
            this.m_DrawController = aDrawController;
        }
        
        public void TranslateAll()
        {
            if (this.m_Application != null)
            {
                this.m_TitlePage.Title.Text = this.m_Application.GetTranslated("D3C806DAC6C250666DDC13516E822489");
                this.m_TitlePage.Description.Text = this.m_Application.GetTranslated("21386B289709B925D8F7574ED2239272");
                this.m_MessagePage.Message.Text = this.m_Application.GetTranslated("BE32E2D78D5390E1330A781C8DE07C5C");

                // The order of these three Add calls fixes the mode indices used in every switch:
                // 0 is translate, 1 is rotate and 2 is mirror.
                this.ModeComboBox.Items.Clear();
                this.ModeComboBox.Items.Add(this.m_Application.GetTranslated("1591E68017FD90EAD888298E5BF1F6E8"));
                this.ModeComboBox.Items.Add(this.m_Application.GetTranslated("5188DBA6007094894ADC0E20B27F4FF5"));
                this.ModeComboBox.Items.Add(this.m_Application.GetTranslated("9B7B8C99C2AAE0980AFC2520239EEFC1"));
            }
        }

        public void InitializePage()
        {
            // Only the selection controller is checked here; the draw controller and application
            // are used below without checks and must already be set.
            if (this.m_SelectionController == null) return;

            // WPF raises no selection event when SelectedIndex is set to its current value, so
            // going through -1 makes sure the mode change handling runs even when mode 0 was
            // already selected.
            this.ModeComboBox.SelectedIndex = -1;
            this.ModeComboBox.SelectedIndex = 0;

            if (this.m_DrawController.currentModule == ObdanixModule.MetaPiping_AdjustPipingInstance)
            {
                this.m_Application.SetHelpTopic(HelpTopic.H_MP_OBJ_NODES);
            }
            else
            {
                this.m_Application.SetHelpTopic(HelpTopic.H_MP_COMMON_REPOSITION);
            }

            // The flag must be set before SelectionChanged, because that method returns early
            // while the page is not marked as loaded.
            this.m_isPageLoaded = true;
            this.SelectionChanged();

            // ShowOnDisabled lets the unit label tooltip appear even when a text box is disabled;
            // every coordinate and offset box gets the length unit and the angle box gets the
            // angle unit.
            this.DXTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            this.DXTextBox.ToolTip = this.m_SelectionController.model.Units.GetUnitLabel(UNIT.Length);
            this.DYTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            this.DYTextBox.ToolTip = this.m_SelectionController.model.Units.GetUnitLabel(UNIT.Length);
            this.DZTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            this.DZTextBox.ToolTip = this.m_SelectionController.model.Units.GetUnitLabel(UNIT.Length);

            this.XCTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            this.XCTextBox.ToolTip = this.m_SelectionController.model.Units.GetUnitLabel(UNIT.Length);
            this.YCTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            this.YCTextBox.ToolTip = this.m_SelectionController.model.Units.GetUnitLabel(UNIT.Length);
            this.ZCTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            this.ZCTextBox.ToolTip = this.m_SelectionController.model.Units.GetUnitLabel(UNIT.Length);

            this.AngleTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            this.AngleTextBox.ToolTip = this.m_SelectionController.model.Units.GetUnitLabel(UNIT.Angle);

            this.XPTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            this.XPTextBox.ToolTip = this.m_SelectionController.model.Units.GetUnitLabel(UNIT.Length);
            this.YPTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            this.YPTextBox.ToolTip = this.m_SelectionController.model.Units.GetUnitLabel(UNIT.Length);
            this.ZPTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            this.ZPTextBox.ToolTip = this.m_SelectionController.model.Units.GetUnitLabel(UNIT.Length);
        }

        public void FinalizePage()
        {
            this.m_isPageLoaded = false;
            this.m_PreviewPoints.Clear();
            this.m_FirstPlaneLine = null;
            this.m_SecondPlaneLine = null;
            this.m_AxisLine = null;
        }

        /// <summary>
        /// Checks three conditions in order: nothing is selected, a selected item is not a node, or
        /// a node belongs to another model. The first failure shows a message and hides the move
        /// panel.
        /// </summary>
        public void SelectionChanged()
        {
            if (this.m_SelectionController == null) return;
            if (!this.m_isPageLoaded) return;

            // Old previews are dropped first, so an invalid selection leaves nothing drawn from
            // the previous selection.
            this.m_PreviewPoints.Clear();
            this.m_FirstPlaneLine = null;
            this.m_SecondPlaneLine = null;
            this.m_AxisLine = null;

            // The empty case and the non-node case show the same message text; only the
            // other-model case uses a different key.
            if (this.m_SelectionController.selectedList.Count <= 0)
            {
                if (this.m_Application != null)
                {
                    this.m_MessagePage.Message.Text = this.m_Application.GetTranslated("BE32E2D78D5390E1330A781C8DE07C5C");
                }

                this.MessageFrame.Height = 40;
                this.MovePanel.Visibility = Visibility.Hidden;
                return;
            }

            if (!this.m_SelectionController.SelectedAreAllNode())
            {
                if (this.m_Application != null)
                {
                    this.m_MessagePage.Message.Text = this.m_Application.GetTranslated("BE32E2D78D5390E1330A781C8DE07C5C");
                }

                this.MessageFrame.Height = 40;
                this.MovePanel.Visibility = Visibility.Hidden;
                return;
            }

            if (!this.m_SelectionController.SelectedAreFromCurrentModel())
            {
                if (this.m_Application != null)
                {
                    this.m_MessagePage.Message.Text = this.m_Application.GetTranslated("E177F6A9B30EA47E5E25731A96CF214D");
                }

                this.MessageFrame.Height = 40;
                this.MovePanel.Visibility = Visibility.Hidden;
                return;
            }

            // A zero-height message frame hides the message while the move panel is shown.
            this.MessageFrame.Height = 0;
            this.MovePanel.Visibility = Visibility.Visible;
            // All inputs reset to zero on each valid selection change. Translation and rotation
            // then produce no preview. Mirror mode still previews a reflection through the plane
            // at the origin, because it has no zero check.
            this.DXTextBox.Text = "0";
            this.DYTextBox.Text = "0";
            this.DZTextBox.Text = "0";
            this.XCTextBox.Text = "0";
            this.YCTextBox.Text = "0";
            this.ZCTextBox.Text = "0";
            this.AngleTextBox.Text = "0";
            this.XPTextBox.Text = "0";
            this.YPTextBox.Text = "0";
            this.ZPTextBox.Text = "0";
            this.WriteStatus(null, null);
        }

        /// <summary>
        /// Returns true unless the selection touches a bend that has another bend next to it. Each
        /// bend found on any selected node is gathered once. If FindOppositeElement returns a Bend
        /// at either end of one of them, every gathered bend must have both end nodes selected.
        /// Example: node A is selected, bend B runs from A to C, and another bend sits beyond C. If
        /// C is not selected, the result is false; if A and C are both selected, it is true. An
        /// empty selection gives true.
        /// </summary>
        private bool IsBendSelectionValid()
        {
            var lIsValid = true;
            var lHasAdjacentBend = false;
            // Cast throws if any selected item is not a Node; callers only reach this after
            // SelectionChanged has shown the panel for an all-node selection.
            var lSelectedNodes = new List<Node>(this.m_SelectionController.selectedList.Cast<Node>());
            var lBends = new List<Bend>();
            foreach (var lNode in lSelectedNodes)
            {
                foreach (var lBend in ModelHelper.FindBendsOnNode(this.m_SelectionController.model, lNode))
                {
                    // Nodes that share a bend would otherwise add it twice; the Contains check
                    // keeps it once, although the adjacency test still runs for each visit.
                    if (!lBends.Contains(lBend))
                    {
                        lBends.Add(lBend);
                    }

                    if (ModelHelper.FindOppositeElement(lBend.Node1, lBend) is Bend)
                    {
                        lHasAdjacentBend = true;
                    }

                    if (ModelHelper.FindOppositeElement(lBend.Node2, lBend) is Bend)
                    {
                        lHasAdjacentBend = true;
                    }
                }
            }

            // Without any adjacent bend pair, partial bend selections are accepted, so lIsValid
            // stays true.
            if (lHasAdjacentBend)
            {
                foreach (var lBend in lBends)
                {
                    if (!lSelectedNodes.Contains(lBend.Node1) || !lSelectedNodes.Contains(lBend.Node2))
                    {
                        lIsValid = false;
                    }
                }
            }

            return lIsValid;
        }

        /// <summary>
        /// Mode change handler: it zeroes every input so values from one mode are not carried into
        /// another, and it shows only the panel whose index matches the selected mode. It then
        /// rebuilds the preview.
        /// </summary>
        private void ReadStatus(object sender, SelectionChangedEventArgs e)
        {
            this.DXTextBox.Text = "0";
            this.DYTextBox.Text = "0";
            this.DZTextBox.Text = "0";
            this.XCTextBox.Text = "0";
            this.YCTextBox.Text = "0";
            this.ZCTextBox.Text = "0";
            this.AngleTextBox.Text = "0";
            this.XPTextBox.Text = "0";
            this.YPTextBox.Text = "0";
            this.ZPTextBox.Text = "0";
            // With SelectedIndex -1, as briefly set by InitializePage, all three panels collapse.
            this.TranslationPanel.Visibility = (this.ModeComboBox.SelectedIndex == 0) ? Visibility.Visible : Visibility.Collapsed;
            this.RotationPanel.Visibility = (this.ModeComboBox.SelectedIndex == 1) ? Visibility.Visible : Visibility.Collapsed;
            this.MirrorPanel.Visibility = (this.ModeComboBox.SelectedIndex == 2) ? Visibility.Visible : Visibility.Collapsed;
            this.WriteStatus(null, null);
        }

        /// <summary>
        /// Rebuilds the preview from the current text boxes and asks for a repaint; DrawOverlay
        /// draws the result. Text that fails to parse is treated as 0 by TryParse. Nothing is
        /// previewed when the bend check fails.
        /// </summary>
        private void WriteStatus(object sender, RoutedEventArgs e)
        {
            this.m_PreviewPoints.Clear();
            this.m_FirstPlaneLine = null;
            this.m_SecondPlaneLine = null;
            this.m_AxisLine = null;
            // The paste button is hidden by default and shown again only for rotate and mirror,
            // the two modes that have a point to paste into.
            this.PasteButton.Visibility = Visibility.Hidden;

            double lX = 0, lY = 0, lZ = 0;
            int lModeSelectedIndex = this.ModeComboBox.SelectedIndex;

            switch (lModeSelectedIndex)
            {
                case 0:
                    double.TryParse(this.DXTextBox.Text, out var lDx);
                    double.TryParse(this.DYTextBox.Text, out var lDy);
                    double.TryParse(this.DZTextBox.Text, out var lDz);

                    // A zero offset gives no preview, which matches CheckStatus refusing a zero
                    // translation. Example: node at (1, 2, 3) with DX = 10 is previewed at (11, 2,
                    // 3).
                    if ((lDx != 0) || (lDy != 0) || (lDz != 0))
                    {
                        if (this.IsBendSelectionValid())
                        {
                            var lSelectedNodes = new List<Node>(this.m_SelectionController.selectedList.Cast<Node>());
                            foreach (var lNode in lSelectedNodes)
                            {
                                this.m_PreviewPoints.Add(new Point3D(lNode.Coor.X + lDx, lNode.Coor.Y + lDy, lNode.Coor.Z + lDz));
                            }
                        }
                    }
                    break;
                case 1:
                    this.PasteButton.Visibility = Visibility.Visible;
                    double.TryParse(this.XCTextBox.Text, out var lCx);
                    double.TryParse(this.YCTextBox.Text, out var lCy);
                    double.TryParse(this.ZCTextBox.Text, out var lCz);
                    double.TryParse(this.AngleTextBox.Text, out var lAngle);
                    // The axis index becomes a unit vector: index 1 gives (0, 1, 0). An index
                    // outside 0 to 2 gives the zero vector.
                    double lIsAxisX = (this.AxisComboBox.SelectedIndex == 0) ? 1 : 0;
                    double lIsAxisY = (this.AxisComboBox.SelectedIndex == 1) ? 1 : 0;
                    double lIsAxisZ = (this.AxisComboBox.SelectedIndex == 2) ? 1 : 0;

                    if (lAngle != 0)
                    {
                        if (this.IsBendSelectionValid())
                        {
                            var lSelectedNodes = new List<Node>(this.m_SelectionController.selectedList.Cast<Node>());
                            foreach (var lNode in lSelectedNodes)
                            {
                                Obdanix.Helper.Geometry.RotateAroundAxis(lNode.Coor.X, lNode.Coor.Y, lNode.Coor.Z, lCx, lCy, lCz, lIsAxisX, lIsAxisY, lIsAxisZ, lAngle, out lX, out lY, out lZ);
                                this.m_PreviewPoints.Add(new Point3D(lX, lY, lZ));
                            }
                            // The axis line is built only when a preview was made, so a zero angle
                            // or a failed bend check leaves no arrow.
                            this.m_AxisLine = new Line(new devDept.Geometry.Point3D(lCx, lCy, lCz), new devDept.Geometry.Point3D(lCx + lIsAxisX, lCy + lIsAxisY, lCz + lIsAxisZ));
                        }
                    }
                    break;
                case 2:
                    this.PasteButton.Visibility = Visibility.Visible;
                    double.TryParse(this.XPTextBox.Text, out var lPx);
                    double.TryParse(this.YPTextBox.Text, out var lPy);
                    double.TryParse(this.ZPTextBox.Text, out var lPz);
                    double lNormalX = (this.NormalComboBox.SelectedIndex == 0) ? 1 : 0;
                    double lNormalY = (this.NormalComboBox.SelectedIndex == 1) ? 1 : 0;
                    double lNormalZ = (this.NormalComboBox.SelectedIndex == 2) ? 1 : 0;

                    // With an axis-aligned unit normal, the plane through the entered point is n·p
                    // + d = 0, where d is the negated coordinate on the normal axis. Example:
                    // normal X and point (3, 5, 7) give d = -3, the plane x = 3. Any index other
                    // than 0 or 1 falls to the Z case, but the normal vector is then all zeros
                    // unless the index is 2.
                    double lNegatedParameter;
                    if (this.NormalComboBox.SelectedIndex == 0)
                    {
                        lNegatedParameter = -lPx;
                    }
                    else
                    {
                        if (this.NormalComboBox.SelectedIndex == 1)
                        {
                            lNegatedParameter = -lPy;
                        }
                        else
                        {
                            lNegatedParameter = -lPz;
                        }
                    }

                    // Mirror mode has no zero check, so a preview is built whenever the bend check
                    // passes, even with all inputs at zero.
                    if (this.IsBendSelectionValid())
                    {
                        var lSelectedNodes = new List<Node>(this.m_SelectionController.selectedList.Cast<Node>());
                        foreach (var lNode in lSelectedNodes)
                        {
                            Obdanix.Helper.Geometry.Mirror(lNode.Coor.X, lNode.Coor.Y, lNode.Coor.Z, lNormalX, lNormalY, lNormalZ, lNegatedParameter, out lX, out lY, out lZ);
                            this.m_PreviewPoints.Add(new Point3D(lX, lY, lZ));
                        }

                        Vector3D lDirection;
                        // The model's vertical axis is the starting direction for drawing the
                        // plane cross.
                        if (this.m_SelectionController.model.ZVertical)
                        {
                            lDirection = Vector3D.AxisZ;
                        }
                        else
                        {
                            lDirection = Vector3D.AxisY;
                        }

                        var lNormalDirection = new Vector3D(lNormalX, lNormalY, lNormalZ);
                        // Crossing the vertical axis with the normal gives a direction lying in
                        // the plane. If the normal is parallel to vertical, the result is near
                        // zero, and X is used instead. Example: Z vertical with normal Z gives Z×Z
                        // = 0, so Z×X = Y is used, and the second direction is Z×Y = -X.
                        var lFirstDirection = Vector3D.Cross(lDirection, lNormalDirection);
                        if (lFirstDirection.Length < 0.000001)
                        {
                            lFirstDirection = Vector3D.Cross(lDirection, Vector3D.AxisX);
                        }
                        // The second in-plane direction is perpendicular to both the normal and
                        // the first one; for unit axis inputs both directions have length one.
                        var lSecondDirection = Vector3D.Cross(lNormalDirection, lFirstDirection);

                        // Each line runs half a unit on either side of the entered point, so the
                        // two lines form a one-unit cross centred on it.
                        this.m_FirstPlaneLine = new Line(new devDept.Geometry.Point3D(lPx + 0.5 * (lFirstDirection.X), lPy + 0.5 * (lFirstDirection.Y), lPz + 0.5 * (lFirstDirection.Z)), new devDept.Geometry.Point3D(lPx - 0.5 * (lFirstDirection.X), lPy - 0.5 * (lFirstDirection.Y), lPz - 0.5 * (lFirstDirection.Z)));
                        this.m_SecondPlaneLine = new Line(new devDept.Geometry.Point3D(lPx + 0.5 * (lSecondDirection.X), lPy + 0.5 * (lSecondDirection.Y), lPz + 0.5 * (lSecondDirection.Z)), new devDept.Geometry.Point3D(lPx - 0.5 * (lSecondDirection.X), lPy - 0.5 * (lSecondDirection.Y), lPz - 0.5 * (lSecondDirection.Z)));
                    }
                    break;
            }

            // The repaint makes DrawOverlay pick up the preview fields just rebuilt above.
            if (this.m_DrawController != null)
            {
                this.m_DrawController.InvalidateScene(false);
            }
        }

        /// <summary>
        /// Apply handler: it parses the same inputs as WriteStatus, stops with a message box on a
        /// zero translation or rotation or a failed bend check, and otherwise hands a
        /// MoveNodesCommand to the command controller. The parameter list layout depends on the
        /// mode: translate is dx, dy, dz; rotate is cx, cy, cz, axis index, angle; mirror is nx,
        /// ny, nz, d.
        /// </summary>
        private void CheckStatus(object sender, RoutedEventArgs e)
        {
            List<double> lParametersList = new List<double>();
            var lModeSelectedIndex = this.ModeComboBox.SelectedIndex;

            MoveNodesCommand lCommand;
            switch (lModeSelectedIndex)
            {
                case 0:
                    double.TryParse(this.DXTextBox.Text, out var lDx);
                    double.TryParse(this.DYTextBox.Text, out var lDy);
                    double.TryParse(this.DZTextBox.Text, out var lDz);

                    // The same message key serves the zero translation and the zero angle cases.
                    if ((lDx == 0) && (lDy == 0) && (lDz == 0))
                    {
                        MessageBox.Show(this.m_Application.GetTranslated("C5322634F5A0F7E3849B26C7242E6338"));
                        return;
                    }
                    if (!IsBendSelectionValid())
                    {
                        MessageBox.Show(this.m_Application.GetTranslated("660EA8DAB8E73676597A9A0BFAF8759E"));
                        return;
                    }
                    lParametersList.Add(lDx);
                    lParametersList.Add(lDy);
                    lParametersList.Add(lDz);

                    // The node list is copied before the command is added, because the selection
                    // is cleared right after.
                    lCommand = new MoveNodesCommand(this.m_SelectionController.model,
                        new List<Node>(this.m_SelectionController.selectedList.Cast<Node>()),
                        MoveMode.Translate, lParametersList, true);
                    this.m_CommandController.AddCommand(lCommand);

                    // After the command is queued, the selection is emptied and the plugins are
                    // told, so the page and others react as for any selection change.
                    this.m_SelectionController.UnselectList();
                    this.m_SelectionController.NotifyAllPluginsFromSelectionChanged();
                    break;
                case 1:
                    double.TryParse(this.XCTextBox.Text, out var lCx);
                    double.TryParse(this.YCTextBox.Text, out var lCy);
                    double.TryParse(this.ZCTextBox.Text, out var lCz);
                    double.TryParse(this.AngleTextBox.Text, out var lAngle);

                    if ((lAngle == 0))
                    {
                        MessageBox.Show(this.m_Application.GetTranslated("C5322634F5A0F7E3849B26C7242E6338"));
                        return;
                    }
                    if (!this.IsBendSelectionValid())
                    {
                        MessageBox.Show(this.m_Application.GetTranslated("660EA8DAB8E73676597A9A0BFAF8759E"));
                        return;
                    }
                    lParametersList.Add(lCx);
                    lParametersList.Add(lCy);
                    lParametersList.Add(lCz);
                    // Unlike the preview, the command gets the axis as its combo box index, not as
                    // a unit vector.
                    lParametersList.Add((double)this.AxisComboBox.SelectedIndex);
                    lParametersList.Add(lAngle);

                    lCommand = new MoveNodesCommand(this.m_SelectionController.model,
                        new List<Node>(this.m_SelectionController.selectedList.Cast<Node>()),
                        MoveMode.Rotate, lParametersList, true);
                    this.m_CommandController.AddCommand(lCommand);

                    this.m_SelectionController.UnselectList();
                    this.m_SelectionController.NotifyAllPluginsFromSelectionChanged();
                    break;
                case 2:
                    double.TryParse(this.XPTextBox.Text, out var lPx);
                    double.TryParse(this.YPTextBox.Text, out var lPy);
                    double.TryParse(this.ZPTextBox.Text, out var lPz);

                    double lNormalX = (this.NormalComboBox.SelectedIndex == 0) ? 1 : 0;
                    double lNormalY = (this.NormalComboBox.SelectedIndex == 1) ? 1 : 0;
                    double lNormalZ = (this.NormalComboBox.SelectedIndex == 2) ? 1 : 0;

                    // Same plane form as in WriteStatus: with normal Y and point (3, 5, 7), d is
                    // -5, the plane y = 5. Mirror is accepted with all inputs at zero, since only
                    // the bend check stops it.
                    var lNegatedParameter = (this.NormalComboBox.SelectedIndex == 0) ? -lPx : ((this.NormalComboBox.SelectedIndex == 1) ? -lPy : -lPz);

                    if (!this.IsBendSelectionValid())
                    {
                        MessageBox.Show(this.m_Application.GetTranslated("660EA8DAB8E73676597A9A0BFAF8759E"));
                        return;
                    }
                    lParametersList.Add(lNormalX);
                    lParametersList.Add(lNormalY);
                    lParametersList.Add(lNormalZ);
                    lParametersList.Add(lNegatedParameter);

                    lCommand = new MoveNodesCommand(this.m_SelectionController.model,
                        new List<Node>(this.m_SelectionController.selectedList.Cast<Node>()),
                        MoveMode.Mirror, lParametersList, true);
                    this.m_CommandController.AddCommand(lCommand);

                    this.m_SelectionController.UnselectList();
                    this.m_SelectionController.NotifyAllPluginsFromSelectionChanged();
                    break;
            }
        }

        /// <summary>
        /// Repaint callback: it draws a size 10 cyan square at each preview point, then the red
        /// plane cross lines and the rotation axis when they exist. The scene argument is not used;
        /// all drawing goes through the draw controller.
        /// </summary>
        public void DrawOverlay(Object aScene)
        {
            if (this.m_DrawController == null) return;
            // After FinalizePage, this check keeps stale previews from being drawn even if a
            // repaint still calls this method.
            if (!this.m_isPageLoaded) return;

            foreach (var lPoint in this.m_PreviewPoints)
            {
                this.m_DrawController.DrawSquareOverlay(lPoint.X, lPoint.Y, lPoint.Z, 10, Color.Cyan, 2f);
            }
            if (this.m_FirstPlaneLine != null)
            {
                this.m_DrawController.DrawMonoColorLineOverlay(this.m_FirstPlaneLine.StartPoint.X, this.m_FirstPlaneLine.StartPoint.Y, this.m_FirstPlaneLine.StartPoint.Z,
                    this.m_FirstPlaneLine.EndPoint.X, this.m_FirstPlaneLine.EndPoint.Y, this.m_FirstPlaneLine.EndPoint.Z,
                    Color.Red, 2f);
            }
            if (this.m_SecondPlaneLine != null)
            {
                this.m_DrawController.DrawMonoColorLineOverlay(this.m_SecondPlaneLine.StartPoint.X, this.m_SecondPlaneLine.StartPoint.Y, this.m_SecondPlaneLine.StartPoint.Z,
                    this.m_SecondPlaneLine.EndPoint.X, this.m_SecondPlaneLine.EndPoint.Y, this.m_SecondPlaneLine.EndPoint.Z,
                    Color.Red, 2f);
            }
            if (this.m_AxisLine != null)
            {
                // The arrow is passed end point first, so it is drawn from the tip of the unit
                // axis back to the rotation center.
                this.m_DrawController.DrawDoubleArrowOverlay(this.m_AxisLine.EndPoint.X, this.m_AxisLine.EndPoint.Y, this.m_AxisLine.EndPoint.Z,
                    this.m_AxisLine.StartPoint.X, this.m_AxisLine.StartPoint.Y, this.m_AxisLine.StartPoint.Z,
                    Color.Red, 2f, 0.1);
            }
        }

        /// <summary>
        /// Paste handler: it copies the draw controller's copyPoint into the rotation center fields
        /// in mode 1 or into the plane point fields in mode 2. In mode 0 it does nothing; the paste
        /// button is hidden there.
        /// </summary>
        private void EnableStatus(object sender, RoutedEventArgs e)
        {
            if (this.m_DrawController == null) return;

            int lSelectedIndex = this.ModeComboBox.SelectedIndex;

            if (lSelectedIndex == 1)
            {
                // ToString uses the current culture, which matches the culture double.TryParse
                // uses when the fields are read back.
                this.XCTextBox.Text = this.m_DrawController.copyPoint.X.ToString();
                this.YCTextBox.Text = this.m_DrawController.copyPoint.Y.ToString();
                this.ZCTextBox.Text = this.m_DrawController.copyPoint.Z.ToString();
            }
            else
            {
                if (lSelectedIndex == 2)
                {
                    this.XPTextBox.Text = this.m_DrawController.copyPoint.X.ToString();
                    this.YPTextBox.Text = this.m_DrawController.copyPoint.Y.ToString();
                    this.ZPTextBox.Text = this.m_DrawController.copyPoint.Z.ToString();
                }
            }
        }
    }
}
