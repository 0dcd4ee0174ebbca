using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Linq;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// An anchor plate is a specific type ofanchor that has a connection
    /// with plate parameters, with the attach element
    /// </summary>
    public class AnchorPlate : Anchor
    {
        // Plate parameters
        public Material PlateMaterial; //!< The steel of the plate
        public Fastener Fastener; //!< The fastener
        public double bp; //!< Plate axial dimension
        public double hp; //!< Plate lateral dimension
        public double tp; //!< Plate thickness
        public double p1l; //!< Left distance from the first face of the duct to the first row of fasteners
        public double p1r; //!< Right distance from the first face of the duct to the first row of fasteners
        public double p2b; //!< Bottom distance from the second face of the duct to the first row of fasteners
        public double p2t; //!< Top distance from the second face of the duct to the first row of fasteners
        public bool v1l; //!< Unused, true if service hole, false if sc_anchorrew hole in left direction
        public bool v1r; //!< Unused, true if service hole, false if sc_anchorrew hole in left direction
        public bool v2b; //!< Unused, true if service hole, false if sc_anchorrew hole in left direction
        public bool v2t; //!< Unused, true if service hole, false if sc_anchorrew hole in left direction
        public double Dh; //!< Fasteners hole diameter
        public double Tolerance; //!< Ratio applied on the Dh to generate fastener positions with tolerance
        public bool IsRegular;//!< True if the fasteners are aligned and have a regular spacing either axially or laterally 
        public int n1; //!< Fastener count in the first direction (m/bp)
        public int n2; //!< Fastener count in the second direction (n/hp)
        public double s1; //!< Fastener spacing in the first direction (m/bp)
        public double s2; //!< Fastener spacing in the second direction (n/hp)
        public double e1; //!< Distance from the edge of the plate to the first row of fasteners on the first direction
        public double e2; //!< Distance from the edge of the plate to the first row of fasteners on the second direction
        public bool InternalFasteners;//!<  False if the fasteners are located only on the edges from the plate
        public List<System.Windows.Point> Positions; //!< Fastener positions in the plane of the plate when IsRegular is false.
        public Concrete Concrete; //!< Optional concrete support for the plate
        public bool ShearLug; //!< True if a shear lug is used under the plate
        public bool WasherNut; //!< True if a washer nut is used on top of the nut
        public bool CantRotate; //!< True if the plate is fixed to its support meaning it cannot rotate
        public double tgrout; //!< Grout thickness
        public double fgrout; //!< Grout point loads
        public System.Windows.Point AttachCG; //!< Attachment CG within the plate plane coordinate system
        // Weld parameters
        public Material WeldMaterial; //!< Weld material
        public double af; //!< Fillet weld parameter used in case the weld is a fillet
        public double aw; //!< Butt weld parameter used in case the weld is a buttweld
        public bool DoubleFlangeWeld; //!< True if the weld runs on the inside and outside of the flange for the flange plate only
        public Stiffener Stiffener; //!< Stiffener that can be placed under the plate

        /// <summary>
        /// Number of mechanical fasteners
        /// </summary>
        public int NbFasteners
        {
            // Positions must be non-null; the count is the generated or stored layout and may
            // differ from n1 * n2 when only edge fasteners are kept.
            get => Positions.Count;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="line">ODB file line</param>
        /// <param name="node">Anchor node</param>
        /// <param name="lcs">Local coordinate system</param>
        /// <param name="level">element level</param>
        public AnchorPlate(int line, Node node, CoordinateSystem lcs, string level) : base(line, node, lcs, level)
        {
            Positions = new List<System.Windows.Point>();
        }

        public AnchorPlate()
        {
            Positions = new List<System.Windows.Point>();
        }

        /// <summary>
        /// Deep clone the anchor plate
        /// </summary>
        /// <returns>Deep clone</returns>
        public AnchorPlate DeepClone()
        {
            // MemberwiseClone shares every reference field, so each mutable reference the clone
            // must own is replaced below; PlateMaterial and WeldMaterial stay shared because they
            // point into the model's material list.
            AnchorPlate res = (AnchorPlate)MemberwiseClone();
            res.Fastener = Fastener?.DeepClone();
            // Positions is copied into a new list so that adding or moving fasteners on the clone
            // leaves the source plate unchanged.
            res.Positions = new List<System.Windows.Point>(Positions);
            res.Concrete = Concrete?.DeepClone();
            res.Stiffener = Stiffener?.DeepClone();
            return res;
        }

        /// <summary>
        /// Shallow copy of another AnchorPlate
        /// </summary>
        /// <param name="other">Object to copy from</param>
        public void ShallowCopy(object other)
        {
            AnchorPlate anchor = (AnchorPlate)other;
        }
        
        /// <summary>
        /// Get the properties for serialization
        /// </summary>
        /// <param name="aModel">Model instance to pass the material data</param>
        /// <returns>Serialized properties</returns>
        public override Dictionary<string, Object> GetProperties(Model aModel)
        {
            // Only non-default values are written; SetProperties restores the same defaults for
            // absent keys, so each default here must match the default used when reading.
            Dictionary<string, Object> res = base.GetProperties(aModel);
            // Materials are stored as indexes into the model's list; a material not in the list is
            // written as -1 and read back as null.
            if (PlateMaterial != null) res.Add(nameof(PlateMaterial), aModel.Materials.IndexOf(PlateMaterial));
            if (Fastener != null) res.Add(nameof(Fastener), Fastener.GetProperties(aModel));
            if (hp != 0) res.Add(nameof(hp), hp);
            if (bp != 0) res.Add(nameof(bp), bp);
            if (tp != 0) res.Add(nameof(tp), tp);
            // PositiveInfinity is the "not set" value for these distances, so 0 is a real value
            // and is saved.
            if (p1l != double.PositiveInfinity) res.Add(nameof(p1l), p1l);
            if (p1r != double.PositiveInfinity) res.Add(nameof(p1r), p1r);
            if (p2b != double.PositiveInfinity) res.Add(nameof(p2b), p2b);
            if (p2t != double.PositiveInfinity) res.Add(nameof(p2t), p2t);
            // Booleans are stored only when true; on reading, the mere presence of the key means
            // true, whatever value is stored.
            if (v1l) res.Add(nameof(v1l), v1l);
            if (v1r) res.Add(nameof(v1r), v1r);
            if (v2b) res.Add(nameof(v2b), v2b);
            if (v2t) res.Add(nameof(v2t), v2t);
            if (Dh != 0) res.Add(nameof(Dh), Dh);
            if (Tolerance != 0) res.Add(nameof(Tolerance), Tolerance);
            if (IsRegular) res.Add(nameof(IsRegular), IsRegular);
            if (n1 != 0) res.Add(nameof(n1), n1);
            if (n2 != 0) res.Add(nameof(n2), n2);
            if (s1 != 0) res.Add(nameof(s1), s1);
            if (s2 != 0) res.Add(nameof(s2), s2);
            if (e1 != 0) res.Add(nameof(e1), e1);
            if (e2 != 0) res.Add(nameof(e2), e2);
            if (InternalFasteners) res.Add(nameof(InternalFasteners), InternalFasteners);
            if (Positions.Count > 0) res.Add(nameof(Positions), Positions);
            if (Concrete != null) res.Add(nameof(Concrete), Concrete.GetProperties(aModel));
            if (ShearLug) res.Add(nameof(ShearLug), ShearLug);
            if (WasherNut) res.Add(nameof(WasherNut), WasherNut);
            if (CantRotate) res.Add(nameof(CantRotate), CantRotate);
            if (tgrout != 0) res.Add(nameof(tgrout), tgrout);
            if (fgrout != 0) res.Add(nameof(fgrout), fgrout);
            // The origin is the default attachment CG, so it is omitted and reads back as (0, 0).
            if (AttachCG.X != 0 || AttachCG.Y != 0) res.Add(nameof(AttachCG), AttachCG);
            if (WeldMaterial != null) res.Add(nameof(WeldMaterial), aModel.Materials.IndexOf(WeldMaterial));
            if (af != 0) res.Add(nameof(af), af);
            if (aw != 0) res.Add(nameof(aw), aw);
            if (DoubleFlangeWeld) res.Add(nameof(DoubleFlangeWeld), DoubleFlangeWeld);
            if (Stiffener != null) res.Add(nameof(Stiffener), Stiffener.GetProperties(aModel));
            return res;
        }

        /// <summary>
        /// Set the properties read from the input file
        /// </summary>
        /// <param name="aProperties">Properties to set from</param>
        /// <param name="aModel">Model that contain the model</param>
        /// <param name="aVersion">Version of the property serializer</param>
        public override void SetProperties(Dictionary<string, Object> aProperties, Model aModel, int aVersion)
        {
            base.SetProperties(aProperties, aModel, aVersion);

            // Every field is reset before reading, so values from a previous load never survive
            // when a key is missing.
            PlateMaterial = null;
            if (aProperties.TryGetValue(nameof(PlateMaterial), out Object tmpValue))
            {
                // The index must deserialize as a boxed int; a long or any other boxed type makes
                // this cast throw.
                int index = (int)tmpValue;
                if (index >= 0 && index < aModel.Materials.Count) PlateMaterial = aModel.Materials[index];
            }

            if (aProperties.TryGetValue(nameof(Fastener), out tmpValue))
            {
                Fastener = new Fastener("");
                Fastener.SetProperties((Dictionary<string, Object>)tmpValue, aModel, aVersion);
            }
            else Fastener = null;
            
            hp = aProperties.TryGetValue(nameof(hp), out tmpValue) ? (double)tmpValue : 0;
            bp = aProperties.TryGetValue(nameof(bp), out tmpValue) ? (double)tmpValue : 0;
            tp = aProperties.TryGetValue(nameof(tp), out tmpValue) ? (double)tmpValue : 0;
            p1l = aProperties.TryGetValue(nameof(p1l), out tmpValue) ? (double)tmpValue : double.PositiveInfinity;
            p1r = aProperties.TryGetValue(nameof(p1r), out tmpValue) ? (double)tmpValue : double.PositiveInfinity;
            p2b = aProperties.TryGetValue(nameof(p2b), out tmpValue) ? (double)tmpValue : double.PositiveInfinity;
            p2t = aProperties.TryGetValue(nameof(p2t), out tmpValue) ? (double)tmpValue : double.PositiveInfinity;
            // Presence of the key alone sets the flag, which matches GetProperties writing it only
            // when true.
            v1l = aProperties.TryGetValue(nameof(v1l), out tmpValue);
            v1r = aProperties.TryGetValue(nameof(v1r), out tmpValue);
            v2b = aProperties.TryGetValue(nameof(v2b), out tmpValue);
            v2t = aProperties.TryGetValue(nameof(v2t), out tmpValue);
            Dh = aProperties.TryGetValue(nameof(Dh), out tmpValue) ? (double)tmpValue : 0;
            Tolerance = aProperties.TryGetValue(nameof(Tolerance), out tmpValue) ? (double)tmpValue : 0;
            IsRegular = aProperties.TryGetValue(nameof(IsRegular), out tmpValue);
            n1 = aProperties.TryGetValue(nameof(n1), out tmpValue) ? (int)tmpValue : 0;
            n2 = aProperties.TryGetValue(nameof(n2), out tmpValue) ? (int)tmpValue : 0;
            s1 = aProperties.TryGetValue(nameof(s1), out tmpValue) ? (double)tmpValue : 0;
            s2 = aProperties.TryGetValue(nameof(s2), out tmpValue) ? (double)tmpValue : 0;
            e1 = aProperties.TryGetValue(nameof(e1), out tmpValue) ? (double)tmpValue : 0;
            e2 = aProperties.TryGetValue(nameof(e2), out tmpValue) ? (double)tmpValue : 0;
            InternalFasteners = aProperties.TryGetValue(nameof(InternalFasteners), out tmpValue);
            // Positions is assumed to be already allocated; it is cleared rather than replaced, so
            // other holders of the list see the loaded points.
            Positions.Clear();
            if (aProperties.TryGetValue(nameof(Positions), out tmpValue))
            {
                // Two stored formats are accepted: a list of point strings, or a list of objects
                // with X and Y. A failed cast or parse on the first form falls back to the second,
                // and any points added before the failure stay in the list.
                try { foreach (String str in (List<Object>)tmpValue) Positions.Add(System.Windows.Point.Parse(str)); }
                catch{ foreach (Dictionary<String, Object> properties in (List<Object>)tmpValue) Positions.Add(new System.Windows.Point((double)properties["X"], (double)properties["Y"])); }
            }
            if (aProperties.TryGetValue(nameof(Concrete), out tmpValue))
            {
                Concrete = new Concrete();
                Concrete.SetProperties((Dictionary<string, Object>)tmpValue, aModel, aVersion);
            }
            else Concrete = null;
            ShearLug = aProperties.TryGetValue(nameof(ShearLug), out tmpValue);
            WasherNut = aProperties.TryGetValue(nameof(WasherNut), out tmpValue);
            CantRotate = aProperties.TryGetValue(nameof(CantRotate), out tmpValue);
            tgrout = aProperties.TryGetValue(nameof(tgrout), out tmpValue) ? (double)tmpValue : 0;
            fgrout = aProperties.TryGetValue(nameof(fgrout), out tmpValue) ? (double)tmpValue : 0;
            AttachCG = new System.Windows.Point();
            if (aProperties.TryGetValue(nameof(AttachCG), out tmpValue))
            {
                // Same two accepted forms as Positions: a point string, or an object with X and Y
                // members.
                try { AttachCG = System.Windows.Point.Parse((string)tmpValue); }
                catch
                {
                    AttachCG.X = (double)((Dictionary<string, Object>)tmpValue)["X"];
                    AttachCG.Y = (double)((Dictionary<string, Object>)tmpValue)["Y"];
                }
            }
            WeldMaterial = null;
            if (aProperties.TryGetValue(nameof(WeldMaterial), out tmpValue))
            {
                int index = (int)tmpValue;
                if (index >= 0 && index < aModel.Materials.Count) WeldMaterial = aModel.Materials[index];
            }

            af = aProperties.TryGetValue(nameof(af), out tmpValue) ? (double)tmpValue : 0;
            aw = aProperties.TryGetValue(nameof(aw), out tmpValue) ? (double)tmpValue : 0;
            DoubleFlangeWeld = aProperties.TryGetValue(nameof(DoubleFlangeWeld), out tmpValue);

            // Unlike Fastener and Concrete, the stiffener is never null after loading; a missing
            // key yields a default Stiffener.
            Stiffener = new Stiffener();
            if (aProperties.TryGetValue(nameof(Stiffener), out tmpValue)) Stiffener.SetProperties((Dictionary<string, Object>)tmpValue, aModel, aVersion);
        }

        /// <summary>
        /// Generate Positions from the set contracts
        /// </summary>
        public void GeneratePositions()
        {
            Positions.Clear();
            // The grid is centred on (e1, e2). A single row or column needs a spacing of exactly
            // 0, and several need a positive spacing; any other mix leaves Positions empty.
            if (n1 <= 0 || n2 <= 0) return;
            if (!((s1 > 0 && n1 > 1) || (s1 == 0 && n1 == 1))) return;
            if (!((s2 > 0 && n2 > 1) || (s2 == 0 && n2 == 1))) return;
            // Example: e1 = 0, n1 = 3, s1 = 100 gives xmin = -100, so the x values are -100, 0 and
            // 100.
            double xmin = e1 - (n1 - 1) * s1 / 2, ymin = e2 - (n2 - 1) * s2 / 2;
            for (int j = 0; j < n2; ++j)
            {
                for (int i = 0; i < n1; ++i)
                {
                    // Points are emitted row by row, bottom to top and left to right within a row;
                    // without InternalFasteners only perimeter points are kept. FastenerIndex,
                    // GetFastenerPositions and CheckRegular all rely on this order.
                    if ((j == 0 || j == n2 - 1 || i == 0 || i == n1 - 1) || InternalFasteners)
                    {
                        double x = xmin + i * s1, y = ymin + j * s2;
                        Positions.Add(new System.Windows.Point(x, y));
                    }
                }
            }
        }

        /// <summary>
        /// Get the fastener index from 2D coordinates. Always ascending from bottom to top, left to right.
        /// </summary>
        /// <param name="i">i index</param>
        /// <param name="j">j index</param>
        /// <returns>-1 if the point is not a fastener</returns>
        public int FastenerIndex(int i, int j)
        {
            // Returns the ordinal of grid cell (i, j) in the emission order of GeneratePositions;
            // interior cells return -1 when only perimeter fasteners exist.
            if (!IsRegular) return -1;
            if (n1 == 1) return i;
            if (n2 == 1) return j;
            if (InternalFasteners) return i * n1 + j;
            if (i == 0) return j;
            // Example with n1 = 4, n2 = 3: the bottom row uses 0 to 3, the middle row uses 4 and
            // 5, and the top row starts at 4 + 2 = 6.
            if (i == n2 - 1) return n1 + 2 * (n2 - 2) + j;
            if (j == 0) return n1 + 2 * (i - 1);
            if (j == n1 - 1) return n1 + 2 * (i - 1) + 1;
            return -1;
        }

        /// <summary>
        /// Get fastener positions from a tolerance set. Results in 2d positions
        /// </summary>
        /// <param name="bottom">Offset from bottom of plate plane</param>
        /// <param name="left">Offset from left of plate plane</param>
        /// <param name="top">Offset from top of plate plane</param>
        /// <param name="right">Offset from right of plater plane</param>
        /// <returns>Math-like ordered points</returns>
        public List<System.Windows.Point> GetFastenerPositions(int bottom, int left, int top, int right)
        {
            // Each side shifts the layout by half of Tolerance in the sign given by its argument.
            // A difference between opposite sides spreads the rows linearly, so the outer rows
            // move by the full offset and the inner rows are interpolated.
            double stepx = n1 == 1 ? 0 : (right - left) * Tolerance / 2 / (n1 - 1);
            double stepy = n2 == 1 ? 0 : (top - bottom) * Tolerance / 2 / (n2 - 1);
            double xmin = left * Tolerance / 2;
            double ymin = bottom*Tolerance/2;
            List<System.Windows.Point> res = new List<System.Windows.Point>();
            // n walks Positions in the same skip pattern as GeneratePositions, so Positions must
            // hold exactly that layout for n1 and n2, or the indexing goes out of range.
            for (int j = 0, n = 0; j < n2; ++j)
            {
                for (int i = 0; i < n1; ++i)
                {
                    if (InternalFasteners || j == 0 || j == n2 - 1 || i == 0 || i == n1 - 1)
                    {
                        double x = Positions[n].X, y = Positions[n].Y;
                        res.Add(new System.Windows.Point(x+xmin + i*stepx, y+ymin + j*stepy));
                        ++n;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Get fastener positions from a tolerance set. Results in 2d positions
        /// </summary>
        /// <param name="toleranceSet">Tolerance set where
        /// #	bottom	left	top	right
        /// 1	-1		-1		-1	-1
        /// 2	-1		-1		-1	1
        /// 3	-1		-1		1	-1
        /// 4	-1		-1		1	1
        /// 5	-1		1		-1	-1
        /// 6	-1		1		-1	1
        /// 7	-1		1		1	-1
        /// 8	-1		1		1	1
        /// 9	1		-1		-1	-1
        /// 10	1		-1		-1	1
        /// 11	1		-1		1	-1
        /// 12	1		-1		1	1
        /// 13	1		1		-1	-1
        /// 14	1		1		-1	1
        /// 15	1		1		1	-1
        /// 16	1		1		1	1
        /// </param>
        /// <returns>Math-like ordered points or null if the toleranceSet is out of bounds</returns>
        public List<System.Windows.Point> GetFastenerPositions(int toleranceSet)
        {
            for (int bottom = -1, t = 0; bottom <= 1; bottom+=2)
            {
                for (int left = -1; left <= 1; left += 2)
                {
                    for (int top = -1; top <= 1; top += 2)
                    {
                        for (int right = -1; right <= 1; right += 2)
                        {
                            // In a single row or column the opposite sides must share the same
                            // sign, so for n1 = 1 and n2 = 1 only 4 sets are numbered instead of
                            // 16, and the numbering closes up.
                            if ((n2 != 1 || top == bottom) && (n1 != 1 || right == left))
                            {
                                // toleranceSet is 1-based; 0, negative values and values past the
                                // last valid set return null.
                                if (++t == toleranceSet)
                                {
                                    return GetFastenerPositions(bottom, left, top, right);
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Is the stiffener configuration possible on the beam cross section 
        /// </summary>
        /// <param name="aModel">Model that holds the beam</param>
        /// <param name="aConfiguration">Configuration to check</param>
        /// <returns>True if possible</returns>
        public bool IsStiffenerConfigurationPossible(Model aModel, StiffenerConfiguration aConfiguration)
        {
            bool res = false;
            Beam beam;
            if (aConfiguration == StiffenerConfiguration.None) return true;
            if (AttachedElement == null) return res;
            beam = AttachedElement as Beam;
            if (beam == null) return res;
            aModel.GetLocalAxesAtRestraint(this, out Vector3D tmp, out Vector3D tmp2, out Vector3D t);
            Vector3D ldir = beam.DL;
            t.Normalize();
            ldir.Normalize();
            // Stiffeners are possible only when the restraint's third local axis is parallel or
            // antiparallel to the beam axis, within 1e-3 on the |cos|.
            if (!(Math.Abs(Math.Abs(Vector3D.DotProduct(t, ldir)) - 1) < 1e-3)) return res;
            switch (aConfiguration)
            {
                case StiffenerConfiguration.LeftHorn:
                case StiffenerConfiguration.RightHorn:
                case StiffenerConfiguration.LeftRightHorn:
                    res = new BeamSectionType[] { BeamSectionType.I, BeamSectionType.Channel, BeamSectionType.Rect, BeamSectionType.Round }.Contains(beam.Section.Type);
                    break;
                case StiffenerConfiguration.LeftJackLeg:
                case StiffenerConfiguration.RightJackLeg:
                    res = new BeamSectionType[] { BeamSectionType.I, BeamSectionType.Channel }.Contains(beam.Section.Type);
                    break;
                default:
                    break;
            }
            return res;
        }

        /// <summary>
        /// Update inconsistent configuration with the current attach element. Set the configuration to None
        /// </summary>
        /// <param name="aModel">Model that holds the beam</param>
        public void CheckPlateWithNewAttachedElement(Model aModel)
        {
            // A missing stiffener or a still-valid configuration is left as is; otherwise the
            // configuration is reset and the other stiffener data is kept.
            if (Stiffener == null || IsStiffenerConfigurationPossible(aModel, Stiffener.Configuration)) return;
            Stiffener.Configuration = StiffenerConfiguration.None;
        }

        /// <summary>
        /// Check if the plate uses a specific material
        /// </summary>
        /// <param name="aMaterial">Material to search</param>
        /// <returns>True if used as plate or weld material</returns>
        public bool UseMaterial(Material aMaterial)
        {
            return PlateMaterial == aMaterial || WeldMaterial == aMaterial;
        }

        /// <summary>
        /// Check is fastener are grouped properly for legacy api
        /// </summary>
        /// <returns>Trye if regular</returns>
        public bool CheckRegular()
        {
            int Count;
            double dx, dy;
            if (!IsRegular) return false;
            if (Positions.Count == 1) return true;
            // The perimeter-only count applies only when both counts exceed 2; with 2 or fewer
            // rows every grid point lies on the edge. Example: 4x3 gives 4*2 + 3*2 - 4 = 10.
            if (InternalFasteners || n1 <= 2 || n2 <= 2) Count = n1 * n2;
            else Count = n1 * 2 + n2 * 2 - 4;
            if (Positions.Count != Count) return false;
            dx = 0;
            dy = 0;
            double tolx = 0, toly = 0;
            if (n1 > 1)
            {
                // The pitch is averaged from the first and last rows: the end-to-end width of each
                // row divided by n1 - 1, then halved for the two rows. Positions must follow the
                // GeneratePositions order.
                dx = (Positions[n1 - 1].X - Positions[0].X + Positions[Count - 1].X - Positions[Count - n1].X) / (n1 - 1) / 2;
                // A point fails if it deviates from its ideal grid position by half a pitch or
                // more. For a single line the tolerance is shared across both axes, since the
                // other pitch is 0.
                tolx = dx / 2;
                if (n2 == 1) toly = tolx;
            }
            if (n2 > 1)
            {
                dy = (Positions[Count - n1].Y - Positions[0].Y + Positions[Count - 1].Y - Positions[n1 - 1].Y) / (n2 - 1) / 2;
                toly = dy / 2;
                if (n1 == 1) tolx = toly;
            }
            // The ideal grid is centred on the centroid of the positions. For a perimeter-only
            // layout this is the centroid of the edge points only.
            double xmin = Positions.Sum((p) => p.X) / Count - (n1 - 1) * dx / 2, ymin = Positions.Sum((p) => p.Y) / Count - (n2 - 1) * dy / 2;
            int k = 0;
            for (int j = 0; j < n2; ++j)
            {
                double y = ymin + j * dy;
                for (int i = 0; i < n1; ++i)
                {
                    if (!InternalFasteners && n1 > 2 && n2 > 2 && i > 0 && i < n1 - 1 && j > 0 && j < n2 - 1) continue;
                    double x = xmin + i * dx;
                    if (Math.Abs(Positions[k].X - x) >= tolx) return false;
                    if (Math.Abs(Positions[k].Y - y) >= toly) return false;
                    ++k;
                }
            }
            return true;
        }

        /// <summary>
        /// Get fastener stiffness according to normative eurocode and NF abaque
        /// </summary>
        /// <returns>Stiffness value</returns>
        public double GetFastenerStiffness()
        {
            // Fastener must be non-null; a zero length l would give an infinite stiffness.
            double s = 0.0, k = 0.0, l = 0.0;
            // s is the nominal shank area taken from diameter D; 2.1e11 is the steel modulus in
            // Pa, so lengths must be in metres.
            s = Math.PI * Math.Pow(Fastener.D, 2.0) / 4.0;
            if(Fastener.Stiffness != 0)
            {
                k = Fastener.Stiffness;
                // The given anchor stiffness acts in series with an added steel length through the
                // grout and plate thickness.
                k = 1.0 / (1.0 / k + (this.tgrout + this.tp) / (2.1e+11 * s));
            }
            else
            {
                // Without a given stiffness, the free length is the embedment Hef plus grout and
                // plate thickness plus half the diameter. Example: D = 0.02, Hef = 0.1, tgrout =
                // 0.02, tp = 0.02 gives l = 0.15 and k ≈ 2.1e11 * 3.14e-4 / 0.15 ≈ 4.4e8.
                l = Fastener.Hef + this.tgrout + this.tp + 0.5 * Fastener.D;
                k = 2.1e+11 * s / l;
            }
            return k;
        }
    }
}
