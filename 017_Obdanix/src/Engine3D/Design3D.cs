/*
 * An Eyeshot Design viewport that passes mouse-up, mouse-move and overlay drawing on to its own
 * events, and keeps certain key presses away from the base control. The flag
 * m_ShouldPaintBackBuffer links the input handlers to DrawOverlay. A middle-button press or a
 * mouse wheel turn clears the flag, and mouse-up or the wheel timer sets it again. While the flag
 * is clear, overlay subscribers are not called. The wheel timer restarts on each wheel turn, so
 * drawing resumes 500 ms after the last one.
 */
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Obdanix.Engine3D
{
    /// <summary>
    /// Handled is copied back onto the WPF event in OnMouseUp, so a subscriber that sets it marks
    /// the original mouse-up as handled.
    /// </summary>
    public class CWMouseButtonEventArgs : EventArgs
    {
        public System.Windows.Point MousePosition { get; set; }
        public MouseButton MouseButton { get; set; }
        public bool Handled { get; set; }

        public CWMouseButtonEventArgs() { }
    }

    public class CWMouseEventArgs : EventArgs
    {
        public System.Windows.Point MousePosition { get; set; }

        public CWMouseEventArgs() { }
    }

    public class CWDrawOverlayArgs : EventArgs
    {
        public RenderContextBase RenderContext { get; set; }

        public CWDrawOverlayArgs() { }
    }

    public class Design3D : Design
    {
        public event EventHandler<CWMouseButtonEventArgs> OnDesign3DMouseUp;
        public event EventHandler<CWMouseEventArgs> OnDesign3DMouseMove;
        public event EventHandler<CWDrawOverlayArgs> OnDesign3DDrawOverlay;

        /// <summary>
        /// Starts true, so the overlay event fires until an input handler clears the flag.
        /// </summary>
        bool m_ShouldPaintBackBuffer = true;
        DispatcherTimer m_MouseWheelTimer;

        public Design3D()
        {
            // Each wheel turn stops and restarts this timer, so it ticks only after 500 ms without
            // wheel input.
            m_MouseWheelTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
            m_MouseWheelTimer.Tick += MouseWheelTimer_Tick;
        }


        protected override void OnMouseDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Only the middle button clears the flag, so left and right presses leave overlay
                // drawing on.
                m_ShouldPaintBackBuffer = e.ChangedButton != System.Windows.Input.MouseButton.Middle;

                if (!m_ShouldPaintBackBuffer)
                {
                    // Requests a redraw right away, so the overlay is dropped at the start of a
                    // middle-button drag.
                    base.Invalidate();
                }

                base.OnMouseDown(e);
            }
            catch (Exception)
            {
            }
        }

        protected override void OnMouseUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            // Any button release turns overlay drawing back on, which ends the middle-button
            // suppression.
            m_ShouldPaintBackBuffer = true;

            var mb = new CWMouseButtonEventArgs();
            mb.MousePosition = GetMousePosition(e);
            mb.MouseButton = e.ChangedButton;

            OnDesign3DMouseUp?.Invoke(this, mb);

            // Set before base.OnMouseUp runs, so the base handler already sees the subscriber's
            // choice.
            e.Handled = mb.Handled;
            try
            {
                base.OnMouseUp(e);
            }
            catch (Exception)
            {
            }
        }

        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            CWMouseEventArgs ar = new CWMouseEventArgs();
            ar.MousePosition = GetMousePosition(e);

            if (OnDesign3DMouseMove != null)
                OnDesign3DMouseMove(this, ar);

            // Paints and swaps on every move, after subscribers have had a chance to update their
            // state.
            PaintBackBuffer();
            SwapBuffers();

            base.OnMouseMove(e);
        }

        protected override void OnMouseWheel(System.Windows.Input.MouseWheelEventArgs e)
        {
            m_ShouldPaintBackBuffer = false;
            m_MouseWheelTimer.Stop();
            m_MouseWheelTimer.Start();

            base.OnMouseWheel(e);
        }

        /// <summary>
        /// Runs once after the wheel goes quiet: it turns overlay drawing back on and invalidates,
        /// so the overlay is drawn again.
        /// </summary>
        void MouseWheelTimer_Tick(object sender, EventArgs e)
        {
            m_MouseWheelTimer.Stop();
            m_ShouldPaintBackBuffer = true;
            base.Invalidate();
        }

        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            // These keys return without reaching the base handler. Modifiers must equal Control
            // exactly, so Ctrl+Shift+C still goes to the base.
            if (e.Key == System.Windows.Input.Key.Delete ||
                (e.Key == System.Windows.Input.Key.C && e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.Control) ||
                (e.Key == System.Windows.Input.Key.X && e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.Control) ||
                (e.Key == System.Windows.Input.Key.V && e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.Control) ||
                (e.Key == System.Windows.Input.Key.A && e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.Control))
                return;

            base.OnKeyDown(e);
        }

        protected override void DrawOverlay(DrawSceneParams myParams)
        {
            // The base overlay is always drawn, but subscribers are skipped during middle-button
            // drags and wheel bursts.
            if (m_ShouldPaintBackBuffer)
            {
                CWDrawOverlayArgs ar = new CWDrawOverlayArgs();
                ar.RenderContext = this.RenderContext;

                if (OnDesign3DDrawOverlay != null)
                    OnDesign3DDrawOverlay(this, ar);
            }

            base.DrawOverlay(myParams);
        }

        public void ScreenTo3DPlane(System.Windows.Point MousePosition, Plane plane, out Point3D point)
        {
            // Converts the WPF point with RenderContextUtility.ConvertPoint before the base
            // ScreenToPlane call.
            base.ScreenToPlane(RenderContextUtility.ConvertPoint(MousePosition), plane, out point);
        }

        public void Draw3DText(int x, int y, string text, Font textfont, Color textcolor, ContentAlignment textalignment)
        {
            base.DrawText(x, y, text, textfont, textcolor, textalignment);
        }

        /// <summary>
        /// Looks for a parent Grid whose own parent is an Engine3D. Any other layout makes this
        /// silently do nothing, and the same holds for StopEngineAnimation.
        /// </summary>
        public void StartEngineAnimation()
        {
            var grid = this.Parent as System.Windows.Controls.Grid;
            if (grid != null)
            {
                var engine3d = grid.Parent as Engine3D;
                if (engine3d != null)
                    engine3d.StartEngineAnimation();
            }
        }

        public void StopEngineAnimation()
        {
            var grid = this.Parent as System.Windows.Controls.Grid;
            if (grid != null)
            {
                var engine3d = grid.Parent as Engine3D;
                if (engine3d != null)
                    engine3d.StopEngineAnimation();
            }
        }
    }
}
