/*
 * Holds a complete piping model in memory: nodes, elements, sections and materials, supports, load
 * and stress cases, analysis options, and private unit-conversion factors and output settings. The
 * parameterless constructor creates every public collection empty and sets a default design
 * condition and metric units. The constructor that takes a module only chains to it. Many fields
 * are not set here, so they keep the language defaults (zero, false or null) until other code
 * assigns them.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using Obdanix.SDK;

namespace Obdanix.MetaPiping.Core
{   
    public partial class Model {
        /// <summary>
        /// Every public collection starts empty rather than null, so callers can add to it at once
        /// without a null check. Cards and Errors get their lists from field initializers, which
        /// run before this body.
        /// </summary>
        public Model()
        {
            Nodes = new List<Node>();
            LumpedMasses = new List<LumpedMass>();
            Materials = new List<Material>();
            Sections = new List<Section>();
            Elements = new List<Element>();
            Restraints = new List<Restraint>();
            Joints = new List<Joint>();
            DLCSs = new List<DLCS>();
            // Because nodes are the keys, each node can hold at most one tee, and calling Add
            // twice with the same node throws.
            Tees = new Dictionary<Node, Tee>();
            StaticCases = new List<StaticCase>();
            THFCases = new List<THFCase>();
            RPrimCases = new List<RPrimCase>();
            RSecCases = new List<RSecCase>();
            CombiCases = new List<CombiCase>();
            StressCases = new List<StressCase>();
            RSpectra = new List<RSpectrum>();
            ThermalCases = new List<ThermalCase>();
            LoadSets = new List<LoadSet>();
            ExternalCases = new List<ExternalCase>();
            THFEvents = new List<THFEvent>();
            PipingCodes = new List<PipingCode>();
            DesignConditions = new List<OperatingCondition>();
            UserSIFs = new List<UserSIF>();
            Soils = new List<Soil>();
            // SubElements maps an element to a list of elements, while SupElements maps an element
            // to a single element. Nothing in this constructor links the two.
            SubElements = new Dictionary<Element, List<Element>>();
            SupElements = new Dictionary<Element, Element>();
            RestrainedNodes = new List<Node>();
            Layers = new List<Layer>();
            Specifications = new List<string>();
            Links = new List<Link>();
            ModalSets = new List<ModalSet>();
            DefaultDesignCondition = new OperatingCondition();
            // The model starts in metric units whatever the module.
            Units = new Units(UNITSYSTEM.Metric);
            // Output units start equal to the input units, so results come out in the input system
            // until OutUnits is set to something else.
            OutUnits = Units;
        }

        /// <summary>
        /// The module (kind of study) is not kept: no member of the model reads it.
        /// </summary>
        public Model(ObdanixModule aModule) : this()
        {
        }

        /// <summary>
        /// This list is created at its declaration instead of in the constructor, so it exists even
        /// before the constructor body runs.
        /// </summary>
        public List < FreCard > Cards = new List < FreCard > ();
        public List < Node > Nodes;
        public List < LumpedMass > LumpedMasses;
        public List < Material > Materials;
        public List < Section > Sections;
        public List < Element > Elements;
        public List < Restraint > Restraints;
        public List < Joint > Joints;
        public List < DLCS > DLCSs;
        public Dictionary < Node, Tee > Tees;
        public List < StaticCase > StaticCases;
        public List < THFCase > THFCases;
        public List < RPrimCase > RPrimCases;
        public List < RSecCase > RSecCases;
        public List < CombiCase > CombiCases;
        public List < StressCase > StressCases;
        public List < RSpectrum > RSpectra;
        public List < ThermalCase > ThermalCases;
        public List < LoadSet > LoadSets;
        public List < ExternalCase > ExternalCases;
        public List < THFEvent > THFEvents;
        public List < PipingCode > PipingCodes;
        public List < OperatingCondition > DesignConditions;
        public List < UserSIF > UserSIFs;
        public List < Soil > Soils;
        public Dictionary < Element, List < Element >> SubElements;
        public Dictionary < Element, Element > SupElements;
        public List < Node > RestrainedNodes;
        public List < Layer > Layers;
        public List < string > Specifications;
        public List < Link > Links;
        public List < ModalSet > ModalSets;

        /// <summary>
        /// Version is static, so one value is shared by every model instance, and any code can
        /// change it.
        /// </summary>
        public static int Version = 170;

        public Units Units;
        public Units OutUnits;
        /// <summary>
        /// These defaults are not set in the constructor, so each one is 0 until assigned.
        /// </summary>
        public double DefaultRoomTemperature;
        public double DefaultOperatingDensity;
        public double DefaultTestDensity;
        public bool ZVertical;
        public int MassModeling;
        public bool ColdModulus;
        public bool HotAllowable;
        public bool PressureStiffening;
        public bool PressureElongation;
        public bool SimplePressureStress;
        public TeeModeling BranchModeling;
        public bool ModalAnalysis;
        /// <summary>
        /// This stays null until a static case is chosen, even if ModalAnalysis is set to true.
        /// </summary>
        public StaticCase ModalRefCase;
        public double CutOffFrequency;
        public double MassGenerationFrequency;
        public int NbMaxModes;
        /// <summary>
        /// Plant starts as an empty string, but Engineer and Title start as null, so code that
        /// reads these three must handle both cases.
        /// </summary>
        public string Plant = "";
        public string Engineer;
        public string Title;
        public CalculationCode CalculationCode;
        public OperatingCondition DefaultDesignCondition;
        public int JobNumber;
        public bool BranchForcesAtSurface;
        public bool ThermalCyclesPerElement;
        public bool TrueTransientRange;
        public bool AlternativeKe;
        public bool Average3Sm;
        public ResidualRunMoment ResidualRunMoment;
        public bool OutputFatigueAtAllPoints;
        public bool OutputEq12And13Always;
        public bool ExtrapolateFatigueCurves;
        public bool ExtrapolateCreepCurves;
        public bool RB3661_15;
        public ReducerModulus ReducerModulus;
        public bool RB3662_24;
        public bool RB3662_Relaxation;
        public double SteelToConcreteRatio;
        public bool ConsistentMasses;
        public double BendMeshAngle;

        /// <summary>
        /// These stiffness and flexibility values are static: they are shared by all models and
        /// start at 0 until assigned.
        /// </summary>
        public static double ANCH_TSTIFF;
        public static double ANCH_RSTIFF;
        public static double ROTR_STIFF;
        public static double RSTN_STIFF;
        public static double SNUB_STIFF;
        public static double VSUP_STIFF;
        public static double VSUP_KPIN;
        public static double SPRS_TSTIFF;
        public static double SPRS_RSTIFF;
        public static double SPRF_TFLEX;
        public static double SPRF_RFLEX;

        // Error Stuff
        public List < FreError > Errors = new List < FreError > ();

        /// <summary>
        /// The conversion factors start at 0, and the constructor sets none of them, so each one
        /// holds 0 until some code assigns it.
        /// </summary>
        private double m_LengthFactor;
        private double m_DiameterFactor;
        private double m_AreaFactor;
        private double m_InertiaFactor;
        private double m_PressureFactor;
        private double m_ForceFactor;
        private double m_MomentFactor;
        private double m_DisplacementFactor;
        private double m_RotationFactor;
        private double m_YoungModulusFactor;
        private double m_LinearThermalExpansionFactor;
        private double m_ThermalExpansionCoefficientFactor;
        private double m_StressFactor;
        private double m_MassFactor;
        private double m_LinearMassFactor;
        private double m_DensityFactor;
        private double m_TranslationStiffnessFactor;
        private double m_RotationStiffnessFactor;
        private double m_TranRotStiffnessFactor;
        private double m_TranslationFlexibilityFactor;
        private double m_RotationFlexibilityFactor;
        private double reponseQueue;
        private double m_LinearForceFactor;
        private double m_TemperatureGradientFactor;
        private double m_LinearFrictionForceFactor;
        /// <summary>
        /// The formatting options below also start at their defaults: false, 0 and the null
        /// character.
        /// </summary>
        private bool m_IsNonMetric;
        private char m_Separator;
        /// <summary>
        /// Unlike the public Cards list, this list is not created here, so it is null until it is
        /// assigned.
        /// </summary>
        private List < FreCard > m_OutCards;
        private int m_MaxLength;
        private bool m_WriteHeaders;
        private bool m_WriteImperial;
        private int m_RotationOption;
        private bool m_InlineRestraint;
        private bool m_InlineINDI;
        private bool m_InlineDLCS;
        /// <summary>
        /// This dictionary is null until it is assigned, because the constructor does not create
        /// it.
        /// </summary>
        private Dictionary < PSObject, List < string >> m_ExtraTitles;
    }
}
