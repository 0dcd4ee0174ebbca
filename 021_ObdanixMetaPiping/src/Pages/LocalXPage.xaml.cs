/*
 * Edits an element's local X direction through three text boxes and can overlay the resulting
 * local axes at the middle of the flagged element. SetValues loads a vector and element, GetValues
 * parses the boxes back, and GetGraphicalValues replaces an all-zero vector with a default derived
 * from the element. Drawing, selection handling and rotation all do nothing until
 * SetDrawController has supplied a controller. Left and Right keys rotate the local X in 90-degree
 * steps about the direction given by the controller's start and current points, writing the result
 * back through SetValues.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Windows.Input;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.Helper;
using Obdanix.SDK;
using Obdanix.MetaPiping.Conception.Configurations;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for LocalXPage.xaml
    /// </summary>
    public partial class LocalXPage : Page
    {

        public LocalXPage()
        {
            InitializeComponent();
        }
        IObdanixApplication m_Application;
        DrawController _DrawController;

        /// <summary>
        /// Toggled by ShowButton and cleared by every SetValues call, so loading new values hides
        /// the overlay.
        /// </summary>
        bool m_Moving = false;
        /// <summary>
        /// A null element hides ShowButton and shows ArrowText instead.
        /// </summary>
        Element m_CurrelyFlagged = null;
        /// <summary>
        /// Absolute rotation in degrees, kept at 0, 90, 180 or 270 by the key handler; SetValues
        /// resets it only when given a zero vector.
        /// </summary>
        double m_CurrAngle = 0.0;

        /// <summary>
        /// Last known vector, compared in LocalX_SelectionChanged so the scene is invalidated only
        /// on a real change.
        /// </summary>
        Vector3D m_LocalX = new Vector3D(0, 0, 0);

        public void SetApplication(IObdanixApplication application)
        {
            m_Application = application;
        }

        public void SetValues(double aXx, double aXy, double aXz, Element aElement)
        {
            m_CurrelyFlagged = aElement;

            // Hide or show buttons
            ShowButton.Visibility = (m_CurrelyFlagged != null) ? Visibility.Visible : Visibility.Hidden;
            ArrowText.Visibility = (m_CurrelyFlagged == null) ? Visibility.Visible : Visibility.Hidden;

            // A zero vector means no explicit local X, so the boxes are left blank, which
            // GetValues reads back as zero.
            if (aXx == 0 && aXy == 0 && aXz == 0)
            {
                Xx.Text = "";
                Xy.Text = "";
                Xz.Text = "";
                m_CurrAngle = 0.0;
            }
            else
            {
                Xx.Text = StrUtils.SmartFormat(aXx, 10);
                Xy.Text = StrUtils.SmartFormat(aXy, 10);
                Xz.Text = StrUtils.SmartFormat(aXz, 10);
            }

            m_Moving = false;

            m_LocalX.X = aXx;
            m_LocalX.Y = aXy;
            m_LocalX.Z = aXz;
        }

        // Enabled / disabled all TextBoxes
        public void EnableValues(bool aEnabled)
        {
            Xx.IsEnabled = aEnabled;
            Xy.IsEnabled = aEnabled;
            Xz.IsEnabled = aEnabled;
        }

        public void GetValues(out double aXx, out double aXy, out double aXz)
        {
            // Empty or unparsable text becomes 0, so a blank box counts as a zero component.
            if (!Double.TryParse(Xx.Text, out aXx))
                aXx = 0;

            if (!Double.TryParse(Xy.Text, out aXy))
                aXy = 0;

            if (!Double.TryParse(Xz.Text, out aXz))
                aXz = 0;
        }

        public void GetGraphicalValues(out double aXx, out double aXy, out double aXz)
        {
            GetValues(out aXx, out aXy, out aXz);
            // An all-zero result means unspecified, so a default is built from the element's
            // direction; this needs m_CurrelyFlagged to be non-null, which DrawOverlay checks
            // first.
            if (aXx == 0 && aXy == 0 && aXz == 0)
            {
                Vector3D normalizedDXdNormal = m_CurrelyFlagged.DL / m_CurrelyFlagged.DL.Length;

                Reducer reducer = m_CurrelyFlagged as Reducer;
                // Reducers take their direction from ModelHelper rather than from DL.
                if (reducer != null) normalizedDXdNormal = ModelHelper.CalculateReducerDirection(reducer);

                ModelHelper.GetLocalXDir(normalizedDXdNormal, out aXx, out aXy, out aXz);
            }
        }

        public Vector3D GetXDir()
        {
            double lXx, lXy, lXz;
            GetValues(out lXx, out lXy, out lXz);

            return new Vector3D(lXx, lXy, lXz);
        }

        public void TranslateAll()
        {
        }

        public void SetDrawController(DrawController aDrawController)
        {
            _DrawController = aDrawController;
        }

        private void ShowButton_Click(object sender, RoutedEventArgs e)
        {
            // Each click flips the overlay on or off and asks the controller to invalidate the
            // scene.
            m_Moving = !m_Moving;

            if (_DrawController != null)
                _DrawController.InvalidateScene(false);
        }

        public void DrawOverlay(object aScene)
        {
            double lX, lY, lZ;
            Vector3D lXdir, normalHeader, normalizedDXdNormal, mX;
            double anglemX;

            if (_DrawController == null)
                return;

            // Show the user the local axes on the flagged element
            if (m_Moving && m_CurrelyFlagged != null)
            {
                GetGraphicalValues(out lX, out lY, out lZ);
                if (lX == 0 && lY == 0 && lZ == 0)
                {
                    return;
                }

                // Axes are anchored at the element's midpoint, e.g. nodes at (0,0,0) and (2,4,6)
                // give (1,2,3).
                double middleX = (m_CurrelyFlagged.Node1.Coor.X + m_CurrelyFlagged.Node2.Coor.X) / 2;
                double middleY = (m_CurrelyFlagged.Node1.Coor.Y + m_CurrelyFlagged.Node2.Coor.Y) / 2;
                double middleZ = (m_CurrelyFlagged.Node1.Coor.Z + m_CurrelyFlagged.Node2.Coor.Z) / 2;

                lXdir = new Vector3D(lX, lY, lZ);
                normalizedDXdNormal = m_CurrelyFlagged.DL / m_CurrelyFlagged.DL.Length;

                // AngleBetween gives degrees; near 0 or 180 the two vectors are parallel and their
                // cross product would be zero, so a red text overlay is shown instead.
                anglemX = Vector3D.AngleBetween(normalizedDXdNormal, lXdir);

                // A local X parallel to the element gives no plane
                if (Compare.Equal(anglemX, 0, 0.001) || Compare.Equal(anglemX, 180, 0.001))
                {
                    _DrawController.DrawTextOverlay(
                        middleX,
                        middleY,
                        middleZ,
                        ParamsDatabaseConfig.HiddenString(56),
                        14,
                        System.Drawing.Color.Red,
                        0, 0);
                }
                else
                {
                    // normalHeader is perpendicular to both the element and local X, and mX is
                    // local X projected perpendicular to the element; e.g. element (1,0,0) and
                    // local X (1,1,0) give normalHeader (0,0,1) and mX (0,1,0).
                    normalHeader = Vector3D.CrossProduct(normalizedDXdNormal, lXdir);
                    normalHeader.Normalize();
                    mX = Vector3D.CrossProduct(normalHeader, normalizedDXdNormal);

                    _DrawController.DrawAxisFromPoint(middleX, middleY, middleZ, mX.X, mX.Y, mX.Z, normalHeader.X, normalHeader.Y, normalHeader.Z, normalizedDXdNormal.X, normalizedDXdNormal.Y, normalizedDXdNormal.Z);
                }
            }
        }

        private void LocalX_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (_DrawController == null)
                return;

            Vector3D newValue = GetXDir();

            // The comparison is exact, so any change in the parsed components triggers a redraw.
            if (!Vector3D.Equals(newValue, m_LocalX))
            {
                m_LocalX.X = newValue.X;
                m_LocalX.Y = newValue.Y;
                m_LocalX.Z = newValue.Z;

                _DrawController.InvalidateScene(false);
            }
        }

        public void OnPreviewKeyDown(KeyEventArgs e)
        {
            Key key = e.Key;

            if (key == Key.Left)
            {
                // Wraps below zero, e.g. 0 - 90 = -90 becomes 270; Right wraps 270 + 90 = 360 to
                // 0.
                m_CurrAngle -= 90;
                if (m_CurrAngle < 0) m_CurrAngle = 360 + m_CurrAngle;
                RotateLocalX(m_CurrAngle);
            }
            else if (key == Key.Right)
            {
                m_CurrAngle += 90;
                if (m_CurrAngle == 360) m_CurrAngle = 0.0;
                RotateLocalX(m_CurrAngle);
            }
        }

        private void RotateLocalX(double aAngle)
        {
            if (_DrawController == null || _DrawController.currentPoint == null)
                return;

            // Rotation axis is the unit direction from startPoint to currentPoint.
            Vector3D toRot = new Vector3D(
                _DrawController.currentPoint.X - _DrawController.startPoint.X,
                _DrawController.currentPoint.Y - _DrawController.startPoint.Y,
                _DrawController.currentPoint.Z - _DrawController.startPoint.Z);
            toRot.Normalize();

            double aftX = 0, aftY = 0, aftZ = 0;
            Vector3D axisX, normalHeader;

            // The model's vertical axis is Z or Y depending on ZVertical.
            Vector3D vZ = _DrawController.GetModel().ZVertical ? _DrawController.AxisZ : _DrawController.AxisY;

            // An exactly vertical direction would give a zero cross product with the vertical
            // axis, so a horizontal axis is used instead.
            if (Vector3D.Equals(toRot, vZ) || Vector3D.Equals(toRot, -vZ))
                axisX = _DrawController.GetModel().ZVertical ? _DrawController.AxisX : _DrawController.AxisZ;
            else
                axisX = vZ;

            // These two cross products make axisX perpendicular to toRot within the plane of toRot
            // and the chosen axis, giving the base local X at angle zero.
            normalHeader = Vector3D.CrossProduct(toRot, axisX);
            normalHeader.Normalize();

            axisX = Vector3D.CrossProduct(normalHeader, toRot);
            axisX.Normalize();

            // The base axis is rotated from scratch by the absolute angle about toRot through the
            // origin, so repeated key presses do not accumulate error.
            Geometry.RotateAroundAxis(axisX.X, axisX.Y, axisX.Z,
                0, 0, 0,
                toRot.X, toRot.Y, toRot.Z,
                aAngle,
                out aftX, out aftY, out aftZ);

            // SetValues keeps the current element, writes the rotated vector to the boxes and
            // hides the overlay.
            Vector3D normalized = Geometry.NormalizeValues(aftX, aftY, aftZ, 1e-09);

            SetValues(normalized.X, normalized.Y, normalized.Z, m_CurrelyFlagged);
            _DrawController.InvalidateScene(false);
        }
    }
}
