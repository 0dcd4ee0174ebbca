/*
 * Holds the shared drawing state for an Eyeshot Design scene showing a piping model: the host
 * application, the model and its type, the main scene and its first legend, colour tables,
 * workplane and snapping fields, and the lists of highlighted items. SetApplication and
 * SetMainScene are expected to run before the scene helpers, because ElementHasColorOrTexture,
 * AddBitmapToScene, Get1DTextureFrom2Colors and the element loop of UncolorList use m_MainScene
 * directly, while InvalidateScene does nothing without it. Scene materials are keyed by
 * ModelHelper.GetElementUniqueName. That key links AddBitmapToScene, ElementHasColorOrTexture and
 * UncolorList, which rebuilds each highlighted element's material texture from GetDefaultColor.
 */
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using Obdanix.Treeview;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using Material = devDept.Graphics.Material;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Point = System.Windows.Point;
using DrawLineColor = Obdanix.MetaPiping.Conception.DrawLineColor;

namespace Obdanix.MetaPiping.Draw
{
    public partial class DrawController
    {
        #region Application Settings
        /// <summary>
        /// Host application set by SetApplication; it stays null until that call, so GetApplication
        /// returns null before then.
        /// </summary>
        IObdanixApplication m_Application;
        #endregion
        public IObdanixApplication GetApplication()
        {
            return m_Application;
        }

        #region Model
        private Design m_MainScene;
        /// <summary>
        /// Public and assigned by SetModel; ModelYVertical reads its ZVertical flag and treats a
        /// null model as Y-up.
        /// </summary>
        public Model model;
        /// <summary>
        /// Items whose display was changed for highlighting; UncolorList restores only the Element
        /// entries, skips anything else, and then clears the whole list.
        /// </summary>
        public System.Collections.Generic.List<object> coloredList;
        /// <summary>
        /// Highlighted nodes; UncolorList only clears this list, and it counts when deciding
        /// whether there is anything to undo.
        /// </summary>
        public System.Collections.Generic.List<ColoredNode> coloredNodes;

        /// <summary>
        /// Stores the model and its type without touching the scene, so callers must invalidate the
        /// scene themselves to see the change.
        /// </summary>
        public void SetModel(Model aModel, ModelType aModelType)
        {
            model = aModel;
            m_ModelType = aModelType;
        }

        public Model GetModel()
        {
            return model;
        }

        /// <summary>
        /// Returns true both for a missing model and for one whose ZVertical is false; for example,
        /// a model with ZVertical = true gives false.
        /// </summary>
        public bool ModelYVertical()
        {
            return model == null || !model.ZVertical;
        }
        #endregion

        #region Drawing state
        private int m_WorkplaneRadius;
        private double m_TwoColorsLegendMax;
        private double m_TwoColorsLegendLeft;
        private DrawLineColor m_SnapLineColor;
        private string m_CurrentText;
        private System.Collections.Generic.List<TexturedLine> m_AnimatedLines;
        public DrawTool currentTool;
        public Plane horizontalPlane;
        public Plane verticalPlane;
        public PlaneDirection currentWorkplaneDirection;
        private int m_SnappedWorkplaneAngle;
        private devDept.Eyeshot.Entities.Mesh m_WorkplaneGrid;
        private Transformation m_WorkplaneTransformation;
        private Transformation m_WorkplaneInverseTransformation;
        private System.Collections.Generic.List<Point2D> m_WorkplaneCirclePoints;
        private double m_TwoColorsLegendBottom;
        private double m_WorkplaneAngleTextX;
        private double m_WorkplaneAngleTextY;
        private bool m_SnappedNodeXY;
        private bool m_SnappedNodeYZ;
        private bool m_SnappedNodeXZ;
        private bool m_IntersectsNodeXPlane;
        private bool m_IntersectsNodeZPlane;
        private bool m_IntersectsNodeYPlane;
        private bool m_TwoColorsLegendShown;
        private bool _PrototypeExporter;
        public Node OverlayPoint;
        public System.Windows.Media.Media3D.Vector3D PipeDirection;
        public System.Windows.Media.Media3D.Vector3D AxisX;
        public System.Windows.Media.Media3D.Vector3D AxisY;
        public System.Windows.Media.Media3D.Vector3D AxisZ;
        public System.Windows.Media.Media3D.Vector3D AxisMinusX;
        public System.Windows.Media.Media3D.Vector3D AxisMinusY;
        public System.Windows.Media.Media3D.Vector3D AxisMinusZ;
        public System.Windows.Media.Media3D.Vector3D NullVector;
        public System.Windows.Media.Media3D.Vector3D PipeXDir;
        public System.Windows.Media.Media3D.Vector3D PipeYDir;
        public Point3D currentPoint;
        public Point3D currentVerticalPoint;
        public Point3D startPoint;
        public Point3D axialIntersection;
        public System.Windows.Media.Media3D.Point3D copyPoint;
        public SnapType snapType;
        private System.Collections.Generic.List<DataPoint> m_PerpendicularPoints;
        public DataPoint extraPoint;
        public DataPoint selectablePoint;
        public double nodeProximity;
        public System.Collections.Generic.Dictionary<string, System.Drawing.Color> defaultColors;
        public System.Collections.Generic.Dictionary<string, System.Drawing.Color> modelObjectColors;
        public System.Collections.Generic.Dictionary<string, System.Drawing.Color> modelObjectLineColors;
        public System.Collections.Generic.Dictionary<string, System.Drawing.Color> beamSectionColors;
        /// <summary>
        /// Starts at 255 in the constructor, whereas LinkTransparency and DistantTransparency stay
        /// at their zero default until SetApplication finds a settings controller and sets them to
        /// 50.
        /// </summary>
        public int Transparency;
        public int LinkTransparency;
        public int DistantTransparency;
        public DrawStyle drawStyle;
        public DisplayMode currentDisplaymode;
        public int showNodeName;
        public bool showNodePoint;
        public bool showLabels;
        public bool showSupports;
        public bool showLumpMasses;
        public bool showStudyLinks;
        public bool StudyLinksVisible;
        public bool showCustomLegend;
        public bool showConcrete;
        public SuperpositionMode checkSuperposition;
        /// <summary>
        /// Scale factor passed to MouseUtils.MoveMouse when MouseDown moves the cursor; it starts
        /// at 1.
        /// </summary>
        public float ScreenScale;
        public bool EnableBeamIntersectionPointDetection;
        public System.Collections.Generic.List<Element> superposedElements;
        public System.Collections.Generic.List<Element> innerElements;
        public CustomLegend customLegend;
        public ObdanixModule currentModule;
        public string labelFontName;
        public double labelFontSize;
        public System.Drawing.Color labelFontColor;
        public double restraintSizeFactor;
        private System.Drawing.Bitmap m_PatternBitmap;
        private System.Drawing.Bitmap m_AlphaMapBitmap;
        #endregion

        #region Constructor
        /// <summary>
        /// Allocates every list and dictionary up front, so other code can add to them without null
        /// checks, and sets the axis vectors and numeric defaults. It does not fill any colour
        /// table, so defaultColors is empty until something else adds entries.
        /// </summary>
        public DrawController()
        {
            coloredList = new List<object>();
            coloredNodes = new List<ColoredNode>();
            m_AnimatedLines = new List<TexturedLine>();
            m_PerpendicularPoints = new List<DataPoint>();
            m_WorkplaneCirclePoints = new List<Point2D>();
            defaultColors = new Dictionary<string, System.Drawing.Color>();
            modelObjectColors = new Dictionary<string, System.Drawing.Color>();
            modelObjectLineColors = new Dictionary<string, System.Drawing.Color>();
            beamSectionColors = new Dictionary<string, System.Drawing.Color>();
            superposedElements = new List<Element>();
            innerElements = new List<Element>();
            // The six signed unit axes and the zero vector are built once as public fields; since
            // they are mutable fields, reassigning one changes it for every reader.
            AxisX = new System.Windows.Media.Media3D.Vector3D(1, 0, 0);
            AxisY = new System.Windows.Media.Media3D.Vector3D(0, 1, 0);
            AxisZ = new System.Windows.Media.Media3D.Vector3D(0, 0, 1);
            AxisMinusX = new System.Windows.Media.Media3D.Vector3D(-1, 0, 0);
            AxisMinusY = new System.Windows.Media.Media3D.Vector3D(0, -1, 0);
            AxisMinusZ = new System.Windows.Media.Media3D.Vector3D(0, 0, -1);
            NullVector = new System.Windows.Media.Media3D.Vector3D(0, 0, 0);
            // ScreenScale and restraintSizeFactor start at 1, which leaves the cursor moves in
            // MouseDown and restraint sizes unscaled until changed.
            ScreenScale = 1f;
            restraintSizeFactor = 1;
            Transparency = 255;
        }
        #endregion

        #region Main Scene
        private ModelType m_ModelType;
        private Legend m_Legend;
        private bool ZVertical;

        /// <summary>
        /// Stores the application first, so GetApplication works even if no settings controller is
        /// found. When a controller exists, it registers the colour button and two checkboxes and
        /// sets both transparency fields. InitModelObjectColors runs in every case, after the
        /// registration.
        /// </summary>
        public void SetApplication(IObdanixApplication application)
        {
            m_Application = application;

            // Settings are registered only when the host exposes an IObdanixSettingsController;
            // InitModelObjectColors runs either way.
            if (application.GetSettingsController() is IObdanixSettingsController iSettingsController)
            {
                // The setting list is a snapshot of defaultColors at this moment: one formatted
                // string per entry holding its key and its R, G and B bytes (alpha is not
                // included). Colours added to defaultColors afterwards are not in this list.
                List<string> stringList = new List<string>();
                foreach (KeyValuePair<string, System.Drawing.Color> iDefaultColor in defaultColors)
                    stringList.Add(string.Format(Descriptors.TokenizerProcessDescriptor.HiddenString(41), iDefaultColor.Key, iDefaultColor.Value.R, iDefaultColor.Value.G, iDefaultColor.Value.B));
                // DefinePipingColors is handed over as the button's callback together with the
                // colour list built above.
                iSettingsController.AddSettingButton(Descriptors.TokenizerProcessDescriptor.HiddenString(11), Descriptors.TokenizerProcessDescriptor.HiddenString(2), Descriptors.TokenizerProcessDescriptor.HiddenString(9), stringList, DefinePipingColors);

                // These transparency values are set only inside this branch, so without a settings
                // controller they keep their zero default.
                LinkTransparency = 50;
                iSettingsController.AddSettingCheckbox(Descriptors.TokenizerProcessDescriptor.HiddenString(11), Descriptors.TokenizerProcessDescriptor.HiddenString(2), Descriptors.TokenizerProcessDescriptor.HiddenString(4), 0);
                DistantTransparency = 50;
                iSettingsController.AddSettingCheckbox(Descriptors.TokenizerProcessDescriptor.HiddenString(11), Descriptors.TokenizerProcessDescriptor.HiddenString(2), Descriptors.TokenizerProcessDescriptor.HiddenString(18), 1);
            }

            InitModelObjectColors();
        }

        /// <summary>
        /// The cast throws InvalidCastException if aScene is not a Design. Legends[0] requires the
        /// active viewport to have at least one legend. That legend is kept in m_Legend and hidden.
        /// </summary>
        public void SetMainScene(Object aScene)
        {
            m_MainScene = (Design)aScene;
            m_Legend = m_MainScene.ActiveViewport.Legends[0];
            m_Legend.Visible = false;
        }

        public Design GetMainScene()
        {
            return m_MainScene;
        }
        #endregion

        #region Process scene user interaction
        public System.Drawing.Point mouseLocation;
        bool keepMoving;

        /// <summary>
        /// Records the latest cursor position and whether the middle button is down; keepMoving
        /// holds that button state.
        /// </summary>
        public void SetMouseLocation(System.Drawing.Point aMouseLocation, bool aMiddleButtonPressed)
        {
            mouseLocation = aMouseLocation;
            keepMoving = aMiddleButtonPressed;
        }

        /// <summary>
        /// The event arguments are not read. When a selectable point exists, it is projected to
        /// screen coordinates with WorldToScreen, and the cursor is moved onto it, using the scene
        /// height and ScreenScale to place it.
        /// </summary>
        public void MouseDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            if (selectablePoint != null)
            {
                devDept.Geometry.Point3D screenCoord = GetMainScene().WorldToScreen(selectablePoint.X, selectablePoint.Y, selectablePoint.Z);
                MouseUtils.MoveMouse(GetMainScene(), GetMainScene().ActualHeight, screenCoord.X, screenCoord.Y, ScreenScale);
            }
        }
        #endregion

        #region Utils
        /// <summary>
        /// Does nothing before SetMainScene. Regen runs before Invalidate so that the redraw uses
        /// rebuilt entities; with the default false, only a repaint is requested.
        /// </summary>
        public void InvalidateScene(bool aRegenEntities = false)
        {
            if (m_MainScene != null)
            {
                if (aRegenEntities)
                {
                    m_MainScene.Entities.Regen();
                }

                m_MainScene.Invalidate();
            }
        }
        #endregion

        #region Bitmap utils
        /// <summary>
        /// Return true if the Element (beam, wall, slab) has a bitmap (can be the texture, or the color bitmap)
        /// </summary>
        /// <param name="aElement"></param>
        /// <returns></returns>
        public bool ElementHasColorOrTexture(Element aElement)
        {
            // True only when a material named by the element's unique name is already in the
            // scene, which is the same key AddBitmapToScene uses.
            string uniqueName = ModelHelper.GetElementUniqueName(aElement);
            return (m_MainScene.Materials.Contains(uniqueName));
        }

        /// <summary>
        /// Add a bitmap for a geometric element (like a texture or color)
        /// </summary>
        /// <param name="aElement"></param>
        /// <param name="aBitmap"></param>
        /// <returns>returns the name of the bitmap</returns>
        public string AddBitmapToScene(Element aElement, System.Drawing.Bitmap aBitmap)
        {
            // The material is stored under the element's unique name, and that name is returned to
            // the caller. Callers can check ElementHasColorOrTexture first to see whether that
            // name is already used.
            string bitmapName = ModelHelper.GetElementUniqueName(aElement);
            m_MainScene.Materials.Add(bitmapName, aBitmap);
            return bitmapName;
        }

        /// <summary>
        /// Create a 1 pixel wide bitmap containing one color (and its transparency level)
        /// </summary>
        /// <param name="aColor"></param>
        /// <returns></returns>
        public System.Drawing.Bitmap Get1DBitmapFrom1Color(System.Drawing.Color aColor)
        {
            // The strip is 1 by 64 pixels and filled completely with the colour, alpha included.
            // The brush and Graphics are disposed here, but the returned bitmap belongs to the
            // caller.
            System.Drawing.Bitmap lDrawingTexture = new System.Drawing.Bitmap(1, 64);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(lDrawingTexture);
            System.Drawing.SolidBrush solidBrush = new System.Drawing.SolidBrush(aColor);
            g.FillRectangle(solidBrush, 0, 0, 1, 64);
            solidBrush.Dispose();
            g.Dispose();

            return lDrawingTexture;
        }

        /// <summary>
        /// Create a 1 pixel wide bitmap for a gradient between two colors (and aTransparency transparency)
        /// </summary>
        /// <param name="aTopColor"></param>
        /// <param name="aBottomColor"></param>
        /// <returns></returns>
        public System.Drawing.Bitmap Get1DBitmapFrom2Colors(System.Drawing.Color aTopColor, System.Drawing.Color aBottomColor)
        {
            // Same 1 by 64 strip as Get1DBitmapFrom1Color, but filled with a gradient instead of
            // one colour.
            System.Drawing.Bitmap lDrawingTexture = new System.Drawing.Bitmap(1, 64);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(lDrawingTexture);
            // The gradient runs from (0,0) to (1,64), nearly straight down the strip, so row 0 is
            // close to aTopColor and row 63 is close to aBottomColor.
            System.Drawing.Drawing2D.LinearGradientBrush linGrBrush = new System.Drawing.Drawing2D.LinearGradientBrush(
                   new System.Drawing.Point(0, 0),
                   new System.Drawing.Point(1, 64),
                   aTopColor,
                   aBottomColor);
            g.FillRectangle(linGrBrush, 0, 0, 1, 64);
            linGrBrush.Dispose();
            g.Dispose();

            return lDrawingTexture;
        }

        /// <summary>
        /// Create an Eyeshot 1D texture from an array of two colors for a gradient between them
        /// </summary>
        /// <param name="aTopColor"></param>
        /// <param name="aBottomColor"></param>
        /// <returns></returns>
        public TextureBase Get1DTextureFrom2Colors(System.Drawing.Color aTopColor, System.Drawing.Color aBottomColor)
        {
            // Builds a two-texel 1D texture with linear filtering, so texture coordinates between
            // the ends give colours blended between the top and bottom colours.
            return (m_MainScene.RenderContext.CreateTexture1D(new System.Drawing.Color[] { aTopColor, aBottomColor }, textureFilteringFunctionType.Linear, textureFilteringFunctionType.Linear, false, false));
        }
        #endregion

        #region Color
        bool ThreadMoving;

        /// <summary>
        /// For an Element, it looks up the colour by the runtime type's full name. For a Restraint,
        /// it returns the restraint's own DefaultColor. Anything else, or an element whose type has
        /// no entry in modelObjectColors, gets White.
        /// </summary>
        private System.Drawing.Color GetDefaultColor(Object aObject)
        {
            Element element = aObject as Element;
            if (element != null)
            {
                // GetType().ToString() gives the namespace-qualified type name, so keys in
                // modelObjectColors must use full names, apart from the shared "Element" key.
                string elemName = aObject.GetType().ToString();
                // The type name that matches the HiddenString token is looked up under the
                // "Element" key, so that type shares the generic element colour.
                if (elemName == Descriptors.TokenizerProcessDescriptor.HiddenString(68))
                    elemName = "Element";
                if (modelObjectColors.TryGetValue(elemName, out var lColor))
                {
                    // The looked-up colour is passed by ref, so ModifyElementColor can change it
                    // before it is returned.
                    ModifyElementColor(element, "", ref lColor);
                    return lColor;
                }
            }
            else
            {
                Restraint lSupport = aObject as Restraint;
                if (lSupport != null)
                {
                    return lSupport.DefaultColor;
                }
            }

            return System.Drawing.Color.White;
        }

        /// <summary>
        /// Restore the default colors of the colored elements and clear the colored nodes
        /// </summary>
        public void UncolorList()
        {
            if (coloredList.Count == 0 && coloredNodes.Count == 0)
                return;

            foreach (object iColored in coloredList)
            {
                if (!(iColored is Element))
                    continue;

                Element lElement = (Element)iColored;
                // The entity drawn for the element decides how it is restored; elements with no
                // line or block entity take the material branch.
                object lEntity = ModelHelper.GetValueFromEntityMap(lElement);

                if (lEntity is TexturedLine lLine)
                {
                    // Black with ColorMethod byLayer makes the line take its colour from its layer
                    // again, and RegenAndCompile makes the following Regen rebuild it with the new
                    // settings.
                    lLine.SetColors(System.Drawing.Color.Black);
                    lLine.Thickness = 1f;
                    lLine.ColorMethod = colorMethodType.byLayer;
                    lLine.RegenMode = regenType.RegenAndCompile;
                    m_MainScene.Entities.Regen();
                }
                else if (lEntity is BlockReference lBlockReference)
                {
                    // The lines changed here belong to the block definition, not to the reference,
                    // so every reference to that block is affected.
                    if (m_MainScene.Blocks.TryGetValue(lBlockReference.BlockName, out Block lBlock))
                    {
                        foreach (Entity iEntity in lBlock.Entities)
                        {
                            TexturedLine lBlockLine = iEntity as TexturedLine;
                            if (lBlockLine == null)
                                continue;

                            lBlockLine.SetColors(System.Drawing.Color.Black);
                            lBlockLine.Thickness = 1f;
                            lBlockLine.ColorMethod = colorMethodType.byLayer;
                            lBlockLine.RegenMode = regenType.RegenAndCompile;
                            m_MainScene.Entities.Regen();
                        }
                    }
                }
                else
                {
                    // The material branch only acts if a material was registered under the
                    // element's unique name, as AddBitmapToScene does; otherwise, the element is
                    // left unchanged.
                    string uniqueName = ModelHelper.GetElementUniqueName(lElement);
                    if (m_MainScene.Materials.TryGetValue(uniqueName, out Material lMaterial))
                    {
                        System.Drawing.Bitmap lBitmap;
                        Beam lBeam = lElement as Beam;
                        // Cables keep their overlay pattern by laying m_PatternBitmap over the
                        // restored colour.
                        if (lBeam != null && lBeam.IsCable)
                            lBitmap = WPFUtils.OverlayBitmaps(Get1DBitmapFrom1Color(GetDefaultColor(lElement)), m_PatternBitmap);
                        else
                            lBitmap = Get1DBitmapFrom1Color(GetDefaultColor(lElement));

                        lMaterial.TextureImage = lBitmap;
                        // LoadTexture pushes the new image to the render context; assigning
                        // TextureImage alone would not update what is drawn.
                        lMaterial.LoadTexture(m_MainScene.RenderContext);
                    }
                }
            }

            // Both lists are emptied after restoring, so entries that were not Elements are
            // dropped without any display change.
            coloredList.Clear();
            coloredNodes.Clear();

            if (m_MainScene != null)
                m_MainScene.Invalidate();
        }
        #endregion
    }

}
