/*
 * Display controls for the main Eyeshot scene of the controller. SetDisplayMode maps a DisplayMode
 * to a draw style, a viewport display type and a background gradient. It notifies model observer
 * plugins only when the draw style changes, then reapplies study-link layer visibility. The Swap
 * methods each toggle one display setting, then either invalidate the scene or call UpdateScene.
 * CopyEngineViewToClipboard puts a raster of the active viewport on the clipboard, temporarily
 * changing viewport settings and putting them back; its redraw path uses
 * ConvertBitmapToBitmapSource.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw.Descriptors;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using devDept.Eyeshot;
using devDept.Geometry;
using Obdanix.SDK;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Draw
{
	public partial class DrawController
    {
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void CopyEngineViewToClipboard(bool aRedrawScene = false,  bool aTransparentBackground = false)
        {
            devDept.Graphics.backgroundStyleType lBackgroundStyleType;
            bool hideOrigin = false;
            System.Drawing.Bitmap bitParam = null;

            // The copy is skipped when this check returns true.
            if (TokenizerProcessDescriptor.ValidateExporter(120))
                return;

            // Nothing is copied while the camera is still animating.
            if (m_MainScene.ActiveViewport.IsCameraAnimating())
                return;

            if (aRedrawScene)
            {
                // Saved before any change so the finally block can restore it; hideOrigin holds
                // the origin symbol's prior visibility, not a request to hide it.
                lBackgroundStyleType = m_MainScene.ActiveViewport.Background.StyleMode;

                hideOrigin = m_MainScene.ActiveViewport.OriginSymbol.Visible;
                m_MainScene.ActiveViewport.OriginSymbol.Visible = false;

                // The coordinate system icon is hidden for the render and set back to visible in
                // finally, whatever its state was before.
                m_MainScene.ActiveViewport.CoordinateSystemIcon.Visible = false;
                try
                {
                    // The bitmap is rendered with a solid background style. The finally block
                    // restores origin, icon and style even if rendering or the clipboard call
                    // throws.
                    m_MainScene.ActiveViewport.Background.StyleMode = devDept.Graphics.backgroundStyleType.Solid;

                    bitParam = m_MainScene.RenderToBitmap(1, 0.01, false, true);

                    Clipboard.SetImage(this.ConvertBitmapToBitmapSource(bitParam));
                }
                finally
                {
                    m_MainScene.ActiveViewport.OriginSymbol.Visible = hideOrigin;
                    m_MainScene.ActiveViewport.CoordinateSystemIcon.Visible = true;

                    m_MainScene.ActiveViewport.Background.StyleMode = lBackgroundStyleType;
                }
            }
            else if (aTransparentBackground)
            {
                // Both gradient brushes are replaced with white for the copy, and the saved
                // brushes are put back afterwards.
                System.Windows.Media.Brush lBottomColor = m_MainScene.ActiveViewport.Background.BottomColor;
                System.Windows.Media.Brush lTopColor = m_MainScene.ActiveViewport.Background.TopColor;

                m_MainScene.ActiveViewport.Background.BottomColor = System.Windows.Media.Brushes.White;
                m_MainScene.ActiveViewport.Background.TopColor = System.Windows.Media.Brushes.White;

                m_MainScene.CopyToClipboardRaster(1f, 0.01);

                m_MainScene.ActiveViewport.Background.BottomColor = lBottomColor;
                m_MainScene.ActiveViewport.Background.TopColor = lTopColor;
            }
            else
                m_MainScene.CopyToClipboardRaster(1f, 0.01);
        }
        

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public System.Windows.Media.Imaging.BitmapSource ConvertBitmapToBitmapSource(System.Drawing.Bitmap bitmap)
        {
            // Locks the whole bitmap read-only in its own pixel format, so Scan0 points at the
            // first row.
            System.Drawing.Imaging.BitmapData lBmpData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0,
                                                        bitmap.Width, bitmap.Height),
                                                        System.Drawing.Imaging.ImageLockMode.ReadOnly,
                                                        bitmap.PixelFormat);
            // The locked bytes are read as 32-bit BGRA with no palette. The buffer size is stride
            // times height, e.g. a 100x50 bitmap with a 400-byte stride gives 20000 bytes.
            System.Windows.Media.Imaging.BitmapSource lBitmapSource = System.Windows.Media.Imaging.BitmapSource.Create(
                lBmpData.Width, lBmpData.Height, bitmap.HorizontalResolution, bitmap.VerticalResolution,
                System.Windows.Media.PixelFormats.Bgra32, null,
                lBmpData.Scan0,
                lBmpData.Stride * lBmpData.Height, lBmpData.Stride);


            // Unlocked only after Create has read from Scan0.
            bitmap.UnlockBits(lBmpData);

            return lBitmapSource;
        }

        
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void SetDisplayMode(DisplayMode aDisplayMode)
        {
			DrawStyle previousStyle;
			bool lCurrentVisib;

            // The check must pass, and the scene, application and model must exist, before any
            // setting changes.
            if (!TokenizerProcessDescriptor.ValidateExporter(124))
                return;
            if (m_MainScene == null)
                return;
			if (m_Application == null || model == null)
				return;

            // Kept to detect whether the switch below changes the draw style.
            previousStyle = drawStyle;

            // Viewport settings are applied even when the requested mode is already current. A
            // mode outside these three cases leaves drawStyle and the viewport untouched.
            switch (aDisplayMode)
            {
                case DisplayMode.Shaded:
                    drawStyle = DrawStyle.ColoredMesh;

                    m_MainScene.ActiveViewport.DisplayMode = displayType.Rendered;
                    m_MainScene.ActiveViewport.Background.BottomColor = new SolidColorBrush(Color.FromRgb(245, 245, 245));
                    m_MainScene.ActiveViewport.Background.TopColor = new SolidColorBrush(Color.FromRgb(102, 163, 210));
                    break;
                // Hiddenlines shares ColoredMesh with Shaded, so switching between them changes
                // only the viewport, not the draw style.
                case DisplayMode.Hiddenlines:
                    drawStyle = DrawStyle.ColoredMesh;

                    m_MainScene.ActiveViewport.DisplayMode = displayType.HiddenLines;
                    m_MainScene.ActiveViewport.Background.BottomColor = System.Windows.Media.Brushes.White;
                    m_MainScene.ActiveViewport.Background.TopColor = System.Windows.Media.Brushes.White;
                    break;
                // Iso has the same viewport look as Shaded but uses ColoredLine, so going from
                // Shaded to Iso changes the draw style and reaches the observer notification.
                case DisplayMode.Iso:
                    drawStyle = DrawStyle.ColoredLine;
                    m_MainScene.ActiveViewport.DisplayMode = displayType.Rendered;
                    m_MainScene.ActiveViewport.Background.BottomColor = new SolidColorBrush(Color.FromRgb(245, 245, 245));
                    m_MainScene.ActiveViewport.Background.TopColor = new SolidColorBrush(Color.FromRgb(102, 163, 210));
                    break;
            }

            // Repeating the current mode stops here, after the viewport settings were already
            // reapplied.
            if (currentDisplaymode == aDisplayMode)
                return;

            currentDisplaymode = aDisplayMode;

            // The new mode is recorded, but observers are told only when the draw style changed;
            // for example, Shaded to Hiddenlines returns here.
            if (previousStyle == drawStyle)
                return;

            // Each plugin that supports IObdanixModelObserver is told the model changed, receiving
            // m_ModelType and false.
            using (System.Collections.Generic.IEnumerator<object> enumerator = ((System.Collections.Generic.IEnumerable<object>)(m_Application as Obdanix.SDK.IObdanixPluginRegistry).EnumPluginSupportingInterface<Core.IObdanixModelObserver>()).GetEnumerator())
            {
                while (enumerator.MoveNext())
                    ((Core.IObdanixModelObserver)enumerator.Current).ModelChanged(model, m_ModelType, false);
            }

            // Layers are shown only when both flags are true. StudyLinksVisible is saved and
            // restored around the call because SetStudyLinkVisibility overwrites it.
            lCurrentVisib = StudyLinksVisible;
            SetStudyLinkVisibility(StudyLinksVisible && showStudyLinks);
            StudyLinksVisible = lCurrentVisib;
        }

        /// <summary>
        /// Any shadow mode other than None becomes None, and None becomes Realistic. The cast
        /// throws if Rendered is not a DisplayModeSettingsShaded.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void SwapShadows()
        {
            ((devDept.Eyeshot.DisplayModeSettingsShaded)this.m_MainScene.Rendered).ShadowMode = ((devDept.Eyeshot.DisplayModeSettingsShaded)this.m_MainScene.Rendered).ShadowMode == devDept.Graphics.shadowType.None ? devDept.Graphics.shadowType.Realistic : devDept.Graphics.shadowType.None;
            this.m_MainScene.Invalidate();
        }

        /// <summary>
        /// Flips edge display in the rendered mode settings and repaints.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void SwapSilhouette()
        {
            ((devDept.Eyeshot.DisplayModeSettings)this.m_MainScene.Rendered).ShowEdges = !((devDept.Eyeshot.DisplayModeSettings)this.m_MainScene.Rendered).ShowEdges;
            this.m_MainScene.Invalidate();
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void SwapOrigin()
        {
            this.m_MainScene.ActiveViewport.OriginSymbol.Visible = !this.m_MainScene.ActiveViewport.OriginSymbol.Visible;
            this.m_MainScene.Invalidate();
        }
        /// <summary>
        /// Concrete and supports go through UpdateScene, while lump masses, shadows, edges and the
        /// origin only invalidate the scene.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void SwapConcrete()
        {
            this.showConcrete = !this.showConcrete;
            this.UpdateScene();
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void SwapLumpMasses()
        {
            this.showLumpMasses = !this.showLumpMasses;
            this.m_MainScene.Invalidate();
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void SwapSupports()
        {
            this.showSupports = !this.showSupports;
            this.UpdateScene();
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void SwapSuperposition()
        {
			// Cycles All_Solid, Out_Transp_In_Solid, Out_Only, In_Only and back to All_Solid. Any
			// other value stays as it is, and UpdateScene runs either way.
			switch (this.checkSuperposition)
			{
				case SuperpositionMode.All_Solid:
					this.checkSuperposition = SuperpositionMode.Out_Transp_In_Solid;
					break;
				case SuperpositionMode.Out_Transp_In_Solid:
					this.checkSuperposition = SuperpositionMode.Out_Only;
					break;
				case SuperpositionMode.Out_Only:
					this.checkSuperposition = SuperpositionMode.In_Only;
					break;
				case SuperpositionMode.In_Only:
					this.checkSuperposition = SuperpositionMode.All_Solid;
					break;
			}
			this.UpdateScene();
		}
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void SwapStudyLinkVisibility()
		{
            // Flips showStudyLinks without touching StudyLinksVisible. It then applies the flag to
            // every layer named after a linked-model study or a distant-structure study; names
            // with no matching layer are skipped.
            if (!TokenizerProcessDescriptor.ValidateExporter(128))
                return;

			this.showStudyLinks = !this.showStudyLinks;

            foreach (string linkedModelName in Core.ModelHelper.linkedModels.GetStudyNames())
            {
                this.m_MainScene.Layers.TryGetValue(linkedModelName, out devDept.Eyeshot.Layer layer);
                if (layer != null)
                {
                    layer.Visible = this.showStudyLinks;
                }
            }
            foreach (string relatedModelName in Core.ModelHelper.distantStructures.GetStudyNames())
            {
                this.m_MainScene.Layers.TryGetValue(relatedModelName, out devDept.Eyeshot.Layer layer2);
                if (layer2 != null)
                {
                    layer2.Visible = this.showStudyLinks;
                }
            }
            this.m_MainScene.Invalidate();
		}
        

        /// <summary>
        /// Sets StudyLinksVisible, not showStudyLinks, and applies the given value to the same two
        /// groups of layers as SwapStudyLinkVisibility. Nothing changes unless the check passes.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void SetStudyLinkVisibility(bool aVisibility)
        {
            if (!TokenizerProcessDescriptor.ValidateExporter(132))
                return;

            this.StudyLinksVisible = aVisibility;

            foreach (string linkedModelName in Core.ModelHelper.linkedModels.GetStudyNames())
            {
                this.m_MainScene.Layers.TryGetValue(linkedModelName, out devDept.Eyeshot.Layer layer);
                if (layer != null)
                {
                    layer.Visible = aVisibility;
                }
            }
            foreach (string relatedModelName in Core.ModelHelper.distantStructures.GetStudyNames())
            {
                this.m_MainScene.Layers.TryGetValue(relatedModelName, out devDept.Eyeshot.Layer rightModelLayer);
                if (rightModelLayer != null)
                {
                    rightModelLayer.Visible = aVisibility;
                }
            }
            this.m_MainScene.Invalidate();
        }
	}
}
