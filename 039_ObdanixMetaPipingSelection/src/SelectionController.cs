/*
 * Turns input in the 3D view into a shared pick list, selectedList, and keeps the highlighted
 * entities of the Design in step with it. A left press records the press point and picks by
 * comparing projected screen positions against a pixel radius scaled by ScreenScale. In node modes
 * it picks a node at once; in element, beam and restraint modes it remembers a candidate that the
 * matching MouseUp commits. In node modes MouseUp turns press and release into a box that
 * SelectionChanged later uses to filter nodes, and holding Shift fills the gap between selected
 * end points with a depth-first walk over unselected elements. Each change ends in a broadcast to
 * observer plugins. Setup needs SetApplication before SetDrawController, and both SetMainScene and
 * SetDrawController before SetSelectionType picks an element, beam or restraint mode.
 */
using Obdanix.Engine3D;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Selection.Properties;
using Obdanix.SDK;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls.Ribbon;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Obdanix.MetaPiping.Selection
{
    /// <summary>
    /// Keeps the pick list for the 3D view. It turns mouse, key and box-selection events into
    /// entries in selectedList: nodes, elements, beams or restraints, depending on the current
    /// SelectionType. It then tells the plugins that implement IObdanixSelectionObserver about the
    /// change.
    /// </summary>
    public class SelectionController
    {
        /// <summary>
        /// Cast to IObdanixPluginRegistry whenever plugins are notified, so every notifying path
        /// needs SetApplication to have run with an object that implements that interface.
        /// </summary>
        private IObdanixApplication m_Application;
        private Design m_Design;
        private SelectionType m_SelectionType;
        /// <summary>
        /// Nodes at which a path fill starts and stops. CollectEndNodes fills it in element and
        /// beam modes and SelectionChanged fills it in point mode; FindPath then reads it to know
        /// where a walk may end, so it must be filled before any fill method runs.
        /// </summary>
        private List<Node> m_EndNodes;
        private SelectionCursor m_SelectionCursor;
        private DrawController m_DrawController;
        /// <summary>
        /// Created in SetApplication and reused for every click of the ribbon button, so its text
        /// box is cleared before each showing.
        /// </summary>
        private SelectionWindow m_SelectionWindow;
        /// <summary>
        /// Screen position of the bottom-left corner of the clicked ribbon button, in physical
        /// pixels as returned by PointToScreen.
        /// </summary>
        private System.Windows.Point m_WindowLocation;
        /// <summary>
        /// When true, a node pick that misses the main model also searches the linked models in
        /// order, and the first linked model with a hit wins.
        /// </summary>
        private bool m_LinkVisibility;

        /// <summary>
        /// The main model. Picking searches it, F11 reads its calculation code, and the Tee check
        /// in FindNodeAt looks up this model's Tees even when a linked model is being searched.
        /// </summary>
        public Model model;
        /// <summary>
        /// Mixed list of nodes, elements, restraints and beam-mode items. The Add, Remove and
        /// Unselect methods keep the Selected flag of each mapped 3D entity in step with it, and
        /// several checks look only at its first item, so its order matters.
        /// </summary>
        public List<object> selectedList;
        /// <summary>
        /// Used as a box, not as a normal Rect. MouseDown stores the press point in X and Y.
        /// MouseUp puts the lower-left corner in X and Y and the right and top edges in Width and
        /// Height. SelectionChanged resets X and Y to zero, and MouseUp reads a zero X or Y as no
        /// recorded press.
        /// </summary>
        public System.Windows.Rect selectedRect;
        public MouseButton mouseButton;
        public MouseButtonState mouseButtonState;
        public bool FollowCurrentSelectionType;
        /// <summary>
        /// Multiplies every pick radius. The default of 1 gives a 40-pixel node radius, and a value
        /// of 1.5 gives 60 pixels.
        /// </summary>
        public float ScreenScale;
        /// <summary>
        /// Assigned from outside. UpdateCursor copies the one that matches the selection type into
        /// the Design's user cursor slot.
        /// </summary>
        public Cursor pointCursor, elementCursor, beamCursor, restraintCursor, teeCursor;
        /// <summary>
        /// Action mode saved when Alt switches the Design to box selection, and restored by KeyUp
        /// when Alt is released.
        /// </summary>
        public actionType currentActionType;
        /// <summary>
        /// Gates the mouse-based picking of elements, beams and restraints. When false, MouseDown
        /// and MouseUp leave those modes to the Design's own selection handling.
        /// </summary>
        public bool customElementSelection;

        /// <summary>
        /// Set by MouseDown and added to the selection only by the following MouseUp, so a click
        /// must both start and end in the same mode.
        /// </summary>
        private Element m_PickedElement;
        private Restraint m_PickedRestraint;

        public SelectionController()
        {
            selectedList = new List<object>();
            m_EndNodes = new List<Node>();
            ScreenScale = 1f;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetApplication(IObdanixApplication application)
        {
            // SetDrawController forwards to the window created below, so this method has to run
            // first.
            m_Application = application;
            // The select-by-ID dialog belongs to the application's main window.
            m_SelectionWindow = new SelectionWindow(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetMainScene(object aScene)
        {
            // Throws InvalidCastException unless the scene is an Eyeshot Design.
            m_Design = (Design)aScene;
            // Colour of static selection. SetSelectionType later sets the dynamic and halo
            // colours.
            m_Design.Selection.Color = Color.Fuchsia;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Design GetMainScene()
        {
            return m_Design;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetModel(Model aModel)
        {
            model = aModel;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RibbonButton AddSelectionRibbonButton(RibbonGroup aRibbonGroup, ObdanixModule aModule)
        {
            // Looks up an existing button by its label so that repeated calls, for example one per
            // module, add only one button. A reused button keeps the Tag of the call that created
            // it.
            string label = Resources.SelectionControllerLabel;
            RibbonButton button = aRibbonGroup.Items.OfType<RibbonButton>().FirstOrDefault(b => b.Label == label);
            if (button == null)
            {
                // BeginInit and EndInit bracket the setting of UriSource, which a BitmapImage
                // needs before it loads the pack resource.
                BitmapImage largeImageSource = new BitmapImage();
                largeImageSource.BeginInit();
                largeImageSource.UriSource = new Uri("pack://application:,,,/Images/SelectionController_Large.ico", UriKind.Absolute);
                largeImageSource.EndInit();

                button = new RibbonButton();
                button.Label = label;
                button.LargeImageSource = largeImageSource;
                button.Click += SelectionButton_Click;
                // SelectionButton_Click reads the module back from this Tag.
                button.Tag = aModule;
                aRibbonGroup.Items.Add(button);
            }
            return button;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetWindowsScaling()
        {
            // Ratio of physical pixels to WPF device-independent units on the primary screen, as a
            // percentage. With 3840 physical pixels and 2560 units the result is 150. The cast
            // truncates, so 3840 over 2561 units gives 149.
            return (int)(100 * System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / SystemParameters.PrimaryScreenWidth);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SelectionButton_Click(object aRibbonButton, RoutedEventArgs e)
        {
            int windowsScaling = GetWindowsScaling();
            // Takes the button's bottom-left corner so the window opens just below the button.
            m_WindowLocation = ((RibbonButton)aRibbonButton).PointToScreen(new System.Windows.Point(0, ((RibbonButton)aRibbonButton).Height));
            // Window.Left and Top are in device-independent units, so the physical pixels are
            // divided by the scaling. A point at 600 by 150 at 150 percent becomes Left 400 and
            // Top 100 plus 20, that is 120.
            m_SelectionWindow.Left = m_WindowLocation.X * 100 / windowsScaling;
            m_SelectionWindow.Top = m_WindowLocation.Y * 100 / windowsScaling + 20;
            // Hands the window the module stored in the button's Tag, so the dialog acts on the
            // module that owns this ribbon button.
            m_SelectionWindow.SetObdanixModule(m_Application, (ObdanixModule)((RibbonButton)aRibbonButton).Tag);
            m_SelectionWindow.tbID.Text = "";
            m_SelectionWindow.Owner = m_Application.GetMainWindow();
            m_SelectionWindow.BeforeShowing();
            // Modal: the call does not return until the dialog closes, and the owner set above
            // keeps it in front of the main window.
            m_SelectionWindow.ShowDialog();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetSelectionCursor(SelectionCursor aSelectionCursor)
        {
            m_SelectionCursor = aSelectionCursor;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetSelectionType(SelectionType aSelectionType)
        {
            // A real change of type clears the selection first, so items picked in one mode never
            // stay in another. The same type skips this and only reapplies the view settings
            // below.
            if (m_SelectionType != aSelectionType)
            {
                if (m_Design != null)
                    m_Design.ActionMode = actionType.None;
                UnselectList();
                m_SelectionType = aSelectionType;
            }
            // Without a scene the type is still stored, so a later RefreshSelectionType can apply
            // it once SetMainScene has run.
            if (m_Design == null)
            {
                return;
            }
            switch (m_SelectionType)
            {
                // Node mode always uses plain pick selection. Tee mode sets no action mode here
                // and only changes the cursor.
                case SelectionType.Point:
                    m_Design.ActionMode = actionType.SelectVisibleByPick;
                    break;
                case SelectionType.Element:
                case SelectionType.Restraint:
                case SelectionType.Beam:
                    // Reads m_DrawController, so SetDrawController must have run before these
                    // modes are applied. Superposition keeps plain picking; otherwise the dynamic
                    // variant is chosen.
                    m_Design.ActionMode = m_DrawController.checkSuperposition == SuperpositionMode.Superposition ? actionType.SelectVisibleByPick : actionType.SelectVisibleByPickDynamic;
                    switch (m_SelectionCursor)
                    {
                        case SelectionCursor.Normal:
                        case SelectionCursor.Box:
                            m_Design.ActionMode = m_DrawController.checkSuperposition == SuperpositionMode.Superposition ? actionType.SelectVisibleByPick : actionType.SelectVisibleByPickDynamic;
                            break;
                    }
                    // ColorDynamic with alpha 80 out of 255 is a faint fill, while the halo
                    // colours outline the entity.
                    m_Design.Selection.ColorDynamic = Color.FromArgb(80, Color.DodgerBlue);
                    m_Design.Selection.HaloInnerColor = Color.FromArgb(200, Color.Cyan);
                    m_Design.Selection.HaloOuterColor = Color.FromArgb(60, Color.DodgerBlue);
                    m_Design.Selection.HaloWidthPolygons = 4;
                    m_Design.Selection.HaloWidthWires = 2;
                    break;
            }
            // Runs for every type, but only Point, Element, Restraint, Tee and Beam change the
            // cursor.
            UpdateCursor();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshSelectionType()
        {
            // The stored type equals the argument, so the selection is kept and only the action
            // mode, colours and cursor are applied again, for example after a scene or
            // superposition change.
            SetSelectionType(m_SelectionType);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SelectionType GetSelectionType()
        {
            return m_SelectionType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnselectList()
        {
            // An empty list returns at once, without redrawing.
            if (selectedList.Count != 0)
            {
                foreach (var obj in selectedList)
                {
                    // Entities are cleared through the entity map before the list is emptied,
                    // since that list is the only record of which ones were highlighted. Items
                    // with no mapped entity, such as nodes, are skipped.
                    Entity entity = Find3DEntityByEntityData(obj);
                    if (entity != null)
                    {
                        entity.Selected = false;
                    }
                }
                selectedList.Clear();
                if (m_Design != null)
                {
                    m_Design.Invalidate();
                }
            }
        }

        #region Mouse Events

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MouseDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            // Recorded for every button before the switch, even those that return right away.
            mouseButton = e.ChangedButton;
            mouseButtonState = MouseButtonState.Pressed;
            switch (e.ChangedButton)
            {
                default:
                    return;
                case MouseButton.Left:
                    switch (m_SelectionType)
                    {
                        case SelectionType.Point:
                        case SelectionType.Tee:
                            {
                                // Y is flipped to count up from the bottom of the view, since the
                                // pickers compare this point with WorldToScreen results.
                                System.Drawing.Point point = RenderContextUtility.ConvertPoint(m_Design.GetMousePosition(e));
                                Point3D point3D = new Point3D(point.X, m_Design.Size.Height - point.Y, 0);
                                // Press point kept for MouseUp, which builds the box for
                                // SelectionChanged from it.
                                selectedRect.X = point3D.X;
                                selectedRect.Y = point3D.Y;
                                // Returns the first visible node within the radius, in the order
                                // of the model's nodes, not the nearest one.
                                Node node = FindNodeAt(model, point3D);
                                // Linked models are only searched while no node has been found, so
                                // the first linked model with a hit wins and later ones are not
                                // searched.
                                if (m_LinkVisibility)
                                {
                                    for (int i = 0; i < Obdanix.MetaPiping.Core.ModelHelper.linkedModels.datas.Count; i++)
                                    {
                                        if (node == null && Obdanix.MetaPiping.Core.ModelHelper.linkedModels.datas[i].model != null)
                                        {
                                            node = FindNodeAt(Obdanix.MetaPiping.Core.ModelHelper.linkedModels.datas[i].model, point3D);
                                        }
                                    }
                                }
                                // Mouse-down observers hear about the picked node before the
                                // selection list changes.
                                if (node != null)
                                {
                                    foreach (var item in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixEngine3DMouseDownObserver>())
                                    {
                                        ((IObdanixEngine3DMouseDownObserver)item).MouseDownWithSelection(node);
                                    }
                                }
                                // A plain click starts a new selection. Ctrl or Shift keep the
                                // current one, so nodes accumulate.
                                if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl) && !Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.RightShift))
                                {
                                    UnselectList();
                                }
                                // With Ctrl held, clicking an already selected node removes it
                                // again, as AddNodeToSelection toggles it.
                                if (node != null)
                                {
                                    AddNodeToSelection(node);
                                }
                                // Runs even when nothing was hit, so a click on empty space with
                                // no modifier reports an emptied selection.
                                NotifyAllPluginsFromSelectionChanged();
                                return;
                            }
                        case SelectionType.Element:
                        case SelectionType.Beam:
                            {
                                // Without custom selection the Design's own picking handles
                                // elements and beams through SelectionChanged.
                                if (!customElementSelection)
                                {
                                    return;
                                }
                                System.Drawing.Point mousePosition = RenderContextUtility.ConvertPoint(m_Design.GetMousePosition(e));
                                Point3D realMousePoint = new Point3D(mousePosition.X, m_Design.Size.Height - mousePosition.Y, 0);
                                // Only remembered here. MouseUp adds it, so the selection changes
                                // on release.
                                m_PickedElement = FindElementAt(model, realMousePoint);
                                if (m_PickedElement != null)
                                {
                                    foreach (var item in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixEngine3DMouseDownObserver>())
                                    {
                                        ((IObdanixEngine3DMouseDownObserver)item).MouseDownWithSelection(m_PickedElement);
                                    }
                                }
                                if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl) && !Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.RightShift))
                                {
                                    UnselectList();
                                }
                                // Marked handled so the Design does not run its own pick on this
                                // press.
                                e.Handled = true;
                                return;
                            }
                        case SelectionType.Restraint:
                            {
                                if (!customElementSelection)
                                {
                                    return;
                                }
                                System.Drawing.Point mousePosition = RenderContextUtility.ConvertPoint(m_Design.GetMousePosition(e));
                                Point3D realMousePoint = new Point3D(mousePosition.X, m_Design.Size.Height - mousePosition.Y, 0);
                                // Restraint picks are not passed to the mouse-down observers,
                                // unlike element picks.
                                m_PickedRestraint = FindRestraintAt(model, realMousePoint);
                                if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl) && !Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.RightShift))
                                {
                                    UnselectList();
                                }
                                e.Handled = true;
                                return;
                            }
                        default:
                            return;
                    }
                case MouseButton.Right:
                    // A right click changes nothing but still broadcasts the current selection.
                    NotifyAllPluginsFromSelectionChanged();
                    return;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MouseUp(CWMouseButtonEventArgs e)
        {
            // Recorded for every button, before the left-button check.
            mouseButtonState = MouseButtonState.Released;
            if (e.MouseButton != MouseButton.Left)
            {
                return;
            }
            switch (m_SelectionType)
            {
                case SelectionType.Point:
                case SelectionType.Tee:
                    {
                        System.Drawing.Point point = RenderContextUtility.ConvertPoint(e.MousePosition);
                        Point3D point3D = new Point3D(point.X, m_Design.Size.Height - point.Y, 0);
                        // Zero in X or Y is the reset value that SelectionChanged writes, so there
                        // is no press to pair with. A press in the leftmost column or bottom row
                        // is read the same way.
                        if (selectedRect.X == 0.0 || selectedRect.Y == 0.0)
                        {
                            return;
                        }
                        // Kept in locals first because the Max calls below still need the press
                        // point in X and Y.
                        double left = Math.Min(selectedRect.X, point3D.X);
                        double bottom = Math.Min(selectedRect.Y, point3D.Y);
                        // Width and Height take the right and top edges, not sizes. A press at 300
                        // by 200 and a release at 100 by 250 give X 100, Y 200, Width 300 and
                        // Height 250.
                        selectedRect.Width = Math.Max(selectedRect.X, point3D.X);
                        selectedRect.Height = Math.Max(selectedRect.Y, point3D.Y);
                        selectedRect.X = left;
                        selectedRect.Y = bottom;
                        return;
                    }
                case SelectionType.Element:
                case SelectionType.Beam:
                    // Same gate as in MouseDown, so with custom selection off the release is left
                    // to the Design.
                    if (!customElementSelection)
                    {
                        return;
                    }
                    if (m_PickedElement != null)
                    {
                        // Adds the element remembered by MouseDown and highlights its entity. If
                        // the press hit nothing, only the broadcast below runs.
                        AddElementToSelection(m_PickedElement);
                    }
                    NotifyAllPluginsFromSelectionChanged();
                    e.Handled = true;
                    return;
                case SelectionType.Restraint:
                    if (!customElementSelection)
                    {
                        return;
                    }
                    if (m_PickedRestraint != null)
                    {
                        AddRestraintToSelection(m_PickedRestraint);
                    }
                    NotifyAllPluginsFromSelectionChanged();
                    e.Handled = true;
                    return;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateCursor()
        {
            // The chosen cursor is written into the UserEyeshot1 slot first, then read back from
            // it into Design.Cursor. Requires SetMainScene to have run.
            switch (m_SelectionType)
            {
                case SelectionType.Point:
                    m_Design.CursorTypes[cursorType.UserEyeshot1] = pointCursor;
                    break;
                case SelectionType.Element:
                    m_Design.CursorTypes[cursorType.UserEyeshot1] = elementCursor;
                    break;
                case SelectionType.Restraint:
                    m_Design.CursorTypes[cursorType.UserEyeshot1] = restraintCursor;
                    break;
                case SelectionType.Tee:
                    m_Design.CursorTypes[cursorType.UserEyeshot1] = teeCursor;
                    break;
                case SelectionType.Beam:
                    m_Design.CursorTypes[cursorType.UserEyeshot1] = beamCursor;
                    break;
                // Other selection types leave both the slot and the current cursor unchanged.
                default:
                    return;
            }
            m_Design.Cursor = m_Design.CursorTypes[cursorType.UserEyeshot1];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Node FindNodeAt(Model aModel, Point3D aPoint)
        {
            // Nodes hidden by their layer cannot be picked, and each node's projection has its
            // depth set to zero so that only screen X and Y count in the distance.
            foreach (Node node in aModel.Nodes)
            {
                if (!Obdanix.MetaPiping.Core.ModelHelper.IsNodeLayeredVisible(node, aModel))
                    continue;
                Point3D screenNodePoint = m_Design.WorldToScreen(node.Coor.X, node.Coor.Y, node.Coor.Z);
                screenNodePoint.Z = 0;
                // A plain, non-squared pixel radius, unlike the element picker, which compares
                // squared distances.
                if (screenNodePoint.DistanceTo(aPoint) < 40 * ScreenScale)
                {
                    // In Tee mode only nodes that have an entry in the Tees dictionary count.
                    // Other nodes within the radius are skipped, and the search goes on to later
                    // nodes.
                    if (m_SelectionType == SelectionType.Tee)
                    {
                        Tee tee;
                        if (!model.Tees.TryGetValue(node, out tee))
                        {
                            continue;
                        }
                    }
                    return node;
                }
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Element FindElementAt(Model aModel, Point3D realMousePoint)
        {
            // Compared with squared distances. With ScreenScale 1 it is 1600, that is 40 squared,
            // so the limit is a 40-pixel distance.
            double threshold = 40 * ScreenScale * 40;
            Element result = null;
            // Start value above any squared distance within the limit, so the first element within
            // the limit always replaces it.
            double minDistance = 999999999.0;
            foreach (Element element in aModel.Elements)
            {
                // Elements on hidden layers are skipped.
                if (!element.Layer.Visible)
                {
                    continue;
                }
                Point3D screenElementNode1 = m_Design.WorldToScreen(element.Node1.Coor.X, element.Node1.Coor.Y, element.Node1.Coor.Z);
                screenElementNode1.Z = 0;
                Point3D screenElementNode2 = m_Design.WorldToScreen(element.Node2.Coor.X, element.Node2.Coor.Y, element.Node2.Coor.Z);
                screenElementNode2.Z = 0;
                double distance;
                // Bends are measured against the arc through their end nodes around the center
                // from CalculateBendCenter. Every other element is measured against the straight
                // segment between its two nodes.
                if (element is Bend bend)
                {
                    var bendCenter = Obdanix.MetaPiping.Core.ModelHelper.CalculateBendCenter(bend);
                    Point3D screenBendCenter = m_Design.WorldToScreen(bendCenter.X, bendCenter.Y, bendCenter.Z);
                    // Radius in pixels, taken as the distance from the first node's projection to
                    // the projected center.
                    double radius = screenElementNode1.DistanceTo(screenBendCenter);
                    distance = SquaredDistanceToArc(realMousePoint, screenBendCenter, radius, screenElementNode1, screenElementNode2);
                }
                else
                {
                    distance = SquaredDistanceToSegment(realMousePoint, screenElementNode1, screenElementNode2);
                }
                // Keeps the closest element within the limit. On equal distances the first one
                // found stays, because the test is strict.
                if (distance < minDistance && distance < threshold)
                {
                    minDistance = distance;
                    result = element;
                }
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Restraint FindRestraintAt(Model aModel, Point3D realMousePoint)
        {
            // With ScreenScale 1 this limit is 80 pixels, and both cases compare a plain
            // distance against it.
            double threshold = 40 * ScreenScale * 2;
            Restraint result = null;
            double minDistance = 999999999.0;
            foreach (Restraint restraint in aModel.Restraints)
            {
                if (!restraint.Layer.Visible)
                {
                    continue;
                }
                Point3D screenNodePoint = m_Design.WorldToScreen(restraint.Node.Coor.X, restraint.Node.Coor.Y, restraint.Node.Coor.Z);
                screenNodePoint.Z = 0;
                double distance;
                // An axial restraint is measured against a short segment along its direction, so
                // the mouse can hit it anywhere along that segment, not just at its node.
                if (restraint is AxialRestraint axialRestraint)
                {
                    System.Windows.Media.Media3D.Vector3D x = default(System.Windows.Media.Media3D.Vector3D);
                    System.Windows.Media.Media3D.Vector3D y = default(System.Windows.Media.Media3D.Vector3D);
                    System.Windows.Media.Media3D.Vector3D z = default(System.Windows.Media.Media3D.Vector3D);
                    aModel.GetLocalAxesAtRestraint(restraint, out x, out y, out z);
                    // Direction is given in the restraint's local axes. Weighting each local axis
                    // by its component gives the direction in world coordinates.
                    System.Windows.Media.Media3D.Vector3D direction3D = axialRestraint.Direction.X * x + axialRestraint.Direction.Y * y + axialRestraint.Direction.Z * z;
                    // The segment runs from the node minus twice the direction to the node plus
                    // twice the direction, in world units, before projection.
                    Point3D screenNodePointPIECE1 = m_Design.WorldToScreen(restraint.Node.Coor.X - 2 * direction3D.X, restraint.Node.Coor.Y - 2 * direction3D.Y, restraint.Node.Coor.Z - 2 * direction3D.Z);
                    Point3D screenNodePointPIECE2 = m_Design.WorldToScreen(restraint.Node.Coor.X + 2 * direction3D.X, restraint.Node.Coor.Y + 2 * direction3D.Y, restraint.Node.Coor.Z + 2 * direction3D.Z);
                    // The square root turns the result back into a plain pixel distance to match
                    // the threshold. The projected Z values do not matter, since the segment
                    // helper uses only X and Y.
                    distance = Math.Sqrt(SquaredDistanceToSegment(realMousePoint, screenNodePointPIECE1, screenNodePointPIECE2));
                }
                else
                {
                    // Other restraints are measured from the node's screen position.
                    distance = screenNodePoint.DistanceTo(realMousePoint);
                }
                if (distance < minDistance && distance < threshold)
                {
                    minDistance = distance;
                    result = restraint;
                }
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsNearSegment(Point3D p, Point3D p1, Point3D p2, double aThreshold)
        {
            double segmentX = p2.X - p1.X;
            double segmentY = p2.Y - p1.Y;
            double toPointX = p.X - p1.X;
            double toPointY = p.Y - p1.Y;
            double projection = segmentX * toPointX + segmentY * toPointY;
            if (projection <= 0.0)
            {
                return SquaredDistance(p, p1) <= aThreshold * aThreshold;
            }
            double segmentLengthSquared = segmentX * segmentX + segmentY * segmentY;
            if (segmentLengthSquared <= projection)
            {
                return SquaredDistance(p, p2) <= aThreshold * aThreshold;
            }
            double fraction = projection / segmentLengthSquared;
            double footX = p1.X + fraction * segmentX;
            double footY = p1.Y + fraction * segmentY;
            double offsetX = p.X - footX;
            double offsetY = p.Y - footY;
            return offsetX * offsetX + offsetY * offsetY <= aThreshold * aThreshold;
        }

        /// <summary>
        /// Squared 2D distance from p to segment p1p2, in X and Y only, found by clamping the
        /// projection of p onto the segment. For p1 at 0,0, p2 at 10,0 and p at 4,3, the projection
        /// is 40, the squared length is 100 and the fraction is 0.4, so the foot is 4,0 and the
        /// result is 9.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double SquaredDistanceToSegment(Point3D p, Point3D p1, Point3D p2)
        {
            double segmentX = p2.X - p1.X;
            double segmentY = p2.Y - p1.Y;
            double toPointX = p.X - p1.X;
            double toPointY = p.Y - p1.Y;
            // The dot product of the segment and p minus p1. Zero or less means the foot lies at
            // or before p1, which also covers a zero-length segment and avoids a division by zero
            // below. For p at -2,1 the projection is -20, so the result is 5, the squared distance
            // to p1.
            double projection = segmentX * toPointX + segmentY * toPointY;
            if (projection <= 0.0)
            {
                return SquaredDistance(p, p1);
            }
            double segmentLengthSquared = segmentX * segmentX + segmentY * segmentY;
            // A projection at least the squared length means the foot lies at or past p2.
            if (segmentLengthSquared <= projection)
            {
                return SquaredDistance(p, p2);
            }
            double fraction = projection / segmentLengthSquared;
            double footX = p1.X + fraction * segmentX;
            double footY = p1.Y + fraction * segmentY;
            double offsetX = p.X - footX;
            double offsetY = p.Y - footY;
            return offsetX * offsetX + offsetY * offsetY;
        }

        /// <summary>
        /// Squared distance in screen X and Y, ignoring Z, so callers can pass projected points
        /// whose depth was not cleared.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double SquaredDistance(Point3D object0, Point3D object1)
        {
            double dx = object0.X - object1.X;
            double dy = object0.Y - object1.Y;
            return dx * dx + dy * dy;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsInArcBand(Point3D p, Point3D p1, double threshold, Point3D p2, Point3D p3, double aRadius)
        {
            double dx = p.X - p1.X;
            double dy = p.Y - p1.Y;
            double distanceSquared = dx * dx + dy * dy;
            double inner = threshold - aRadius;
            double outer = threshold + aRadius;
            if (distanceSquared < inner * inner)
            {
                return false;
            }
            if (distanceSquared > outer * outer)
            {
                return false;
            }
            double startX = p2.X - p1.X;
            double startY = p2.Y - p1.Y;
            double endX = p3.X - p1.X;
            double endY = p3.Y - p1.Y;
            double cross1 = startX * dy - startY * dx;
            double cross2 = dx * endY - dy * endX;
            if (!(cross1 >= 0.0))
            {
                return false;
            }
            return cross2 >= 0.0;
        }

        /// <summary>
        /// Squared distance from s to a circular arc with center p and radius d, starting at n1 and
        /// ending at n2. Inside the arc's angular range it is the squared radial gap; outside it,
        /// it is the squared distance to the nearer end node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double SquaredDistanceToArc(Point3D s, Point3D p, double d, Point3D n1, Point3D n2)
        {
            double dx = s.X - p.X;
            double dy = s.Y - p.Y;
            double distanceSquared = dx * dx + dy * dy;
            // With r the distance from s to the center, this is r squared plus d squared minus
            // 2dr, which equals (r - d) squared. A center at 0,0 with d 10 and s at 0,12 gives 144
            // plus 100 minus 240, that is 4.
            double arcDistanceSquared = distanceSquared + d * d - 2 * d * Math.Sqrt(distanceSquared);
            double startX = n1.X - p.X;
            double startY = n1.Y - p.Y;
            double endX = n2.X - p.X;
            double endY = n2.Y - p.Y;
            // Atan2 returns angles in -π to π. After normalizing to 0 to 2π, the range test only
            // has to handle wrap-around once.
            double angle = NormalizeAngle(Math.Atan2(dy, dx));
            double start = NormalizeAngle(Math.Atan2(startY, startX));
            double end = NormalizeAngle(Math.Atan2(endY, endX));
            if (IsAngleInRange(angle, start, end))
            {
                return arcDistanceSquared;
            }
            // Outside the range the nearest point of the arc is one of its end nodes.
            double startDistanceSquared = (s.X - n1.X) * (s.X - n1.X) + (s.Y - n1.Y) * (s.Y - n1.Y);
            double endDistanceSquared = (s.X - n2.X) * (s.X - n2.X) + (s.Y - n2.Y) * (s.Y - n2.Y);
            return Math.Min(startDistanceSquared, endDistanceSquared);
        }

        /// <summary>
        /// Adds one full turn to negative angles, so -π/2 becomes 3π/2. Values already in 0 to π
        /// pass through unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double NormalizeAngle(double aValue)
        {
            if (aValue < 0.0)
            {
                aValue += 2 * Math.PI;
            }
            return aValue;
        }

        /// <summary>
        /// Tests whether an angle lies on the arc from start to end, going through increasing
        /// angles, with both limits counting as inside.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsAngleInRange(double aNum, double start, double end)
        {
            if (start <= end)
            {
                return aNum >= start && aNum <= end;
            }
            // When start is greater than end the arc crosses angle zero. With start 5.5 and end
            // 0.5, both 6.0 and 0.3 are inside, but 3.0 is not.
            return aNum >= start || aNum <= end;
        }

        /// <summary>
        /// Escape clears the selection, F10, F11 and F12 switch modes, and holding Alt in element,
        /// beam or restraint mode switches the Design to box selection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void KeyDown(System.Windows.Input.KeyEventArgs e)
        {
            Key key = e.Key;
            switch (key)
            {
                case Key.Escape:
                    // Listeners are told even if the list was already empty.
                    UnselectList();
                    NotifyAllPluginsFromSelectionChanged();
                    break;
                case Key.F10:
                    // The selection is cleared here even when the type does not change, which
                    // SetSelectionType alone would not do.
                    UnselectList();
                    SetSelectionType(SelectionType.Point);
                    NotifyAllPluginsFromSelectionTypeChanged();
                    break;
                case Key.F11:
                    UnselectList();
                    // Piping calculation codes get element mode; any other code gets beam mode.
                    if (model.CalculationCode is PipingCode)
                    {
                        SetSelectionType(SelectionType.Element);
                    }
                    else
                    {
                        SetSelectionType(SelectionType.Beam);
                    }
                    NotifyAllPluginsFromSelectionTypeChanged();
                    break;
                case Key.F12:
                    UnselectList();
                    SetSelectionType(SelectionType.Restraint);
                    NotifyAllPluginsFromSelectionTypeChanged();
                    break;
                // Only element, beam and restraint modes switch to box selection, and KeyUp
                // restores the saved mode in the same three modes.
                case Key.LeftAlt:
                case Key.RightAlt:
                    if (m_SelectionType == SelectionType.Element || m_SelectionType == SelectionType.Beam || m_SelectionType == SelectionType.Restraint)
                    {
                        // KeyDown can arrive again while Alt is held. Saving only when the mode is
                        // not yet box selection stops a repeat from storing SelectByBox, which
                        // KeyUp would then restore.
                        if (m_Design.ActionMode != actionType.SelectByBox)
                        {
                            currentActionType = m_Design.ActionMode;
                        }
                        m_Design.ActionMode = actionType.SelectByBox;
                    }
                    break;
                // WPF reports Alt and F10 as Key.System, with the real key in SystemKey, so both
                // are handled again here.
                case Key.System:
                    if (e.SystemKey == Key.F10)
                    {
                        UnselectList();
                        SetSelectionType(SelectionType.Point);
                        NotifyAllPluginsFromSelectionTypeChanged();
                        // Marked handled so the F10 press is not routed further.
                        e.Handled = true;
                    }
                    else if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
                    {
                        if (m_SelectionType == SelectionType.Element || m_SelectionType == SelectionType.Beam || m_SelectionType == SelectionType.Restraint)
                        {
                            if (m_Design.ActionMode != actionType.SelectByBox)
                            {
                                currentActionType = m_Design.ActionMode;
                            }
                            m_Design.ActionMode = actionType.SelectByBox;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Releasing Alt restores the action mode saved by KeyDown and applies the cursor again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void KeyUp(System.Windows.Input.KeyEventArgs e)
        {
            Key key = e.Key;
            bool altReleased = false;
            switch (key)
            {
                case Key.LeftAlt:
                case Key.RightAlt:
                    altReleased = true;
                    break;
                case Key.System:
                    // Alt released as a system key is reported as Key.System, with the real key in
                    // SystemKey.
                    altReleased = e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt;
                    break;
            }
            // Limited to the same three modes in which KeyDown saved currentActionType, so it only
            // restores a value saved for this mode.
            if (altReleased && (m_SelectionType == SelectionType.Element || m_SelectionType == SelectionType.Beam || m_SelectionType == SelectionType.Restraint))
            {
                m_Design.ActionMode = currentActionType;
                UpdateCursor();
            }
        }
        #endregion

        #region Selection Methods

        /// <summary>
        /// Adds a node once. A second add of the same node removes it only while Ctrl is held and
        /// otherwise changes nothing. No 3D entity is marked, unlike the element and restraint
        /// methods.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddNodeToSelection(Node aNode)
        {
            if (selectedList.IndexOf(aNode) == -1)
            {
                selectedList.Add(aNode);
                return;
            }
            // Reads the live keyboard state, so the toggle also applies when the path-fill code
            // calls this method while Ctrl is down.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                selectedList.Remove(aNode);
            }
        }

        /// <summary>
        /// The Contains check is redundant with Remove, which already ignores absent items. Only
        /// the first occurrence is removed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveNodeFromSelection(Node aNode)
        {
            if (selectedList.Contains(aNode))
            {
                selectedList.Remove(aNode);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveNodesFromSelection(List<Node> aNodeList)
        {
            foreach (Node node in aNodeList)
            {
                if (selectedList.Contains(node))
                {
                    selectedList.Remove(node);
                }
            }
        }

        /// <summary>
        /// Adds an element once and marks its mapped entity as selected, even when the element was
        /// already in the list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddElementToSelection(Element aElement)
        {
            if (selectedList.IndexOf(aElement) == -1)
            {
                selectedList.Add(aElement);
            }
            // Elements with no mapped entity stay in the list but get no highlight.
            Entity entity = Find3DEntityByEntityData(aElement);
            if (entity != null)
            {
                entity.Selected = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveElementFromSelection(Element aElement)
        {
            if (selectedList.Contains(aElement))
            {
                selectedList.Remove(aElement);
            }
            Entity entity = Find3DEntityByEntityData(aElement);
            if (entity != null)
            {
                entity.Selected = false;
            }
        }

        /// <summary>
        /// Same rule as for elements: added once, and the mapped entity is marked each time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddRestraintToSelection(Restraint aRestraint)
        {
            if (selectedList.IndexOf(aRestraint) == -1)
            {
                selectedList.Add(aRestraint);
            }
            Entity entity = Find3DEntityByEntityData(aRestraint);
            if (entity != null)
            {
                entity.Selected = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveRestraintFromSelection(Restraint aRestraint)
        {
            if (selectedList.Contains(aRestraint))
            {
                selectedList.Remove(aRestraint);
            }
            Entity entity = Find3DEntityByEntityData(aRestraint);
            if (entity != null)
            {
                entity.Selected = false;
            }
        }

        /// <summary>
        /// Looks up the 3D entity drawn for a model object through the shared entity map. Every
        /// caller here skips a null result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Entity Find3DEntityByEntityData(object aEntityData)
        {
            return (Entity)Obdanix.MetaPiping.Core.ModelHelper.GetValueFromEntityMap(aEntityData);
        }

        /// <summary>
        /// Handles the Design's own selection event. Added entities are filtered by the current
        /// mode, removed ones leave the list unless Shift is held, and Shift then fills paths
        /// between end points. It also uses and resets the box recorded by the mouse handlers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SelectionChanged(Workspace.SelectionChangedEventArgs e)
        {
            // Candidate nodes gathered in point mode. They are only kept if they fall inside the
            // box further down.
            List<Node> list = new List<Node>();
            foreach (Workspace.SelectedItem selectedItem in e.AddedItems)
            {
                switch (m_SelectionType)
                {
                    // In point mode an element entity stands for its nodes. Its end nodes, and the
                    // extra nodes of bends and valves, become candidates, and the entity itself is
                    // deselected so only nodes stay picked.
                    case SelectionType.Point:
                        {
                            Entity entity = selectedItem.Item as Entity;
                            if (entity == null)
                            {
                                break;
                            }
                            if (entity.EntityData is Element element)
                            {
                                if (!list.Contains(element.Node1))
                                {
                                    list.Add(element.Node1);
                                }
                                if (!list.Contains(element.Node2))
                                {
                                    list.Add(element.Node2);
                                }
                                // A bend's third node is a candidate too.
                                if (element is Bend bend && !list.Contains(bend.Node3))
                                {
                                    list.Add(bend.Node3);
                                }
                                // Valve nodes PB and PC are optional and added only when set.
                                if (element is Valve valve)
                                {
                                    if (valve.PB != null && !list.Contains(valve.PB))
                                    {
                                        list.Add(valve.PB);
                                    }
                                    if (valve.PC != null && !list.Contains(valve.PC))
                                    {
                                        list.Add(valve.PC);
                                    }
                                }
                            }
                            // Any entity deselected here is not added to selectedList, so the list
                            // holds only nodes.
                            entity.Selected = false;
                            break;
                        }
                    case SelectionType.Element:
                        {
                            Entity entity = selectedItem.Item as Entity;
                            if (entity == null)
                            {
                                break;
                            }
                            // Only elements are kept in element mode. Any other entity that the
                            // Design selected is deselected, which keeps the view and the list in
                            // step.
                            if (entity.EntityData is Element)
                            {
                                if (selectedList.IndexOf(entity.EntityData) == -1)
                                {
                                    selectedList.Add(entity.EntityData);
                                }
                            }
                            else
                            {
                                entity.Selected = false;
                            }
                            break;
                        }
                    case SelectionType.Restraint:
                        {
                            Entity entity = selectedItem.Item as Entity;
                            if (entity == null)
                            {
                                break;
                            }
                            if (entity.EntityData is Restraint)
                            {
                                if (selectedList.IndexOf(entity.EntityData) == -1)
                                {
                                    selectedList.Add(entity.EntityData);
                                }
                            }
                            else
                            {
                                entity.Selected = false;
                            }
                            break;
                        }
                    case SelectionType.Beam:
                        {
                            Entity entity = selectedItem.Item as Entity;
                            if (entity == null)
                            {
                                break;
                            }
                            // Beam mode accepts beams, rigids, springs and matrices, and deselects
                            // everything else. Tee mode has no case, so nothing is added there.
                            if (entity.EntityData is Beam || entity.EntityData is Rigid || entity.EntityData is Spring || entity.EntityData is Matrix)
                            {
                                if (selectedList.IndexOf(entity.EntityData) == -1)
                                {
                                    selectedList.Add(entity.EntityData);
                                }
                            }
                            else
                            {
                                entity.Selected = false;
                            }
                            break;
                        }
                }
            }
            // Applies in every mode.
            foreach (Workspace.SelectedItem selectedItem in e.RemovedItems)
            {
                Entity entity = selectedItem.Item as Entity;
                if (entity == null || entity.EntityData == null)
                {
                    continue;
                }
                // With Shift held, an entity the Design tried to deselect is selected again, so
                // Shift only ever adds.
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    entity.Selected = true;
                }
                else
                {
                    selectedList.Remove(entity.EntityData);
                }
            }
            // CollectEndNodes runs before and after the fill, so m_EndNodes describes the
            // selection as it stands after this event.
            if (m_SelectionType == SelectionType.Element || m_SelectionType == SelectionType.Beam)
            {
                CollectEndNodes();
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    SelectElementsBetweenEndNodes();
                    CollectEndNodes();
                }
            }
            if (m_SelectionType == SelectionType.Point)
            {
                #region Node Selection
                // A candidate is kept only if its projection lies within the box that MouseUp
                // built, whose Width and Height hold the right and top edges.
                foreach (Node tempNode in list)
                {
                    Point3D screenCoord = m_Design.WorldToScreen(tempNode.Coor.X, tempNode.Coor.Y, tempNode.Coor.Z);
                    if (screenCoord.X < selectedRect.X)
                    {
                        continue;
                    }
                    else if (screenCoord.X > selectedRect.Width)
                    {
                        continue;
                    }
                    else if (screenCoord.Y < selectedRect.Y)
                    {
                        continue;
                    }
                    else if (screenCoord.Y > selectedRect.Height)
                    {
                        continue;
                    }
                    // Added without AddNodeToSelection's duplicate check or Ctrl toggle.
                    selectedList.Add(tempNode);
                }
                #endregion
                // With Shift held, every selected node becomes an end node, and nodes along a path
                // between them are added.
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    m_EndNodes.Clear();
                    foreach (object obj in selectedList)
                    {
                        if (obj is Node node)
                        {
                            m_EndNodes.Add(node);
                        }
                    }
                    SelectNodesBetweenEndNodes();
                }
            }
            // Marks the box as used, so a later MouseUp without a new press is ignored.
            selectedRect.X = 0.0;
            selectedRect.Y = 0.0;
            NotifyAllPluginsFromSelectionChanged();
        }

        /// <summary>
        /// Tells every selection observer plugin that the list changed, then redraws. Needs the
        /// scene and an application that acts as plugin registry.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void NotifyAllPluginsFromSelectionChanged()
        {
            // If the first item is not a node and belongs to a linked model, the whole list is
            // cleared before anyone is told. Only the first item is checked, and nodes of linked
            // models may stay selected.
            if (selectedList.Count > 0 && !(selectedList[0] is Node) && Obdanix.MetaPiping.Core.ModelHelper.getLinkedModelWithSelection(selectedList[0]) != null)
            {
                UnselectList();
            }
            // Runs even when the list did not change, for example on a right click.
            foreach (var item in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixSelectionObserver>())
            {
                ((IObdanixSelectionObserver)item).SelectionChanged();
            }
            m_Design.Invalidate();
        }

        /// <summary>
        /// Sends the new type to every observer and redraws. The key handlers call it after
        /// SetSelectionType, so observers see the type already stored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void NotifyAllPluginsFromSelectionTypeChanged()
        {
            foreach (var item in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixSelectionObserver>())
            {
                ((IObdanixSelectionObserver)item).SelectionTypeChanged(m_SelectionType);
            }
            m_Design.Invalidate();
        }

        /// <summary>
        /// Rebuilds m_EndNodes as the nodes of selected elements that also touch at least one
        /// unselected element. In a chain A-B-C-D made of e1, e2 and e3, selecting e1 and e3 gives
        /// B and C. A is not an end node, since its only element is selected. A node shared by two
        /// selected elements can appear twice.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CollectEndNodes()
        {
            m_EndNodes.Clear();
            foreach (var obj in selectedList)
            {
                if (obj is Element element)
                {
                    if (IsEndNode(element.Node1))
                    {
                        m_EndNodes.Add(element.Node1);
                    }
                    if (IsEndNode(element.Node2))
                    {
                        m_EndNodes.Add(element.Node2);
                    }
                }
            }
        }

        /// <summary>
        /// True as soon as one element at the node is not in the selection. A node with no elements
        /// gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsEndNode(Node aNode)
        {
            bool result = false;
            foreach (Element element in aNode.Elements)
            {
                if (selectedList.IndexOf(element) != -1)
                {
                    continue;
                }
                result = true;
                break;
            }
            return result;
        }

        /// <summary>
        /// Fills the gap between selected elements. For each end node, in order, it walks from a
        /// selected element at that node until another end node is reached. It adds the first path
        /// found and stops there.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SelectElementsBetweenEndNodes()
        {
            List<Element> aList = new List<Element>();
            bool found = false;
            bool tooLong = false;
            List<Element> list = null;
            foreach (Node node in m_EndNodes)
            {
                aList.Clear();
                // End nodes without a selected element are skipped.
                Element element = FindSelectedElement(node);
                if (element == null)
                {
                    continue;
                }
                found = FindPath(element, node, aList, out list, out tooLong);
                if (found)
                {
                    // In the chain example the walk from B over its selected element e1 finds e2
                    // leading to C, an end node, so the path is e2 and the gap is filled.
                    aList = DistinctElements(list);
                    break;
                }
            }
            if (found)
            {
                foreach (Element aElement in aList)
                {
                    AddElementToSelection(aElement);
                }
            }
            // Set when a branch passed the depth limit. The message is shown whether or not a path
            // was added.
            if (tooLong)
            {
                MessageBox.Show(m_Application.GetTranslated(Languages.MSG_END));
            }
        }

        /// <summary>
        /// Point-mode version of the fill. It walks from each selected node, in order, starting
        /// from the node's first element, and adds both nodes of each element on the first path
        /// found.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SelectNodesBetweenEndNodes()
        {
            List<Element> aList = new List<Element>();
            bool found = false;
            bool tooLong = false;
            List<Element> list = null;
            foreach (Node node in m_EndNodes)
            {
                aList.Clear();
                if (node.Elements.Count <= 0)
                {
                    continue;
                }
                // The walk never goes back through this element. Where a node has a second
                // element, a path to another selected node lies only on that other side. A node
                // whose only element is this one yields no path.
                Element aElement = node.Elements[0];
                if (aElement == null)
                {
                    continue;
                }
                found = FindPath(aElement, node, aList, out list, out tooLong);
                if (found)
                {
                    aList = DistinctElements(list);
                    break;
                }
            }
            if (found)
            {
                // With Shift held, AddNodeToSelection only adds missing nodes. With Ctrl also
                // held, nodes that were already selected are removed again.
                foreach (Element element in aList)
                {
                    AddNodeToSelection(element.Node1);
                    AddNodeToSelection(element.Node2);
                }
            }
            if (tooLong)
            {
                MessageBox.Show(m_Application.GetTranslated(Languages.MSG_END));
            }
        }

        /// <summary>
        /// Depth-first search from aNode, with aElement as the element it arrived by, over
        /// unselected elements until a node in m_EndNodes is reached. On success, path holds the
        /// branch so far plus the last element. The first path found wins, which need not be the
        /// shortest.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool FindPath(Element aElement, Node aNode, List<Element> aSubList, out List<Element> path, out bool tooLong)
        {
            bool result = false;
            // path starts as a copy of the branch, so the caller's list is never changed. The
            // top-level call passes an empty branch, so the starting element is never part of the
            // result.
            path = DistinctElements(aSubList);
            tooLong = false;
            // After more than 200 elements the search stops. It reports success and sets tooLong, so
            // the callers show the length message instead of recursing further.
            if (aSubList.Count > 200)
            {
                tooLong = true;
                return true;
            }
            List<Element> neighbourElements;
            // The two lists run in parallel: neighbourElements at index i leads to neighbourNodes
            // at index i, which is why a single counter walks both.
            List<Node> neighbourNodes = GetNeighbours(aElement, aNode, out neighbourElements);
            int index = -1;
            foreach (Node node in neighbourNodes)
            {
                index++;
                Element element = neighbourElements[index];
                // Elements already on this branch are skipped, so a loop in the piping cannot
                // recurse forever.
                if (!aSubList.Contains(element))
                {
                    // Reaching any end node ends the search. In the node fill, this walks from B
                    // over e2 to C and over e3 to D, giving the path e2 and e3.
                    if (m_EndNodes.IndexOf(node) != -1)
                    {
                        result = true;
                        path.Add(element);
                        break;
                    }
                    // Each branch gets its own copy, so elements tried in one direction do not
                    // block a sibling direction.
                    List<Element> branchPath = DistinctElements(aSubList);
                    branchPath.Add(element);
                    result = FindPath(element, node, branchPath, out List<Element> foundPath, out tooLong);
                    if (result)
                    {
                        path = DistinctElements(foundPath);
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Copy of the list with duplicates dropped and the order of first appearance kept. Returns
        /// an empty list for an empty input.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<Element> DistinctElements(List<Element> aList)
        {
            List<Element> list = new List<Element>();
            foreach (Element item in aList)
            {
                if (!list.Contains(item))
                {
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// First element at the node that is in the selection, in the order of the node's element
        /// list, or null if there is none.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Element FindSelectedElement(Node aNode)
        {
            foreach (Element element in aNode.Elements)
            {
                if (selectedList.IndexOf(element) == -1)
                {
                    continue;
                }
                return element;
            }
            return null;
        }

        /// <summary>
        /// For a node with more than one element, returns the far node of each unselected element
        /// other than the one arrived by, along with that element in aList at the same index. A
        /// free end node returns two empty lists, which ends that branch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<Node> GetNeighbours(Element aElement, Node aNode, out List<Element> aList)
        {
            List<Node> list = new List<Node>();
            aList = new List<Element>();
            if (aNode.Elements.Count > 1)
            {
                foreach (Element element in aNode.Elements)
                {
                    if (selectedList.IndexOf(element) == -1 && element != aElement)
                    {
                        aList.Add(element);
                        // Whichever end of the element is not aNode is the neighbour.
                        if (element.Node1 == aNode)
                        {
                            list.Add(element.Node2);
                        }
                        else
                        {
                            list.Add(element.Node1);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Common type name of the selection. Restraints also carry their restraint type index, so
        /// two restraints of different kinds differ. Returns an empty string for an empty or mixed
        /// selection; for example, bends only give Bend, while a bend and a valve give an empty
        /// string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSelectedObjectsClassType()
        {
            if (selectedList.Count <= 0)
            {
                return "";
            }
            string className = selectedList[0].GetType().Name;
            if (selectedList[0] is Restraint)
            {
                int restraintTypeIndex = Obdanix.MetaPiping.Core.ModelHelper.GetRestraintTypeIndex(selectedList[0]);
                className += restraintTypeIndex.ToString();
            }
            // The loop compares every item against the first one, the first included.
            if (selectedList.Count > 1)
            {
                foreach (object obj in selectedList)
                {
                    string text = obj.GetType().Name;
                    if (obj is Restraint)
                    {
                        int restraintTypeIndex = Obdanix.MetaPiping.Core.ModelHelper.GetRestraintTypeIndex(obj);
                        text += restraintTypeIndex.ToString();
                    }
                    if (text != className)
                    {
                        return "";
                    }
                }
            }
            return className;
        }

        /// <summary>
        /// This method and the three like it are false for an empty list, and true only when every
        /// item is of the named type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SelectedAreAllNode()
        {
            bool result = (selectedList.Count > 0);
            foreach (var obj in selectedList)
            {
                if (!(obj is Node))
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SelectedAreAllPiping()
        {
            bool result = (selectedList.Count > 0);
            foreach (var obj in selectedList)
            {
                if (!(obj is Piping))
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SelectedAreAllElement()
        {
            bool result = (selectedList.Count > 0);
            foreach (var obj in selectedList)
            {
                if (!(obj is Element))
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SelectedAreAllBeam()
        {
            bool result = (selectedList.Count > 0);
            foreach (var obj in selectedList)
            {
                if (!(obj is Beam))
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Unlike the SelectedAreAll methods, an empty list returns true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SelectedAreFromCurrentModel()
        {
            foreach (object obj in selectedList)
            {
                if (!Obdanix.MetaPiping.Core.ModelHelper.IsSelectedFromModel(obj, model))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Read only by MouseDown, which then searches the linked models in point and Tee modes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetLinkVisibility(bool aValue)
        {
            m_LinkVisibility = aValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetLinkVisibility()
        {
            return m_LinkVisibility;
        }

        /// <summary>
        /// Also hands the controller to the select-by-ID window, so SetApplication must have
        /// created that window first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDrawController(DrawController aDrawController)
        {
            m_DrawController = aDrawController;
            m_SelectionWindow.SetDrawController(aDrawController);
        }

        #endregion
    }
}
