/*
 * Holds design data for one flange element of a piping model and converts it to and from a
 * string-keyed dictionary. GetProperties writes the element as its "Node1/Node2" name pair, model
 * objects as their names, and every other value only when it differs from its default: a non-empty
 * title, a non-null reference, a true flag or a nonzero number. SetProperties reads such a
 * dictionary back. It finds names again in a PostModel's elements, rating curves and materials,
 * and any missing key becomes the default value. Because skipped values and missing keys both mean
 * the default, a round trip through the two methods gives back the same values.
 */
using Obdanix.MetaPiping.Core;

namespace Obdanix.PostProcessing
{
    /// <summary>
    /// Each value sits in a private field behind a plain get/set property with no checks, so
    /// negative numbers and null references are accepted; defaults are filtered only when
    /// GetProperties writes.
    /// </summary>
    public class PostFlange
    {
        #region Private Members 
        /// <summary>
        /// The model element this data belongs to. GetProperties names it by its two nodes, so it
        /// and both its nodes must be set before that call.
        /// </summary>
        private MetaPiping.Core.Flange m_flange;
        private string m_strTitle;
        private RatingCurve m_RatingCurve;
        private FlangeType m_FlangeType;
        private int m_iPE;
        private bool m_bPipeIsNeck;
        private bool m_bPipeInsideDiameter;
        private bool m_bChangedAfterTest;
        private MetaPiping.Core.Material m_FlangeMaterial;
        private MetaPiping.Core.Material m_NeckMaterial;
        private MetaPiping.Core.Material m_BoltMaterial;
        private double m_dblDG;
        private double m_dblBC;
        private double m_dblDR;
        private double m_dblTF;
        private double m_dblDH;
        private double m_dblDF;
        private double m_dblDI;
        private double m_dblHL;
        private double m_dblDG0;
        private double m_dblDG1;
        private double m_dblBG;
        private double m_dblMG;
        private double m_dblYG;
        private double m_dblMU;
        private int m_intNB;
        private double m_dblDB;
        private double m_dblAB;
        /// <summary>
        /// Despite its prefix, this field is a double, which matches the PC property and the double
        /// unboxing in SetProperties.
        /// </summary>
        private double m_intPC;
        private double m_dblDP;
        private double m_dblDN;
        private double m_dblBE;
        private double m_dblBL;
        private double m_dblB2;
        private double m_dblT1;
        private double m_dblT2;
        private double m_dblWS;
        #endregion //Private Members  
        #region Public Fields
        /// <summary>
        /// These are public fields rather than properties, but both methods still save and restore
        /// them like the properties.
        /// </summary>
        public double XG;
        public double NG;
        #endregion //Public Fields
        #region Public Properties
        public MetaPiping.Core.Flange Flange { get => m_flange; set => m_flange = value; }
        public string Title { get => m_strTitle; set => m_strTitle = value; }
        public RatingCurve Rating { get => m_RatingCurve; set => m_RatingCurve = value; }
        public FlangeType Type { get => m_FlangeType; set => m_FlangeType = value; }
        public int PE { get => m_iPE; set => m_iPE = value; }
        public bool PipeIsNeck { get => m_bPipeIsNeck; set => m_bPipeIsNeck = value; }
        public bool PipeInsideDiameter { get => m_bPipeInsideDiameter; set => m_bPipeInsideDiameter = value; }
        public bool ChangedAfterTest { get => m_bChangedAfterTest; set => m_bChangedAfterTest = value; }
        public MetaPiping.Core.Material FlangeMaterial { get => m_FlangeMaterial; set => m_FlangeMaterial = value; }
        public MetaPiping.Core.Material NeckMaterial { get => m_NeckMaterial; set => m_NeckMaterial = value; }
        public MetaPiping.Core.Material BoltMaterial { get => m_BoltMaterial; set => m_BoltMaterial = value; }
        public double DG { get => m_dblDG; set => m_dblDG = value; }
        public double BC { get => m_dblBC; set => m_dblBC = value; }
        public double DR { get => m_dblDR; set => m_dblDR = value; }
        public double TF { get => m_dblTF; set => m_dblTF = value; }
        public double DH { get => m_dblDH; set => m_dblDH = value; }
        public double DF { get => m_dblDF; set => m_dblDF = value; }
        public double DI { get => m_dblDI; set => m_dblDI = value; }
        public double HL { get => m_dblHL; set => m_dblHL = value; }
        public double DG0 { get => m_dblDG0; set => m_dblDG0 = value; }
        public double DG1 { get => m_dblDG1; set => m_dblDG1 = value; }
        public double BG { get => m_dblBG; set => m_dblBG = value; }
        public double MG { get => m_dblMG; set => m_dblMG = value; }
        public double YG { get => m_dblYG; set => m_dblYG = value; }
        public double MU { get => m_dblMU; set => m_dblMU = value; }
        public int NB { get => m_intNB; set => m_intNB = value; }
        public double DB { get => m_dblDB; set => m_dblDB = value; }
        public double AB { get => m_dblAB; set => m_dblAB = value; }
        public double PC { get => m_intPC; set => m_intPC = value; }
        public double DP { get => m_dblDP; set => m_dblDP = value; }
        public double DN { get => m_dblDN; set => m_dblDN = value; }
        public double BE { get => m_dblBE; set => m_dblBE = value; }
        /// <summary>
        /// B1 is backed by the field m_dblBL.
        /// </summary>
        public double B1 { get => m_dblBL; set => m_dblBL = value; }
        public double B2 { get => m_dblB2; set => m_dblB2 = value; }
        public double T1 { get => m_dblT1; set => m_dblT1 = value; }
        public double T2 { get => m_dblT2; set => m_dblT2 = value; }
        public double WS { get => m_dblWS; set => m_dblWS = value; }

        #endregion //Public Properties
        /// <summary>
        /// Each call builds a new dictionary, so changing the result does not affect this object.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, object> GetProperties()
        {
            var res = new System.Collections.Generic.Dictionary<string, object>();
            // This key is always written, and it is the only key SetProperties requires; a null
            // Flange or node throws here.
            res.Add("Node12", Flange.Node1.Name + "/" + Flange.Node2.Name);
            if (!string.IsNullOrEmpty(Title))
                res.Add("Title", Title);
            // Model objects are stored by name, not by reference, so SetProperties must find them
            // again in the target model.
            if (Rating != null) res.Add("Rating", Rating.Name);
            // The enum is compared with zero, so the FlangeType value 0 is never written, and
            // SetProperties turns the missing key back into 0.
            if (Type != 0)
                res.Add("Type", Type);
            if (PE != 0)
                res.Add("PE", PE);
            // Flags are written only when true. The stored value does not matter, because
            // SetProperties checks only whether the key is present.
            if (PipeIsNeck)
                res.Add("PipeIsNeck", PipeIsNeck);
            if (PipeInsideDiameter)
                res.Add("PipeInsideDiameter", PipeInsideDiameter);
            if (ChangedAfterTest)
                res.Add("ChangedAfterTest", ChangedAfterTest);
            if (FlangeMaterial != null) res.Add("FlangeMaterial", FlangeMaterial.Name);
            if (NeckMaterial != null) res.Add("NeckMaterial", NeckMaterial.Name);
            if (BoltMaterial != null) res.Add("BoltMaterial", BoltMaterial.Name);
            // Numbers are written only when nonzero. For example, DG = 0.0 is skipped and read
            // back as 0.0, while NaN is written because NaN != 0 is true.
            if (DG != 0)
                res.Add("DG", DG);
            if (BC != 0)
                res.Add("BC", BC);
            if (DR != 0)
                res.Add("DR", DR);
            if (TF != 0)
                res.Add("TF", TF);
            if (DH != 0)
                res.Add("DH", DH);
            if (DF != 0)
                res.Add("DF", DF);
            if (DI != 0)
                res.Add("DI", DI);
            if (HL != 0)
                res.Add("HL", HL);
            if (DG0 != 0)
                res.Add("DG0", DG0);
            if (DG1 != 0)
                res.Add("DG1", DG1);
            if (BG != 0)
                res.Add("BG", BG);
            if (MG != 0)
                res.Add("MG", MG);
            if (YG != 0)
                res.Add("YG", YG);
            if (MU != 0)
                res.Add("MU", MU);
            // NB is boxed as an int, while the other numbers are boxed as doubles; SetProperties
            // must unbox each with the same type.
            if (NB != 0)
                res.Add("NB", NB);
            if (DB != 0)
                res.Add("DB", DB);
            if (AB != 0)
                res.Add("AB", AB);
            if (PC != 0)
                res.Add("PC", PC);
            if (DP != 0)
                res.Add("DP", DP);
            if (DN != 0)
                res.Add("DN", DN);
            if (BE != 0)
                res.Add("BE", BE);
            if (B1 != 0)
                res.Add("B1", B1);
            if (B2 != 0)
                res.Add("B2", B2);
            if (T1 != 0)
                res.Add("T1", T1);
            if (T2 != 0)
                res.Add("T2", T2);
            if (WS != 0)
                res.Add("WS", WS);
            if (XG != 0)
                res.Add("XG", XG);
            if (NG != 0)
                res.Add("NG", NG);

            return res;
        }

        /// <summary>
        /// Overwrites every member, including the public fields, from the dictionary, so no value
        /// from an earlier state survives. A missing key gives an empty title, a null reference,
        /// false or zero.
        /// </summary>
        public void SetProperties(System.Collections.Generic.Dictionary<string, object> properties,PostModel model, int version)
        {
            // Finds the first model element whose joined node names match the stored "Node12"
            // text. A missing "Node12" key makes the indexer throw, and a match that is not a
            // Flange makes the cast throw.
            Flange = (MetaPiping.Core.Flange)model.Model.Elements.Find((e) => e.Node1.Name + "/" + e.Node2.Name == (string)properties["Node12"]);
            Title = properties.TryGetValue("Title", out var value) ? (string)value : "";
            // The rating curve is found by name in the model's own list, so the same name in a
            // different model gives that model's curve.
            Rating = properties.TryGetValue("Rating", out value) ? model.RatingCurves.Find((rc) => rc.Name == (string)value) : null;
            // The boxed value is unboxed as FlangeType and then passed through int back to the
            // enum; with no key it falls back to enum value 0.
            Type = (FlangeType)(properties.TryGetValue("Type", out value) ? (int)(FlangeType)value : 0);
            PE = properties.TryGetValue("PE", out value) ? (int)value : 0;
            // True only if the key is present, whatever value is stored under it, which matches
            // GetProperties writing only true flags.
            PipeIsNeck = properties.ContainsKey("PipeIsNeck") ? true : false;
            PipeInsideDiameter = properties.ContainsKey("PipeInsideDiameter") ? true : false;
            ChangedAfterTest = properties.ContainsKey("ChangedAfterTest") ? true : false;
            // All three materials are looked up in the same model.Materials list, so equal names
            // for the flange and bolt materials give the same object.
            FlangeMaterial = properties.TryGetValue("FlangeMaterial", out value) ? model.Materials.Find((m) => m.Name == (string)value) : null;
            NeckMaterial = properties.TryGetValue("NeckMaterial", out value) ? model.Materials.Find((m) => m.Name == (string)value) : null;
            BoltMaterial = properties.TryGetValue("BoltMaterial", out value) ? model.Materials.Find((m) => m.Name == (string)value) : null;
            // Unboxing needs the exact stored type. A boxed int under "DG" would throw
            // InvalidCastException instead of converting, so callers must supply doubles.
            DG = properties.TryGetValue("DG", out value) ? (double)value : 0.0;
            BC = properties.TryGetValue("BC", out value) ? (double)value : 0.0;
            DR = properties.TryGetValue("DR", out value) ? (double)value : 0.0;
            TF = properties.TryGetValue("TF", out value) ? (double)value : 0.0;
            DH = properties.TryGetValue("DH", out value) ? (double)value : 0.0;
            DF = properties.TryGetValue("DF", out value) ? (double)value : 0.0;
            DI = properties.TryGetValue("DI", out value) ? (double)value : 0.0;
            HL = properties.TryGetValue("HL", out value) ? (double)value : 0.0;
            DG0 = properties.TryGetValue("DG0", out value) ? (double)value : 0.0;
            DG1 = properties.TryGetValue("DG1", out value) ? (double)value : 0.0;
            BG = properties.TryGetValue("BG", out value) ? (double)value : 0.0;
            MG = properties.TryGetValue("MG", out value) ? (double)value : 0.0;
            YG = properties.TryGetValue("YG", out value) ? (double)value : 0.0;
            MU = properties.TryGetValue("MU", out value) ? (double)value : 0.0;
            // NB is unboxed as an int to match how GetProperties boxes it.
            NB = properties.TryGetValue("NB", out value) ? (int)value : 0;
            DB = properties.TryGetValue("DB", out value) ? (double)value : 0.0;
            AB = properties.TryGetValue("AB", out value) ? (double)value : 0.0;
            PC = properties.TryGetValue("PC", out value) ? (double)value : 0.0;
            DP = properties.TryGetValue("DP", out value) ? (double)value : 0.0;
            DN = properties.TryGetValue("DN", out value) ? (double)value : 0.0;
            BE = properties.TryGetValue("BE", out value) ? (double)value : 0.0;
            B1 = properties.TryGetValue("B1", out value) ? (double)value : 0.0;
            B2 = properties.TryGetValue("B2", out value) ? (double)value : 0.0;
            T1 = properties.TryGetValue("T1", out value) ? (double)value : 0.0;
            T2 = properties.TryGetValue("T2", out value) ? (double)value : 0.0;
            WS = properties.TryGetValue("WS", out value) ? (double)value : 0.0;
            // The public fields XG and NG are restored with the same default-to-zero rule as the
            // properties.
            XG = properties.TryGetValue("XG", out value) ? (double)value : 0.0;
            NG = properties.TryGetValue("NG", out value) ? (double)value : 0.0;
        }
    }
}
