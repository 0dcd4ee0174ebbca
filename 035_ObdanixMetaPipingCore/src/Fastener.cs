namespace Obdanix.MetaPiping.Core
{
    using Obdanix.Wrappers;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;

    /// <summary>
    /// Describes a piping fastener.
    /// </summary>
    public partial class Fastener : ISerializable
    {
        public Fastener(string aName)
        {
            Name = aName;
            PsicCr = new Dictionary<ConcreteClass, double>();
            PsicUcr = new Dictionary<ConcreteClass, double>();
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the ETA reference (view "Piping Construction Tool ETA 026, Supports",
        /// Coordinate systems of supports).
        /// </summary>
        /// <value>
        /// The ETA reference (view "Piping Construction Tool ETA 026, Supports",
        /// Coordinate systems of supports).
        /// </value>
        public string ETARef { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public FastenerType Type { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the stiffness.
        /// </summary>
        /// <value>
        /// The stiffness.
        /// </value>
        public double Stiffness { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the diameter (for cast-in fastener, the diameter of the degree of the
        /// toggle bold).
        /// </summary>
        /// <value>
        /// The diameter (for cast-in fastener, the diameter of the degree of the toggle bold).
        /// </value>
        public double D { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the nominal diameter.
        /// </summary>
        /// <value>
        /// The nominal diameter.
        /// </value>
        public double DNom { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the depth of anchoring.
        /// </summary>
        /// <value>
        /// The depth of anchoring.
        /// </value>
        public double Hef { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the effective cross-sectional area of the threaded part of the
        /// fastener.
        /// </summary>
        /// <value>
        /// The effective cross-sectional area of the threaded part of the fastener.
        /// </value>
        public double Ah { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the design elastic limit of steel of anchor bolt.
        /// </summary>
        /// <value>
        /// The design elastic limit of steel of anchor bolt.
        /// </value>
        public double Yinst { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the minimal dimension H of concrete element for the fastener of
        /// strength class B15 in the absence of splitting for short-term installation loads.
        /// </summary>
        /// <value>
        /// The minimal dimension H of concrete element for the fastener of strength class B15
        /// in the absence of splitting for short-term installation loads.
        /// </value>
        public double HminCr { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the minimal spacing S for anchors of strength class B15 with minimal
        /// concrete thickness for short-term installation loads.
        /// </summary>
        /// <value>
        /// The minimal spacing S for anchors of strength class B15 with minimal concrete
        /// thickness for short-term installation loads.
        /// </value>
        public double SminCr { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the minimal edge distance C for a single anchor of strength class B15
        /// with minimal concrete thickness for short-term installation loads.
        /// </summary>
        /// <value>
        /// The minimal edge distance C for a single anchor of strength class B15 with minimal
        /// concrete thickness for short-term installation loads.
        /// </value>
        public double CCr { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the minimal edge distance C for anchors of strength class B15 under
        /// shear load set at spacing larger than the twice the minimal edge distance Ccr from
        /// the pry to the load direction and for long-term and short-term installation loads.
        /// </summary>
        /// <value>
        /// The minimal edge distance C for anchors of strength class B15 under shear load set
        /// at spacing larger than the twice the minimal edge distance Ccr from the pry to the
        /// load direction and for long-term and short-term installation loads.
        /// </value>
        public double CminCr { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the minimal spacing Scr for anchors of strength class B15 under
        /// tension loads set at minimum distance from the pry and for long-term and short-term
        /// installation loads.
        /// </summary>
        /// <value>
        /// The minimal spacing Scr for anchors of strength class B15 under tension loads set
        /// at minimum distance from the pry and for long-term and short-term installation
        /// loads.
        /// </value>
        public double SCr { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the minimal dimension H of concrete element for the fastener of
        /// strength class B15 in the absence of splitting for long-term installation loads.
        /// </summary>
        /// <value>
        /// The minimal dimension H of concrete element for the fastener of strength class B15
        /// in the absence of splitting for long-term installation loads.
        /// </value>
        public double HminUcr { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the minimal spacing S for anchors of strength class B15 with minimal
        /// concrete thickness for long-term installation loads.
        /// </summary>
        /// <value>
        /// The minimal spacing S for anchors of strength class B15 with minimal concrete
        /// thickness for long-term installation loads.
        /// </value>
        public double SminUcr { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the minimal edge distance C for a single anchor of strength class B15
        /// with minimal concrete thickness for long-term installation loads.
        /// </summary>
        /// <value>
        /// The minimal edge distance C for a single anchor of strength class B15 with minimal
        /// concrete thickness for long-term installation loads.
        /// </value>
        public double CUcr { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the minimal edge distance C for anchors of strength class B15 under
        /// shear load set at spacing larger than the twice the minimal edge distance Ccr from
        /// the pry to the load direction and for long-term installation loads.
        /// </summary>
        /// <value>
        /// The minimal edge distance C for anchors of strength class B15 under shear load set
        /// at spacing larger than the twice the minimal edge distance Ccr from the pry to the
        /// load direction and for long-term installation loads.
        /// </value>
        public double CminUcr { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the minimal spacing Scr for anchors of strength class B15 under
        /// tension loads set at minimum distance from the pry and for long-term installation
        /// loads.
        /// </summary>
        /// <value>
        /// The minimal spacing Scr for anchors of strength class B15 under tension loads set
        /// at minimum distance from the pry and for long-term installation loads.
        /// </value>
        public double SUcr { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the fuk.
        /// </summary>
        /// <value>
        /// The fuk - nominal tension bolt resistance (based on the area of the threaded part).
        /// </value>
        public double fuk { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the fyk.
        /// </summary>
        /// <value>
        /// The fyk.
        /// </value>
        public double fyk { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the nrks.
        /// </summary>
        /// <value>
        /// The nrks.
        /// </value>
        public double NRks { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the tension normal ym s.
        /// </summary>
        /// <value>
        /// The tension normal ym s.
        /// </value>
        public double TensionNormalYms { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the tension accidental ym s.
        /// </summary>
        /// <value>
        /// The tension accidental ym s.
        /// </value>
        public double TensionAccidentalYms { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the VRks.
        /// </summary>
        /// <value>
        /// The VRks.
        /// </value>
        public double VRks { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the shear normal ym s.
        /// </summary>
        /// <value>
        /// The shear normal ym s.
        /// </value>
        public double ShearNormalYms { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the shear accidental ym s.
        /// </summary>
        /// <value>
        /// The shear accidental ym s.
        /// </value>
        public double ShearAccidentalYms { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the k7.
        /// </summary>
        /// <value>
        /// The k7.
        /// </value>
        public double K7 { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the mrks0.
        /// </summary>
        /// <value>
        /// The mrks0.
        /// </value>
        public double MRks0 { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the ccrn.
        /// </summary>
        /// <value>
        /// The ccrn.
        /// </value>
        public double Ccrn { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the k1 Cr.
        /// </summary>
        /// <value>
        /// The k1 Cr.
        /// </value>
        public double K1Cr { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the k1Ucr.
        /// </summary>
        /// <value>
        /// The k1Ucr.
        /// </value>
        public double K1Ucr { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the normal ymc.
        /// </summary>
        /// <value>
        /// The normal ymc.
        /// </value>
        public double NormalYmc { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the accidental ymc.
        /// </summary>
        /// <value>
        /// The accidental ymc.
        /// </value>
        public double AccidentalYmc { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the nrkp Cr.
        /// </summary>
        /// <value>
        /// The nrkp Cr.
        /// </value>
        public double NrkpCr { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the nrkp Ucr.
        /// </summary>
        /// <value>
        /// The nrkp Ucr.
        /// </value>
        public double NrkpUcr { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the normal ymp.
        /// </summary>
        /// <value>
        /// The normal ymp.
        /// </value>
        public double NormalYmp { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the accidental ymp.
        /// </summary>
        /// <value>
        /// The accidental ymp.
        /// </value>
        public double AccidentalYmp { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the psic Cr.
        /// </summary>
        /// <value>
        /// The psic Cr.
        /// </value>
        public Dictionary<ConcreteClass, double> PsicCr { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the psic Ucr.
        /// </summary>
        /// <value>
        /// The psic Ucr.
        /// </value>
        public Dictionary<ConcreteClass, double> PsicUcr { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the PSI sus0.
        /// </summary>
        /// <value>
        /// The PSI sus0.
        /// </value>
        public double PsiSus0 { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the tau rk Cr.
        /// </summary>
        /// <value>
        /// The tau rk Cr.
        /// </value>
        public double TauRkCr { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the tau rk Ucr.
        /// </summary>
        /// <value>
        /// The tau rk Ucr.
        /// </value>
        public double TauRkUcr { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the NRK sP0.
        /// </summary>
        /// <value>
        /// The NRK sP0.
        /// </value>
        public double NRksp0 { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the normal YMS P.
        /// </summary>
        /// <value>
        /// The normal YMS P.
        /// </value>
        public double NormalYmsp { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the accidental YMS P.
        /// </summary>
        /// <value>
        /// The accidental YMS P.
        /// </value>
        public double AccidentalYmsp { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the concrete thickness dependence.
        /// </summary>
        /// <value>
        /// The concrete thickness dependence.
        /// </value>
        public bool ConcreteThicknessDependence { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the ccrsp.
        /// </summary>
        /// <value>
        /// The ccrsp.
        /// </value>
        public double Ccrsp { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the ccrsp1.
        /// </summary>
        /// <value>
        /// The ccrsp1.
        /// </value>
        public double Ccrsp1 { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the ccrsp2.
        /// </summary>
        /// <value>
        /// The ccrsp2.
        /// </value>
        public double Ccrsp2 { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the h1.
        /// </summary>
        /// <value>
        /// The h1.
        /// </value>
        public double H1 { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the h2.
        /// </summary>
        /// <value>
        /// The h2.
        /// </value>
        public double H2 { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the k8.
        /// </summary>
        /// <value>
        /// The k8.
        /// </value>
        public double K8 { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the lf.
        /// </summary>
        /// <value>
        /// The lf.
        /// </value>
        public double Lf { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the delta n0 Cr.
        /// </summary>
        /// <value>
        /// The delta n0 Cr.
        /// </value>
        public double DeltaN0Cr { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the delta n0 Ucr.
        /// </summary>
        /// <value>
        /// The delta n0 Ucr.
        /// </value>
        public double DeltaN0Ucr { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the delta Ninfinite Cr.
        /// </summary>
        /// <value>
        /// The delta Ninfinite Cr.
        /// </value>
        public double DeltaNinfiniteCr { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the delta ninfinite Ucr.
        /// </summary>
        /// <value>
        /// The delta ninfinite Ucr.
        /// </value>
        public double DeltaNinfiniteUcr { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the delta v0 Cr.
        /// </summary>
        /// <value>
        /// The delta v0 Cr.
        /// </value>
        public double DeltaV0Cr { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the delta v0 Ucr.
        /// </summary>
        /// <value>
        /// The delta v0 Ucr.
        /// </value>
        public double DeltaV0Ucr { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the delta vinfinite Cr.
        /// </summary>
        /// <value>
        /// The delta vinfinite Cr.
        /// </value>
        public double DeltaVinfiniteCr { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the delta vinfinite Ucr.
        /// </summary>
        /// <value>
        /// The delta vinfinite Ucr.
        /// </value>
        public double DeltaVinfiniteUcr { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the alphagap.
        /// </summary>
        /// <value>
        /// The alphagap.
        /// </value>
        public double Alphagap { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the nrkseq.
        /// </summary>
        /// <value>
        /// The nrkseq.
        /// </value>
        public double NRkseq { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the nrkpeq.
        /// </summary>
        /// <value>
        /// The nrkpeq.
        /// </value>
        public double NRkpeq { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the tau rk eq.
        /// </summary>
        /// <value>
        /// The tau rk eq.
        /// </value>
        public double TauRkeq { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the VRkseq.
        /// </summary>
        /// <value>
        /// The VRkseq.
        /// </value>
        public double VRkseq { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the delta neq.
        /// </summary>
        /// <value>
        /// The delta neq.
        /// </value>
        public double DeltaNeq { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the delta veq.
        /// </summary>
        /// <value>
        /// The delta veq.
        /// </value>
        public double DeltaVeq { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Gets or sets the k15.
        /// </summary>
        /// <value>
        /// The k15.
        /// </value>
        public double K15 { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Builds the property set written for this fastener. Name, ETARef, Type and
        /// ConcreteThicknessDependence are always written, because SetProperties reads those four
        /// keys without a ContainsKey check. Every other double is written only when it is not
        /// exactly zero. SetProperties reads a missing key back as 0.0, so leaving out zeros loses
        /// nothing on a round trip.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<string, object> GetProperties(Model aModel)
        {
            // Keys here must match the key strings in SetProperties exactly. If a key is renamed
            // on one side only, that value silently reads back as 0.0 and no error is raised.
            Dictionary<string, object> aDictionary = new Dictionary<string, object>();

            // These three entries are written even when they are null or default, so the reader
            // can cast them without first checking that the key exists.
            aDictionary.Add("Name", this.Name);
            aDictionary.Add("ETARef", this.ETARef);
            aDictionary.Add("Type", this.Type);

            // Optional properties
            if (this.Stiffness != 0)
                aDictionary.Add("Stiffness", this.Stiffness);
            // The test is an exact comparison with zero. A value of -0.0 also equals 0 and is left
            // out. A NaN is not equal to 0, so it is written.
            if (this.D != 0)
                aDictionary.Add("D", this.D);

            if (this.DNom != 0)
                aDictionary.Add("DNom", this.DNom);

            if (this.Hef != 0)
                aDictionary.Add("Hef", this.Hef);

            if (this.Ah != 0)
                aDictionary.Add("Ah", this.Ah);

            if (this.Yinst != 0)
                aDictionary.Add("Yinst", this.Yinst);

            if (this.HminCr != 0)
                aDictionary.Add("HminCr", this.HminCr);

            if (this.SminCr != 0)
                aDictionary.Add("SminCr", this.SminCr);

            if (this.CCr != 0)
                aDictionary.Add("CCr", this.CCr);

            if (this.CminCr != 0)
                aDictionary.Add("CminCr", this.CminCr);

            if (this.SCr != 0)
                aDictionary.Add("SCr", this.SCr);

            if (this.HminUcr != 0)
                aDictionary.Add("HminUcr", this.HminUcr);

            if (this.SminUcr != 0)
                aDictionary.Add("SminUcr", this.SminUcr);

            if (this.CUcr != 0)
                aDictionary.Add("CUcr", this.CUcr);

            if (this.CminUcr != 0)
                aDictionary.Add("CminUcr", this.CminUcr);

            if (this.SUcr != 0)
                aDictionary.Add("SUcr", this.SUcr);

            if (this.fuk != 0)
                aDictionary.Add("fuk", this.fuk);

            if (this.fyk != 0)
                aDictionary.Add("fyk", this.fyk);

            if (this.NRks != 0)
                aDictionary.Add("NRks", this.NRks);

            if (this.TensionNormalYms != 0)
                aDictionary.Add("TensionNormalYms", this.TensionNormalYms);

            if (this.TensionAccidentalYms != 0)
                aDictionary.Add("TensionAccidentalYms", this.TensionAccidentalYms);

            if (this.VRks != 0)
                aDictionary.Add("VRks", this.VRks);

            if (this.ShearNormalYms != 0)
                aDictionary.Add("ShearNormalYms", this.ShearNormalYms);

            if (this.ShearAccidentalYms != 0)
                aDictionary.Add("ShearAccidentalYms", this.ShearAccidentalYms);

            if (this.K7 != 0)
                aDictionary.Add("K7", this.K7);

            if (this.MRks0 != 0)
                aDictionary.Add("MRks0", this.MRks0);

            if (this.Ccrn != 0)
                aDictionary.Add("Ccrn", this.Ccrn);

            if (this.K1Cr != 0)
                aDictionary.Add("K1Cr", this.K1Cr);

            if (this.K1Ucr != 0)
                aDictionary.Add("K1Ucr", this.K1Ucr);

            if (this.NormalYmc != 0)
                aDictionary.Add("NormalYmc", this.NormalYmc);

            if (this.AccidentalYmc != 0)
                aDictionary.Add("AccidentalYmc", this.AccidentalYmc);

            if (this.NrkpCr != 0)
                aDictionary.Add("NrkpCr", this.NrkpCr);

            if (this.NrkpUcr != 0)
                aDictionary.Add("NrkpUcr", this.NrkpUcr);

            if (this.NormalYmp != 0)
                aDictionary.Add("NormalYmp", this.NormalYmp);

            if (this.AccidentalYmp != 0)
                aDictionary.Add("AccidentalYmp", this.AccidentalYmp);

            // Zero coefficients are removed from the fastener's own PsicCr, not from a copy, so
            // calling this method changes the object. The entries are first copied into a list
            // because removing keys from a Dictionary while enumerating it directly throws
            // InvalidOperationException. PsicCr must not be null here, or the List constructor
            // throws.
            foreach (KeyValuePair<ConcreteClass, double> _entry in new List<KeyValuePair<ConcreteClass, double>>(this.PsicCr))
                if (_entry.Value == 0.0)
                    this.PsicCr.Remove(_entry.Key);
            // The dictionary instance itself is stored, not a copy. Later changes to PsicCr on
            // this fastener therefore show up in the returned property set, and the reverse is
            // also true.
            aDictionary.Add("PsicCr", this.PsicCr);

            // The same zero-pruning as for PsicCr. It mutates PsicUcr in place and needs a
            // non-null dictionary.
            foreach (KeyValuePair<ConcreteClass, double> _entry in new List<KeyValuePair<ConcreteClass, double>>(this.PsicUcr))
                if (_entry.Value == 0.0)
                    this.PsicUcr.Remove(_entry.Key);
            // This also stores the live PsicUcr instance, not a snapshot.
            aDictionary.Add("PsicUcr", this.PsicUcr);

            if (this.PsiSus0 != 0)
                aDictionary.Add("PsiSus0", this.PsiSus0);

            if (this.TauRkCr != 0)
                aDictionary.Add("TauRkCr", this.TauRkCr);

            if (this.TauRkUcr != 0)
                aDictionary.Add("TauRkUcr", this.TauRkUcr);

            if (this.NRksp0 != 0)
                aDictionary.Add("NRksp0", this.NRksp0);

            if (this.NormalYmsp != 0)
                aDictionary.Add("NormalYmsp", this.NormalYmsp);

            if (this.AccidentalYmsp != 0)
                aDictionary.Add("AccidentalYmsp", this.AccidentalYmsp);

            // A bool is always written, even when it is false, because SetProperties casts this
            // key without checking that it exists.
            aDictionary.Add("ConcreteThicknessDependence", this.ConcreteThicknessDependence);

            if (this.Ccrsp != 0)
                aDictionary.Add("Ccrsp", this.Ccrsp);

            if (this.Ccrsp1 != 0)
                aDictionary.Add("Ccrsp1", this.Ccrsp1);

            if (this.Ccrsp2 != 0)
                aDictionary.Add("Ccrsp2", this.Ccrsp2);

            if (this.H1 != 0)
                aDictionary.Add("H1", this.H1);

            if (this.H2 != 0)
                aDictionary.Add("H2", this.H2);

            if (this.K8 != 0)
                aDictionary.Add("K8", this.K8);

            if (this.Lf != 0)
                aDictionary.Add("Lf", this.Lf);

            if (this.DeltaN0Cr != 0)
                aDictionary.Add("DeltaN0Cr", this.DeltaN0Cr);

            if (this.DeltaN0Ucr != 0)
                aDictionary.Add("DeltaN0Ucr", this.DeltaN0Ucr);

            if (this.DeltaNinfiniteCr != 0)
                aDictionary.Add("DeltaNinfiniteCr", this.DeltaNinfiniteCr);

            if (this.DeltaNinfiniteUcr != 0)
                aDictionary.Add("DeltaNinfiniteUcr", this.DeltaNinfiniteUcr);

            if (this.DeltaV0Cr != 0)
                aDictionary.Add("DeltaV0Cr", this.DeltaV0Cr);

            if (this.DeltaV0Ucr != 0)
                aDictionary.Add("DeltaV0Ucr", this.DeltaV0Ucr);

            if (this.DeltaVinfiniteCr != 0)
                aDictionary.Add("DeltaVinfiniteCr", this.DeltaVinfiniteCr);

            if (this.DeltaVinfiniteUcr != 0)
                aDictionary.Add("DeltaVinfiniteUcr", this.DeltaVinfiniteUcr);

            if (this.Alphagap != 0)
                aDictionary.Add("Alphagap", this.Alphagap);

            if (this.NRkseq != 0)
                aDictionary.Add("NRkseq", this.NRkseq);

            if (this.NRkpeq != 0)
                aDictionary.Add("NRkpeq", this.NRkpeq);

            if (this.TauRkeq != 0)
                aDictionary.Add("TauRkeq", this.TauRkeq);

            if (this.VRkseq != 0)
                aDictionary.Add("VRkseq", this.VRkseq);

            if (this.DeltaNeq != 0)
                aDictionary.Add("DeltaNeq", this.DeltaNeq);

            if (this.DeltaVeq != 0)
                aDictionary.Add("DeltaVeq", this.DeltaVeq);

            if (this.K15 != 0)
                aDictionary.Add("K15", this.K15);

            return aDictionary;
        }

        /// <summary>
        /// Restores the fastener from a property set made by GetProperties or loaded from a file. A
        /// missing required key throws KeyNotFoundException. Each optional double is unboxed with
        /// (double), so a value boxed as any other numeric type, such as int or long, throws
        /// InvalidCastException rather than being converted.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            // Required key. A null value is accepted, because casting null to string succeeds.
            this.Name = (string)aProperties["Name"];
            this.ETARef = (string)aProperties["ETARef"];
            // Required key. The value must be boxed as FastenerType itself, or as its underlying
            // integer type; any other type throws on unboxing.
            this.Type = (FastenerType)aProperties["Type"];

            // Optional properties
            this.Stiffness = aProperties.ContainsKey("Stiffness") ? (double)aProperties["Stiffness"] : 0.0;
            // An absent key means zero, which mirrors the way GetProperties leaves zero values
            // out.
            this.D = aProperties.ContainsKey("D") ? (double)aProperties["D"] : 0.0;
            this.DNom = aProperties.ContainsKey("DNom") ? (double)aProperties["DNom"] : 0.0;
            this.Hef = aProperties.ContainsKey("Hef") ? (double)aProperties["Hef"] : 0.0;
            this.Ah = aProperties.ContainsKey("Ah") ? (double)aProperties["Ah"] : 0.0;
            this.Yinst = aProperties.ContainsKey("Yinst") ? (double)aProperties["Yinst"] : 0.0;
            this.HminCr = aProperties.ContainsKey("HminCr") ? (double)aProperties["HminCr"] : 0.0;

            this.SminCr = aProperties.ContainsKey("SminCr") ? (double)aProperties["SminCr"] : 0.0;
            this.CCr = aProperties.ContainsKey("CCr") ? (double)aProperties["CCr"] : 0.0;
            this.CminCr = aProperties.ContainsKey("CminCr") ? (double)aProperties["CminCr"] : 0.0;
            this.SCr = aProperties.ContainsKey("SCr") ? (double)aProperties["SCr"] : 0.0;
            this.HminUcr = aProperties.ContainsKey("HminUcr") ? (double)aProperties["HminUcr"] : 0.0;
            this.SminUcr = aProperties.ContainsKey("SminUcr") ? (double)aProperties["SminUcr"] : 0.0;
            this.CUcr = aProperties.ContainsKey("CUcr") ? (double)aProperties["CUcr"] : 0.0;
            this.CminUcr = aProperties.ContainsKey("CminUcr") ? (double)aProperties["CminUcr"] : 0.0;
            this.SUcr = aProperties.ContainsKey("SUcr") ? (double)aProperties["SUcr"] : 0.0;
            this.fuk = aProperties.ContainsKey("fuk") ? (double)aProperties["fuk"] : 0.0;
            this.fyk = aProperties.ContainsKey("fyk") ? (double)aProperties["fyk"] : 0.0;
            this.NRks = aProperties.ContainsKey("NRks") ? (double)aProperties["NRks"] : 0.0;
            this.TensionNormalYms = aProperties.ContainsKey("TensionNormalYms") ? (double)aProperties["TensionNormalYms"] : 0.0;
            this.TensionAccidentalYms = aProperties.ContainsKey("TensionAccidentalYms") ? (double)aProperties["TensionAccidentalYms"] : 0.0;
            this.VRks = aProperties.ContainsKey("VRks") ? (double)aProperties["VRks"] : 0.0;
            this.ShearNormalYms = aProperties.ContainsKey("ShearNormalYms") ? (double)aProperties["ShearNormalYms"] : 0.0;
            this.ShearAccidentalYms = aProperties.ContainsKey("ShearAccidentalYms") ? (double)aProperties["ShearAccidentalYms"] : 0.0;
            this.K7 = aProperties.ContainsKey("K7") ? (double)aProperties["K7"] : 0.0;
            this.MRks0 = aProperties.ContainsKey("MRks0") ? (double)aProperties["MRks0"] : 0.0;
            this.Ccrn = aProperties.ContainsKey("Ccrn") ? (double)aProperties["Ccrn"] : 0.0;

            this.K1Cr = aProperties.ContainsKey("K1Cr") ? (double)aProperties["K1Cr"] : 0.0;
            this.K1Ucr = aProperties.ContainsKey("K1Ucr") ? (double)aProperties["K1Ucr"] : 0.0;
            this.NormalYmc = aProperties.ContainsKey("NormalYmc") ? (double)aProperties["NormalYmc"] : 0.0;
            this.AccidentalYmc = aProperties.ContainsKey("AccidentalYmc") ? (double)aProperties["AccidentalYmc"] : 0.0;
            this.NrkpCr = aProperties.ContainsKey("NrkpCr") ? (double)aProperties["NrkpCr"] : 0.0;
            this.NrkpUcr = aProperties.ContainsKey("NrkpUcr") ? (double)aProperties["NrkpUcr"] : 0.0;
            this.NormalYmp = aProperties.ContainsKey("NormalYmp") ? (double)aProperties["NormalYmp"] : 0.0;
            this.AccidentalYmp = aProperties.ContainsKey("AccidentalYmp") ? (double)aProperties["AccidentalYmp"] : 0.0;

            // Each Psic map can arrive in one of two shapes. The first is a string-keyed
            // dictionary, as read from a file, where each key is parsed into a ConcreteClass. The
            // second is a ConcreteClass-keyed dictionary, as handed over directly in memory from
            // GetProperties. Both shapes skip zero entries, the same way GetProperties does.
            object _dictObj;
            // Entries are added with Add to whatever PsicCr already holds, and the map is never
            // cleared first. PsicCr must therefore be non-null and must not already contain any of
            // the incoming classes, or Add throws ArgumentException.
            if (aProperties.TryGetValue("PsicCr", out _dictObj))
                try
                {
                    // If _dictObj is not a Dictionary<string, object>, this cast throws before any
                    // entry is added, and control moves to the typed-key branch below. Each value
                    // must be boxed as a double for the (double) casts to succeed.
                    foreach (KeyValuePair<string, object> _entry in (Dictionary<string, object>)_dictObj)
                        if ((double)_entry.Value != 0)
                            this.PsicCr.Add(this.ParseConcreteClass(_entry.Key), (double)_entry.Value);
                }
                catch
                {
                    // This branch runs after any exception in the string-keyed loop. If _dictObj
                    // is not a Dictionary<ConcreteClass, double> either, the cast here throws out
                    // of SetProperties. Entries that the first loop added before it failed stay in
                    // PsicCr.
                    foreach (KeyValuePair<ConcreteClass, double> _entry in (Dictionary<ConcreteClass, double>)_dictObj)
                        if (_entry.Value != 0)
                            this.PsicCr.Add(_entry.Key, _entry.Value);
                }

            // Same two-shape read as PsicCr, with the same rules. PsicUcr must be non-null, it is
            // not cleared first, and a duplicate class throws.
            if (aProperties.TryGetValue("PsicUcr", out _dictObj))
                try
                {
                    foreach (KeyValuePair<string, object> _entry in (Dictionary<string, object>)_dictObj)
                        if ((double)_entry.Value != 0)
                            this.PsicUcr.Add(this.ParseConcreteClass(_entry.Key), (double)_entry.Value);
                }
                catch
                {
                    // Typed-key fallback for PsicUcr. An exception thrown here propagates out of
                    // the method.
                    foreach (KeyValuePair<ConcreteClass, double> _entry in (Dictionary<ConcreteClass, double>)_dictObj)
                        if (_entry.Value != 0)
                            this.PsicUcr.Add(_entry.Key, _entry.Value);
                }

            this.PsiSus0 = aProperties.ContainsKey("PsiSus0") ? (double)aProperties["PsiSus0"] : 0.0;
            this.TauRkCr = aProperties.ContainsKey("TauRkCr") ? (double)aProperties["TauRkCr"] : 0.0;
            this.TauRkUcr = aProperties.ContainsKey("TauRkUcr") ? (double)aProperties["TauRkUcr"] : 0.0;
            this.NRksp0 = aProperties.ContainsKey("NRksp0") ? (double)aProperties["NRksp0"] : 0.0;
            this.NormalYmsp = aProperties.ContainsKey("NormalYmsp") ? (double)aProperties["NormalYmsp"] : 0.0;
            this.AccidentalYmsp = aProperties.ContainsKey("AccidentalYmsp") ? (double)aProperties["AccidentalYmsp"] : 0.0;
            // Required key, with no default. The value must be boxed as a bool.
            this.ConcreteThicknessDependence = (bool)aProperties["ConcreteThicknessDependence"];
            this.Ccrsp = aProperties.ContainsKey("Ccrsp") ? (double)aProperties["Ccrsp"] : 0.0;
            this.Ccrsp1 = aProperties.ContainsKey("Ccrsp1") ? (double)aProperties["Ccrsp1"] : 0.0;
            this.Ccrsp2 = aProperties.ContainsKey("Ccrsp2") ? (double)aProperties["Ccrsp2"] : 0.0;
            this.H1 = aProperties.ContainsKey("H1") ? (double)aProperties["H1"] : 0.0;
            this.H2 = aProperties.ContainsKey("H2") ? (double)aProperties["H2"] : 0.0;
            this.K8 = aProperties.ContainsKey("K8") ? (double)aProperties["K8"] : 0.0;
            this.Lf = aProperties.ContainsKey("Lf") ? (double)aProperties["Lf"] : 0.0;
            this.DeltaN0Cr = aProperties.ContainsKey("DeltaN0Cr") ? (double)aProperties["DeltaN0Cr"] : 0.0;
            this.DeltaN0Ucr = aProperties.ContainsKey("DeltaN0Ucr") ? (double)aProperties["DeltaN0Ucr"] : 0.0;
            this.DeltaNinfiniteCr = aProperties.ContainsKey("DeltaNinfiniteCr") ? (double)aProperties["DeltaNinfiniteCr"] : 0.0;
            this.DeltaNinfiniteUcr = aProperties.ContainsKey("DeltaNinfiniteUcr") ? (double)aProperties["DeltaNinfiniteUcr"] : 0.0;
            this.DeltaV0Cr = aProperties.ContainsKey("DeltaV0Cr") ? (double)aProperties["DeltaV0Cr"] : 0.0;
            this.DeltaV0Ucr = aProperties.ContainsKey("DeltaV0Ucr") ? (double)aProperties["DeltaV0Ucr"] : 0.0;
            this.DeltaVinfiniteCr = aProperties.ContainsKey("DeltaVinfiniteCr") ? (double)aProperties["DeltaVinfiniteCr"] : 0.0;
            this.DeltaVinfiniteUcr = aProperties.ContainsKey("DeltaVinfiniteUcr") ? (double)aProperties["DeltaVinfiniteUcr"] : 0.0;
            this.Alphagap = aProperties.ContainsKey("Alphagap") ? (double)aProperties["Alphagap"] : 0.0;
            this.NRkseq = aProperties.ContainsKey("NRkseq") ? (double)aProperties["NRkseq"] : 0.0;
            this.NRkpeq = aProperties.ContainsKey("NRkpeq") ? (double)aProperties["NRkpeq"] : 0.0;
            this.TauRkeq = aProperties.ContainsKey("TauRkeq") ? (double)aProperties["TauRkeq"] : 0.0;
            this.VRkseq = aProperties.ContainsKey("VRkseq") ? (double)aProperties["VRkseq"] : 0.0;
            this.DeltaNeq = aProperties.ContainsKey("DeltaNeq") ? (double)aProperties["DeltaNeq"] : 0.0;
            this.DeltaVeq = aProperties.ContainsKey("DeltaVeq") ? (double)aProperties["DeltaVeq"] : 0.0;
            this.K15 = aProperties.ContainsKey("K15") ? (double)aProperties["K15"] : 0.0;
        }

        /// <summary>
        /// Copies the fastener so the copy can be changed on its own. MemberwiseClone copies every
        /// double, bool and enum by value and shares the string references, which cannot be
        /// changed. The two dictionaries, however, would be shared, so they are copied below.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Fastener DeepClone()
        {
            // After this line the clone still points at the same PsicCr and PsicUcr instances as
            // the original.
            Fastener _fastenerClone = (Fastener)this.MemberwiseClone();
            // A new dictionary is needed here because GetProperties removes zero entries from
            // PsicCr in place. Without its own copy, calling GetProperties on the clone would also
            // change the original. This throws if PsicCr is null.
            _fastenerClone.PsicCr = new Dictionary<ConcreteClass, double>(this.PsicCr);
            _fastenerClone.PsicUcr = new Dictionary<ConcreteClass, double>(this.PsicUcr);
            // The values inside the copied dictionaries are doubles, so this one level of copying
            // fully separates the clone from the original.
            return _fastenerClone;
        }

        /// <summary>
        /// Converts the dimensional values in place from aUserUnits to MKS. It is not idempotent:
        /// calling it twice scales the values twice. Only the fields listed below are converted.
        /// Name, Type, Yinst, the safety factors, the K and Psi coefficients, PsicCr, PsicUcr,
        /// Ccrsp1, Ccrsp2, H1, H2 and Alphagap are left unchanged. Any field added to this list
        /// must also be added to ConvertFromMKS with the same UNIT so that a round trip restores
        /// the original value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertToMKS(UNITSYSTEM aUserUnits)
        {
            // A new Units object is built for the caller's unit system on every call, and all
            // fields below use it.
            Units aUnits;
            aUnits = new Units(aUserUnits);

            // Stiffness[FORCE/LENGTH]: U.S. Customary system: lb/in, FPS system: lb/ft,
            // MKS system: n/m
            this.Stiffness = aUnits.ConvertToMKS(UNIT.TranslationStiffness, this.Stiffness);

            // D[LENGTH]: U.S. Customary system: in, FPS system: ft, MKS system: m
            this.D = aUnits.ConvertToMKS(UNIT.Diameter, this.D);

            // DNom[LENGTH]: U.S. Customary system: in, FPS system: ft, MKS system: m
            this.DNom = aUnits.ConvertToMKS(UNIT.Diameter, this.DNom);

            // Hef[LENGTH]: U.S. Customary system: in, FPS system: ft, MKS system: m
            this.Hef = aUnits.ConvertToMKS(UNIT.Diameter, this.Hef);

            // Ah[AREA]: U.S. Customary system: in^2, FPS system: ft2, MKS system: m2
            this.Ah = aUnits.ConvertToMKS(UNIT.Area, this.Ah);

            // HminCr[LENGTH]: U.S. Customary system: in, FPS system: ft, MKS system: m
            this.HminCr = aUnits.ConvertToMKS(UNIT.Diameter, this.HminCr);

            // SminCr[LENGTH]: U.S. Customary system: in, FPS system: ft, MKS system: m
            this.SminCr = aUnits.ConvertToMKS(UNIT.Diameter, this.SminCr);

            // CCr[LENGTH]: U.S. Customary system: in, FPS system: ft, MKS system: m
            this.CCr = aUnits.ConvertToMKS(UNIT.Diameter, this.CCr);

            // CminCr[LENGTH]: U.S. Customary system: in, FPS system: ft, MKS system: m
            this.CminCr = aUnits.ConvertToMKS(UNIT.Diameter, this.CminCr);

            // SCr[LENGTH]: U.S. Customary system: in, FPS system: ft, MKS system: m
            this.SCr = aUnits.ConvertToMKS(UNIT.Diameter, this.SCr);

            // HminUcr[LENGTH]: U.S. Customary system: in, FPS system: ft, MKS system: m
            this.HminUcr = aUnits.ConvertToMKS(UNIT.Diameter, this.HminUcr);

            // SminUcr[LENGTH]: U.S. Customary system: in, FPS system: ft, MKS system: m
            this.SminUcr = aUnits.ConvertToMKS(UNIT.Diameter, this.SminUcr);

            // CUcr[LENGTH]: U.S. Customary system: in, FPS system: ft, MKS system: m
            this.CUcr = aUnits.ConvertToMKS(UNIT.Diameter, this.CUcr);

            // CminUcr[LENGTH]: U.S. Customary system: in, FPS system: ft, MKS system: m
            this.CminUcr = aUnits.ConvertToMKS(UNIT.Diameter, this.CminUcr);

            // SUcr[LENGTH]: U.S. Customary system: in, FPS system: ft, MKS system: m
            this.SUcr = aUnits.ConvertToMKS(UNIT.Diameter, this.SUcr);

            // fuk[FORCE/AREA]: U.S. Customary system: psi = lb/in2, FPS system: psf =
            // lb/ft2, MKS system: Pa = n/m2
            this.fuk = aUnits.ConvertToMKS(UNIT.Stress, this.fuk);

            // fyk[FORCE/AREA]: U.S. Customary system: psi = lb/in2, FPS system: psf =
            // lb/ft2, MKS system: Pa = n/m2
            this.fyk = aUnits.ConvertToMKS(UNIT.Stress, this.fyk);

            // NRks[FORCE]: U.S. Customary system: lb, FPS system: lb, MKS system: n
            this.NRks = aUnits.ConvertToMKS(UNIT.Force, this.NRks);

            // VRks[FORCE]: U.S. Customary system: lb, FPS system: lb, MKS system: n
            this.VRks = aUnits.ConvertToMKS(UNIT.Force, this.VRks);

            // mrks0[moment]: U.S. Customary system: inlb, FPS system: lbft, MKS system:
            // nm
            this.MRks0 = aUnits.ConvertToMKS(UNIT.Moment, this.MRks0);

            // ccrn[LENGTH]: U.S. Customary system: in, FPS system: ft, MKS system: m
            this.Ccrn = aUnits.ConvertToMKS(UNIT.Diameter, this.Ccrn);

            // NrkpCr[FORCE]: U.S. Customary system: lb, FPS system: lb, MKS system: n
            this.NrkpCr = aUnits.ConvertToMKS(UNIT.Force, this.NrkpCr);

            // NrkpUcr[FORCE]: U.S. Customary system: lb, FPS system: lb, MKS system: n
            this.NrkpUcr = aUnits.ConvertToMKS(UNIT.Force, this.NrkpUcr);

            // TauRkCr[FORCE/AREA=STRESS]: U.S. Customary system: psi = lb/in2, FPS
            // system: psf = lb/ft2, MKS system: Pa = n/m2
            this.TauRkCr = aUnits.ConvertToMKS(UNIT.Stress, this.TauRkCr);

            // TauRkUcr[FORCE/AREA=STRESS]: U.S. Customary system: psi = lb/in2, FPS
            // system: psf = lb/ft2, MKS system: Pa = n/m2
            this.TauRkUcr = aUnits.ConvertToMKS(UNIT.Stress, this.TauRkUcr);

            // NRksp0[FORCE]: U.S. Customary system: lb, FPS system: lb, MKS system: n
            this.NRksp0 = aUnits.ConvertToMKS(UNIT.Force, this.NRksp0);

            // Ccrsp[LENGTH]: U.S. Customary system: in, FPS system: ft, MKS system: m
            this.Ccrsp = aUnits.ConvertToMKS(UNIT.Diameter, this.Ccrsp);

            // Lf[LENGTH]: U.S. Customary system: in, FPS system: ft, MKS system: m
            this.Lf = aUnits.ConvertToMKS(UNIT.Diameter, this.Lf);

            // The displacement values are converted as TranslationFlexibility, which is length per
            // force, the inverse of the Stiffness unit. They are not converted as plain lengths.
            this.DeltaN0Cr = aUnits.ConvertToMKS(UNIT.TranslationFlexibility, this.DeltaN0Cr);

            this.DeltaN0Ucr = aUnits.ConvertToMKS(UNIT.TranslationFlexibility, this.DeltaN0Ucr);

            this.DeltaNinfiniteCr = aUnits.ConvertToMKS(UNIT.TranslationFlexibility, this.DeltaNinfiniteCr);

            this.DeltaNinfiniteUcr = aUnits.ConvertToMKS(UNIT.TranslationFlexibility, this.DeltaNinfiniteUcr);

            this.DeltaV0Cr = aUnits.ConvertToMKS(UNIT.TranslationFlexibility, this.DeltaV0Cr);

            this.DeltaV0Ucr = aUnits.ConvertToMKS(UNIT.TranslationFlexibility, this.DeltaV0Ucr);

            this.DeltaVinfiniteCr = aUnits.ConvertToMKS(UNIT.TranslationFlexibility, this.DeltaVinfiniteCr);

            this.DeltaVinfiniteUcr = aUnits.ConvertToMKS(UNIT.TranslationFlexibility, this.DeltaVinfiniteUcr);

            // NRkseq[FORCE]: U.S. Customary system: lb, FPS system: lb, MKS system: n
            this.NRkseq = aUnits.ConvertToMKS(UNIT.Force, this.NRkseq);

            // NRkpeq[FORCE]: U.S. Customary system: lb, FPS system: lb, MKS system: n
            this.NRkpeq = aUnits.ConvertToMKS(UNIT.Force, this.NRkpeq);

            // TauRkeq[FORCE/AREA=STRESS]: U.S. Customary system: psi = lb/in2, FPS
            // system: psf = lb/ft2, MKS system: Pa = n/m2
            this.TauRkeq = aUnits.ConvertToMKS(UNIT.Stress, this.TauRkeq);

            // VRkseq[FORCE]: U.S. Customary system: lb, FPS system: lb, MKS system: n
            this.VRkseq = aUnits.ConvertToMKS(UNIT.Force, this.VRkseq);

            // DeltaNeq and DeltaVeq are converted as lengths (UNIT.Diameter). This differs from
            // the other Delta fields, which use TranslationFlexibility. ConvertFromMKS must keep
            // the same split for a round trip to restore the values.
            this.DeltaNeq = aUnits.ConvertToMKS(UNIT.Diameter, this.DeltaNeq);

            this.DeltaVeq = aUnits.ConvertToMKS(UNIT.Diameter, this.DeltaVeq);
        }

        /// <summary>
        /// The inverse of ConvertToMKS. It must cover the same fields with the same UNIT for each.
        /// For example, a D of 0.5 in becomes 0.0127 m in ConvertToMKS and should come back as 0.5
        /// in here, apart from floating-point rounding. Like ConvertToMKS, it is not idempotent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertFromMKS(UNITSYSTEM aUserUnits)
        {
            Units aUnits;
            aUnits = new Units(aUserUnits);

            // Stiffness uses TranslationStiffness (force per length), which is the inverse unit of
            // the Delta flexibilities below.
            this.Stiffness = aUnits.ConvertFromMKS(UNIT.TranslationStiffness, this.Stiffness);
            // All plain lengths use UNIT.Diameter, matching ConvertToMKS.
            this.D = aUnits.ConvertFromMKS(UNIT.Diameter, this.D);
            this.DNom = aUnits.ConvertFromMKS(UNIT.Diameter, this.DNom);
            this.Hef = aUnits.ConvertFromMKS(UNIT.Diameter, this.Hef);
            this.Ah = aUnits.ConvertFromMKS(UNIT.Area, this.Ah);
            this.HminCr = aUnits.ConvertFromMKS(UNIT.Diameter, this.HminCr);
            this.SminCr = aUnits.ConvertFromMKS(UNIT.Diameter, this.SminCr);
            this.CCr = aUnits.ConvertFromMKS(UNIT.Diameter, this.CCr);
            this.CminCr = aUnits.ConvertFromMKS(UNIT.Diameter, this.CminCr);
            this.SCr = aUnits.ConvertFromMKS(UNIT.Diameter, this.SCr);
            this.HminUcr = aUnits.ConvertFromMKS(UNIT.Diameter, this.HminUcr);
            this.SminUcr = aUnits.ConvertFromMKS(UNIT.Diameter, this.SminUcr);
            this.CUcr = aUnits.ConvertFromMKS(UNIT.Diameter, this.CUcr);
            this.CminUcr = aUnits.ConvertFromMKS(UNIT.Diameter, this.CminUcr);
            this.SUcr = aUnits.ConvertFromMKS(UNIT.Diameter, this.SUcr);
            this.fuk = aUnits.ConvertFromMKS(UNIT.Stress, this.fuk);
            this.fyk = aUnits.ConvertFromMKS(UNIT.Stress, this.fyk);
            this.NRks = aUnits.ConvertFromMKS(UNIT.Force, this.NRks);
            this.VRks = aUnits.ConvertFromMKS(UNIT.Force, this.VRks);
            this.MRks0 = aUnits.ConvertFromMKS(UNIT.Moment, this.MRks0);
            this.Ccrn = aUnits.ConvertFromMKS(UNIT.Diameter, this.Ccrn);
            this.NrkpCr = aUnits.ConvertFromMKS(UNIT.Force, this.NrkpCr);
            this.NrkpUcr = aUnits.ConvertFromMKS(UNIT.Force, this.NrkpUcr);

            this.TauRkCr = aUnits.ConvertFromMKS(UNIT.Stress, this.TauRkCr);
            this.TauRkUcr = aUnits.ConvertFromMKS(UNIT.Stress, this.TauRkUcr);
            this.NRksp0 = aUnits.ConvertFromMKS(UNIT.Force, this.NRksp0);
            this.Ccrsp = aUnits.ConvertFromMKS(UNIT.Diameter, this.Ccrsp);
            this.Lf = aUnits.ConvertFromMKS(UNIT.Diameter, this.Lf);
            // The flexibility unit must match the one ConvertToMKS uses for these fields.
            this.DeltaN0Cr = aUnits.ConvertFromMKS(UNIT.TranslationFlexibility, this.DeltaN0Cr);
            this.DeltaN0Ucr = aUnits.ConvertFromMKS(UNIT.TranslationFlexibility, this.DeltaN0Ucr);
            this.DeltaNinfiniteCr = aUnits.ConvertFromMKS(UNIT.TranslationFlexibility, this.DeltaNinfiniteCr);
            this.DeltaNinfiniteUcr = aUnits.ConvertFromMKS(UNIT.TranslationFlexibility, this.DeltaNinfiniteUcr);
            this.DeltaV0Cr = aUnits.ConvertFromMKS(UNIT.TranslationFlexibility, this.DeltaV0Cr);
            this.DeltaV0Ucr = aUnits.ConvertFromMKS(UNIT.TranslationFlexibility, this.DeltaV0Ucr);
            this.DeltaVinfiniteCr = aUnits.ConvertFromMKS(UNIT.TranslationFlexibility, this.DeltaVinfiniteCr);
            this.DeltaVinfiniteUcr = aUnits.ConvertFromMKS(UNIT.TranslationFlexibility, this.DeltaVinfiniteUcr);
            this.NRkseq = aUnits.ConvertFromMKS(UNIT.Force, this.NRkseq);
            this.NRkpeq = aUnits.ConvertFromMKS(UNIT.Force, this.NRkpeq);
            this.TauRkeq = aUnits.ConvertFromMKS(UNIT.Stress, this.TauRkeq);
            this.VRkseq = aUnits.ConvertFromMKS(UNIT.Force, this.VRkseq);
            // DeltaNeq and DeltaVeq are converted back as lengths, matching ConvertToMKS.
            this.DeltaNeq = aUnits.ConvertFromMKS(UNIT.Diameter, this.DeltaNeq);
            this.DeltaVeq = aUnits.ConvertFromMKS(UNIT.Diameter, this.DeltaVeq);
        }

        /// <summary>
        /// Converts the concrete strength classes from string (in the file) to pre-defined
        /// enums.
        /// </summary>
        /// <param name="aStr">STR format e.g. "C20" </param>
        /// <returns>
        /// Pre-defined strength class.
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ConcreteClass ParseConcreteClass(string aStr)
        {
            // Any input that matches none of the cases below returns default(ConcreteClass). This
            // includes null, a string of any length other than three, and an unmatched second
            // character. No exception is thrown, so a caller cannot tell an unmatched string from
            // a real default class.
            ConcreteClass _concreteClass = default(ConcreteClass);

            // The null check must come before the Length read, or Length would throw on null.
            if (aStr != null && aStr.Length == 3)
            {
                // The second character chooses which group of exact string comparisons to try.
                // Within a group, only an exact, case-sensitive string match sets a class.
                char _2nd_char = aStr[1];

                switch (_2nd_char)
                {
                    case '2':
                        if (aStr == "C20")
                            _concreteClass = ConcreteClass.C20;
                        else if (aStr == "C25")
                            _concreteClass = ConcreteClass.C25;
                        break;

                    case '3':
                        if (aStr == "C30")
                            _concreteClass = ConcreteClass.C30;
                        else if (aStr == "C35")
                            _concreteClass = ConcreteClass.C35;
                        break;

                    case '4':
                        if (aStr == "C40")
                            _concreteClass = ConcreteClass.C40;
                        else if (aStr == "C45")
                            _concreteClass = ConcreteClass.C45;
                        break;

                    case '5':
                        if (aStr == "C50")
                            _concreteClass = ConcreteClass.C50;
                        else if (aStr == "C55")
                            _concreteClass = ConcreteClass.C55;
                        break;

                    case '6':
                        if (aStr == "C60")
                            _concreteClass = ConcreteClass.C60;
                        break;

                    // Other second characters leave the default value in place.
                    default:
                        break;
                }
            }

            // The returned class is used as a dictionary key by the caller. Two different input
            // strings that both fall through to the default would produce the same key, and the
            // second Add in SetProperties would then throw.
            return _concreteClass;
        }
    }
}
