/*
 * Shows a side panel that copies the selected piping elements by translation, rotation about an
 * axis, or mirroring in a plane, and previews each copy in the 3D scene before committing it.
 * Selection changes rebuild the list of elements to copy and a snapshot of the existing model
 * geometry. Each mode or input change rebuilds the preview entities, lines for straight elements
 * and arcs for bends, and flags any copy that lands on existing geometry. DrawOverlay paints the
 * current preview, and the copy button turns the same inputs into a CopyCommand handed to the
 * command controller. The page needs its application, selection and draw controllers set before
 * InitializePage, and FinalizePage switches it off again.
 */
#pragma warning disable CS1591
#pragma warning disable CS0436

namespace Obdanix.MetaPiping.Pages
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using Obdanix.Helper;
    using Obdanix.MetaPiping.Conception;
    using Obdanix.MetaPiping.Conception.Configurations;
    using Obdanix.MetaPiping.Core;
    using Obdanix.MetaPiping.Draw;
    using Obdanix.MetaPiping.Selection;
    using Obdanix.SDK;
    using devDept.Eyeshot.Entities;
    using devDept.Geometry;
    using DrawController = Obdanix.MetaPiping.Draw.DrawController;

    public partial class CopyPage : Page, IObdanixLeftPage
    {

        /// <summary>
        /// Creates the title and message sub-pages with empty text and hosts them in their frames;
        /// their text is filled later by TranslateAll and SelectionChanged.
        /// </summary>
        public CopyPage(CommandController aCommandController)
        {
            InitializeComponent();
            commandController = aCommandController;
            titlePage = new TitlePage("", "");
            TitleFrame.NavigationService.Navigate(titlePage);
            messagePage = new MessagePage();
            MessageFrame.NavigationService.Navigate(messagePage);
        }
        /// <summary>
        /// Supplies translations and help topics; most handlers dereference it, so it has to be set
        /// before the page is used.
        /// </summary>
        private IObdanixApplication application;

        /// <summary>
        /// Receives the CopyCommand objects built when the user confirms a copy.
        /// </summary>
        private CommandController commandController;

        /// <summary>
        /// Supplies the current module, the picked copy point, the overlay drawing calls and scene
        /// invalidation.
        /// </summary>
        private DrawController drawController;

        /// <summary>
        /// Supplies the selected items and the model whose elements are copied and checked for
        /// overlap.
        /// </summary>
        private SelectionController selectionController;

        private TitlePage titlePage;

        private MessagePage messagePage;

        /// <summary>
        /// True between InitializePage and FinalizePage; SelectionChanged and DrawOverlay do
        /// nothing while it is false.
        /// </summary>
        private bool isActive;

        /// <summary>
        /// Set by UpdatePreview when any previewed copy matches existing model geometry;
        /// CopyButton_Click refuses to copy while it is true.
        /// </summary>
        private bool overlapsExisting;

        /// <summary>
        /// Only the Element items of the current selection, rebuilt on every SelectionChanged call
        /// and handed unchanged to CopyCommand.
        /// </summary>
        private List<Element> elementsToCopy = new List<Element>();

        /// <summary>
        /// Lines and arcs drawn as overlay: cyan copies plus red (rotation axis) or blue (mirror
        /// plane) guide lines, rebuilt from scratch on each preview update.
        /// </summary>
        private List<Entity> previewEntities = new List<Entity>();

        /// <summary>
        /// Snapshot of the whole model as lines and arcs, taken on each selection change and
        /// searched by IsExistingEntity; it stays null until SelectionChanged first runs while
        /// active.
        /// </summary>
        private List<Entity> modelEntities;

        /// <summary>
        /// The three setters only store the collaborators; InitializePage returns without doing
        /// anything until the selection and draw controllers are both set.
        /// </summary>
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

        /// <summary>
        /// Fills the title, description and empty-selection message, then rebuilds the mode list in
        /// the order the rest of the page relies on: index 0 translation, 1 rotation, 2 mirror.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TranslateAll()
        {
            if (this.application != null)
            {
                this.titlePage.Title.Text = this.application.GetTranslated(ParamsDatabaseConfig.HiddenString(796));
                this.titlePage.Description.Text = this.application.GetTranslated(ParamsDatabaseConfig.HiddenString(800));
                this.messagePage.Message.Text = this.application.GetTranslated(ParamsDatabaseConfig.HiddenString(804));
                // Clearing first keeps repeated translation calls from adding the three modes
                // again.
                this.ModeComboBox.Items.Clear();
                this.ModeComboBox.Items.Add(this.application.GetTranslated(ParamsDatabaseConfig.HiddenString(808)));
                this.ModeComboBox.Items.Add(this.application.GetTranslated(ParamsDatabaseConfig.HiddenString(812)));
                this.ModeComboBox.Items.Add(this.application.GetTranslated(ParamsDatabaseConfig.HiddenString(816)));
            }
        }

        /// <summary>
        /// Resets the mode to translation, picks the module-specific help topic, activates the
        /// page, loads the current selection, and labels the coordinate and angle boxes with the
        /// model's length or angle unit.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitializePage()
        {
            if (this.selectionController != null)
            {
                if (this.drawController != null)
                {
                    // Going through -1 guarantees a real change of selected index, so
                    // ModeComboBox_SelectionChanged runs and resets every input even when
                    // translation was already selected.
                    this.ModeComboBox.SelectedIndex = -1;
                    this.ModeComboBox.SelectedIndex = 0;
                    // The conception module and the other modules use separate help topic sets.
                    if (this.drawController.currentModule == ObdanixModule.CONCEPTION)
                    {
                        this.application.SetHelpTopic(HelpTopic.CP_CopyPage_1);
                    }
                    else
                    {
                        this.application.SetHelpTopic(HelpTopic.ISO_CopyPage_1);
                    }

                    // Must be set before SelectionChanged, which ignores calls while the page is
                    // inactive.
                    this.isActive = true;
                    this.SelectionChanged();
                    this.YCTextBox.ToolTip = this.selectionController.model.Units.GetUnitLabel(UNIT.Length);
                    this.ZCTextBox.ToolTip = this.selectionController.model.Units.GetUnitLabel(UNIT.Length);
                    this.XPTextBox.ToolTip = this.selectionController.model.Units.GetUnitLabel(UNIT.Length);
                    this.YPTextBox.ToolTip = this.selectionController.model.Units.GetUnitLabel(UNIT.Length);
                    this.ZPTextBox.ToolTip = this.selectionController.model.Units.GetUnitLabel(UNIT.Length);
                    this.XCTextBox.ToolTip = this.selectionController.model.Units.GetUnitLabel(UNIT.Length);
                    this.AngleTextBox.ToolTip = this.selectionController.model.Units.GetUnitLabel(UNIT.Angle);
                    this.DXTextBox.ToolTip = this.selectionController.model.Units.GetUnitLabel(UNIT.Length);
                    this.DYTextBox.ToolTip = this.selectionController.model.Units.GetUnitLabel(UNIT.Length);
                    this.DZTextBox.ToolTip = this.selectionController.model.Units.GetUnitLabel(UNIT.Length);
                    // Keeps the unit tooltip visible even when a box is disabled.
                    this.AngleTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                    this.DXTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                    this.DYTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                    this.DZTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                    this.ZCTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                    this.ZPTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                    this.YPTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                    this.XPTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                    this.YCTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                    this.XCTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
                }
            }
        }

        /// <summary>
        /// Deactivates the page so later selection or draw callbacks are ignored, and drops the
        /// preview so nothing is left on screen.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FinalizePage()
        {
            this.isActive = false;
            this.previewEntities.Clear();
        }

        /// <summary>
        /// Refreshes the elements to copy and the model snapshot, then switches between the input
        /// panel and the empty-selection message and recomputes the preview.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SelectionChanged()
        {
            if (this.selectionController != null)
            {
                if (this.isActive)
                {
                    // Non-Element items in the selection are skipped, so a selection with no
                    // elements behaves like an empty one.
                    this.elementsToCopy.Clear();
                    foreach (object selectedItem in this.selectionController.selectedList)
                    {
                        Element element = selectedItem as Element;
                        if (element != null)
                        {
                            this.elementsToCopy.Add(element);
                        }
                    }

                    this.previewEntities.Clear();
                    // The snapshot is taken here, not on each preview, so overlap checks compare
                    // against the model as it stood at the last selection change.
                    this.modelEntities = this.GetModelEntities();
                    // With elements, the message frame is collapsed to zero height and the inputs
                    // shown; with none, the inputs are hidden and the translated hint shown in a
                    // 40-unit-high frame.
                    if (this.elementsToCopy.Count > 0)
                    {
                        this.MessageFrame.Height = 0D;
                        this.CopyPanel.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        if (this.application != null)
                        {
                            this.messagePage.Message.Text = this.application.GetTranslated(ParamsDatabaseConfig.HiddenString(804));
                        }

                        this.MessageFrame.Height = 40D;
                        this.CopyPanel.Visibility = System.Windows.Visibility.Hidden;
                    }

                    // Called even with an empty list so the old preview is cleared and the scene
                    // redrawn.
                    this.UpdatePreview(null, null);
                }
            }
        }

        /// <summary>
        /// Paints the preview entities as overlay while the page is active; the colour given to a
        /// preview line in UpdatePreview decides how it is drawn here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawOverlay(object aScene)
        {
            if (this.drawController != null)
            {
                if (this.isActive)
                {
                    if (this.previewEntities.Count > 0)
                    {
                        foreach (Entity entity in this.previewEntities)
                        {
                            // Red lines are the rotation axis and get a double arrow drawn from
                            // end point back to start point; blue lines are the two mirror-plane
                            // guides; all other lines are copies drawn in cyan.
                            Line line = entity as Line;
                            if (line != null)
                            {
                                if (line.Color == System.Drawing.Color.Red)
                                {
                                    this.drawController.DrawDoubleArrowOverlay(line.EndPoint.X, line.EndPoint.Y, line.EndPoint.Z, line.StartPoint.X, line.StartPoint.Y, line.StartPoint.Z, System.Drawing.Color.Red, 2, 0.1);
                                }
                                else if (line.Color == System.Drawing.Color.Blue)
                                {
                                    // Blue lines are the two short strokes that mark the mirror
                                    // plane in UpdatePreview, drawn as plain lines.
                                    this.drawController.DrawMonoColorLineOverlay(line.StartPoint.X, line.StartPoint.Y, line.StartPoint.Z, line.EndPoint.X, line.EndPoint.Y, line.EndPoint.Z, System.Drawing.Color.Red, 2);
                                }
                                else
                                {
                                    this.drawController.DrawMonoColorLineOverlay(line.StartPoint.X, line.StartPoint.Y, line.StartPoint.Z, line.EndPoint.X, line.EndPoint.Y, line.EndPoint.Z, System.Drawing.Color.Cyan, 2);
                                }
                            }
                            else
                            {
                                // Arcs are approximated by straight segments because the overlay
                                // call only draws line pairs.
                                Arc arc = entity as Arc;
                                if (arc != null)
                                {
                                    // Sampling at one eighth of the arc length splits the arc into
                                    // about eight pieces whatever its radius.
                                    Point3D[] arcPoints = arc.GetPointsByLength(arc.Length() / 8);
                                    List<Point3D> segmentPoints = new List<Point3D>();
                                    // DrawLinesOverlay takes start/end pairs, so each interior
                                    // point is added twice: points p0..p8 become p0,p1, p1,p2,
                                    // ..., p7,p8, eight segments.
                                    segmentPoints.Add(arcPoints[0]);
                                    for (int index = 1; index < arcPoints.Count() - 1; index++)
                                    {
                                        segmentPoints.Add(arcPoints[index]);
                                        segmentPoints.Add(arcPoints[index]);
                                    }

                                    // The last sampled point closes the final pair.
                                    segmentPoints.Add(arcPoints[arcPoints.Count() - 1]);
                                    this.drawController.DrawLinesOverlay(segmentPoints, System.Drawing.Color.Cyan, 2);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On a mode change, every input box is reset to its fixed default, only the panel for the
        /// chosen mode is shown, and the preview is rebuilt.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ModeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Both repetition boxes get one default and all coordinate, offset and angle boxes
            // another, so switching modes never carries values from the previous mode.
            this.DXTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
            this.DYTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
            this.DZTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
            this.TRepetTextBox.Text = ParamsDatabaseConfig.HiddenString(312);
            this.XCTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
            this.YCTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
            this.ZCTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
            this.AngleTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
            this.RRepetTextBox.Text = ParamsDatabaseConfig.HiddenString(312);
            this.XPTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
            this.YPTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
            this.ZPTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
            // An index of -1, as set briefly by InitializePage, collapses all three panels.
            this.TranslationPanel.Visibility = this.ModeComboBox.SelectedIndex == 0 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            this.RotationPanel.Visibility = this.ModeComboBox.SelectedIndex == 1 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            this.MirrorPanel.Visibility = this.ModeComboBox.SelectedIndex == 2 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            this.UpdatePreview(null, null);
        }

        /// <summary>
        /// Validates the inputs for the current mode, builds a CopyCommand with mode-specific
        /// parameters, hands it to the command controller, and then clears the selection and
        /// notifies plugins.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            // A preview that lands on existing geometry blocks the copy entirely; the flag comes
            // from the last UpdatePreview run.
            if (this.overlapsExisting)
            {
                MessageBox.Show(this.application.GetTranslated(ParamsDatabaseConfig.HiddenString(820)));
                return;
            }

            // Parameter order depends on the mode: translation [dx, dy, dz], rotation [cx, cy, cz,
            // axis index, angle], mirror [nx, ny, nz, offset].
            List<double> copyParameters = new List<double>();
            int repetitions = 1;
            // Any other index, such as -1, matches no case, so nothing is copied.
            switch (this.ModeComboBox.SelectedIndex)
            {
                case 0:
                    {
                        // A failed parse leaves 0, so empty or non-numeric text counts as zero; a
                        // bad repetition count becomes 0 and is rejected below.
                        double.TryParse(this.DXTextBox.Text, out double deltaX);
                        double.TryParse(this.DYTextBox.Text, out double deltaY);
                        double.TryParse(this.DZTextBox.Text, out double deltaZ);
                        int.TryParse(this.TRepetTextBox.Text, out repetitions);
                        // A zero offset would place every copy on the original, and a count below
                        // one gives nothing to copy; either case shows a message and adds no
                        // command.
                        if ((deltaX == 0 && deltaY == 0 && deltaZ == 0) || repetitions <= 0)
                        {
                            MessageBox.Show(this.application.GetTranslated(ParamsDatabaseConfig.HiddenString(788)));
                            break;
                        }

                        copyParameters.Add(deltaX);
                        copyParameters.Add(deltaY);
                        copyParameters.Add(deltaZ);
                        // Repetitions are counted from the original: with dx 100 and 3 repetitions
                        // the preview puts copies at 100, 200 and 300.
                        CopyCommand translationCommand = new CopyCommand(this.selectionController.model, this.elementsToCopy, CopyMode.Translation, copyParameters, repetitions);
                        this.commandController.AddCommand(translationCommand);
                        // Clearing the selection after queuing the command means a second click
                        // does not copy the same elements again by accident.
                        this.selectionController.UnselectList();
                        this.selectionController.NotifyAllPluginsFromSelectionChanged();
                    }

                    break;
                case 1:
                    {
                        // The rotation centre is read the same way as the offsets; failed parses
                        // give 0.
                        double.TryParse(this.XCTextBox.Text, out double centerX);
                        double.TryParse(this.YCTextBox.Text, out double centerY);
                        double.TryParse(this.ZCTextBox.Text, out double centerZ);
                        double.TryParse(this.AngleTextBox.Text, out double angle);
                        int.TryParse(this.RRepetTextBox.Text, out repetitions);
                        // Only the angle and count are checked; any centre, including the origin,
                        // is accepted.
                        if (angle == 0 || repetitions <= 0)
                        {
                            MessageBox.Show(this.application.GetTranslated(ParamsDatabaseConfig.HiddenString(788)));
                            break;
                        }

                        copyParameters.Add(centerX);
                        copyParameters.Add(centerY);
                        copyParameters.Add(centerZ);
                        // The axis is passed as its combo index (0 X, 1 Y, 2 Z) stored as a
                        // double, not as a vector.
                        copyParameters.Add(this.AxisComboBox.SelectedIndex);
                        copyParameters.Add(angle);
                        CopyCommand rotationCommand = new CopyCommand(this.selectionController.model, this.elementsToCopy, CopyMode.Rotation, copyParameters, repetitions);
                        this.commandController.AddCommand(rotationCommand);
                        this.selectionController.UnselectList();
                        this.selectionController.NotifyAllPluginsFromSelectionChanged();
                    }

                    break;
                case 2:
                    {
                        // Mirroring has no validation and always makes exactly one copy; the
                        // repetition argument is fixed at 1.
                        double.TryParse(this.XPTextBox.Text, out double planeX);
                        double.TryParse(this.YPTextBox.Text, out double planeY);
                        double.TryParse(this.ZPTextBox.Text, out double planeZ);
                        // The normal is a unit axis vector chosen by the combo: index 0 gives
                        // (1,0,0), 1 gives (0,1,0), 2 gives (0,0,1).
                        double normalX = this.NormalComboBox.SelectedIndex == 0 ? 1 : 0;
                        double normalY = this.NormalComboBox.SelectedIndex == 1 ? 1 : 0;
                        double normalZ = this.NormalComboBox.SelectedIndex == 2 ? 1 : 0;
                        // The offset is the negated coordinate along the chosen axis, so normal
                        // (1,0,0) with point X 5 gives (1,0,0,-5), the plane x - 5 = 0 in the n·p
                        // + d = 0 form.
                        double planeOffset;
                        if (this.NormalComboBox.SelectedIndex == 0)
                        {
                            planeOffset = -planeX;
                        }
                        else if (this.NormalComboBox.SelectedIndex == 1)
                        {
                            planeOffset = -planeY;
                        }
                        else
                        {
                            planeOffset = -planeZ;
                        }

                        copyParameters.Add(normalX);
                        copyParameters.Add(normalY);
                        copyParameters.Add(normalZ);
                        copyParameters.Add(planeOffset);
                        CopyCommand mirrorCommand = new CopyCommand(this.selectionController.model, this.elementsToCopy, CopyMode.Mirror, copyParameters, 1);
                        this.commandController.AddCommand(mirrorCommand);
                        this.selectionController.UnselectList();
                        this.selectionController.NotifyAllPluginsFromSelectionChanged();
                    }

                    break;
            }
        }

        /// <summary>
        /// Rebuilds the preview entities for the current mode and inputs, sets overlapsExisting if
        /// any copy matches model geometry, updates the help topic and paste button, then
        /// invalidates the scene. Its signature lets it act as a routed event handler; this page
        /// also calls it directly with nulls.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdatePreview(object sender, RoutedEventArgs e)
        {
            double resultX = 0, resultY = 0, resultZ = 0;
            int repetitions;
            // Everything is recomputed from scratch, so the flag only ever reflects the current
            // inputs.
            this.previewEntities.Clear();
            this.overlapsExisting = false;
            repetitions = 1;
            // Hidden by default and shown again only for rotation and mirror, the two modes with a
            // point that can be pasted.
            this.PasteButton.Visibility = System.Windows.Visibility.Hidden;
            switch (this.ModeComboBox.SelectedIndex)
            {
                case 0:
                    {
                        // Each mode sets its own help topic, so the help follows the panel the
                        // user is working in.
                        if (this.drawController.currentModule == ObdanixModule.CONCEPTION)
                        {
                            this.application.SetHelpTopic(HelpTopic.CP_CopyPage_1);
                        }
                        else
                        {
                            this.application.SetHelpTopic(HelpTopic.ISO_CopyPage_1);
                        }

                        double.TryParse(this.DXTextBox.Text, out double deltaX);
                        double.TryParse(this.DYTextBox.Text, out double deltaY);
                        double.TryParse(this.DZTextBox.Text, out double deltaZ);
                        int.TryParse(this.TRepetTextBox.Text, out repetitions);
                        // Same validity rule as the copy button, so no preview is drawn for input
                        // that copying would reject.
                        if ((deltaX != 0 || deltaY != 0 || deltaZ != 0) && repetitions > 0)
                        {
                            // Index runs 1..repetitions so the n-th copy is shifted by n times the
                            // offset and the original itself is never previewed.
                            for (int index = 1; index < repetitions + 1; index++)
                            {
                                foreach (Element element in this.elementsToCopy)
                                {
                                    // Bends are previewed as arcs through the bend centre from
                                    // ModelHelper; other elements become straight lines from Node1
                                    // to Node2.
                                    Bend bend = element as Bend;
                                    if (bend != null)
                                    {
                                        System.Windows.Media.Media3D.Point3D bendCenter = Obdanix.MetaPiping.Core.ModelHelper.CalculateBendCenter(bend);
                                        // The centre is shifted by the same offset as both end
                                        // nodes, so the arc keeps its shape and radius.
                                        Point3D arcCenter = new Point3D(bendCenter.X + (index * deltaX), bendCenter.Y + (index * deltaY), bendCenter.Z + (index * deltaZ));
                                        Point3D arcStart = new Point3D(element.Node1.Coor.X + (index * deltaX), element.Node1.Coor.Y + (index * deltaY), element.Node1.Coor.Z + (index * deltaZ));
                                        Point3D arcEnd = new Point3D(element.Node2.Coor.X + (index * deltaX), element.Node2.Coor.Y + (index * deltaY), element.Node2.Coor.Z + (index * deltaZ));
                                        Arc arc = new Arc(arcCenter, arcStart, arcEnd);
                                        this.previewEntities.Add(arc);
                                        // The flag check first skips further searches once one
                                        // overlap has been found.
                                        if (!this.overlapsExisting && this.IsExistingEntity(arc))
                                        {
                                            this.overlapsExisting = true;
                                        }
                                    }
                                    else
                                    {
                                        Line line = new Line(new Point3D(element.Node1.Coor.X + (index * deltaX), element.Node1.Coor.Y + (index * deltaY), element.Node1.Coor.Z + (index * deltaZ)), new Point3D(element.Node2.Coor.X + (index * deltaX), element.Node2.Coor.Y + (index * deltaY), element.Node2.Coor.Z + (index * deltaZ)));
                                        this.previewEntities.Add(line);
                                        if (!this.overlapsExisting && this.IsExistingEntity(line))
                                        {
                                            this.overlapsExisting = true;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    break;
                case 1:
                    {
                        // Rotation offers paste, which fills the centre boxes with the draw
                        // controller's copy point.
                        this.PasteButton.Visibility = System.Windows.Visibility.Visible;
                        if (this.drawController.currentModule == ObdanixModule.CONCEPTION)
                        {
                            this.application.SetHelpTopic(HelpTopic.CP_CopyPage_2);
                        }
                        else
                        {
                            this.application.SetHelpTopic(HelpTopic.ISO_CopyPage_2);
                        }

                        double.TryParse(this.XCTextBox.Text, out double centerX);
                        double.TryParse(this.YCTextBox.Text, out double centerY);
                        double.TryParse(this.ZCTextBox.Text, out double centerZ);
                        double.TryParse(this.AngleTextBox.Text, out double angle);
                        int.TryParse(this.RRepetTextBox.Text, out repetitions);
                        // The axis combo becomes a unit axis vector: index 0 gives (1,0,0), 1
                        // gives (0,1,0), 2 gives (0,0,1).
                        double axisX = this.AxisComboBox.SelectedIndex == 0 ? 1 : 0;
                        double axisY = this.AxisComboBox.SelectedIndex == 1 ? 1 : 0;
                        double axisZ = this.AxisComboBox.SelectedIndex == 2 ? 1 : 0;
                        // Unlike translation, this also checks the element count, so no axis line
                        // is drawn when nothing is selected.
                        if (angle != 0 && this.elementsToCopy.Count > 0 && repetitions > 0)
                        {
                            // A one-unit red line from the centre along the axis; DrawOverlay
                            // turns red lines into a double arrow.
                            Line axisLine = new Line(new Point3D(centerX, centerY, centerZ), new Point3D(centerX + axisX, centerY + axisY, centerZ + axisZ));
                            axisLine.Color = System.Drawing.Color.Red;
                            this.previewEntities.Add(axisLine);
                            // The n-th copy is turned by n times the angle: with 90 degrees and 3
                            // repetitions, by 90, 180 and 270.
                            for (int index = 1; index < repetitions + 1; index++)
                            {
                                foreach (Element element in this.elementsToCopy)
                                {
                                    Bend bend = element as Bend;
                                    if (bend != null)
                                    {
                                        System.Windows.Media.Media3D.Point3D bendCenter = Obdanix.MetaPiping.Core.ModelHelper.CalculateBendCenter(bend);
                                        // The bend centre and both end nodes are each rotated
                                        // about the same axis, so the arc is rebuilt from three
                                        // rotated points.
                                        Obdanix.Helper.Geometry.RotateAroundAxis(bendCenter.X, bendCenter.Y, bendCenter.Z, centerX, centerY, centerZ, axisX, axisY, axisZ, index * angle, out resultX, out resultY, out resultZ);
                                        Point3D arcCenter = new Point3D(resultX, resultY, resultZ);
                                        Obdanix.Helper.Geometry.RotateAroundAxis(element.Node1.Coor.X, element.Node1.Coor.Y, element.Node1.Coor.Z, centerX, centerY, centerZ, axisX, axisY, axisZ, index * angle, out resultX, out resultY, out resultZ);
                                        Point3D arcStart = new Point3D(resultX, resultY, resultZ);
                                        Obdanix.Helper.Geometry.RotateAroundAxis(element.Node2.Coor.X, element.Node2.Coor.Y, element.Node2.Coor.Z, centerX, centerY, centerZ, axisX, axisY, axisZ, index * angle, out resultX, out resultY, out resultZ);
                                        Point3D arcEnd = new Point3D(resultX, resultY, resultZ);
                                        Arc arc = new Arc(arcCenter, arcStart, arcEnd);
                                        this.previewEntities.Add(arc);
                                        if (!this.overlapsExisting && this.IsExistingEntity(arc))
                                        {
                                            this.overlapsExisting = true;
                                        }
                                    }
                                    else
                                    {
                                        Obdanix.Helper.Geometry.RotateAroundAxis(element.Node1.Coor.X, element.Node1.Coor.Y, element.Node1.Coor.Z, centerX, centerY, centerZ, axisX, axisY, axisZ, index * angle, out resultX, out resultY, out resultZ);
                                        Point3D lineStart = new Point3D(resultX, resultY, resultZ);
                                        Obdanix.Helper.Geometry.RotateAroundAxis(element.Node2.Coor.X, element.Node2.Coor.Y, element.Node2.Coor.Z, centerX, centerY, centerZ, axisX, axisY, axisZ, index * angle, out resultX, out resultY, out resultZ);
                                        Point3D lineEnd = new Point3D(resultX, resultY, resultZ);
                                        Line line = new Line(lineStart, lineEnd);
                                        this.previewEntities.Add(line);
                                        if (!this.overlapsExisting && this.IsExistingEntity(line))
                                        {
                                            this.overlapsExisting = true;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    break;
                // Mirror mode makes a single reflected copy and draws two blue strokes marking the
                // plane through the picked point.
                case 2:
                    {
                        this.PasteButton.Visibility = System.Windows.Visibility.Visible;
                        if (this.drawController.currentModule == ObdanixModule.CONCEPTION)
                        {
                            this.application.SetHelpTopic(HelpTopic.CP_CopyPage_3);
                        }
                        else
                        {
                            this.application.SetHelpTopic(HelpTopic.ISO_CopyPage_3);
                        }

                        // No angle or count to check here; the preview only needs at least one
                        // element.
                        if (this.elementsToCopy.Count > 0)
                        {
                            double.TryParse(this.XPTextBox.Text, out double planeX);
                            double.TryParse(this.YPTextBox.Text, out double planeY);
                            double.TryParse(this.ZPTextBox.Text, out double planeZ);
                            double normalX = this.NormalComboBox.SelectedIndex == 0 ? 1 : 0;
                            double normalY = this.NormalComboBox.SelectedIndex == 1 ? 1 : 0;
                            double normalZ = this.NormalComboBox.SelectedIndex == 2 ? 1 : 0;
                            // Same plane encoding as CopyButton_Click, so the preview and the
                            // committed copy reflect in the same plane.
                            double planeOffset;
                            if (this.NormalComboBox.SelectedIndex == 0)
                            {
                                planeOffset = -planeX;
                            }
                            else if (this.NormalComboBox.SelectedIndex == 1)
                            {
                                planeOffset = -planeY;
                            }
                            else
                            {
                                planeOffset = -planeZ;
                            }

                            // The model's vertical axis is the start for two in-plane directions
                            // used to draw the plane marker.
                            Vector3D upAxis = this.selectionController.model.ZVertical ? Vector3D.AxisZ : Vector3D.AxisY;
                            Vector3D normal = new Vector3D(normalX, normalY, normalZ);
                            // The cross product of the vertical axis with the normal lies in the
                            // mirror plane and has length 1 when the two are perpendicular unit
                            // axes.
                            Vector3D firstDirection = Vector3D.Cross(upAxis, normal);
                            // When the normal equals the vertical axis the cross product is zero;
                            // crossing the vertical axis with X instead gives an in-plane
                            // direction. With Z vertical and normal Z, Z × X = (0,1,0).
                            if (firstDirection.Length < 1E-06)
                            {
                                firstDirection = Vector3D.Cross(upAxis, Vector3D.AxisX);
                            }

                            // Crossing normal with the first direction gives the second in-plane
                            // direction; in the example above (0,0,1) × (0,1,0) = (-1,0,0).
                            Vector3D secondDirection = Vector3D.Cross(normal, firstDirection);
                            // Each stroke runs half a unit either side of the plane point, so the
                            // two blue strokes form a one-unit cross lying in the plane.
                            Line firstLine = new Line(new Point3D(planeX + (0.5 * firstDirection.X), planeY + (0.5 * firstDirection.Y), planeZ + (0.5 * firstDirection.Z)), new Point3D(planeX - (0.5 * firstDirection.X), planeY - (0.5 * firstDirection.Y), planeZ - (0.5 * firstDirection.Z)));
                            firstLine.Color = System.Drawing.Color.Blue;
                            this.previewEntities.Add(firstLine);
                            Line secondLine = new Line(new Point3D(planeX + (0.5 * secondDirection.X), planeY + (0.5 * secondDirection.Y), planeZ + (0.5 * secondDirection.Z)), new Point3D(planeX - (0.5 * secondDirection.X), planeY - (0.5 * secondDirection.Y), planeZ - (0.5 * secondDirection.Z)));
                            secondLine.Color = System.Drawing.Color.Blue;
                            this.previewEntities.Add(secondLine);
                            // Each element is reflected once; bend arcs are rebuilt from the
                            // reflected centre and end nodes.
                            foreach (Element element in this.elementsToCopy)
                            {
                                Bend bend = element as Bend;
                                if (bend != null)
                                {
                                    System.Windows.Media.Media3D.Point3D bendCenter = Obdanix.MetaPiping.Core.ModelHelper.CalculateBendCenter(bend);
                                    Obdanix.Helper.Geometry.Mirror(bendCenter.X, bendCenter.Y, bendCenter.Z, normalX, normalY, normalZ, planeOffset, out resultX, out resultY, out resultZ);
                                    Point3D arcCenter = new Point3D(resultX, resultY, resultZ);
                                    Obdanix.Helper.Geometry.Mirror(element.Node1.Coor.X, element.Node1.Coor.Y, element.Node1.Coor.Z, normalX, normalY, normalZ, planeOffset, out resultX, out resultY, out resultZ);
                                    Point3D arcStart = new Point3D(resultX, resultY, resultZ);
                                    Obdanix.Helper.Geometry.Mirror(element.Node2.Coor.X, element.Node2.Coor.Y, element.Node2.Coor.Z, normalX, normalY, normalZ, planeOffset, out resultX, out resultY, out resultZ);
                                    Point3D arcEnd = new Point3D(resultX, resultY, resultZ);
                                    Arc arc = new Arc(arcCenter, arcStart, arcEnd);
                                    this.previewEntities.Add(arc);
                                    if (!this.overlapsExisting && this.IsExistingEntity(arc))
                                    {
                                        this.overlapsExisting = true;
                                    }
                                }
                                else
                                {
                                    Obdanix.Helper.Geometry.Mirror(element.Node1.Coor.X, element.Node1.Coor.Y, element.Node1.Coor.Z, normalX, normalY, normalZ, planeOffset, out resultX, out resultY, out resultZ);
                                    Point3D lineStart = new Point3D(resultX, resultY, resultZ);
                                    Obdanix.Helper.Geometry.Mirror(element.Node2.Coor.X, element.Node2.Coor.Y, element.Node2.Coor.Z, normalX, normalY, normalZ, planeOffset, out resultX, out resultY, out resultZ);
                                    Point3D lineEnd = new Point3D(resultX, resultY, resultZ);
                                    Line line = new Line(lineStart, lineEnd);
                                    this.previewEntities.Add(line);
                                    if (!this.overlapsExisting && this.IsExistingEntity(line))
                                    {
                                        this.overlapsExisting = true;
                                    }
                                }
                            }
                        }
                    }

                    break;
            }

            // Invalidation makes the scene redraw, which is when DrawOverlay paints the new
            // preview.
            if (this.drawController != null)
            {
                this.drawController.InvalidateScene(false);
            }
        }

        /// <summary>
        /// Converts every model element into the same line/arc form used for previews so
        /// IsExistingEntity can compare like with like; a null model gives an empty list.
        /// </summary>
        private List<Entity> GetModelEntities()
        {
            List<Entity> entities = new List<Entity>();
            // Only the model is null-checked here; the selection controller itself is assumed to
            // be set.
            if (this.selectionController.model != null)
            {
                // Bends become arcs through their computed centre and end nodes, every other
                // element a line from Node1 to Node2, matching UpdatePreview's construction.
                foreach (Element element in this.selectionController.model.Elements)
                {
                    Bend bend = element as Bend;
                    if (bend != null)
                    {
                        System.Windows.Media.Media3D.Point3D bendCenter = Obdanix.MetaPiping.Core.ModelHelper.CalculateBendCenter(bend);
                        Point3D arcCenter = new Point3D(bendCenter.X, bendCenter.Y, bendCenter.Z);
                        Point3D arcStart = new Point3D(((Element)bend).Node1.Coor.X, ((Element)bend).Node1.Coor.Y, ((Element)bend).Node1.Coor.Z);
                        Point3D arcEnd = new Point3D(((Element)bend).Node2.Coor.X, ((Element)bend).Node2.Coor.Y, ((Element)bend).Node2.Coor.Z);
                        devDept.Eyeshot.Entities.Arc arc = new devDept.Eyeshot.Entities.Arc(arcCenter, arcStart, arcEnd);
                        entities.Add(arc);
                    }
                    else
                    {
                        Point3D lineStart = new Point3D(element.Node1.Coor.X, element.Node1.Coor.Y, element.Node1.Coor.Z);
                        Point3D lineEnd = new Point3D(element.Node2.Coor.X, element.Node2.Coor.Y, element.Node2.Coor.Z);
                        Line line = new Line(lineStart, lineEnd);
                        entities.Add(line);
                    }
                }
            }

            return entities;
        }

        /// <summary>
        /// Returns true when the given preview arc or line matches a model entity of the same kind
        /// within 0.001 model units at each compared point; any other entity type returns false.
        /// </summary>
        private bool IsExistingEntity(Entity entity)
        {
            Arc arc = entity as Arc;
            if (arc != null)
            {
                foreach (Entity existing in this.modelEntities)
                {
                    Arc existingArc = existing as Arc;
                    if (existingArc != null)
                    {
                        // Arcs match only when centre, start and end all lie within 0.001 of the
                        // corresponding points of one model arc.
                        if (arc.Center.DistanceTo(existingArc.Center) <= 0.001)
                        {
                            if (arc.StartPoint.DistanceTo(existingArc.StartPoint) <= 0.001)
                            {
                                if (arc.EndPoint.DistanceTo(existingArc.EndPoint) <= 0.001)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                Line line = entity as Line;
                if (line != null)
                {
                    foreach (Entity existing in this.modelEntities)
                    {
                        Line existingLine = existing as Line;
                        if (existingLine != null)
                        {
                            // Lines are compared start to start and end to end, so a line with its
                            // ends swapped does not count as a match.
                            if (line.StartPoint.DistanceTo(existingLine.StartPoint) <= 0.001)
                            {
                                if (line.EndPoint.DistanceTo(existingLine.EndPoint) <= 0.001)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            // Reached when nothing matched or the entity is neither an arc nor a line.
            return false;
        }

        /// <summary>
        /// Copies the draw controller's picked point into the centre boxes in rotation mode or the
        /// plane-point boxes in mirror mode; in translation mode it does nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PasteButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.drawController != null)
            {
                int mode = this.ModeComboBox.SelectedIndex;
                if (mode == 1)
                {
                    // Values are written with the current culture, the same one double.TryParse
                    // uses when the boxes are read back.
                    this.XCTextBox.Text = this.drawController.copyPoint.X.ToString();
                    this.YCTextBox.Text = this.drawController.copyPoint.Y.ToString();
                    this.ZCTextBox.Text = this.drawController.copyPoint.Z.ToString();
                }
                else if (mode == 2)
                {
                    this.XPTextBox.Text = this.drawController.copyPoint.X.ToString();
                    this.YPTextBox.Text = this.drawController.copyPoint.Y.ToString();
                    this.ZPTextBox.Text = this.drawController.copyPoint.Z.ToString();
                }
            }
        }
    }
}
