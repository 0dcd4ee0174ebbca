/*
 * Lets the user set the direction and length of the next piping element from a start point. The
 * input can be absolute coordinates, a relative offset, a polar length with two angles, a distance
 * along the direction snapped in the 3D view, or a reducer run shifted across the pipe. The host
 * hands in the application and the DrawController and SelectionController, then calls
 * InitializePage with the start point and SetActive; the radio buttons choose which input grid is
 * shown and enabled. As values are typed, the handlers recompute _EndPoint, make it the
 * DrawController's currentPoint and redraw, and DrawOverlay paints the preview. Confirming with
 * Return or a create button turns the input into an offset from the start point and passes it to
 * the create-element callback. Most handlers first call ParamsDatabaseConfig.InvokeReponse and may
 * return early on its result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Obdanix.SDK;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Selection;
using Obdanix.Helper;
using G3 = devDept.Geometry;
using Obdanix.MetaPiping.Conception.Configurations;
using Section = Obdanix.MetaPiping.Core.Section;
    

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Logique d'interaction pour OrientationPage.xaml
    /// </summary>
    public partial class OrientationPage : Page
    {

        /// <summary>
        /// The page that creates an element calls back with the chosen direction and next node;
        /// the pipe page is also told of each snap.
        /// </summary>
        public OrientationPage(Action<double, double, double, Node> aCreateElementAction, Action<SnapType, object> aSnapAction = null)
        {
            // Both callbacks are only stored here; aSnapAction may be left null and is only passed
            // on to DrawSmartLinesFromStartPoint when the smart lines are drawn.
            InitializeComponent();
            _CreateElementAction = aCreateElementAction;
            _SnapAction = aSnapAction;
        }
        private IObdanixApplication _Application;
        private DrawController _DrawController;
        private SelectionController _SelectionController;
        /// <summary>
        /// True while the page is in use; the preview handlers return at once while it is false, so
        /// typing into an inactive page moves nothing in the scene.
        /// </summary>
        private bool _IsActive;
        /// <summary>
        /// Set only in distance mode; DrawOverlay then asks the DrawController for smart lines from
        /// the start point.
        /// </summary>
        private bool _ShowSmartLines;
        /// <summary>
        /// Set in absolute, relative and polar modes; DrawOverlay then draws a red line from
        /// _StartPoint to _EndPoint.
        /// </summary>
        private bool _ShowPreviewLine;
        /// <summary>
        /// Origin of the element being created. It is null until InitializePage runs, and several
        /// handlers return early while it is null. Every offset passed to the create callback is
        /// measured from it.
        /// </summary>
        private G3.Point3D _StartPoint;
        /// <summary>
        /// End point of the preview. It is updated in place rather than replaced, and the handlers
        /// assign this same object to DrawController.currentPoint, so both see one point until a
        /// mode change gives currentPoint a new object.
        /// </summary>
        private G3.Point3D _EndPoint = new G3.Point3D();
        /// <summary>
        /// Receives the offset from the start point, as converted by ConvertToMKS, and optionally a
        /// snapped Node; every create path returns early while it is null.
        /// </summary>
        private Action<double, double, double, Node> _CreateElementAction;
        private Action<SnapType, object> _SnapAction;
        /// <summary>
        /// Plan button currently highlighted; its background is reset to silver before another one
        /// is highlighted.
        /// </summary>
        private Button _SelectedPlanButton;
        /// <summary>
        /// Set by InitializePage; makes DrawOverlay also draw the line from _ReducerStartPoint to
        /// _EndPoint.
        /// </summary>
        private bool _ReducerMode;
        /// <summary>
        /// Direction along which the reducer runs, set by the host. The preview moves r times this
        /// vector, so r is a true length only when the vector has unit length.
        /// </summary>
        public System.Windows.Media.Media3D.Vector3D ReducerDirection;
        /// <summary>
        /// Start of the reducer preview line. It equals _StartPoint when the concentric box is
        /// unchecked; otherwise it is shifted sideways from _StartPoint by half of
        /// ReducerDiameter1.
        /// </summary>
        private G3.Point3D _ReducerStartPoint;
        /// <summary>
        /// Inlet diameter, used to shift the reducer start point and as the divisor when that shift
        /// is scaled back in CreateReducerElement_Click; it must be non-zero for that ratio to be
        /// finite.
        /// </summary>
        public double ReducerDiameter1;
        public double ReducerDiameter2;
        /// <summary>
        /// When set, receives every key event from the text boxes' preview key handlers, after any
        /// Return has been handled here.
        /// </summary>
        public Action<KeyEventArgs> KeyboardBinding;

        public void SetApplication(IObdanixApplication application)
        {
            _Application = application;
        }

        /// <summary>
        /// A change of state re-checks the current radio button so RadioButton_Checked runs again
        /// and rebuilds the grids, enabled boxes and workplane for that mode. On deactivation the
        /// input boxes are reset and the workplane is hidden.
        /// </summary>
        public void SetActive(bool aActive)
        {
            if(!ParamsDatabaseConfig.InvokeReponse(108))
                return;

            // Only a real change re-runs the mode layout; calling with the same value goes
            // straight to the reset or focus step below.
            if(aActive != _IsActive)
            {
                _IsActive = aActive;

                // Unchecking and then checking the same button makes its Checked event fire again,
                // since setting IsChecked to true while it is already true raises nothing. If no
                // mode is checked, distance mode is chosen.
                if(RadioAbsolute.IsChecked == true)
                {
                    RadioAbsolute.IsChecked = false;
                    RadioAbsolute.IsChecked = true;
                }
                else if(RadioRelative.IsChecked == true)
                {
                    RadioRelative.IsChecked = false;
                    RadioRelative.IsChecked = true;
                }
                else if(RadioPolar.IsChecked == true)
                {
                    RadioPolar.IsChecked = false;
                    RadioPolar.IsChecked = true;
                }
                else if(RadioReducer.IsChecked == true)
                {
                    RadioReducer.IsChecked = false;
                    RadioReducer.IsChecked = true;
                }
                else
                {
                    RadioDistance.IsChecked = false;
                    RadioDistance.IsChecked = true;
                }
            }

            // Runs on deactivation, and only with a DrawController, since it hides the workplane
            // and redraws.
            if(!_IsActive && _DrawController != null)
            {
                _ShowSmartLines = false;
                _ShowPreviewLine = false;
                // _IsActive is set to true while the boxes are cleared and back to false
                // afterwards. Any of this page's change handlers fired by the text resets
                // therefore pass their _IsActive check and recompute from the cleared values.
                _IsActive = true;
                AbsoluteXTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
                AbsoluteYTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
                AbsoluteZTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
                XTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
                YTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
                ZTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
                DistTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
                RXTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
                RYTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
                // DistanceTextBox is emptied rather than given the reset text the other boxes get;
                // MouseDownWithSelection treats an empty box as no distance entered.
                DistanceTextBox.Text = "";
                ReducerDistTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
                AngleTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
                _IsActive = false;
                _DrawController.HideCurrentWorkplane();
                _DrawController.InvalidateScene(false);
            }
            else if(RadioDistance.IsChecked == true)
            {
                // Reached when activating, or when no DrawController is set; distance mode gets
                // keyboard focus so a length can be typed at once.
                DistanceTextBox.Focus();
            }
        }
        
        /// <summary>
        /// Must be called before InitializePage and before any preview or create handler runs,
        /// since they use _DrawController without a null check.
        /// </summary>
        public void SetDrawController(DrawController aDrawController)
        {
            _DrawController = aDrawController;
            _DrawController.InitializeWorkingPlane(1);
        }

        /// <summary>
        /// InitializePage does nothing until this has been called; every unit conversion and unit
        /// label on the page comes from this controller's model.
        /// </summary>
        public void SetSelectionController(SelectionController aSelectionController)
        {
            _SelectionController = aSelectionController;
        }

        /// <summary>
        /// Sets the start point for the next element and seeds _EndPoint with the same coordinates,
        /// so the preview starts at zero length. It then labels the boxes with the model's length
        /// or angle unit and lays out either the reducer section or the distance section.
        /// </summary>
        public void InitializePage(double aX, double aY, double aZ, bool aReducerMode = false)
        {
            if(!ParamsDatabaseConfig.InvokeReponse(112))
                return;
            if(_SelectionController == null)
                return;

            // _StartPoint gets a new object, while _EndPoint keeps its identity and only has its
            // coordinates overwritten, so a DrawController still holding it as currentPoint sees
            // the change.
            _StartPoint = new G3.Point3D(aX, aY, aZ);
            _EndPoint.X = aX;
            _EndPoint.Y = aY;
            _EndPoint.Z = aZ;
            _DrawController.SetStartPoint(aX, aY, aZ);

            // ShowOnDisabledProperty lets the unit tooltip appear even while the current mode has
            // disabled the box.
            AbsoluteXTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            AbsoluteXTextBox.ToolTip = _SelectionController.model.Units.GetUnitLabel(UNIT.Length);
            AbsoluteYTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            AbsoluteYTextBox.ToolTip = _SelectionController.model.Units.GetUnitLabel(UNIT.Length);
            AbsoluteZTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            AbsoluteZTextBox.ToolTip = _SelectionController.model.Units.GetUnitLabel(UNIT.Length);
            XTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            XTextBox.ToolTip = _SelectionController.model.Units.GetUnitLabel(UNIT.Length);
            YTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            YTextBox.ToolTip = _SelectionController.model.Units.GetUnitLabel(UNIT.Length);
            ZTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            ZTextBox.ToolTip = _SelectionController.model.Units.GetUnitLabel(UNIT.Length);
            DistTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            DistTextBox.ToolTip = _SelectionController.model.Units.GetUnitLabel(UNIT.Length);
            RXTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            RXTextBox.ToolTip = _SelectionController.model.Units.GetUnitLabel(UNIT.Angle);
            RYTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            RYTextBox.ToolTip = _SelectionController.model.Units.GetUnitLabel(UNIT.Angle);
            DistanceTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            DistanceTextBox.ToolTip = _SelectionController.model.Units.GetUnitLabel(UNIT.Length);

            _ReducerMode = aReducerMode;

            // In reducer mode the reducer section gets its height and the distance section
            // collapses; otherwise the reverse, and the distance grid opens only if distance mode
            // is already checked.
            ReducerView.Height = (aReducerMode) ? (15) : (0);
            GridReducer.Height = (aReducerMode) ? (75) : (0);
            DistanceView.Height = (aReducerMode) ? (0) : (15);
            GridDistance.Height = (aReducerMode) ? (0) : (RadioDistance.IsChecked == true) ? (40) : (0);
            if(aReducerMode)
            {
                // The reducer preview starts at the start point. If RadioReducer was not already
                // checked, checking it here raises its Checked event. The concentric box is
                // cleared and the angle box disabled, the same state ConcentricCheckBox_Click sets
                // for an unchecked box.
                _ReducerStartPoint = new G3.Point3D(aX, aY, aZ);
                RadioReducer.IsChecked = true;
                ConcentricCheckBox.IsChecked = false;
                AngleTextBox.IsEnabled = false;
            }
            AngleTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            AngleTextBox.ToolTip = ParamsDatabaseConfig.HiddenString(144);
            ReducerDistTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            ReducerDistTextBox.ToolTip = _SelectionController.model.Units.GetUnitLabel(UNIT.Length);
        }

        /// <summary>
        /// Deactivates only when active, so calling it on an inactive page does nothing.
        /// </summary>
        public void FinalizePage()
        {
            if(_IsActive)
                SetActive(false);
        }

        /// <summary>
        /// Called while the scene is drawn, and draws nothing while the page is inactive. The
        /// section is drawn from _StartPoint to the DrawController's currentPoint, which the
        /// preview handlers set to _EndPoint.
        /// </summary>
        public void DrawOverlay(object aScene, Section aCurrentSpecSection, System.Windows.Media.Media3D.Vector3D aCurrentElementXDir)
        {
            if(!ParamsDatabaseConfig.InvokeReponse(116))
                return;

            if(_IsActive)
            {
                if(aCurrentSpecSection != null)
                {
                    _DrawController.DrawOverlaySection(aCurrentSpecSection, _StartPoint, _DrawController.currentPoint, aCurrentElementXDir);
                }
                // RadioButton_Checked sets at most one of the smart-line and preview-line flags,
                // so these two overlays never show together.
                if(_ShowSmartLines)
                {
                    _DrawController.DrawSmartLinesFromStartPoint(_StartPoint, DistanceTextBox, _SnapAction);
                }
                if(_ShowPreviewLine)
                {
                    _DrawController.DrawMonoColorLineOverlay(_StartPoint.X, _StartPoint.Y, _StartPoint.Z,
                _EndPoint.X, _EndPoint.Y, _EndPoint.Z, System.Drawing.Color.Red, 1);
                }
                if(_ReducerMode)
                {
                    _DrawController.DrawMonoColorLineOverlay(_ReducerStartPoint.X, _ReducerStartPoint.Y, _ReducerStartPoint.Z,
                _EndPoint.X, _EndPoint.Y, _EndPoint.Z, System.Drawing.Color.Red, 1);
                }
            }
        }
        
        /// <summary>
        /// Shared Checked handler for the mode radio buttons. It collapses every input grid, then
        /// opens and enables only the sender's section and chooses which overlay DrawOverlay draws.
        /// It also resets the DrawController's current point and workplane, and finally
        /// re-highlights the normal plan button.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if(ParamsDatabaseConfig.InvokeReponse(120))
                return;

            // Every grid is collapsed first, so only one section stays visible whichever mode was
            // shown before.
            GridAbsolute.Height = 0;
            GridRelative.Height = 0;
            GridPolar.Height = 0;
            GridDistance.Height = 0;
            GridReducer.Height = 0;

            if(sender == RadioAbsolute)
            {
                GridAbsolute.Height = 70;
                DistanceTextBox.IsEnabled = false;
                NPlan.IsEnabled = false;
                HPlan.IsEnabled = false;
                VPlan.IsEnabled = false;
                DistTextBox.IsEnabled = false;
                RXTextBox.IsEnabled = false;
                RYTextBox.IsEnabled = false;
                CreatePolarElement.IsEnabled = false;
                AbsoluteXTextBox.IsEnabled = true;
                AbsoluteYTextBox.IsEnabled = true;
                AbsoluteZTextBox.IsEnabled = true;
                CreateAbsoluteElement.IsEnabled = true;
                XTextBox.IsEnabled = false;
                YTextBox.IsEnabled = false;
                ZTextBox.IsEnabled = false;
                CreateElement.IsEnabled = false;
                AbsoluteXTextBox.Focus();
                _ShowPreviewLine = true;
                _ShowSmartLines = false;
                // Moving currentPoint to the origin and hiding the workplane drops any point left
                // over from distance mode until the first value is typed.
                if(_DrawController != null)
                {
                    _DrawController.currentPoint = new G3.Point3D(0, 0, 0);
                    _DrawController.HideCurrentWorkplane();
                }
                AbsoluteXTextBox.Text = ParamsDatabaseConfig.HiddenString(148);
                AbsoluteXTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
                AbsoluteYTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
                AbsoluteZTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
            }
            else if(sender == RadioRelative)
            {
                GridRelative.Height = 70;
                DistanceTextBox.IsEnabled = false;
                NPlan.IsEnabled = false;
                HPlan.IsEnabled = false;
                VPlan.IsEnabled = false;
                DistTextBox.IsEnabled = false;
                RXTextBox.IsEnabled = false;
                RYTextBox.IsEnabled = false;
                CreatePolarElement.IsEnabled = false;
                AbsoluteXTextBox.IsEnabled = false;
                AbsoluteYTextBox.IsEnabled = false;
                AbsoluteZTextBox.IsEnabled = false;
                CreateAbsoluteElement.IsEnabled = false;
                XTextBox.IsEnabled = true;
                YTextBox.IsEnabled = true;
                ZTextBox.IsEnabled = true;
                CreateElement.IsEnabled = true;
                XTextBox.Focus();
                _ShowPreviewLine = true;
                _ShowSmartLines = false;
                if(_DrawController != null)
                {
                    _DrawController.currentPoint = new G3.Point3D(0, 0, 0);
                    _DrawController.HideCurrentWorkplane();
                    _DrawController.InvalidateScene(false);
                }
                XTextBox.Text = ParamsDatabaseConfig.HiddenString(148);
                XTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
                YTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
                ZTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
            }
            else if(sender == RadioPolar)
            {
                GridPolar.Height = 70;
                DistanceTextBox.IsEnabled = false;
                NPlan.IsEnabled = false;
                HPlan.IsEnabled = false;
                VPlan.IsEnabled = false;
                DistTextBox.IsEnabled = true;
                DistTextBox.Focus();
                RXTextBox.IsEnabled = true;
                RYTextBox.IsEnabled = true;
                CreatePolarElement.IsEnabled = true;
                AbsoluteXTextBox.IsEnabled = false;
                AbsoluteYTextBox.IsEnabled = false;
                AbsoluteZTextBox.IsEnabled = false;
                CreateAbsoluteElement.IsEnabled = false;
                XTextBox.IsEnabled = false;
                YTextBox.IsEnabled = false;
                ZTextBox.IsEnabled = false;
                CreateElement.IsEnabled = false;
                _ShowPreviewLine = true;
                _ShowSmartLines = false;
                if(_DrawController != null)
                {
                    _DrawController.currentPoint = new G3.Point3D(0, 0, 0);
                    _DrawController.HideCurrentWorkplane();
                    _DrawController.InvalidateScene(false);
                }
                DistTextBox.Text = ParamsDatabaseConfig.HiddenString(148);
                DistTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
                RXTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
                RYTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
            }
            else if(sender == RadioReducer)
            {
                // Reducer mode only opens its grid and turns off both previews; the reducer line
                // itself is drawn through _ReducerMode. The enabled state of the other boxes is
                // left as it was.
                GridReducer.Height = 75;
                _ShowPreviewLine = false;
                _ShowSmartLines = false;
                if(_DrawController != null)
                {
                    _DrawController.currentPoint = new G3.Point3D(0, 0, 0);
                    _DrawController.HideCurrentWorkplane();
                    _DrawController.InvalidateScene(false);
                }
            }
            else
            {
                // RadioDistance, and any sender not matched above, lands here.
                GridDistance.Height = 70;
                DistanceTextBox.IsEnabled = true;
                DistanceTextBox.Focus();
                NPlan.IsEnabled = true;
                HPlan.IsEnabled = true;
                VPlan.IsEnabled = true;
                DistTextBox.IsEnabled = false;
                RXTextBox.IsEnabled = false;
                RYTextBox.IsEnabled = false;
                CreatePolarElement.IsEnabled = false;
                AbsoluteXTextBox.IsEnabled = false;
                AbsoluteYTextBox.IsEnabled = false;
                AbsoluteZTextBox.IsEnabled = false;
                CreateAbsoluteElement.IsEnabled = false;
                XTextBox.IsEnabled = false;
                YTextBox.IsEnabled = false;
                ZTextBox.IsEnabled = false;
                CreateElement.IsEnabled = false;
                _ShowPreviewLine = false;
                _ShowSmartLines = true;
                // The workplane is placed at the start point, normal to the DrawController's
                // PipeDirection, which matches the NPlan button highlighted below. It is skipped
                // while no start point has been set.
                if(_DrawController != null && _StartPoint != null)
                {
                    _DrawController.SetCurrentWorkplane(_StartPoint.X, _StartPoint.Y, _StartPoint.Z,
                    PlaneDirection.Normal, _DrawController.PipeDirection, true);
                }
                DistanceTextBox.Text = "";
            }

            if(_DrawController != null)
                _DrawController.InvalidateScene(false);

            // Every mode change resets the plan selection to NPlan, using a highlight brush with
            // an alpha of 150.
            if(_SelectedPlanButton != null)
                _SelectedPlanButton.Background = Brushes.Silver;
            _SelectedPlanButton = NPlan;
            _SelectedPlanButton.Background = new SolidColorBrush(Color.FromArgb(150, 222, 168, 48));
        }

        /// <summary>
        /// Relative mode reads the three boxes as an offset and converts each with ConvertToMKS. An
        /// all-zero offset creates nothing, and the boxes are reset either way.
        /// </summary>
        private void CreateElement_Click(object sender, RoutedEventArgs e)
        {
            if(!ParamsDatabaseConfig.InvokeReponse(124))
                return;
            if(_CreateElementAction == null)
                return;

            double vx, vy, vz;
            vx = _SelectionController.model.Units.ConvertToMKS(UNIT.Length, XTextBox.Text);
            vy = _SelectionController.model.Units.ConvertToMKS(UNIT.Length, YTextBox.Text);
            vz = _SelectionController.model.Units.ConvertToMKS(UNIT.Length, ZTextBox.Text);

            // For example, inputs of 0, 0 and 0 only reset the boxes, and no zero-length element
            // is requested.
            if(vx != 0 || vy != 0 || vz != 0)
                _CreateElementAction(vx, vy, vz, null);

            XTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
            YTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
            ZTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
        }
        
        /// <summary>
        /// PreviewKeyDown runs before the key reaches the box, so Return creates the element from
        /// the text as it stands. Every key, Return included, is then passed to KeyboardBinding.
        /// </summary>
        private void RelativeTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Return)
                CreateElement_Click(null, null);
            
            if(KeyboardBinding != null)
                KeyboardBinding(e);
        }

        /// <summary>
        /// Return creates an element along the snapped direction. Any other key redraws the scene
        /// so that the smart lines, which are drawn with this box, follow the input.
        /// </summary>
        private void DistanceTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Return)
            {
                CreateFromDistance();
            }
            else
            {
                // The text is saved before the redraw and written back afterwards, with the caret
                // at its end, so the user keeps typing where they were. Because this is a preview
                // event, the saved text is the value before the pressed key is applied.
                string vText = DistanceTextBox.Text;
                _DrawController.InvalidateScene(false);
                DistanceTextBox.Text = vText;
                DistanceTextBox.CaretIndex = DistanceTextBox.Text.Length;
            }

            if(KeyboardBinding != null)
                KeyboardBinding(e);
        }

        /// <summary>
        /// Distance mode builds an offset of the typed length, pointing from _StartPoint towards
        /// the DrawController's currentPoint. Nothing happens unless the length is positive and a
        /// snap is active.
        /// </summary>
        private void CreateFromDistance()
        {
            if(ParamsDatabaseConfig.InvokeReponse(128))
                return;
            if(_CreateElementAction == null)
                return;

            double vd = _SelectionController.model.Units.ConvertToMKS(UNIT.Length, DistanceTextBox.Text);

            if(vd > 0 && _DrawController.snapType != SnapType.None)
            {
                // Example: start (0, 0, 0), current point (3, 4, 0) and a typed length of 10 give
                // the unit vector (0.6, 0.8, 0) and the offset (6, 8, 0).
                G3.Vector3D ud = new G3.Vector3D(_DrawController.currentPoint.X - _StartPoint.X,
                _DrawController.currentPoint.Y - _StartPoint.Y, _DrawController.currentPoint.Z - _StartPoint.Z);
                ud.Normalize();
                double vx = vd * ud.X;
                double vy = vd * ud.Y;
                double vz = vd * ud.Z;

                // When the snap is on a point, the snapped Node goes to the callback with the
                // offset; for other snap kinds null is passed.
                Node vPoint = (_DrawController.snapType == SnapType.Point) ? _DrawController.OverlayPoint : null;

                _CreateElementAction(vx, vy, vz, vPoint);

                // The box is cleared and refocused only after an element is created, so an entry
                // that was not used stays in the box for correction.
                DistanceTextBox.Text = "";
                DistanceTextBox.Focus();
            }
        }

        /// <summary>
        /// Chooses the workplane orientation at the start point relative to PipeDirection: normal,
        /// horizontal, vertical or perpendicular. Any sender other than the first three buttons is
        /// taken as PPlan. The old highlight is cleared first, and focus returns to the distance
        /// box.
        /// </summary>
        private void PlanButton_Click(object sender, RoutedEventArgs e)
        {
            if(ParamsDatabaseConfig.InvokeReponse(132))
                return;

            if(_SelectedPlanButton != null)
                _SelectedPlanButton.Background = Brushes.Silver;
            
            if(sender == NPlan)
            {
                _SelectedPlanButton = NPlan;
                _DrawController.SetCurrentWorkplane(_StartPoint.X, _StartPoint.Y, _StartPoint.Z,
                PlaneDirection.Normal, _DrawController.PipeDirection, true);
            }
            else if(sender == HPlan)
            {
                _SelectedPlanButton = HPlan;
                _DrawController.SetCurrentWorkplane(_StartPoint.X, _StartPoint.Y, _StartPoint.Z,
                PlaneDirection.Horizontal, _DrawController.PipeDirection, true);
            }
            else if(sender == VPlan)
            {
                _SelectedPlanButton = VPlan;
                _DrawController.SetCurrentWorkplane(_StartPoint.X, _StartPoint.Y, _StartPoint.Z,
                PlaneDirection.Vertical, _DrawController.PipeDirection, true);
            }
            else
            {
                _SelectedPlanButton = PPlan;
                _DrawController.SetCurrentWorkplane(_StartPoint.X, _StartPoint.Y, _StartPoint.Z,
                PlaneDirection.Perpendicular, _DrawController.PipeDirection, true);
            }

            if(_SelectedPlanButton != null)
                _SelectedPlanButton.Background = new SolidColorBrush(Color.FromArgb(150, 222, 168, 48));

            DistanceTextBox.Focus();
        }

        /// <summary>
        /// Polar mode starts from the vector (r, 0, 0), with r converted by ConvertToMKS, and turns
        /// it by the two typed angles about axes chosen by which model axis is vertical. With both
        /// angles at 0 the offset stays (r, 0, 0).
        /// </summary>
        private void CreatePolarElement_Click(object sender, RoutedEventArgs e)
        {
            if(ParamsDatabaseConfig.InvokeReponse(136))
                return;
            if(_CreateElementAction == null)
                return;

            double r = _SelectionController.model.Units.ConvertToMKS(UNIT.Length, DistTextBox.Text);
            double angleX, angleY;
            // The angles are parsed as plain numbers with double.TryParse, with no unit
            // conversion, and unreadable text counts as 0.
            if(!double.TryParse(RXTextBox.Text, out angleX))
                angleX = 0;
            if(!double.TryParse(RYTextBox.Text, out angleY))
                angleY = 0;

            double x = r, y = 0, z = 0;
            double vNormX = 0, vNormY = 0, vNormZ = 0;

            // With Y vertical, the RYTextBox angle turns about Z first and the RXTextBox angle
            // then turns about Y. Otherwise the first angle, with its sign reversed, turns about Y
            // and the second about Z. The order matters, since turns about different axes do not
            // commute.
            if(_DrawController.ModelYVertical())
            {
                Obdanix.Helper.Geometry.RotateZ(x, y, z, angleY, out vNormX, out vNormY, out vNormZ);
                Obdanix.Helper.Geometry.RotateY(vNormX, vNormY, vNormZ, angleX, out x, out y, out z);
            }
            else
            {
                Obdanix.Helper.Geometry.RotateY(x, y, z, -angleY, out vNormX, out vNormY, out vNormZ);
                Obdanix.Helper.Geometry.RotateZ(vNormX, vNormY, vNormZ, angleX, out x, out y, out z);
            }

            // A zero-length result creates nothing; the boxes are reset either way.
            if(x != 0 || y != 0 || z != 0)
                _CreateElementAction(x, y, z, null);

            DistTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
            RXTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
            RYTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
        }

        private void PolarTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Return)
                CreatePolarElement_Click(null, null);

            if(KeyboardBinding != null)
                KeyboardBinding(e);
        }

        /// <summary>
        /// Live preview of relative mode: the end point is the start point plus the typed offset.
        /// </summary>
        private void RelativeTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if(ParamsDatabaseConfig.InvokeReponse(140))
                return;
            if(!_IsActive || _StartPoint == null)
                return;

            double x, y, z;
            x = _SelectionController.model.Units.ConvertToMKS(UNIT.Length, XTextBox.Text);
            y = _SelectionController.model.Units.ConvertToMKS(UNIT.Length, YTextBox.Text);
            z = _SelectionController.model.Units.ConvertToMKS(UNIT.Length, ZTextBox.Text);

            _EndPoint.X = _StartPoint.X + x;
            _EndPoint.Y = _StartPoint.Y + y;
            _EndPoint.Z = _StartPoint.Z + z;

            // currentPoint is given the _EndPoint object itself, so DrawOverlay draws the section
            // up to the new end.
            _DrawController.currentPoint = _EndPoint;
            _DrawController.InvalidateScene(false);
        }

        /// <summary>
        /// Reducer preview. It places _ReducerStartPoint, shifted across the pipe when the
        /// concentric box is checked, and puts _EndPoint at r along ReducerDirection from it.
        /// AngleTextBox_SelectionChanged, ConcentricCheckBox_Click and SetReducerDistValue also
        /// call it.
        /// </summary>
        private void ReducerDistTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if(!ParamsDatabaseConfig.InvokeReponse(144))
                return;
            if(!_IsActive || _StartPoint == null)
                return;

            double r = _SelectionController.model.Units.ConvertToMKS(UNIT.Length, ReducerDistTextBox.Text);
            double a;
            // Unlike the polar angles, this angle is converted from degrees to radians before
            // Math.Cos and Math.Sin use it; unreadable text counts as 0.
            if(!double.TryParse(AngleTextBox.Text, out a))
                a = 0;
            a = Obdanix.Helper.Geometry.DegreeToRadian(a);

            // The sideways shift needs two unit vectors at right angles to ReducerDirection; up is
            // the cross product of the model's vertical axis with that direction.
            if(ConcentricCheckBox.IsChecked.Value)
            {
                System.Windows.Media.Media3D.Vector3D up, upp;

                if(_SelectionController.model.ZVertical)
                    up = System.Windows.Media.Media3D.Vector3D.CrossProduct(Obdanix.Helper.Geometry.Zdirection, ReducerDirection);
                else
                    up = System.Windows.Media.Media3D.Vector3D.CrossProduct(Obdanix.Helper.Geometry.Ydirection, ReducerDirection);

                // A zero cross product means ReducerDirection lies along the vertical axis. X is
                // then used for up, and the other horizontal axis for upp. The sign of upp depends
                // on whether AngleBetween reports exactly 0 degrees between the vertical axis and
                // the direction.
                if(up.LengthSquared == 0)
                {
                    double sign;
                    if(_SelectionController.model.ZVertical)
                        sign = (System.Windows.Media.Media3D.Vector3D.AngleBetween(Obdanix.Helper.Geometry.Zdirection, ReducerDirection) == 0) ? 1 : -1;
                    else
                        sign = (System.Windows.Media.Media3D.Vector3D.AngleBetween(Obdanix.Helper.Geometry.Ydirection, ReducerDirection) == 0) ? -1 : 1;

                    up = Obdanix.Helper.Geometry.Xdirection;
                    upp = _SelectionController.model.ZVertical ? sign * Obdanix.Helper.Geometry.Ydirection : sign * Obdanix.Helper.Geometry.Zdirection;
                }
                else
                {
                    // upp = ReducerDirection × up is at right angles to both. Both vectors are
                    // normalized, so the shift below has a length of ReducerDiameter1 / 2.
                    upp = System.Windows.Media.Media3D.Vector3D.CrossProduct(ReducerDirection, up);
                    up.Normalize();
                    upp.Normalize();
                }

                // Example: with Z vertical, ReducerDirection (1, 0, 0) gives up (0, 1, 0) and upp
                // (0, 0, 1). With ReducerDiameter1 0.2, an angle of 0 shifts the start 0.1 along
                // Y, and an angle of 90 shifts it 0.1 along Z.
                double x = ReducerDiameter1 / 2 * Math.Cos(a);
                double y = ReducerDiameter1 / 2 * Math.Sin(a);

                _ReducerStartPoint.X = _StartPoint.X + up.X * x + upp.X * y;
                _ReducerStartPoint.Y = _StartPoint.Y + up.Y * x + upp.Y * y;
                _ReducerStartPoint.Z = _StartPoint.Z + up.Z * x + upp.Z * y;
            }
            else
            {
                _ReducerStartPoint.X = _StartPoint.X;
                _ReducerStartPoint.Y = _StartPoint.Y;
                _ReducerStartPoint.Z = _StartPoint.Z;
            }

            // _EndPoint lies r times ReducerDirection past the shifted start, so the preview line
            // runs parallel to the reducer axis.
            _EndPoint.X = _ReducerStartPoint.X + r * ReducerDirection.X;
            _EndPoint.Y = _ReducerStartPoint.Y + r * ReducerDirection.Y;
            _EndPoint.Z = _ReducerStartPoint.Z + r * ReducerDirection.Z;
            _DrawController.currentPoint = _EndPoint;
            _DrawController.InvalidateScene(false);
        }

        /// <summary>
        /// Any angle change recomputes the reducer preview with the same code as a distance change.
        /// </summary>
        private void AngleTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            ReducerDistTextBox_SelectionChanged(null, null);
        }

        /// <summary>
        /// The angle matters only when the sideways shift is applied, so its box is enabled only
        /// while the concentric box is checked; the preview is then recomputed.
        /// </summary>
        private void ConcentricCheckBox_Click(object sender, RoutedEventArgs e)
        {
            AngleTextBox.IsEnabled = (bool)(ConcentricCheckBox.IsChecked);
            ReducerDistTextBox_SelectionChanged(null, null);
        }

        /// <summary>
        /// Builds the offset for the reducer outlet. The sideways shift from the start point to
        /// _ReducerStartPoint is reversed, scaled by ReducerDiameter2 / ReducerDiameter1 and added
        /// to the end of the preview line.
        /// </summary>
        private void CreateReducerElement_Click(object sender, RoutedEventArgs e)
        {
            if(!ParamsDatabaseConfig.InvokeReponse(148))
                return;

            if((_CreateElementAction != null)&&(_StartPoint != null)&&(_ReducerStartPoint != null))
            {
                double offsetX, offsetY, offsetZ;

                // Example: start (0, 0, 0), _ReducerStartPoint (0, 0.1, 0), diameters 0.2 and 0.1
                // and end (1, 0.1, 0) give an offset of (0, -0.05, 0) and a result of (1, 0.05,
                // 0). The outlet centre then sits one outlet radius below the shifted line at 0.1.
                // When the box is unchecked the shift is zero and the result is r times
                // ReducerDirection.
                offsetX = (_StartPoint.X - _ReducerStartPoint.X) * ReducerDiameter2 / ReducerDiameter1;
                offsetY = (_StartPoint.Y - _ReducerStartPoint.Y) * ReducerDiameter2 / ReducerDiameter1;
                offsetZ = (_StartPoint.Z - _ReducerStartPoint.Z) * ReducerDiameter2 / ReducerDiameter1;

                // The result is measured from _StartPoint, like the offsets of every other mode.
                double x = _EndPoint.X + offsetX - _StartPoint.X;
                double y = _EndPoint.Y + offsetY - _StartPoint.Y;
                double z = _EndPoint.Z + offsetZ - _StartPoint.Z;

                _CreateElementAction(x, y, z, null);
            }
        }

        /// <summary>
        /// Return creates the element from the absolute coordinates; every key is then passed to
        /// KeyboardBinding.
        /// </summary>
        private void AbsoluteTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Return)
                CreateAbsoluteElement_Click(null, null);

            if(KeyboardBinding != null)
                KeyboardBinding(e);
        }

        /// <summary>
        /// Absolute preview: the typed coordinates, converted with ConvertToMKS, become _EndPoint
        /// directly rather than being added to the start point.
        /// </summary>
        private void AbsoluteTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if(!ParamsDatabaseConfig.InvokeReponse(152))
                return;
            if(!_IsActive || _StartPoint == null)
                return;

            _EndPoint.X = _SelectionController.model.Units.ConvertToMKS(UNIT.Length, AbsoluteXTextBox.Text);
            _EndPoint.Y = _SelectionController.model.Units.ConvertToMKS(UNIT.Length, AbsoluteYTextBox.Text);
            _EndPoint.Z = _SelectionController.model.Units.ConvertToMKS(UNIT.Length, AbsoluteZTextBox.Text);
            _DrawController.currentPoint = _EndPoint;
            _DrawController.InvalidateScene(false);
        }

        /// <summary>
        /// Absolute mode turns the typed point into an offset by subtracting _StartPoint. For
        /// example, start (1, 2, 0) and point (4, 6, 0) give (3, 4, 0). The boxes are reset after
        /// the call.
        /// </summary>
        private void CreateAbsoluteElement_Click(object sender, RoutedEventArgs e)
        {
            if(!ParamsDatabaseConfig.InvokeReponse(156))
                return;
            if(_CreateElementAction == null || _StartPoint == null)
                return;

            double x, y, z;
            x = _SelectionController.model.Units.ConvertToMKS(UNIT.Length, AbsoluteXTextBox.Text);
            y = _SelectionController.model.Units.ConvertToMKS(UNIT.Length, AbsoluteYTextBox.Text);
            z = _SelectionController.model.Units.ConvertToMKS(UNIT.Length, AbsoluteZTextBox.Text);

            _CreateElementAction(x - _StartPoint.X, y - _StartPoint.Y, z - _StartPoint.Z, null);

            AbsoluteXTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
            AbsoluteYTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
            AbsoluteZTextBox.Text = ParamsDatabaseConfig.HiddenString(140);
        }

        /// <summary>
        /// Lets the host fill in the reducer length. The number is written with double.ToString and
        /// read back through ConvertToMKS like typed input, then the preview is recomputed.
        /// </summary>
        public void SetReducerDistValue(double aDistance)
        {
            ReducerDistTextBox.Text = aDistance.ToString();
            ReducerDistTextBox_SelectionChanged(null, null);
        }

        /// <summary>
        /// Polar preview: the same rotations as CreatePolarElement_Click, but the result is added
        /// to _StartPoint to give the end point rather than being sent as an offset.
        /// </summary>
        private void PolarTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if(!ParamsDatabaseConfig.InvokeReponse(160))
                return;
            if(!_IsActive || _StartPoint == null)
                return;

            double r = _SelectionController.model.Units.ConvertToMKS(UNIT.Length, DistTextBox.Text);
            double angleX, angleY;
            if(!double.TryParse(RXTextBox.Text, out angleX))
                angleX = 0;
            if(!double.TryParse(RYTextBox.Text, out angleY))
                angleY = 0;

            double x = 0, y = 0, z = 0;

            if(_DrawController.ModelYVertical())
            {
                Obdanix.Helper.Geometry.RotateZ(r, 0, 0, angleY, out x, out y, out z);
                Obdanix.Helper.Geometry.RotateY(x, y, z, angleX, out double lX, out double lY, out double lZ);
                _EndPoint.X = lX; _EndPoint.Y = lY; _EndPoint.Z = lZ;
            }
            else
            {
                Obdanix.Helper.Geometry.RotateY(r, 0, 0, -angleY, out x, out y, out z);
                Obdanix.Helper.Geometry.RotateZ(x, y, z, angleX, out double lX, out double lY, out double lZ);
                _EndPoint.X = lX; _EndPoint.Y = lY; _EndPoint.Z = lZ;
            }

            _EndPoint.X += _StartPoint.X;
            _EndPoint.Y += _StartPoint.Y;
            _EndPoint.Z += _StartPoint.Z;

            _DrawController.currentPoint = _EndPoint;
            _DrawController.InvalidateScene(false);
        }

        public void TranslateAll()
        {
            
        }

        /// <summary>
        /// A click that selects a Node confirms the pending distance entry, just as Return does in
        /// the distance box; with an empty box it does nothing.
        /// </summary>
        public void MouseDownWithSelection(object aSelectedObject)
        {
            if(aSelectedObject is Node && DistanceTextBox.Text != "")
                CreateFromDistance();
        }
    }
}
