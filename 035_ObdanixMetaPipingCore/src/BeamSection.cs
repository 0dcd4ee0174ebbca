/*
 * Holds the geometry and derived section properties of one beam cross-section, and produces those
 * properties in three ways. CalculateProperties derives them from Type and the dimensions H, B, Tw
 * and Tf. SetProperties with six numbers takes A, Ax, Ay, Ix, Iy and It directly. The dictionary
 * overload of SetProperties loads them from storage. The InputProperties and StructureProperties
 * flags decide which values GetProperties writes out, and whether loading reads them back or
 * recomputes them from geometry. The unit conversion methods rescale every stored value in place,
 * and Equal compares two sections field by field within a tolerance.
 */
using System;
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class BeamSection : Section
    {
        public BeamSectionType Type { get; set; }
        /// <summary>
        /// When true, only A, Ax, Ay, Ix, Iy and It are persisted together with the "IP" flag, and
        /// loading reads those six values back instead of recomputing them.
        /// </summary>
        public bool InputProperties { get; set; }
        public double H { get; set; }
        public double B { get; set; }
        public double Tw { get; set; }
        public double Tf { get; set; }
        /// <summary>
        /// When true, the full property set including the moduli and Fabrication is persisted under
        /// the "SP" flag and read back on load.
        /// </summary>
        public bool StructureProperties { get; set; }
        /// <summary>
        /// Y0 and X0 are offsets from the centroid. CalculateProperties sets them only for Tee,
        /// Channel and the angle shapes and leaves them zero for the rest.
        /// </summary>
        public double Y0 { get; set; }
        public double X0 { get; set; }
        public double Iw { get; set; }
        public double WT { get; set; }
        /// <summary>
        /// Wx and Wy are converted with the area unit. Most shapes compute them as 5/6 of Ax and
        /// Ay.
        /// </summary>
        public double Wy { get; set; }
        public double Wx { get; set; }
        public double WEly { get; set; }
        public double WElx { get; set; }
        public double WPly { get; set; }
        public double WPlx { get; set; }
        /// <summary>
        /// Persisted and loaded only when StructureProperties is set.
        /// </summary>
        public BeamSectionFabrication Fabrication { get; set; }

        /// <summary>
        /// Only replaces Type. No properties are recomputed, so the stored values still belong to
        /// the previous shape until SetGeometry or a load recomputes them.
        /// </summary>
        public void ChangeType(BeamSectionType aType)
        {
            this.Type = aType;
        }

        public BeamSection(int line, string name) : base(line, name)
        {
        }

        /// <summary>
        /// Stores the dimensions and optionally derives the properties from them. The
        /// InputProperties and StructureProperties flags are not touched here.
        /// </summary>
        public void SetGeometry(BeamSectionType type, double h, double b, double tw, double tf, bool calculateProperties)
        {
            this.Type = type;
            this.H = h;
            this.B = b;
            this.Tw = tw;
            this.Tf = tf;

            // NonStandard sections have no formula, so their directly entered properties are kept
            // as they are.
            if (calculateProperties && type != BeamSectionType.NonStandard)
                CalculateProperties(type, h, b, tw, tf);
        }

        private void CalculateProperties(BeamSectionType type, double h, double b, double tw, double tf)
        {
            // These ten fields are cleared first so a shape that never sets some of them, such as
            // Iw or X0, does not keep values from an earlier shape. A to It are not cleared, so a
            // NonStandard type leaves them unchanged.
            this.Y0 = 0;
            this.X0 = 0;
            this.Iw = 0;
            this.WT = 0;
            this.Wy = 0;
            this.Wx = 0;
            this.WEly = 0;
            this.WElx = 0;
            this.WPly = 0;
            this.WPlx = 0;

            switch (type)
            {
                case BeamSectionType.NonStandard:
                    return;
                case BeamSectionType.I:
                    // Example with h=200, b=100, tw=6, tf=10: A = 180*6 + 2*10*100 = 3080, Ax =
                    // 1200, Ay = 2000, and Wx = 5*1200/6 = 1000.
                    A = (h - 2 * tf) * tw + 2 * tf * b;
                    Ax = tw * h;
                    Ay = 2 * tf * b;
                    Ix = Math.Pow(b, 3) * tf / 6 + Math.Pow(tw, 3) * (h - 2 * tf) / 12;
                    Iy = b * Math.Pow(h, 3) / 12 - (b - tw) * Math.Pow(h - 2 * tf, 3) / 12;
                    // Thin-walled torsion constant: the sum of the cube of each plate's thickness
                    // times its length, divided by 3.
                    It = (Math.Pow(tw, 3) * (h - tf) + 2 * b * Math.Pow(tf, 3)) / 3;
                    Wx = 5 * Ax / 6;
                    Wy = 5 * Ay / 6;
                    // Torsional modulus approximated as It divided by the thicker of the two
                    // plates.
                    WT = It / Math.Max(tw, tf);
                    // Elastic moduli divide the inertia by the distance to the extreme fibre,
                    // which is half the width for x and half the depth for y.
                    WElx = 2 * Ix / b;
                    WEly = 2 * Iy / h;
                    WPlx = tf * Math.Pow(b, 2) / 2 + Math.Pow(tw, 2) * (h - 2 * tf) / 4;
                    WPly = tw * Math.Pow(h - 2 * tf, 2) / 4 + b * tf * (h - tf);
                    Iw = tf * Math.Pow(b, 3) * Math.Pow(h - tf, 2) / 24;
                    break;
                case BeamSectionType.Tee:
                    {
                        A = (h - tf) * tw + tf * b;
                        Ax = tw * h;
                        Ay = tf * b;
                        Ix = tf * Math.Pow(b, 3) / 12 + (h - tf) * Math.Pow(tw, 3) / 12;
                        // Distance of the centroid from the outer face of the flange. The
                        // numerator sums the flange's b*tf at tf/2 and the web's tw*(h-tf) at
                        // (h+tf)/2, and the divisor equals A. For h=b=100 and tw=tf=10 it gives
                        // 109000/3800 ≈ 28.68.
                        double centroid = (b * Math.Pow(tf, 2) + tw * (h - tf) * (h + tf)) / 2 / (tf * b + tw * (h - tf));
                        // Takes the inertia about the web tip, where the full rectangle
                        // contributes b*h³/3 and the empty corners (b-tw)*(h-tf)³/3, then moves it
                        // to the centroid by subtracting A*(h-centroid)².
                        Iy = b * Math.Pow(h, 3) / 3 - (b - tw) * Math.Pow(h - tf, 3) / 3 - A * Math.Pow(h - centroid, 2);
                        It = (Math.Pow(tw, 3) * (h - tf) + b * Math.Pow(tf, 3)) / 3;
                        Wx = 5 * Ax / 6;
                        Wy = 5 * Ay / 6;
                        WT = It / Math.Max(tw, tf);
                        WElx = 2 * Ix / b;
                        // Uses the web tip as the extreme fibre, at distance h - centroid from the
                        // centroid.
                        WEly = Iy / (h - centroid);
                        WPlx = (Math.Pow(tw, 2) * (h - tf) + Math.Pow(b, 2) * tf) / 4;
                        // The plastic neutral axis lies in the web when the web area is at least
                        // the flange area, and in the flange otherwise. Each branch uses the
                        // matching closed form.
                        if (tw * (h - tf) >= b * tf)
                            WPly = Math.Pow(h - tf, 2) * tw / 4 - Math.Pow(b * tf, 2) / (4 * tw) + b * tf * h / 2;
                        else
                            WPly = Math.Pow(tf, 2) * b / 4 + 0.5 * tw * (h - tf) * (h - 0.5 * tw * (h - tf) / b);
                        // Distance from the flange mid-plane to the centroid, 28.68 - 5 = 23.68 in
                        // the example above.
                        X0 = centroid - tf / 2;
                        break;
                    }
                case BeamSectionType.Plate:
                    // Solid rectangle, so Tw and Tf are not read. Ax and Ay are both taken as 5/6
                    // of the area, while Wx and Wy use 2/3 of it.
                    A = h * b;
                    Ax = 5 * A / 6;
                    Ay = Ax;
                    Ix = Math.Pow(b, 3) * h / 12;
                    Iy = Math.Pow(h, 3) * b / 12;
                    // Torsion constant of a solid rectangle as a series in the ratio b/h. WT below
                    // uses a polynomial in the same ratio.
                    It = h * Math.Pow(b, 3) / 16 * (5.333333333333333 - 3.36 * b / h * (1 - Math.Pow(b / h, 4) / 12));
                    Wx = 2 * A / 3;
                    Wy = Wx;
                    WT = h * Math.Pow(b, 2) / (3 * (1 + 0.6095 * b / h + 0.8865 * Math.Pow(b / h, 2) - 1.8023 * Math.Pow(b / h, 3) + 0.91 * Math.Pow(b / h, 4)));
                    WElx = h * Math.Pow(b, 2) / 6;
                    WEly = Math.Pow(h, 2) * b / 6;
                    WPlx = 0.25 * Math.Pow(b, 2) * h;
                    WPly = 0.25 * b * Math.Pow(h, 2);
                    break;
                case BeamSectionType.Channel:
                    {
                        A = h * tw + 2 * tf * (b - tw);
                        Ax = tw * h;
                        Ay = 2 * tf * b;
                        // Distance of the centroid from the outer face of the web. The web
                        // contributes h*tw at tw/2 and the two flange outstands 2*tf*(b-tw) at
                        // (b+tw)/2, and the divisor equals A.
                        double centroid = (h * Math.Pow(tw, 2) + 2 * tf * (b - tw) * (b + tw)) / 2 / (tw * h + 2 * tf * (b - tw));
                        // Inertia about the flange tips, moved to the centroid by A*(b-centroid)².
                        // WElx then uses that same tip distance b - centroid.
                        Ix = h * Math.Pow(b, 3) / 3 - (h - 2 * tf) * Math.Pow(b - tw, 3) / 3 - A * Math.Pow(b - centroid, 2);
                        Iy = b * Math.Pow(h, 3) / 12 - (b - tw) * Math.Pow(h - 2 * tf, 3) / 12;
                        It = Math.Pow(tw, 3) * h / 3 + 2 * (b - tw) * Math.Pow(tf, 3) / 3;
                        Wx = 5 * Ax / 6;
                        Wy = 5 * Ay / 6;
                        WT = It / Math.Max(tw, tf);
                        WElx = Ix / (b - centroid);
                        WEly = 2 * Iy / h;
                        // The plastic neutral axis lies in the flanges when their outstand area
                        // 2*tf*(b-tw) is at least the web area h*tw, and in the web otherwise.
                        if (2 * tf * (b - tw) >= h * tw)
                            WPlx = Math.Pow(b - tw, 2) * tf / 2 - Math.Pow(h * tw, 2) / (8 * tf) + h * tw * b / 2;
                        else
                            WPlx = Math.Pow(tw, 2) * h / 4 + tf * (b - tw) * (b - tf * (b - tw) / h);
                        WPly = tw * Math.Pow(h, 2) / 4 + tf * (b - tw) * (h - tf);
                        Iw = tf * Math.Pow(b - 0.5 * tw, 3) * Math.Pow(h - tf, 2) / 12 * (2 * (h - tf) * tw + 3 * (b - 0.5 * tw) * tf) / ((h - tf) * tw + 6 * (b - 0.5 * tw) * tf);
                        // Measured from the web mid-plane using centreline dimensions (b - tw/2
                        // and h - tf). Y0 adds it to the centroid's own offset from that plane,
                        // centroid - tw/2.
                        double shearCentre = 3 * tf * Math.Pow(b - tw / 2, 2) / (tw * (h - tf) + 6 * tf * (b - tw / 2));
                        Y0 = centroid - tw / 2 + shearCentre;
                        break;
                    }
                case BeamSectionType.Rect:
                    // Hollow rectangle: the outer box minus the inner void. For h=100, b=50 and
                    // tw=tf=5 this is 5000 - 90*40 = 1400. Ax counts both side walls and Ay both
                    // top and bottom walls.
                    A = h * b - (h - 2 * tf) * (b - 2 * tw);
                    Ax = 2 * tw * h;
                    Ay = 2 * tf * b;
                    Ix = Math.Pow(b, 3) * h / 12 - Math.Pow(b - 2 * tw, 3) * (h - 2 * tf) / 12;
                    Iy = b * Math.Pow(h, 3) / 12 - (b - 2 * tw) * Math.Pow(h - 2 * tf, 3) / 12;
                    // Closed-section torsion constant built from the centreline dimensions h-tf
                    // and b-tw. WT below is twice the enclosed centreline area times tw.
                    It = 2 * tw * tf * Math.Pow(h - tf, 2) * Math.Pow(b - tw, 2) / (h * tf + b * tw - Math.Pow(tf, 2) - Math.Pow(tw, 2));
                    Wx = 5 * Ax / 6;
                    Wy = 5 * Ay / 6;
                    WT = 2 * tw * (h - tf) * (b - tw);
                    WElx = 2 * Ix / b;
                    WEly = 2 * Iy / h;
                    WPlx = (h * Math.Pow(b, 2) - (h - 2 * tf) * Math.Pow(b - 2 * tw, 2)) / 4;
                    WPly = (Math.Pow(h, 2) * b - Math.Pow(h - 2 * tf, 2) * (b - 2 * tw)) / 4;
                    break;
                case BeamSectionType.EqualAngle:
                case BeamSectionType.UnequalAngle:
                    {
                        // Both legs share the thickness passed in tf. For an equal angle, b is
                        // replaced by h inside this method only, so the stored B is neither used
                        // nor changed.
                        double thickness = tf;
                        if (type == BeamSectionType.EqualAngle)
                            b = h;

                        A = thickness * (h + b - thickness);
                        // Centroid position along the B leg, measured from the back of the H leg,
                        // with the overlap of the two legs counted once. centroidH below is the
                        // mirror case.
                        double centroidB = (Math.Pow(b, 2) + h * thickness - Math.Pow(thickness, 2)) / 2 / (b + h - thickness);
                        double inertiaB = (h * Math.Pow(b, 3) - (h - thickness) * Math.Pow(b - thickness, 3)) / 3 - A * Math.Pow(b - centroidB, 2);
                        double centroidH = (Math.Pow(h, 2) + b * thickness - Math.Pow(thickness, 2)) / 2 / (b + h - thickness);
                        double inertiaH = (b * Math.Pow(h, 3) - (b - thickness) * Math.Pow(h - thickness, 3)) / 3 - A * Math.Pow(h - centroidH, 2);
                        // The product of inertia couples the two leg directions, which makes the
                        // angle's principal axes inclined.
                        double inertiaProduct = 0.25 * (Math.Pow(b, 2) * Math.Pow(h, 2) - Math.Pow(b - thickness, 2) * Math.Pow(h - thickness, 2)) - A * (b - centroidB) * (h - centroidH);

                        // Equal legs make inertiaB equal inertiaH, and the arctangent below would
                        // then divide by zero, so 45° is used. For h=b=100 and t=10 this case
                        // applies and A = 10*190 = 1900.
                        double principalAngle = Math.PI / 4;
                        if (inertiaB != inertiaH)
                            principalAngle = 0.5 * Math.Atan(2 * inertiaProduct / (inertiaB - inertiaH));

                        double root = Math.Sqrt(Math.Pow(inertiaH - inertiaB, 2) + 4 * Math.Pow(inertiaProduct, 2));
                        // Ix is the smaller principal inertia and Iy the larger. Both come from
                        // the mean of the two inertias minus or plus half the root.
                        Ix = 0.5 * (inertiaH + inertiaB - root);
                        Iy = 0.5 * (inertiaH + inertiaB + root);
                        It = Math.Pow(thickness, 3) * (h + b - thickness) / 3;

                        double cos = Math.Cos(principalAngle);
                        double sin = Math.Sin(principalAngle);
                        // Distances of the extreme points from the centroid, projected on the
                        // rotated axes. Each elastic modulus divides by the larger of its pair.
                        double distanceX1 = centroidB * cos + centroidH * sin;
                        double distanceX2 = (b - centroidB) * cos - (centroidH - thickness) * sin;
                        WElx = Ix / Math.Max(distanceX1, distanceX2);
                        double distanceY1 = centroidB * sin + (h - centroidH) * cos;
                        double distanceY2 = (b - centroidB) * sin + centroidH * cos;
                        WEly = Iy / Math.Max(distanceY1, distanceY2);
                        // The plastic moduli of angles are copied from the elastic ones, not
                        // derived separately.
                        WPlx = WElx;
                        WPly = WEly;
                        // X0 and Y0 rotate the centroid's offset from the legs' mid-planes,
                        // centroidB - t/2 and centroidH - t/2, into the principal axes.
                        X0 = -(centroidB - thickness / 2) * sin + (centroidH - thickness / 2) * cos;
                        Y0 = (centroidB - thickness / 2) * cos + (centroidH - thickness / 2) * sin;
                        Ax = thickness * h;
                        Ay = thickness * b;
                        Wx = 5 * Ax / 6;
                        Wy = 5 * Ay / 6;
                        WT = It / thickness;
                        break;
                    }
                case BeamSectionType.Round:
                    {
                        // H is the outer diameter and Tf the wall. The bore is clamped at zero, so
                        // a wall of at least H/2 gives a solid bar. For h=100 and tf=10, the bore
                        // is 80 and A = π/4*20*180 ≈ 2827.
                        double outer = h;
                        double inner = Math.Max(h - 2 * tf, 0);
                        A = Math.PI / 4 * (outer - inner) * (outer + inner);
                        Ax = A / 2;
                        Ay = Ax;
                        Ix = Math.PI / 64 * (Math.Pow(outer, 4) - Math.Pow(inner, 4));
                        Iy = Ix;
                        // The polar inertia of a circle is twice the diametral inertia. WT divides
                        // it by the outer radius, and WElx = WT/2 equals Ix/(h/2).
                        It = 2 * Ix;
                        Wx = Ax;
                        Wy = Wx;
                        WT = It / (outer / 2);
                        WElx = 0.5 * WT;
                        WEly = WElx;
                        // Plastic modulus of a tube, about 4/3 times the difference of the cubed
                        // radii.
                        WPlx = 1.333 * (Math.Pow(outer / 2, 3) - Math.Pow(inner / 2, 3));
                        WPly = WPlx;
                        break;
                    }
            }
        }

        /// <summary>
        /// Takes the six basic properties directly and marks the section NonStandard with
        /// InputProperties set. That keeps SetGeometry from overwriting them and makes
        /// GetProperties persist them. The geometry and Fabrication fields are left as they were.
        /// </summary>
        public void SetProperties(double a, double ax, double ay, double ix, double iy, double it)
        {
            this.Type = BeamSectionType.NonStandard;
            this.InputProperties = true;
            this.StructureProperties = false;
            this.A = a;
            this.Ax = ax;
            this.Ay = ay;
            this.Ix = ix;
            this.Iy = iy;
            this.X0 = this.Y0 = 0;
            this.It = it;
            // The offsets and moduli have no source in this mode, so they are zeroed rather than
            // left from an earlier shape.
            this.WPly = this.WPlx = this.WElx = this.WEly = this.Wx = this.Wy = this.WT = this.Iw = 0;
        }

        /// <summary>
        /// Adds this section's values to the base dictionary under short keys. The dictionary
        /// overload of SetProperties reads the same keys back.
        /// </summary>
        public override System.Collections.Generic.Dictionary<string, object> GetProperties(Model aModel)
        {
            System.Collections.Generic.Dictionary<string, object> properties = base.GetProperties(aModel);
            properties.Add("T", this.Type);
            // Zero dimensions are omitted. The loader defaults a missing dimension to 0, so the
            // value survives a round trip.
            if (this.H != 0)
                properties.Add("H", this.H);
            if (this.B != 0)
                properties.Add("B", this.B);
            if (this.Tw != 0)
                properties.Add("TW", this.Tw);
            if (this.Tf != 0)
                properties.Add("TF", this.Tf);
            // Both flag blocks add the same keys, and Dictionary.Add throws on a duplicate key, so
            // InputProperties and StructureProperties must not both be true when this runs.
            if (this.InputProperties)
            {
                properties.Add("IP", this.InputProperties);
                properties.Add("A", this.A);
                properties.Add("AX", this.Ax);
                properties.Add("AY", this.Ay);
                properties.Add("IX", this.Ix);
                properties.Add("IY", this.Iy);
                // "IZ" holds the torsion constant It.
                properties.Add("IZ", this.It);
            }
            if (StructureProperties)
            {
                properties.Add("SP", this.StructureProperties);
                properties.Add("A", this.A);
                properties.Add("AX", this.Ax);
                properties.Add("AY", this.Ay);
                properties.Add("IX", this.Ix);
                properties.Add("IY", this.Iy);
                properties.Add("IZ", this.It);
                // Y0, X0 and IW are written only when nonzero, and the loader defaults each to 0.
                if (Y0 != 0)
                    properties.Add("Y0", this.Y0);
                if (X0 != 0)
                    properties.Add("X0", this.X0);
                if (Iw != 0)
                    properties.Add("IW", this.Iw);
                properties.Add("WT", this.WT);
                properties.Add("WY", this.Wy);
                properties.Add("WX", this.Wx);
                properties.Add("EY", this.WEly);
                properties.Add("EX", this.WElx);
                properties.Add("PY", this.WPly);
                properties.Add("PX", this.WPlx);
                properties.Add("F", this.Fabrication);
            }
            return properties;
        }

        /// <summary>
        /// Restores the state written by GetProperties. The unboxing casts need the stored numbers
        /// to be boxed doubles, and "T" must be present.
        /// </summary>
        public override void SetProperties(System.Collections.Generic.Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);

            this.Type = (BeamSectionType)aProperties["T"];
            this.H = aProperties.ContainsKey("H") ? (double)aProperties["H"] : 0;
            this.B = aProperties.ContainsKey("B") ? (double)aProperties["B"] : 0;
            this.Tw = aProperties.ContainsKey("TW") ? (double)aProperties["TW"] : 0;
            this.Tf = aProperties.ContainsKey("TF") ? (double)aProperties["TF"] : 0;
            // The angle and round formulas take their wall thickness from tf, so for those shapes
            // a missing or zero TF falls back to Tw.
            if (Tf == 0)
            {
                if (Type == BeamSectionType.EqualAngle || Type == BeamSectionType.UnequalAngle || Type == BeamSectionType.Round)
                    Tf = Tw;
            }

            this.InputProperties = aProperties.ContainsKey("IP");
            this.StructureProperties = aProperties.ContainsKey("SP");
            // A section flagged with "IP" restores only its six basic values and returns at once.
            // The offsets and moduli keep whatever the object held before the call.
            if (InputProperties)
            {
                this.A = (double)aProperties["A"];
                this.Ax = (double)aProperties["AX"];
                this.Ay = (double)aProperties["AY"];
                this.Ix = (double)aProperties["IX"];
                this.Iy = (double)aProperties["IY"];
                this.It = (double)aProperties["IZ"];
                return;
            }
            else if (StructureProperties)
            {
                this.A = (double)aProperties["A"];
                this.Ax = (double)aProperties["AX"];
                this.Ay = (double)aProperties["AY"];
                this.Ix = (double)aProperties["IX"];
                this.Iy = (double)aProperties["IY"];
                this.It = (double)aProperties["IZ"];
                this.Y0 = aProperties.ContainsKey("Y0") ? (double)aProperties["Y0"] : 0;
                this.X0 = aProperties.ContainsKey("X0") ? (double)aProperties["X0"] : 0;
                this.Iw = aProperties.ContainsKey("IW") ? (double)aProperties["IW"] : 0;
                this.WT = (double)aProperties["WT"];
                this.Wy = (double)aProperties["WY"];
                this.Wx = (double)aProperties["WX"];
                this.WEly = (double)aProperties["EY"];
                this.WElx = (double)aProperties["EX"];
                this.WPly = aProperties.ContainsKey("PY") ? (double)aProperties["PY"] : 0;
                this.WPlx = aProperties.ContainsKey("PX") ? (double)aProperties["PX"] : 0;
                // A missing "F" defaults to the enum value 0. The stored value is unboxed as the
                // enum, then passed through int.
                this.Fabrication = (BeamSectionFabrication)(aProperties.ContainsKey("F") ? (int)((BeamSectionFabrication)aProperties["F"]) : 0);
            }
            else
                CalculateProperties(this.Type, this.H, this.B, this.Tw, this.Tf);
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy. The fields declared here are numbers, flags and
        /// enum values, and any reference-typed base members would be shared with the original.
        /// </summary>
        public BeamSection DeepClone()
        {
            return (BeamSection)this.MemberwiseClone();
        }
        
        /// <summary>
        /// Compares the type and flags exactly, then every dimension and property through
        /// Helper.Compare.Equal with aTolerance, stopping at the first mismatch. aOther must not be
        /// null, and the base Section members are not compared.
        /// </summary>
        public bool Equal(BeamSection aOther, double aTolerance)
        {
            if (this.Type != aOther.Type)
                return false;
            if (this.InputProperties != aOther.InputProperties)
                return false;
            if (this.StructureProperties != aOther.StructureProperties)
                return false;
            if (!Helper.Compare.Equal(this.H, aOther.H, aTolerance))
                return false;
            if (!Helper.Compare.Equal(this.B, aOther.B, aTolerance))
                return false;
            if (!Helper.Compare.Equal(this.Tw, aOther.Tw, aTolerance))
                return false;
            if (!Helper.Compare.Equal(this.Tf, aOther.Tf, aTolerance))
                return false;
            if (!Helper.Compare.Equal(this.A, aOther.A, aTolerance))
                return false;
            if (!Helper.Compare.Equal(this.Ax, aOther.Ax, aTolerance))
                return false;
            if (!Helper.Compare.Equal(this.Ay, aOther.Ay, aTolerance))
                return false;
            if (!Helper.Compare.Equal(this.Ix, aOther.Ix, aTolerance))
                return false;
            if (!Helper.Compare.Equal(this.Iy, aOther.Iy, aTolerance))
                return false;
            if (!Helper.Compare.Equal(this.It, aOther.It, aTolerance))
                return false;
            if (!Helper.Compare.Equal(this.Y0, aOther.Y0, aTolerance))
                return false;
            if (!Helper.Compare.Equal(this.X0, aOther.X0, aTolerance))
                return false;
            if (!Helper.Compare.Equal(this.Iw, aOther.Iw, aTolerance))
                return false;
            if (!Helper.Compare.Equal(this.WT, aOther.WT, aTolerance))
                return false;
            if (!Helper.Compare.Equal(this.Wy, aOther.Wy, aTolerance))
                return false;
            if (!Helper.Compare.Equal(this.Wx, aOther.Wx, aTolerance))
                return false;
            if (!Helper.Compare.Equal(this.WEly, aOther.WEly, aTolerance))
                return false;
            if (!Helper.Compare.Equal(this.WElx, aOther.WElx, aTolerance))
                return false;
            if (!Helper.Compare.Equal(this.WPly, aOther.WPly, aTolerance))
                return false;
            if (!Helper.Compare.Equal(this.WPlx, aOther.WPlx, aTolerance))
                return false;
            return this.Fabrication == aOther.Fabrication;
        }

        /// <summary>
        /// Rescales each stored value in place by its own unit kind: lengths and offsets as
        /// Diameter, shear areas Wx and Wy as areas, It as an inertia and WT as a modulus. Each
        /// call converts the current values again, so it must alternate with ConvertFromMKS and not
        /// be repeated.
        /// </summary>
        public void ConvertToMKS(UNITSYSTEM aUserUnits)
        {
            Units units = new Units(aUserUnits);

            this.Tw = units.ConvertToMKS(UNIT.Diameter, this.Tw);
            this.Tf = units.ConvertToMKS(UNIT.Diameter, this.Tf);
            this.H = units.ConvertToMKS(UNIT.Diameter, this.H);
            this.B = units.ConvertToMKS(UNIT.Diameter, this.B);
            this.A = units.ConvertToMKS(UNIT.SectionArea, this.A);
            this.Ax = units.ConvertToMKS(UNIT.SectionArea, this.Ax);
            this.Ay = units.ConvertToMKS(UNIT.SectionArea, this.Ay);
            this.Ix = units.ConvertToMKS(UNIT.SectionInertia, this.Ix);
            this.Iy = units.ConvertToMKS(UNIT.SectionInertia, this.Iy);
            this.It = units.ConvertToMKS(UNIT.SectionInertia, this.It);
            this.Y0 = units.ConvertToMKS(UNIT.Diameter, this.Y0);
            this.X0 = units.ConvertToMKS(UNIT.Diameter, this.X0);
            this.Iw = units.ConvertToMKS(UNIT.SectionWarping, this.Iw);
            this.WT = units.ConvertToMKS(UNIT.SectionModulus, this.WT);
            this.Wy = units.ConvertToMKS(UNIT.SectionArea, this.Wy);
            this.Wx = units.ConvertToMKS(UNIT.SectionArea, this.Wx);
            this.WEly = units.ConvertToMKS(UNIT.SectionModulus, this.WEly);
            this.WElx = units.ConvertToMKS(UNIT.SectionModulus, this.WElx);
            this.WPly = units.ConvertToMKS(UNIT.SectionModulus, this.WPly);
            this.WPlx = units.ConvertToMKS(UNIT.SectionModulus, this.WPlx);
        }

        /// <summary>
        /// Inverse of ConvertToMKS, using the same unit kind for each field.
        /// </summary>
        public void ConvertFromMKS(UNITSYSTEM aUserUnits)
        {
            Units units = new Units(aUserUnits);

            this.Tw = units.ConvertFromMKS(UNIT.Diameter, this.Tw);
            this.Tf = units.ConvertFromMKS(UNIT.Diameter, this.Tf);
            this.H = units.ConvertFromMKS(UNIT.Diameter, this.H);
            this.B = units.ConvertFromMKS(UNIT.Diameter, this.B);
            this.A = units.ConvertFromMKS(UNIT.SectionArea, this.A);
            this.Ax = units.ConvertFromMKS(UNIT.SectionArea, this.Ax);
            this.Ay = units.ConvertFromMKS(UNIT.SectionArea, this.Ay);
            this.Ix = units.ConvertFromMKS(UNIT.SectionInertia, this.Ix);
            this.Iy = units.ConvertFromMKS(UNIT.SectionInertia, this.Iy);
            this.It = units.ConvertFromMKS(UNIT.SectionInertia, this.It);
            this.Y0 = units.ConvertFromMKS(UNIT.Diameter, this.Y0);
            this.X0 = units.ConvertFromMKS(UNIT.Diameter, this.X0);
            this.Iw = units.ConvertFromMKS(UNIT.SectionWarping, this.Iw);
            this.WT = units.ConvertFromMKS(UNIT.SectionModulus, this.WT);
            this.Wy = units.ConvertFromMKS(UNIT.SectionArea, this.Wy);
            this.Wx = units.ConvertFromMKS(UNIT.SectionArea, this.Wx);
            this.WEly = units.ConvertFromMKS(UNIT.SectionModulus, this.WEly);
            this.WElx = units.ConvertFromMKS(UNIT.SectionModulus, this.WElx);
            this.WPly = units.ConvertFromMKS(UNIT.SectionModulus, this.WPly);
            this.WPlx = units.ConvertFromMKS(UNIT.SectionModulus, this.WPlx);
        }
    }
}
