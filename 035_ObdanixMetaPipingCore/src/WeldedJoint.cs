/*
 * Models a welded beam joint: weld material, flange weld size af, web weld size aw, and a flag for
 * welding the inner faces of the flanges as well. It saves these to a property dictionary, on top
 * of the base Joint stiffness entries, and reads them back. Two drawing methods build weld
 * segments in section-local coordinates centred on the section. They then scale X and Y separately
 * in place. Section types a switch does not handle add no segments.
 */
using Obdanix.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Obdanix.MetaPiping.Core
{
    public class WeldedJoint : Joint
    {
        #region Properties

        /// <summary>
        /// Saved as an index into the model's material list, not as a nested object.
        /// </summary>
        public Material WeldMaterial;

        public double af;
        public double aw;
        public bool DoubleFlangeWeld;

        #endregion

        #region Create

        /// <summary>
        /// The copy is shallow, so the clone shares the same WeldMaterial instance.
        /// </summary>
        public override Joint DeepClone()
        {
            return (WeldedJoint)MemberwiseClone();
        }

        #endregion

        #region I/O

        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            Dictionary<string, object> Properties = base.GetProperties(aModel);

            // Weld material
            if (WeldMaterial != null) Properties.Add("WeldMaterial", aModel.Materials.IndexOf(WeldMaterial));

            // weld size flange and web :<aw.af> => af
            if (af != 0) Properties.Add("af", af);
            if (aw != 0) Properties.Add("aw", aw);
            // The flag is written only when true. On read, only the presence of the key counts.
            if (DoubleFlangeWeld) Properties.Add("DoubleFlangeWeld", DoubleFlangeWeld);

            return Properties;
        }

        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);

            // Reset before the lookup, so a missing or out-of-range index leaves the weld material
            // null.
            WeldMaterial = null;

            object Value;

            if (aProperties.TryGetValue("WeldMaterial", out Value) && (int)Value >= 0 && (int)Value < aModel.Materials.Count) WeldMaterial = aModel.Materials[(int)Value];

            af = aProperties.TryGetValue("af", out Value) ? (double)Value : 0;

            aw = aProperties.TryGetValue("aw", out Value) ? (double)Value : 0;

            // The stored value is never inspected. Any entry under this key sets the flag.
            DoubleFlangeWeld = aProperties.TryGetValue("DoubleFlangeWeld", out Value) ? true : false;
        }

        #endregion

        #region View

        /// <summary>
        /// Returns the web weld segments. Equal and unequal angles produce none here, because their
        /// welds come from FlangeWeldPositions.
        /// </summary>
        public List<Line2D> WebWeldPositions(BeamSection aBeamSection, double aScaleX, double aScaleY)
        {
            // webs
            List<Line2D> WebWelds = new List<Line2D>();
            switch (aBeamSection.Type)
            {
                case BeamSectionType.I:
                    // Two vertical lines on the web faces at x=±Tw/2, running between the inner
                    // faces of the flanges. One runs down and the other up.
                    WebWelds.Add(new Line2D(aBeamSection.Tw / 2, aBeamSection.H / 2 - aBeamSection.Tf, aBeamSection.Tw / 2, -aBeamSection.H / 2 + aBeamSection.Tf));
                    WebWelds.Add(new Line2D(-aBeamSection.Tw / 2, -aBeamSection.H / 2 + aBeamSection.Tf, -aBeamSection.Tw / 2, aBeamSection.H / 2 - aBeamSection.Tf));
                    break;
                case BeamSectionType.Tee:
                    // A Tee web runs from below the flange down to the section bottom at -H/2.
                    WebWelds.Add(new Line2D(aBeamSection.Tw / 2, aBeamSection.H / 2 - aBeamSection.Tf, aBeamSection.Tw / 2, -aBeamSection.H / 2));
                    WebWelds.Add(new Line2D(-aBeamSection.Tw / 2, -aBeamSection.H / 2, -aBeamSection.Tw / 2, aBeamSection.H / 2 - aBeamSection.Tf));
                    break;
                case BeamSectionType.Channel:
                    // One line on the outer back at x=-B/2 over the full height. The other lies on
                    // the inner web face at -B/2+Tw, between the flanges.
                    WebWelds.Add(new Line2D(-aBeamSection.B / 2, -aBeamSection.H / 2, -aBeamSection.B / 2, aBeamSection.H / 2));
                    WebWelds.Add(new Line2D(-aBeamSection.B / 2 + aBeamSection.Tw, aBeamSection.H / 2 - aBeamSection.Tf, -aBeamSection.B / 2 + aBeamSection.Tw, -aBeamSection.H / 2 + aBeamSection.Tf));
                    break;
                case BeamSectionType.Rect:
                    // Both full-height sides of the rectangle.
                    WebWelds.Add(new Line2D(-aBeamSection.B / 2, -aBeamSection.H / 2, -aBeamSection.B / 2, aBeamSection.H / 2));
                    WebWelds.Add(new Line2D(aBeamSection.B / 2, aBeamSection.H / 2, aBeamSection.B / 2, -aBeamSection.H / 2));
                    break;
                case BeamSectionType.Round:
                    // The circle of radius H/2 becomes a polygon of the points returned by
                    // Shape.CreateLocalCircleShape.
                    Shape RoundtItems = Shape.CreateLocalCircleShape(aBeamSection.H / 2, 0, 16);
                    for (int i = 0; i < RoundtItems.Count; i++)
                    {
                        // Wrapping the last index back to 0 closes the polygon, so n points give n
                        // segments.
                        int j = i == RoundtItems.Count - 1 ? 0 : i + 1;
                        WebWelds.Add(new Line2D(RoundtItems[j].X, RoundtItems[j].Y, RoundtItems[i].X, RoundtItems[i].Y));
                    }
                    break;
                case BeamSectionType.Plate:
                    // The same two full-height sides as Rect, listed right side first.
                    WebWelds.Add(new Line2D(aBeamSection.B / 2, aBeamSection.H / 2, aBeamSection.B / 2, -aBeamSection.H / 2));
                    WebWelds.Add(new Line2D(-aBeamSection.B / 2, -aBeamSection.H / 2, -aBeamSection.B / 2, aBeamSection.H / 2));
                    break;
            }

            // Scaling happens after all geometry is built. Each Line2D in the list is changed in
            // place.
            foreach (Line2D Border in WebWelds)
            {
                Border.X1 = Border.X1 * aScaleX;
                Border.Y1 = Border.Y1 * aScaleY;
                Border.X2 = Border.X2 * aScaleX;
                Border.Y2 = Border.Y2 * aScaleY;
            }

            return WebWelds;
        }

        /// <summary>
        /// Returns the flange weld segments, before and after scaling. DoubleFlangeWeld adds the
        /// inner flange faces where the section has them.
        /// </summary>
        public List<Line2D> FlangeWeldPositions(BeamSection aBeamSection, double aScaleX, double aScaleY)
        {
            // flanges
            List<Line2D> FlangeWelds = new List<Line2D>();
            switch (aBeamSection.Type)
            {
                case BeamSectionType.I:
                    // Outer faces of the top and bottom flanges at y=±H/2, across the full width.
                    FlangeWelds.Add(new Line2D(-aBeamSection.B / 2, aBeamSection.H / 2, aBeamSection.B / 2, aBeamSection.H / 2));
                    FlangeWelds.Add(new Line2D(aBeamSection.B / 2, -aBeamSection.H / 2, -aBeamSection.B / 2, -aBeamSection.H / 2));
                    // Four inner-face segments, one on each side of the web, each running between
                    // a flange tip and the web face at ±Tw/2.
                    if (DoubleFlangeWeld)
                    {
                        FlangeWelds.Add(new Line2D(aBeamSection.B / 2, aBeamSection.H / 2 - aBeamSection.Tf, aBeamSection.Tw / 2, aBeamSection.H / 2 - aBeamSection.Tf));
                        FlangeWelds.Add(new Line2D(-aBeamSection.Tw / 2, aBeamSection.H / 2 - aBeamSection.Tf, -aBeamSection.B / 2, aBeamSection.H / 2 - aBeamSection.Tf));
                        FlangeWelds.Add(new Line2D(-aBeamSection.B / 2, -aBeamSection.H / 2 + aBeamSection.Tf, -aBeamSection.Tw / 2, -aBeamSection.H / 2 + aBeamSection.Tf));
                        FlangeWelds.Add(new Line2D(aBeamSection.Tw / 2, -aBeamSection.H / 2 + aBeamSection.Tf, aBeamSection.B / 2, -aBeamSection.H / 2 + aBeamSection.Tf));
                    }
                    break;
                case BeamSectionType.Tee:
                    // A Tee has only the top flange.
                    FlangeWelds.Add(new Line2D(-aBeamSection.B / 2, aBeamSection.H / 2, aBeamSection.B / 2, aBeamSection.H / 2));
                    if (DoubleFlangeWeld)
                    {
                        FlangeWelds.Add(new Line2D(aBeamSection.B / 2, aBeamSection.H / 2 - aBeamSection.Tf, aBeamSection.Tw / 2, aBeamSection.H / 2 - aBeamSection.Tf));
                        FlangeWelds.Add(new Line2D(-aBeamSection.Tw / 2, aBeamSection.H / 2 - aBeamSection.Tf, -aBeamSection.B / 2, aBeamSection.H / 2 - aBeamSection.Tf));
                    }
                    break;
                case BeamSectionType.Channel:
                    FlangeWelds.Add(new Line2D(-aBeamSection.B / 2, aBeamSection.H / 2, aBeamSection.B / 2, aBeamSection.H / 2));
                    FlangeWelds.Add(new Line2D(aBeamSection.B / 2, -aBeamSection.H / 2, -aBeamSection.B / 2, -aBeamSection.H / 2));
                    if (DoubleFlangeWeld)
                    {
                        // Channel inner faces run from the open tip to the inner web face at
                        // -B/2+Tw.
                        FlangeWelds.Add(new Line2D(aBeamSection.B / 2, aBeamSection.H / 2 - aBeamSection.Tf, -aBeamSection.B / 2 + aBeamSection.Tw, aBeamSection.H / 2 - aBeamSection.Tf));
                        FlangeWelds.Add(new Line2D(-aBeamSection.B / 2 + aBeamSection.Tw, -aBeamSection.H / 2 + aBeamSection.Tf, aBeamSection.B / 2, -aBeamSection.H / 2 + aBeamSection.Tf));
                    }
                    break;
                case BeamSectionType.Rect:
                    // Rect has only the top and bottom faces, and the DoubleFlangeWeld flag does
                    // not change them.
                    FlangeWelds.Add(new Line2D(aBeamSection.B / 2, -aBeamSection.H / 2, -aBeamSection.B / 2, -aBeamSection.H / 2));
                    FlangeWelds.Add(new Line2D(-aBeamSection.B / 2, aBeamSection.H / 2, aBeamSection.B / 2, aBeamSection.H / 2));
                    break;
                case BeamSectionType.EqualAngle:
                case BeamSectionType.UnequalAngle:
                    // Leg length: an equal angle uses H for both legs, while an unequal angle uses
                    // B for the horizontal one. Each segment is then rotated by -π/4 with
                    // Line2D.Rotate.
                    double Angle = aBeamSection.Type == BeamSectionType.EqualAngle ? aBeamSection.H : aBeamSection.B;
                    Line2D FlangeWeld;
                    // Outer, then inner, face of the vertical leg, followed by the top leg.
                    // Example: equal angle with H=100, Tf=10 gives x=-50 from -50 to 50, and x=-40
                    // from 40 down to -50.
                    FlangeWeld = new Line2D(-Angle / 2, -aBeamSection.H / 2, -Angle / 2, aBeamSection.H / 2);
                    FlangeWeld.Rotate(-Math.PI / 4);
                    FlangeWelds.Add(FlangeWeld);
                    FlangeWeld = new Line2D(-Angle / 2 + aBeamSection.Tf, aBeamSection.H / 2 - aBeamSection.Tf, -Angle / 2 + aBeamSection.Tf, -aBeamSection.H / 2);
                    FlangeWeld.Rotate(-Math.PI / 4);
                    FlangeWelds.Add(FlangeWeld);
                    // Top leg outer face at y=H/2, then inner face at H/2-Tf. With H=100, Tf=10
                    // these are y=50 from -50 to 50, and y=40 from 50 to -40.
                    FlangeWeld = new Line2D(-Angle / 2, aBeamSection.H / 2, Angle / 2, aBeamSection.H / 2);
                    FlangeWeld.Rotate(-Math.PI / 4);
                    FlangeWelds.Add(FlangeWeld);
                    FlangeWeld = new Line2D(Angle / 2, aBeamSection.H / 2 - aBeamSection.Tf, -Angle / 2 + aBeamSection.Tf, aBeamSection.H / 2 - aBeamSection.Tf);
                    FlangeWeld.Rotate(-Math.PI / 4);
                    FlangeWelds.Add(FlangeWeld);
                    break;
            }

            // The scale is applied after rotation, so the angle is rotated in unscaled section
            // units.
            foreach (Line2D Border in FlangeWelds)
            {
                Border.X1 = Border.X1 * aScaleX;
                Border.Y1 = Border.Y1 * aScaleY;
                Border.X2 = Border.X2 * aScaleX;
                Border.Y2 = Border.Y2 * aScaleY;
            }

            return FlangeWelds;
        }

        #endregion
    }
}
