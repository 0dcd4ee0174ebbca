/*
 * Models a bolted beam joint: plate dimensions, a bolt, and counts, spacings and edge distances
 * for three groups of bolt rows. It saves these to a string-keyed property dictionary, on top of
 * the stiffness entries the base Joint writes, and reads them back. It also lays out bolt centres
 * for a beam section. GetProperties writes numeric fields only when they are non-zero, and
 * SetProperties resets each missing numeric field to zero, so zero values still round-trip. The
 * plate material is stored as its index in the model's material list, so it must be read back
 * against the same Model.
 */
using Obdanix.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Obdanix.MetaPiping.Core
{
    public class BoltedJoint : Joint
    {
        #region Properties

        /// <summary>
        /// Nested object saved as its own sub-dictionary. It is null after loading when the "Bolt"
        /// key is absent.
        /// </summary>
        public Bolt Bolt;

        /// <summary>
        /// Plate dimensions are saved under the keys "ph", "pb" and "pt", not under the field
        /// names.
        /// </summary>
        public double hp;
        public double bp;
        public double tp;

        /// <summary>
        /// A Point value that is always written, even at the origin. If the key is missing on load,
        /// it keeps its previous value.
        /// </summary>
        public Point AttachCG;
        public Material PlateMaterial;

        /// <summary>
        /// Row counts for the inner, upper and lower groups, as used by BoltPositions. Each row
        /// produces two bolts.
        /// </summary>
        public int nInt;
        public int nSup;
        public int nInf;

        /// <summary>
        /// Vertical pitch between successive rows in each group. sWeb is the horizontal distance
        /// between the two bolts of one row.
        /// </summary>
        public double sInt;
        public double sSup;
        public double sInf;

        public double sWeb;

        /// <summary>
        /// aSup and aInf offset the first upper or lower row beyond the section's outer face. aInt
        /// is used only for Tee sections, as the drop below the flange's inner face.
        /// </summary>
        public double aSup;
        public double aInf;
        public double aInt;

        #endregion

        #region Create

        /// <summary>
        /// MemberwiseClone is shallow, so the clone shares the same Bolt and PlateMaterial
        /// references.
        /// </summary>
        public override Joint DeepClone()
        {
            return (BoltedJoint)MemberwiseClone();
        }

        #endregion

        #region I/O

        public override Dictionary<string, object> GetProperties(Model aModel)
        {
            Dictionary<string, object> Properties = base.GetProperties(aModel);

            // Bolt :<Bolt>
            if (Bolt != null) Properties.Add("Bolt", Bolt.GetProperties(aModel));
            
            if (hp != 0) Properties.Add("ph", hp);
            if (bp != 0) Properties.Add("pb", bp);
            if (tp != 0) Properties.Add("pt", tp);
            Properties.Add("AttachCG", new Dictionary<string, object> { { "X", AttachCG.X }, { "Y", AttachCG.Y } });
            // On read, any index outside the model's material list becomes a null material.
            if (PlateMaterial != null) Properties.Add("PlateMaterial", aModel.Materials.IndexOf(PlateMaterial));

            // number of bolt lines in web :<nw> => ignored
            // number of bolt lines int flange :<nf> => nInt
            if (nInt != 0) Properties.Add("nInt", nInt);
            if (nSup != 0) Properties.Add("nSup", nSup);
            if (nInf != 0) Properties.Add("nInf", nInf);

            // vertical spacing of bolts :<sw> => ignored
            // horizontal spacing of bolts :<sf> => sInt
            if (sInt != 0) Properties.Add("sInt", sInt);
            if (sSup != 0) Properties.Add("sSup", sSup);
            if (sInf != 0) Properties.Add("sInf", sInf);
            if (sWeb != 0) Properties.Add("sWeb", sWeb);

            // lateral e-d distance of the upper line bolts :<ew> => aSup
            if (aSup != 0) Properties.Add("aSup", aSup);
            if (aInt != 0) Properties.Add("aInt", aInt);
            if (aInf != 0) Properties.Add("aInf", aInf);

            return Properties;
        }

        public override void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            // The base class reads the stiffness entries first. This class then adds its own
            // fields.
            base.SetProperties(aProperties, aModel, aVersion);

            object Value;

            if (aProperties.TryGetValue("Bolt", out Value))
            {
                Bolt = new Bolt();
                Bolt.SetProperties((Dictionary<string, object>)Value, aModel, aVersion);
            }
            else Bolt = null;

            // The unboxing casts need the stored values to be exactly double, or int for the
            // counts. Any other boxed type throws InvalidCastException.
            hp = aProperties.TryGetValue("ph", out Value) ? (double)Value : 0;
            bp = aProperties.TryGetValue("pb", out Value) ? (double)Value : 0;
            tp = aProperties.TryGetValue("pt", out Value) ? (double)Value : 0;
            if (aProperties.TryGetValue("AttachCG", out Value))
            {
                AttachCG.X = (double)((Dictionary<string, object>)Value)["X"];
                AttachCG.Y = (double)((Dictionary<string, object>)Value)["Y"];
            }
            // Cleared first, so a missing or out-of-range index leaves no material from an earlier
            // load.
            PlateMaterial = null;
            if (aProperties.TryGetValue("PlateMaterial", out Value) && (int)Value >= 0 && (int)Value < aModel.Materials.Count) PlateMaterial = aModel.Materials[(int)Value];

            nInt = aProperties.TryGetValue("nInt", out Value) ? (int)Value : 0;
            nSup = aProperties.TryGetValue("nSup", out Value) ? (int)Value : 0;
            nInf = aProperties.TryGetValue("nInf", out Value) ? (int)Value : 0;

            sInt = aProperties.TryGetValue("sInt", out Value) ? (double)Value : 0;
            sSup = aProperties.TryGetValue("sSup", out Value) ? (double)Value : 0;
            sInf = aProperties.TryGetValue("sInf", out Value) ? (double)Value : 0;
            sWeb = aProperties.TryGetValue("sWeb", out Value) ? (double)Value : 0;

            aSup = aProperties.TryGetValue("aSup", out Value) ? (double)Value : 0;
            aInt = aProperties.TryGetValue("aInt", out Value) ? (double)Value : 0;
            aInf = aProperties.TryGetValue("aInf", out Value) ? (double)Value : 0;
        }

        #endregion

        #region View

        /// <summary>
        /// Returns bolt centres in section-local coordinates, left bolt then right bolt for each
        /// row. It returns an empty list for section types the switch does not handle.
        /// </summary>
        public List<Point> BoltPositions(BeamSection aBeamSection)
        {
            // Both factors are 1, so they leave every position unscaled.
            double a = 1; // inner beam height system element factor
            double b = 1; // upper/lower flange centroid to outer height factor

            List<Point> BoltPositions = new List<Point>();
            double x, xx, yy;

            xx = sWeb * a;

            switch (aBeamSection.Type)
            {
                case BeamSectionType.I:
                case BeamSectionType.Tee:
                case BeamSectionType.Rect:
                case BeamSectionType.Round:
                case BeamSectionType.EqualAngle:
                case BeamSectionType.UnequalAngle:
                case BeamSectionType.Plate:
                    if (nInt > 0)
                    {
                        if (aBeamSection.Type == BeamSectionType.Tee)
                        {
                            // For a Tee, the rows start aInt below the flange's inner face and
                            // step downward. Example: H=200, Tf=10, aInt=30 gives yy=60.
                            yy = (aBeamSection.H / 2 - aBeamSection.Tf) * b - aInt;
                        }
                        else
                        {
                            // The rows are centred vertically on zero. Example: nInt=3, sInt=50
                            // gives yy=50, so the rows sit at 50, 0 and -50.
                            yy = (nInt - 1) / 2.0 * sInt;
                        }
                        for (int i = 0; i < nInt; i++)
                        {
                            BoltPositions.Add(new Point(-xx / 2, yy - i * sInt));
                            BoltPositions.Add(new Point(xx / 2, yy - i * sInt));
                        }
                    }
                    if (nSup > 0)
                    {
                        // Rows start aSup above the top face and step upward. Example: H=200,
                        // aSup=40, sSup=60 puts them at 140 and 200.
                        yy = aBeamSection.H / 2 * b + aSup;
                        for (int i = 0; i < nSup; i++)
                        {
                            BoltPositions.Add(new Point(-xx / 2, yy + i * sSup));
                            BoltPositions.Add(new Point(xx / 2, yy + i * sSup));
                        }
                    }
                    // A Tee has no lower flange, so no lower group is placed.
                    if (nInf > 0 && aBeamSection.Type != BeamSectionType.Tee)
                    {
                        yy = -aBeamSection.H / 2 * b - aInf;
                        for (int i = 0; i < nInf; i++)
                        {
                            BoltPositions.Add(new Point(-xx / 2, yy - i * sInf));
                            BoltPositions.Add(new Point(xx / 2, yy - i * sInf));
                        }
                    }
                    break;
                case BeamSectionType.Channel:
                    // The bolt pair straddles the web centreline (-B/2+Tw/2), not the section
                    // centre. Example: B=100, Tw=10, sWeb=60 gives x=-75, and the right bolt sits
                    // at -15.
                    x = (-aBeamSection.B / 2 + aBeamSection.Tw / 2) * a - xx / 2;
                    if (nInt > 0)
                    {
                        // Channels always centre the inner rows on zero and have no Tee-style
                        // offset.
                        yy = (nInt - 1) / 2.0 * sInt;
                        for (int i = 0; i < nInt; i++)
                        {
                            BoltPositions.Add(new Point(x, yy - i * sInt));
                            BoltPositions.Add(new Point(x + xx, yy - i * sInt));
                        }
                    }
                    if (nSup > 0)
                    {
                        yy = aBeamSection.H / 2 * b + aSup;
                        for (int i = 0; i < nSup; i++)
                        {
                            BoltPositions.Add(new Point(x, yy + i * sSup));
                            BoltPositions.Add(new Point(x + xx, yy + i * sSup));
                        }
                    }
                    if (nInf > 0)
                    {
                        yy = -aBeamSection.H / 2 * b - aInf;
                        for (int i = 0; i < nInf; i++)
                        {
                            BoltPositions.Add(new Point(x, yy - i * sInf));
                            BoltPositions.Add(new Point(x + xx, yy - i * sInf));
                        }
                    }
                    break;
            }
            return BoltPositions;
        }

        #endregion
    }
}
