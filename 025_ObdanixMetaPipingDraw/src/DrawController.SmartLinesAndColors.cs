/*
 * Draws the snap line shown from a start point to the mouse, and keeps the colour tables used for
 * model objects and beams. DrawSmartLinesFromStartPoint projects the mouse onto horizontalPlane
 * and verticalPlane and lets SnapMousePoint adjust the end point. It then draws the line in screen
 * space, adds dashed guide lines to a nearby node, and writes the current length into a focused
 * TextBox. InitModelObjectColors rebuilds modelObjectColors and modelObjectLineColors from
 * defaults or saved settings. InitBeamSectionColors and AddBeamSectionColors fill the shared
 * beamSectionColors dictionary, which ModifyElementColor reads to recolour beams, so that
 * dictionary has to be assigned before either of those two runs.
 */
using Obdanix.Engine3D;
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw.Descriptors;
using Obdanix.SDK;
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Controls;


namespace Obdanix.MetaPiping.Draw
{
    public partial class DrawController
    {
        /// <summary>
        /// Runs once per redraw while a line is being placed, and also updates fields that persist
        /// between calls: startPoint, currentPoint, currentVerticalPoint, OverlayPoint and
        /// extraPoint. The text box, if any, ends up with the length from whichever block below
        /// writes it last.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawSmartLinesFromStartPoint(devDept.Geometry.Point3D aStartPoint, Control focusedControl, Action<SnapType, object> aOnDrawEvent)
        {
            // The whole body runs only when ValidateExporter(104) returns true; otherwise nothing
            // is drawn and no field changes.
            if (TokenizerProcessDescriptor.ValidateExporter(104))
            {
                m_MainScene.ScreenToPlane(mouseLocation, this.horizontalPlane, out this.currentPoint);
                m_MainScene.ScreenToPlane(mouseLocation, this.verticalPlane, out this.currentVerticalPoint);

                // A failed projection or a missing start point returns before any field besides
                // the two projected points is touched and before line stipple is enabled, so no
                // render state is left changed.
                if (this.currentPoint == null || this.currentVerticalPoint == null || aStartPoint == null)
                    return;

                this.startPoint = aStartPoint;

                // Focus is taken only when _PrototypeExporter is false, but the text box is still
                // cleared below either way.
                if (focusedControl != null && !_PrototypeExporter)
                {
                    if (!focusedControl.IsFocused)
                    {
                        focusedControl.Focus();
                    }
                }

                // The text is cleared every call, so a stale length never stays when no later
                // block writes a new one.
                if (focusedControl is TextBox)
                {
                    ((TextBox)focusedControl).Text = "";
                }

                // OverlayPoint is replaced only by a different node that does not sit exactly on
                // the start point. When no node is near the mouse, the previous OverlayPoint is
                // kept, so guide lines can still be drawn to it.
                Node overlayPoint = this.FindNodeNearIncludingLinkedModels(m_MainScene, mouseLocation);
                if (overlayPoint != null)
                {
                    if (this.OverlayPoint != overlayPoint)
                    {
                        if (Obdanix.Helper.Geometry.Distance(startPoint.X, startPoint.Y, startPoint.Z, overlayPoint.Coor.X, overlayPoint.Coor.Y, overlayPoint.Coor.Z) != 0)
                        {
                            this.OverlayPoint = overlayPoint;
                        }
                    }
                }

                // A perpendicular point wins. Only in the MetaPiping module, and only when none is
                // found, does the search fall back to a point on an existing beam.
                this.extraPoint = FindPerpendicularPointNear(m_MainScene, mouseLocation);

                if (this.extraPoint == null && currentModule == ObdanixModule.MetaPiping)
                {
                    this.extraPoint = TryToFindPointOnExistingBeam();
                }

                // The wireframe colour is set to black before SnapMousePoint runs, so anything
                // it draws uses black unless it sets its own colour. SnapMousePoint may also
                // move currentPoint through the ref argument, so the end point is read only after
                // this call.
                m_MainScene.RenderContext.SetColorWireframe(Color.Black);
                SnapMousePoint(m_MainScene, mouseLocation, this.startPoint, ref this.currentPoint, this.currentVerticalPoint, aOnDrawEvent);

                // With depth testing off, the overlay lines are drawn on top of model geometry
                // instead of being hidden by it.
                m_MainScene.RenderContext.SetState(depthStencilStateType.DepthTestOff);

                // The base width of 1 is scaled by ScreenScale; for example, 1.5 gives a 1.5 pixel
                // line.
                m_MainScene.RenderContext.SetLineSize(1.0f * ScreenScale);


                // Both ends are converted to screen coordinates and their Z is set to 0, so the
                // line lies flat in the screen plane.
                Point3D Point3DStartPoint = m_MainScene.WorldToScreen(startPoint);
                Point3D Point3DEndPoint = m_MainScene.WorldToScreen(currentPoint);
                Point3DStartPoint.Z = 0;
                Point3DEndPoint.Z = 0;

                List<Point3D> lines = new List<Point3D>();

                lines.Add(Point3DStartPoint);
                lines.Add(Point3DEndPoint);
                // For the three element-aligned snaps the main line is drawn dashed. Stipple stays
                // on for the rest of the call until it is switched off near the end.
                if (snapType == SnapType.ElementXAligned ||
                snapType == SnapType.ElementYAligned ||
                snapType == SnapType.ElementZAligned)
                {
                    m_MainScene.RenderContext.SetLineStipple(1, 0x0F0F, m_MainScene.Viewports[0].Camera);
                    m_MainScene.RenderContext.EnableLineStipple(true);
                }

                SetSnapLineColor(m_MainScene.RenderContext);

                // The start-to-end line is drawn for every snap type. Everything after this only
                // adds markers, guide lines and text.
                m_MainScene.RenderContext.DrawLines(lines.ToArray());

                if (this.OverlayPoint != null)
                {
                    Point3D OverlayScreenPoint = m_MainScene.WorldToScreen(this.OverlayPoint.Coor.X, this.OverlayPoint.Coor.Y, this.OverlayPoint.Coor.Z);
                    // The marker is a square centred on the node, 10 * ScreenScale pixels wide.
                    // With ScreenScale 1.5 it is 15 by 15 pixels with its top-left corner at (x -
                    // 7.5, y - 7.5).
                    RectangleF rectangle = new RectangleF((float)OverlayScreenPoint.X - 5 * ScreenScale, (float)OverlayScreenPoint.Y - 5 * ScreenScale, 10 * ScreenScale, 10 * ScreenScale);
                    m_MainScene.RenderContext.SetColorWireframe(Color.GreenYellow);
                    // From here the width is 1 without ScreenScale, and that width also applies to
                    // the guide lines drawn below.
                    m_MainScene.RenderContext.SetLineSize(1);
                    m_MainScene.RenderContext.DrawQuad(rectangle);

                    if (focusedControl is TextBox)
                    {
                        TextBox tb = (TextBox)focusedControl;
                        tb.Text = "";
                        // Only the OnNode snap shows the straight start-to-node length here. Other
                        // snap types leave the box empty unless a branch below fills it.
                        if (this.snapType == SnapType.OnNode)
                        {
                            double distance = Obdanix.Helper.Geometry.Distance(startPoint.X, startPoint.Y, startPoint.Z, this.OverlayPoint.Coor.X, this.OverlayPoint.Coor.Y, this.OverlayPoint.Coor.Z);
                            // Distance is computed in MKS units and converted to the model's
                            // display length unit before formatting. A zero length leaves the box
                            // empty instead of showing a zero value.
                            distance = model.Units.ConvertFromMKS(UNIT.Length, distance);
                            if (distance > 0)
                            {
                                tb.Text = string.Format(TokenizerProcessDescriptor.HiddenString(108), distance);
                            }
                            else
                            {
                                tb.Text = "";
                            }
                        }
                    }

                    // The plane flags are checked in the order X, Y, Z, giving red, green or blue.
                    // If none is set, the colour stays GreenYellow from the marker. The length
                    // shown is to axialIntersection, not to the node.
                    if (this.snapType == SnapType.AxisAligned && axialIntersection != null)
                    {
                        m_MainScene.RenderContext.SetLineStipple(1, 0x0F0F, m_MainScene.Viewports[0].Camera);
                        m_MainScene.RenderContext.EnableLineStipple(true);
                        if (this.m_IntersectsNodeXPlane)
                        {
                            m_MainScene.RenderContext.SetColorWireframe(Color.Red);
                        }
                        else if (this.m_IntersectsNodeYPlane)
                        {
                            m_MainScene.RenderContext.SetColorWireframe(Color.Green);
                        }
                        else if (this.m_IntersectsNodeZPlane)
                        {
                            m_MainScene.RenderContext.SetColorWireframe(Color.Blue);
                        }
                        // A new list is built so the guide line runs from the node's screen
                        // position to the snapped end point, not from the start point.
                        lines = new List<Point3D>();
                        lines.Add(OverlayScreenPoint);
                        lines.Add(Point3DEndPoint);
                        m_MainScene.RenderContext.DrawLines(lines.ToArray());

                        if (focusedControl is TextBox)
                        {
                            TextBox tb = (TextBox)focusedControl;

                            double distance = Obdanix.Helper.Geometry.Distance(startPoint.X, startPoint.Y, startPoint.Z, this.axialIntersection.X, this.axialIntersection.Y, this.axialIntersection.Z);
                            distance = model.Units.ConvertFromMKS(UNIT.Length, distance);
                            if (distance > 0)
                            {
                                tb.Text = string.Format(TokenizerProcessDescriptor.HiddenString(108), distance);
                            }
                            else
                            {
                                tb.Text = "";
                            }
                        }
                    }
                    else if (this.snapType == SnapType.OverlayPointXAligned)
                    {
                        m_MainScene.RenderContext.SetLineStipple(1, 0x0F0F, m_MainScene.Viewports[0].Camera);
                        m_MainScene.RenderContext.EnableLineStipple(true);
                        m_MainScene.RenderContext.SetColorWireframe(Color.Red);
                        lines = new List<Point3D>();
                        lines.Add(OverlayScreenPoint);
                        lines.Add(Point3DEndPoint);
                        m_MainScene.RenderContext.DrawLines(lines.ToArray());

                        if (focusedControl is TextBox)
                        {
                            TextBox tb = (TextBox)focusedControl;

                            // Only the X coordinate differs between the two points, so this is
                            // |node X - start X|. For example, start X 1 and node X 4 give 3.
                            double distance = Obdanix.Helper.Geometry.Distance(startPoint.X, startPoint.Y, startPoint.Z, this.OverlayPoint.Coor.X, startPoint.Y, startPoint.Z);
                            distance = model.Units.ConvertFromMKS(UNIT.Length, distance);
                            if (distance > 0)
                            {
                                tb.Text = string.Format(TokenizerProcessDescriptor.HiddenString(108), distance);
                            }
                            else
                            {
                                tb.Text = "";
                            }
                        }
                    }
                    else if (this.snapType == SnapType.OverlayPointYAligned)
                    {
                        m_MainScene.RenderContext.SetLineStipple(1, 0x0F0F, m_MainScene.Viewports[0].Camera);
                        m_MainScene.RenderContext.EnableLineStipple(true);
                        m_MainScene.RenderContext.SetColorWireframe(Color.Green);
                        lines = new List<Point3D>();
                        lines.Add(OverlayScreenPoint);
                        lines.Add(Point3DEndPoint);
                        m_MainScene.RenderContext.DrawLines(lines.ToArray());

                        if (focusedControl is TextBox)
                        {
                            TextBox tb = (TextBox)focusedControl;

                            // Only Y differs, so the length is the Y offset alone. For example,
                            // start Y 2 and node Y -1 give 3.
                            double distance = Obdanix.Helper.Geometry.Distance(startPoint.X, startPoint.Y, startPoint.Z, startPoint.X, this.OverlayPoint.Coor.Y, startPoint.Z);
                            distance = model.Units.ConvertFromMKS(UNIT.Length, distance);
                            if (distance > 0)
                            {
                                tb.Text = string.Format(TokenizerProcessDescriptor.HiddenString(108), distance);
                            }
                            else
                            {
                                tb.Text = "";
                            }
                        }
                    }
                    else if (this.snapType == SnapType.OverlayPointZAligned)
                    {
                        m_MainScene.RenderContext.SetLineStipple(1, 0x0F0F, m_MainScene.Viewports[0].Camera);
                        m_MainScene.RenderContext.EnableLineStipple(true);
                        m_MainScene.RenderContext.SetColorWireframe(Color.Blue);
                        lines = new List<Point3D>();
                        lines.Add(OverlayScreenPoint);
                        lines.Add(Point3DEndPoint);
                        m_MainScene.RenderContext.DrawLines(lines.ToArray());

                        if (focusedControl is TextBox)
                        {
                            TextBox tb = (TextBox)focusedControl;

                            // Only Z differs, so the length is the Z offset alone, whatever X and
                            // Y the node has.
                            double distance = Obdanix.Helper.Geometry.Distance(startPoint.X, startPoint.Y, startPoint.Z, startPoint.X, startPoint.Y, this.OverlayPoint.Coor.Z);
                            distance = model.Units.ConvertFromMKS(UNIT.Length, distance);
                            if (distance > 0)
                            {
                                tb.Text = string.Format(TokenizerProcessDescriptor.HiddenString(108), distance);
                            }
                            else
                            {
                                tb.Text = "";
                            }
                        }
                    }
                    else if (this.m_SnappedNodeXY)
                    {
                        // The guide is coloured after the axis whose coordinate stays at the start
                        // value: blue here because Z is held, green for XZ and red for YZ.
                        m_MainScene.RenderContext.SetLineStipple(1, 0x0F0F, m_MainScene.Viewports[0].Camera);
                        m_MainScene.RenderContext.EnableLineStipple(true);
                        m_MainScene.RenderContext.SetColorWireframe(Color.Blue);
                        lines = new List<Point3D>();
                        lines.Add(OverlayScreenPoint);
                        lines.Add(Point3DEndPoint);
                        m_MainScene.RenderContext.DrawLines(lines.ToArray());

                        if (focusedControl is TextBox)
                        {
                            TextBox tb = (TextBox)focusedControl;

                            // This is the length in the XY plane with the start's Z kept. For
                            // example, start (0,0,5) and node (3,4,9) give 5.
                            double distance = Obdanix.Helper.Geometry.Distance(startPoint.X, startPoint.Y, startPoint.Z, this.OverlayPoint.Coor.X, this.OverlayPoint.Coor.Y, startPoint.Z);
                            distance = model.Units.ConvertFromMKS(UNIT.Length, distance);
                            if (distance > 0)
                            {
                                tb.Text = string.Format(TokenizerProcessDescriptor.HiddenString(108), distance);
                            }
                            else
                            {
                                tb.Text = "";
                            }
                        }
                    }
                    else if (this.m_SnappedNodeXZ)
                    {
                        m_MainScene.RenderContext.SetLineStipple(1, 0x0F0F, m_MainScene.Viewports[0].Camera);
                        m_MainScene.RenderContext.EnableLineStipple(true);
                        m_MainScene.RenderContext.SetColorWireframe(Color.Green);
                        lines = new List<Point3D>();
                        lines.Add(OverlayScreenPoint);
                        lines.Add(Point3DEndPoint);
                        m_MainScene.RenderContext.DrawLines(lines.ToArray());

                        if (focusedControl is TextBox)
                        {
                            TextBox tb = (TextBox)focusedControl;

                            // This is the length in the XZ plane with the start's Y kept. For
                            // example, start (0,7,0) and node (6,1,8) give 10.
                            double distance = Obdanix.Helper.Geometry.Distance(startPoint.X, startPoint.Y, startPoint.Z, this.OverlayPoint.Coor.X, startPoint.Y, this.OverlayPoint.Coor.Z);
                            distance = model.Units.ConvertFromMKS(UNIT.Length, distance);
                            if (distance > 0)
                            {
                                tb.Text = string.Format(TokenizerProcessDescriptor.HiddenString(108), distance);
                            }
                            else
                            {
                                tb.Text = "";
                            }
                        }
                    }
                    else if (this.m_SnappedNodeYZ)
                    {
                        m_MainScene.RenderContext.SetLineStipple(1, 0x0F0F, m_MainScene.Viewports[0].Camera);
                        m_MainScene.RenderContext.EnableLineStipple(true);
                        m_MainScene.RenderContext.SetColorWireframe(Color.Red);
                        lines = new List<Point3D>();
                        lines.Add(OverlayScreenPoint);
                        lines.Add(Point3DEndPoint);
                        m_MainScene.RenderContext.DrawLines(lines.ToArray());

                        if (focusedControl is TextBox)
                        {
                            TextBox tb = (TextBox)focusedControl;

                            // This is the length in the YZ plane with the start's X kept, so any X
                            // difference to the node is ignored.
                            double distance = Obdanix.Helper.Geometry.Distance(startPoint.X, startPoint.Y, startPoint.Z, startPoint.X, this.OverlayPoint.Coor.Y, this.OverlayPoint.Coor.Z);
                            distance = model.Units.ConvertFromMKS(UNIT.Length, distance);
                            if (distance > 0)
                            {
                                tb.Text = string.Format(TokenizerProcessDescriptor.HiddenString(108), distance);
                            }
                            else
                            {
                                tb.Text = "";
                            }
                        }
                    }
                }

                // This block runs after the overlay branches, so when extraPoint exists its length
                // replaces any text written above.
                if (this.extraPoint != null)
                {
                    if (focusedControl is TextBox)
                    {
                        TextBox tb = (TextBox)focusedControl;

                        double distance = Obdanix.Helper.Geometry.Distance(startPoint.X, startPoint.Y, startPoint.Z, extraPoint.X, extraPoint.Y, extraPoint.Z);
                        distance = model.Units.ConvertFromMKS(UNIT.Length, distance);
                        if (distance > 0)
                        {
                            tb.Text = string.Format(TokenizerProcessDescriptor.HiddenString(108), distance);
                        }
                        else
                        {
                            tb.Text = "";
                        }
                    }
                }


                // A value of -1 means no workplane angle is snapped. Otherwise the angle is drawn
                // as green text at the screen position held in m_WorkplaneAngleTextX and
                // m_WorkplaneAngleTextY.
                if (this.m_SnappedWorkplaneAngle != -1)
                {
                    string DrawText = string.Format(TokenizerProcessDescriptor.HiddenString(112), this.m_SnappedWorkplaneAngle);

                    ((Design3D)m_MainScene).Draw3DText((int)m_WorkplaneAngleTextX, (int)m_WorkplaneAngleTextY, DrawText, new Font(TokenizerProcessDescriptor.HiddenString(40), 8.25f), Color.Green, System.Drawing.ContentAlignment.BottomLeft);
                }

                // Stipple is switched off on every path that got past the first return, so later
                // drawing on the same context is not dashed.
                m_MainScene.RenderContext.EnableLineStipple(false);

            }
        }

        /// <summary>
        /// Rebuilds the two object colour tables: fill colours come from saved settings when
        /// present and from defaultColors otherwise, and line colours are reset to a fixed set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitModelObjectColors()
        {
            // A new dictionary copies the default entries, so later edits to modelObjectColors
            // leave defaultColors as it was.
            modelObjectColors = new Dictionary<string, Color>(defaultColors);

            IObdanixSettingsController currentColorsConfiguration = m_Application.GetSettingsController();
            if (currentColorsConfiguration != null)
            {
                List<string> dictionarySetting = currentColorsConfiguration.GetSettingData(TokenizerProcessDescriptor.HiddenString(48), TokenizerProcessDescriptor.HiddenString(56));
                // A non-null setting list replaces the defaults entirely. An empty list therefore
                // leaves modelObjectColors with no entries at all.
                if (dictionarySetting != null)
                {
                    modelObjectColors.Clear();
                    foreach (string setting in dictionarySetting)
                    {
                        // Each entry is expected as "name,red,green,blue". For example,
                        // "A,255,128,0" maps A to Color.FromArgb(255, 128, 0), which is opaque. A
                        // missing field, non-numeric text, a value outside 0 to 255 or a repeated
                        // name makes this throw.
                        string[] current = setting.Split(new char[] { ',' });
                        int red = int.Parse(current[1]);
                        int green = int.Parse(current[2]);
                        int blue = int.Parse(current[3]);
                        modelObjectColors.Add(current[0], Color.FromArgb(red, green, blue));
                    }
                }
            }

            // The table is cleared first so repeated calls do not hit Add's duplicate-key
            // exception. All ten keys therefore have to be distinct, and each of them gets black.
            modelObjectLineColors.Clear();
            modelObjectLineColors.Add(TokenizerProcessDescriptor.HiddenString(4), Color.Black);
            modelObjectLineColors.Add(TokenizerProcessDescriptor.HiddenString(68), Color.Black);
            modelObjectLineColors.Add(TokenizerProcessDescriptor.HiddenString(8), Color.Black);
            modelObjectLineColors.Add(TokenizerProcessDescriptor.HiddenString(12), Color.Black);
            modelObjectLineColors.Add(TokenizerProcessDescriptor.HiddenString(16), Color.Black);
            modelObjectLineColors.Add(TokenizerProcessDescriptor.HiddenString(20), Color.Black);
            modelObjectLineColors.Add(TokenizerProcessDescriptor.HiddenString(24), Color.Black);
            modelObjectLineColors.Add(TokenizerProcessDescriptor.HiddenString(28), Color.Black);
            modelObjectLineColors.Add(TokenizerProcessDescriptor.HiddenString(32), Color.Black);
            modelObjectLineColors.Add(TokenizerProcessDescriptor.HiddenString(36), Color.Black);
        }


        /// <summary>
        /// Makes the passed dictionary the controller's beamSectionColors and adds colours from the
        /// specification library files of the linked models and distant structures. Runs only when
        /// ValidateExporter(112) returns true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitBeamSectionColors(Dictionary<string, Color> aBeamSectionColorDictionary)
        {
            if (TokenizerProcessDescriptor.ValidateExporter(112))
            {
                // The field refers to the caller's dictionary itself, so entries added here also
                // appear in the caller's dictionary, and later caller changes are seen here.
                this.beamSectionColors = aBeamSectionColorDictionary;
                foreach (StudyData sd in ModelHelper.linkedModels.datas)
                {
                    // Studies whose directory or library file is missing are skipped quietly, with
                    // no entries added for them.
                    if (Directory.Exists(sd.study.StudyDirectory))
                    {
                        string specLibraryFilePath = Path.Combine(sd.study.StudyDirectory, TokenizerProcessDescriptor.HiddenString(116));

                        if (File.Exists(specLibraryFilePath))
                        {
                            SpecificationLibraryModel specLibrary = new SpecificationLibraryModel();
                            specLibrary.LoadFromFile(specLibraryFilePath);

                            foreach (BeamSpecificationModel beamSpec in specLibrary.Beams)
                            {
                                // The key joins study name, section name and material name with no
                                // separator. For example, study S1, section W10 and material A36
                                // give "S1W10A36".
                                string key = sd.study.StudyName + beamSpec.SectionName + beamSpec.MaterialName;

                                // The first colour for a key wins: entries already in the passed
                                // dictionary, and those from earlier studies, are never
                                // overwritten.
                                if (!this.beamSectionColors.ContainsKey(key))
                                {
                                    this.beamSectionColors.Add(key, beamSpec.Color);
                                }
                            }
                        }
                    }
                }

                // Distant structures are read after linked models, so for a shared key the linked
                // model's colour is the one kept.
                foreach (StudyData sd in ModelHelper.distantStructures.datas)
                {
                    if (Directory.Exists(sd.study.StudyDirectory))
                    {
                        string specLibraryFilePath = Path.Combine(sd.study.StudyDirectory, TokenizerProcessDescriptor.HiddenString(116));

                        if (File.Exists(specLibraryFilePath))
                        {
                            SpecificationLibraryModel specLibrary = new SpecificationLibraryModel();
                            specLibrary.LoadFromFile(specLibraryFilePath);

                            foreach (BeamSpecificationModel beamSpec in specLibrary.Beams)
                            {
                                string key = sd.study.StudyName + beamSpec.SectionName + beamSpec.MaterialName;

                                if (!this.beamSectionColors.ContainsKey(key))
                                {
                                    this.beamSectionColors.Add(key, beamSpec.Color);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Merges extra colours into beamSectionColors and keeps existing entries on key clashes.
        /// Needs beamSectionColors to be assigned first, for example by InitBeamSectionColors.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddBeamSectionColors(Dictionary<string, Color> aBeamSectionColorDictionary)
        {
            foreach (var kv in aBeamSectionColorDictionary)
            {
                if (!this.beamSectionColors.ContainsKey(kv.Key))
                {
                    this.beamSectionColors.Add(kv.Key, kv.Value);
                }
            }
        }

        /// <summary>
        /// Sets aColor for beams only: the colour comes from beamSectionColors when a key matches,
        /// and it is black for sections of type None. Non-beam elements, and beams with no matching
        /// key, keep the colour the caller passed in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ModifyElementColor(Element aElement, string aLayerName, ref Color aColor)
        {
            Beam beam = aElement as Beam;
            if (beam == null)
                return;

            // With a null section or material description no key is built and the colour is left
            // alone, but the type check below still applies.
            if (((Section)beam.Section).Description != null && ((Element)beam).Material.Description != null)
            {
                // The bare key is tried first. The key prefixed with the layer name has the same
                // prefix-section-material shape as the keys InitBeamSectionColors builds, and is
                // tried only when the bare key is missing.
                string key = ((Section)beam.Section).Description + ((Element)beam).Material.Description;
                string key2 = aLayerName + ((Section)beam.Section).Description + ((Element)beam).Material.Description;

                if (this.beamSectionColors.ContainsKey(key))
                {
                    aColor = this.beamSectionColors[key];
                }
                else if (this.beamSectionColors.ContainsKey(key2))
                {
                    aColor = this.beamSectionColors[key2];
                }
            }

            // This check runs after the lookup, so a section of type None is drawn black even when
            // a dictionary colour was found.
            if (beam.Section.Type == BeamSectionType.None)
            {
                aColor = Color.Black;
            }
        }
    }
}
