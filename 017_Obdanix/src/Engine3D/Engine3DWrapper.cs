/*
 * A WPF user control wraps an Eyeshot Design scene, MainScene, sets up its camera, view cube
 * labels and shading, and re-raises the scene's overlay, selection and mouse-up events as its own
 * events. Mouse and key handlers adjust rotation behaviour: a middle-button press shows the
 * rotation centre, and any mouse move switches rotation to turntable mode. When the view changes,
 * a preset view is turned into Azimuth and Elevation degrees, then the scene zooms to fit. A
 * DispatcherTimer ticks about every 42 ms between StartEngineAnimation and StopEngineAnimation,
 * and each tick queues the OnDesign3Animating event through the dispatcher.
 */
namespace Obdanix.Engine3D
{
    using devDept.Eyeshot.Entities;
    using System;
    using devDept.Graphics;
    using devDept.Geometry;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Controls;
    using Brush = System.Windows.Media.Brush;
    using Point = System.Windows.Point;
    using System.Windows.Input;
    using Eyeshot = devDept.Eyeshot;
    using System.Windows.Threading;

    /// <summary>
    /// Interaction logic for Engine3DWrapper.xaml
    /// </summary>
    public partial class Engine3D : UserControl
    {
        /// <summary>
        /// True only while the middle button was pressed at the last mouse down or up, and mirrored
        /// into the viewport's Rotate.ShowCenter.
        /// </summary>
        bool _autoRotateToCenter = false;
        /// <summary>
        /// Set by OnKeyDown to true only for a left Ctrl key-down; any other key-down or any key-up
        /// clears it.
        /// </summary>
        bool ctrlhold = false;
        /// <summary>
        /// Cursor position relative to MainScene at the most recent mouse-down.
        /// </summary>
        Point downPoint;
        /// <summary>
        /// Degrees set by OnViewChanged: Right is 0, Front 90, Left 180 and Rear 270, with two-face
        /// views halfway between, e.g. FrontRight 45.
        /// </summary>
        public double Azimuth = 0;
        /// <summary>
        /// Degrees above the horizontal: 0 for side views, 45 for views that include Top, 90 for
        /// Top and -90 for Bottom.
        /// </summary>
        public double Elevation = 0;
        /// <summary>
        /// A 90 degree rotation about the X axis, built once in InitializeTimerAndOverlay.
        /// </summary>
        Quaternion NorthTable;
        public event EventHandler<CWDrawOverlayArgs> OnDesign3DDrawOverlay;
        public event EventHandler<devDept.Eyeshot.Workspace.SelectionChangedEventArgs> OnDesign3DSelectionChanged;
        public event EventHandler<CWMouseButtonEventArgs> OnDesign3DMouseUp;
        /// <summary>
        /// Raised with null event args once per timer tick while the animation runs.
        /// </summary>
        public event EventHandler OnDesign3Animating;
        DispatcherTimer _animationTimer;

        public Engine3D()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because it subscribes to MainScene and sets its
            // properties.
            InitializeTimerAndOverlay();
        }

        private void InitializeTimerAndOverlay()
        {
            _animationTimer = new DispatcherTimer();
            MainScene.OnDesign3DDrawOverlay += MainScene_OnDesign3DDrawOverlay;
            _animationTimer.Tick += AnimationTimer_Tick;
            // 1000 / 42 gives about 23.8 ticks per second.
            _animationTimer.Interval = TimeSpan.FromMilliseconds(42); // ~24fps
            NorthTable = new Quaternion(Vector3D.AxisX, 90);
            // Pick box of 10 pixels around the cursor for selection hits.
            MainScene.PickBoxSize = 10;
        }
        public void InitializeCamera()
        {
            // With Y up the camera starts from TopRearRight and only the back (Y) and right (X)
            // ring labels are shown; otherwise it starts from TopFrontRight with front (Z) and
            // right (X) labels.
            if (MainScene.OrientationMode == orientationType.UpAxisY)
            {
                MainScene.ActiveViewport.InitialView = devDept.Eyeshot.viewType.TopRearRight;
                MainScene.SetView(devDept.Eyeshot.viewType.TopRearRight, true, true);
                MainScene.ActiveViewport.ViewCubeIcon.FrontRingLabel = ' ';
                MainScene.ActiveViewport.ViewCubeIcon.BackRingLabel = 'Y';
                MainScene.ActiveViewport.ViewCubeIcon.RightRingLabel = 'X';
                MainScene.ActiveViewport.ViewCubeIcon.LeftRingLabel = ' ';
            }
            else
            {
                MainScene.ActiveViewport.InitialView = devDept.Eyeshot.viewType.TopFrontRight;
                MainScene.SetView(devDept.Eyeshot.viewType.TopFrontRight, true, true);
                MainScene.ActiveViewport.ViewCubeIcon.FrontRingLabel = 'Z';
                MainScene.ActiveViewport.ViewCubeIcon.BackRingLabel = ' ';
                MainScene.ActiveViewport.ViewCubeIcon.RightRingLabel = 'X';
                MainScene.ActiveViewport.ViewCubeIcon.LeftRingLabel = ' ';
            }
            // Turns off reflections, shadows and environment mapping, places the ground plane at
            // distance 0 and hides the origin symbol, whichever orientation branch ran.
            MainScene.Rendered.PlanarReflections = false;
            MainScene.GroundPlaneDistance = 0;
            (MainScene.Rendered as devDept.Eyeshot.DisplayModeSettingsShaded).ShadowMode = shadowType.None;
            MainScene.Rendered.EnvironmentMapping = false;
            MainScene.ActiveViewport.OriginSymbol.Visible = false;
        }
        public devDept.Eyeshot.Design Scene()
        {
            return MainScene;
        }
        private void MainScene_OnDesign3DDrawOverlay(object sender, CWDrawOverlayArgs e)
        {
            OnDesign3DDrawOverlay?.Invoke(this, e);
        }
        private void OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            downPoint = e.GetPosition((IInputElement)MainScene);
            // A left or right click leaves MiddleButton released, so this turns the centre marker
            // off.
            _autoRotateToCenter = (e.MiddleButton == MouseButtonState.Pressed);
            MainScene.ActiveViewport.Rotate.ShowCenter = _autoRotateToCenter;
        }
        private void OnMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Set on every move, so a rotation mode set elsewhere is reset to turntable as soon as
            // the mouse moves.
            MainScene.ActiveViewport.Rotate.RotationMode = devDept.Eyeshot.rotationType.Turntable;
        }
        private void OnMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // On a middle-button release the button is no longer pressed, so the centre marker is
            // hidden again.
            _autoRotateToCenter = (e.MiddleButton == MouseButtonState.Pressed);
            MainScene.ActiveViewport.Rotate.ShowCenter = _autoRotateToCenter;
        }
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            ctrlhold = e.Key == Key.LeftCtrl && e.IsDown;
        }
        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            ctrlhold = false;
        }
        private void OnViewChanged(object sender, devDept.Eyeshot.Workspace.ViewChangedEventArgs e)
        {
            switch (e.ViewType)
            {
                case devDept.Eyeshot.viewType.Front:
                    Azimuth = 90;
                    Elevation = 0;
                    break;
                case devDept.Eyeshot.viewType.Right:
                    Azimuth = 0;
                    Elevation = 0;
                    break;
                case devDept.Eyeshot.viewType.Rear:
                    Azimuth = 270;
                    Elevation = 0;
                    break;
                case devDept.Eyeshot.viewType.Left:
                    Azimuth = 180;
                    Elevation = 0;
                    break;
                case devDept.Eyeshot.viewType.Top:
                    Azimuth = 90;
                    Elevation = 90;
                    break;
                case devDept.Eyeshot.viewType.Bottom:
                    Azimuth = 90;
                    Elevation = -90;
                    break;
                case devDept.Eyeshot.viewType.Trimetric:
                    // Resets the camera to the initial view but leaves Azimuth and Elevation at
                    // their previous values.
                    InitializeCamera();
                    break;
                case devDept.Eyeshot.viewType.FrontRight:
                    Azimuth = 45;
                    Elevation = 0;
                    break;
                case devDept.Eyeshot.viewType.FrontTop:
                    Azimuth = 90;
                    Elevation = 45;
                    break;
                case devDept.Eyeshot.viewType.FrontLeft:
                    Azimuth = 135;
                    Elevation = 0;
                    break;
                case devDept.Eyeshot.viewType.RightRear:
                    Azimuth = 315;
                    Elevation = 0;
                    break;
                case devDept.Eyeshot.viewType.RightTop:
                    Azimuth = 0;
                    Elevation = 45;
                    break;
                case devDept.Eyeshot.viewType.RearLeft:
                    Azimuth = 225;
                    Elevation = 0;
                    break;
                case devDept.Eyeshot.viewType.RearTop:
                    Azimuth = 270;
                    Elevation = 45;
                    break;
                case devDept.Eyeshot.viewType.LeftTop:
                    Azimuth = 180;
                    Elevation = 45;
                    break;
                case devDept.Eyeshot.viewType.TopFrontLeft:
                    Azimuth = 135;
                    Elevation = 45;
                    break;
                case devDept.Eyeshot.viewType.TopFrontRight:
                    Azimuth = 45;
                    Elevation = 45;
                    break;
                case devDept.Eyeshot.viewType.TopRearRight:
                    Azimuth = 315;
                    Elevation = 45;
                    break;
                case devDept.Eyeshot.viewType.TopRearLeft:
                    Azimuth = 225;
                    Elevation = 45;
                    break;
                // Any view type not listed keeps the previous Azimuth and Elevation, but still
                // gets the zoom and redraw below.
                default:
                    break;
            }
            // Runs after every case, so each view change also refits the model and redraws.
            MainScene.ZoomFit();
            MainScene.Invalidate();
        }
        private void OnSelectionChanged(object sender, devDept.Eyeshot.Workspace.SelectionChangedEventArgs e)
        {
            OnDesign3DSelectionChanged?.Invoke(this, e);
        }
        private void MainScene_OnDesign3DMouseUp(object sender, CWMouseButtonEventArgs e)
        {
            OnDesign3DMouseUp?.Invoke(this, e);
        }
        public void StartEngineAnimation()
        {
            // Stopping before starting restarts the interval, so the first tick comes a full 42 ms
            // after the call even if the timer was already running.
            _animationTimer.Stop();
            _animationTimer.Start();
        }
        public void StopEngineAnimation()
        {
            _animationTimer.Stop();
        }
        private void AnimationTimer_Tick(object sender, EventArgs e)
        {
            // Queues the raise on the control's dispatcher instead of raising it directly, so
            // subscribers run after this tick handler returns.
            Dispatcher.BeginInvoke(new Action(DispatchAnimating));
        }
        private void RaiseAnimating()
        {
                // Passes null as the event args, so subscribers must not read them.
                OnDesign3Animating?.Invoke(this, null);
        }

        private void DispatchAnimating()
        {
            RaiseAnimating();
        }
    }
}
