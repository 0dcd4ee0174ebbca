/*
 * Part of DrawController: canvas drawing helpers, control of the engine animation, a dialog that
 * edits piping colors held in settings, and STL export. The canvas helpers map a model point (x,
 * y) to originX + scale·(x − minX) and originY − scale·(y − minY), which flips Y because canvas Y
 * grows downwards. The animation methods cast m_MainScene to Design3D, so SetMainScene must have
 * supplied a Design3D scene first.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Runtime.CompilerServices;
using Obdanix.SDK;
using Obdanix.Engine3D;
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw.Descriptors;
using devDept.Eyeshot.Translators;

namespace Obdanix.MetaPiping.Draw
{
    public partial class DrawController
    {
        /// <summary>
        /// Draws a square of side aSize centred on (aX, aY) as four edges through DrawCanvasLine,
        /// passing the same mapping arguments to each. For aX = 10, aY = 5 and aSize = 2, the
        /// corners are (9,4), (11,4), (11,6) and (9,6).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawCanvasSquare(Canvas aCanvas, double aScale, double aOriginX, double aOriginY, double aMinX, double aMinY, double aX, double aY, double aSize, SolidColorBrush aBrush, double aThickness = 1.0, string aToolTip = "")
        {
            DrawCanvasLine(aCanvas, aScale, aOriginX, aOriginY, aMinX, aMinY, aX - aSize / 2.0, aY - aSize / 2.0, aX + aSize / 2.0, aY - aSize / 2.0, aBrush, aThickness, aToolTip);
            DrawCanvasLine(aCanvas, aScale, aOriginX, aOriginY, aMinX, aMinY, aX + aSize / 2.0, aY - aSize / 2.0, aX + aSize / 2.0, aY + aSize / 2.0, aBrush, aThickness, aToolTip);
            DrawCanvasLine(aCanvas, aScale, aOriginX, aOriginY, aMinX, aMinY, aX + aSize / 2.0, aY + aSize / 2.0, aX - aSize / 2.0, aY + aSize / 2.0, aBrush, aThickness, aToolTip);
            DrawCanvasLine(aCanvas, aScale, aOriginX, aOriginY, aMinX, aMinY, aX - aSize / 2.0, aY + aSize / 2.0, aX - aSize / 2.0, aY - aSize / 2.0, aBrush, aThickness, aToolTip);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawCanvasDisc(Canvas aCanvas, double aScale, double aOriginX, double aOriginY, double aMinX, double aMinY, double aX, double aY, double aRadius, SolidColorBrush aBrush, string aToolTip)
        {
            // The radius is not multiplied by aScale, so the disc keeps the same size on the
            // canvas at any zoom.
            Ellipse ellipse = new Ellipse();
            ellipse.Width = aRadius * 2.0;
            ellipse.Height = aRadius * 2.0;
            // Centres the ellipse on the mapped point: with aOriginX = 50, aScale = 2, aX = 10,
            // aMinX = 4 and aRadius = 3, left = 50 + 12 − 3 = 59.
            double left = aOriginX + aScale * (aX - aMinX) - ellipse.Width / 2.0;
            // Y is subtracted because canvas Y grows downwards: with aOriginY = 200, aY = 6 and
            // aMinY = 1, top = 200 − 10 − 3 = 187.
            double top = aOriginY - aScale * (aY - aMinY) - ellipse.Height / 2.0;
            ellipse.Margin = new System.Windows.Thickness(left, top, 0.0, 0.0);
            ellipse.Fill = aBrush;
            ellipse.ToolTip = aToolTip;
            aCanvas.Children.Add(ellipse);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StartEngineAnimation()
        {
            ((Design3D)m_MainScene).StartEngineAnimation();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StopEngineAnimation()
        {
            ((Design3D)m_MainScene).StopEngineAnimation();
        }

        /// <summary>
        /// Define piping colors that are stored as settings and their name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DefinePipingColors()
        {
            IObdanixSettingsController obdanixSettingsController = m_Application.GetSettingsController();
            // Without a settings controller, the dialog is not shown and nothing changes.
            if (obdanixSettingsController == null)
            {
                return;
            }
            // The stored list is read under the same two keys that SetSettingData writes further
            // down.
            List<string> colorList = obdanixSettingsController.GetSettingData(TokenizerProcessDescriptor.HiddenString(48), TokenizerProcessDescriptor.HiddenString(56));
            List<string> defaultColorList = new List<string>();
            // Each default color is formatted from its name and its R, G and B bytes with a stored
            // format, so the dialog gets both the saved colors and the defaults as strings.
            foreach (KeyValuePair<string, System.Drawing.Color> defaultColor in defaultColors)
            {
                defaultColorList.Add(string.Format(TokenizerProcessDescriptor.HiddenString(44), defaultColor.Key, defaultColor.Value.R, defaultColor.Value.G, defaultColor.Value.B));
            }
            PipingColorWindow pipingColorWindow = new PipingColorWindow(colorList, defaultColorList);
            colorList = pipingColorWindow.ShowModal();
            // A null result leaves the settings and the model object colors unchanged.
            if (colorList == null)
            {
                return;
            }
            obdanixSettingsController.SetSettingData(TokenizerProcessDescriptor.HiddenString(48), TokenizerProcessDescriptor.HiddenString(56), colorList, ControlType.ColorList);
            // Reapplies the colors after saving, so the model objects pick up the edited list.
            this.InitModelObjectColors();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ExportSTL(string aFilename, bool aAscii)
        {
            // Writes the current main scene content to aFilename, in text form when aAscii is true
            // and binary otherwise.
            new WriteSTL(new WriteParams(m_MainScene, false, false), aFilename, aAscii).DoWork();
        }
    }
}
