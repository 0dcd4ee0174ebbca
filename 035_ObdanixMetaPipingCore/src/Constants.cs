using System;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Constants on various enumeration types
    /// </summary>

    #region enumerations

    /// <summary>Type of Joint <code>Enumeration</code></summary>
    public enum JointType
    {
        /// <summary>
        /// Values are explicit and not contiguous, so a stored or exchanged number maps to a member
        /// only through these exact assignments; renumbering or filling gaps would change the
        /// meaning of existing data.
        /// </summary>
        None = 0,
        ButtWeldFlush = 1,
        ButtWeldAsWelded = 2,
        FilletWeld = 3,
        CappedEnd = 4,
        FullFilletWeld = 6,
        TaperedFlush = 11,
        TaperedAsWelded = 12,
        Threaded = 13,
        Brazed = 14,
        OneThirdSlopeFlush = 15,
        OneThirdSlopeAsWelded = 16,
        LapFlange = 18,
        DoubleWeldSlipOnFlange = 19,
        SingleWeldSlipOnFlange = 20,
        /// <summary>
        /// Values from 101 up form a separate numbering block from the weld and flange joints below
        /// 101, and 201 up another; keep new members inside the block they belong to.
        /// </summary>
        AdhesiveBonded = 101,
        AdhesiveBondedWithOverlay = 102,
        GasketWithOverlay = 103,
        ButtAndStrap = 104,
        ConcentricFabricatedReducer = 201,
        ThrustCollar = 202,
        ElectrofusionCoupling = 203,
        HDPEBoltedFlange = 204,
        // Names 011 uses.
        NONE = None, Welded = ButtWeldAsWelded
    }

    /// <summary>Type of Model <code>Enumeration</code></summary>
    public enum ModelType
    {
        Design = 0,
        Analysis = 1,
        MetaPiping = 2,
        LineOnly = 3,
        // The model being edited, as the drawing and layer plug-ins name it.
        CurrentModel = Design,
        Create = Design
    }

    /// <summary>Type of SolutionState <code>Enumeration</code></summary>
    public enum SolutionState
    {
        Computed = 0,
        Loaded = 1
    }

    /// <summary>Type of TransientType <code>Enumeration</code></summary>
    public enum TransientType
    {
        PT = 0,
        Film = 1,
        UserDef = 2,
        Steady = 3,
        TR = 4
    }

    /// <summary>Type of LongWeldType <code>Enumeration</code></summary>
    public enum LongWeldType
    {
        /// <summary>
        /// The first three values match JointType (None, ButtWeldFlush, ButtWeldAsWelded), so a
        /// cast between the two enums keeps the meaning for these members only.
        /// </summary>
        None = 0,
        ButtWeldFlush = 1,
        ButtWeldAsWelded = 2,
        // Names 011 uses: no weld (seamless, driven) and the welded kinds.
        NONE = None, Seamless = None, DRIVEN_PILED = None, Welded = ButtWeldAsWelded, Straigth = ButtWeldFlush
    }

    /// <summary>Type of InsertMode <code>Enumeration</code></summary>
    public enum InsertMode
    {
        ShiftForward = 0,
        ShiftBackward = 1,
        ReduceNext = 2,
        ReducePrevious = 3,
        ReduceNeighbors = 4
    }

    /// <summary>Type of ReducerModulus <code>Enumeration</code></summary>
    public enum ReducerModulus
    {
        AtEnd = 0,
        MinimumAlways = 1,
        MinimumForStress = 2,
        NoReducer = 0,
        Small = 0
    }

    /// <summary>Type of MatrixType <code>Enumeration</code></summary>
    public enum MatrixType
    {
        General = 0,
        Symmetric = 1,
        Rotation = 2,
        Transfer = 3
    }

    /// <summary>Type of ValveType <code>Enumeration</code></summary>
    public enum ValveType
    {
        /// <summary>
        /// ValveType and the other enums with explicit values depend on those numbers staying
        /// fixed; append new members with new values instead of inserting.
        /// </summary>
        Valve = 0,
        ToCenter = 1,
        FromCenter = 2,
        Stem = 3
    }

    /// <summary>Type of TeeType <code>Enumeration</code></summary>
    public enum TeeType
    {
        BranchConnection = 0,
        WeldingTee = 1,
        NonStandard = 2,
        Fabricated = 3,
        SweepoletFlush = 4,
        SweepoletAsWelded = 5,
        Weldolet = 6,
        ExtrudedOutlet = 7,
        WeldedInContourInsert = 8,
        BranchWeldedOnFitting = 9,
        Lateral = 10,
        PartialPenetration = 11,
        NewTee = 12,
        // Names 011 uses: the welding tee, the non-standard and fabricated kinds under their other
        // names; the kinds no member held get numbers of their own.
        WELDING = WeldingTee, Welded = WeldingTee, Other = NonStandard, FabricatedBranch = Fabricated,
        REDUCING = 13, StubIn = 14, ReinforcedStubIn = 15, FabricatedReinfXsBranch = 16, FabricatedSptBranch = 17,
        FanType = 18, FabricatedOp = 19, OpenEnd = 20, Spare1 = 21,
        // Tee types the tee page (021) lists.
        ForgedTee,
        SocketWeldTee,
        None = 24,
        Equal = 25
    }

    /// <summary>Type of PipingClass <code>Enumeration</code></summary>
    public enum PipingClass
    {
        NC = 0,
        C1 = 1,
        C2 = 2,
        C3 = 3
    }

    /// <summary>Type of TeeModeling <code>Enumeration</code></summary>
    public enum TeeModeling
    {
        Rigid = 0,
        Pipe = 1,
        Class1 = 2,
        B31J = 3,
        Flexible = 4,
        BeamWithPropertyMatchingAtJntie = 5
    }

    /// <summary>Type of LTBModel <code>Enumeration</code></summary>
    public enum LTBModel
    {
        None = 0,
        BothHingedUniform = 1,
        BothHingedNodal = 2,
        BothFixedUniform = 3,
        BothFixedNodal = 4,
        Moments = 5,
        CantileverUniform = 6,
        CantileverNodal = 7
    }

    /// <summary>Type of RInterpolationMethod <code>Enumeration</code></summary>
    public enum RInterpolationMethod
    {
        Lin_Lin = 0,
        LinFreq_Lin = 1,
        LinPer_Lin = 2,
        Log_Lin = 3,
        Log_Log = 4
    }

    /// <summary>Type of NodeTeeStatus <code>Enumeration</code></summary>
    public enum NodeTeeStatus
    {
        Tee = 0,
        TwoPipesRegular = 1,
        TwoPipesNonRegular = 2,
        ThreePipesRegular = 3,
        ThreePipesNonRegular = 4,
        Other = 5
    }

    /// <summary>Type of MassModel <code>Enumeration</code></summary>
    public enum MassModel
    {
        None = 0,
        AtEnd = 1,
        AtStart = 2,
        HalfAtBoth = 3,
        LinearAtBoth = 4,
        LinearAtEnd = 5,
        Linear = 6,
        Density = 7,
        MaterialDensity = 8,
        // Mass given by a homologated curve or not (021 matrix page).
        HOMOLOGATED_CURVE,
        NOHOMOLOGATED_CURVE
    }

    /// <summary>Type of UNITSYSTEM <code>Enumeration</code></summary>
    public enum UNITSYSTEM
    {
        /// <summary>
        /// Undefined is -1 so that 0 stays Metric; a default-initialized UNITSYSTEM field is
        /// therefore Metric, not Undefined.
        /// </summary>
        Undefined = -1,
        Metric = 0,
        USA = 1,
        USA2 = 2,
        MKS = 3,
        Custom = 4,
        // Names 011 (and 009) use: SI is the MKS system, imperial the USA one, PREFERRED the user's.
        SI = MKS, Si = MKS, UNITSYSTEM_SI = MKS, USI = MKS, METRIC = Metric, EN = USA, ENGLISH = USA,
        IMPERIAL = USA, Imperial = USA, US = USA, NONE = Undefined, PREFERRED = Custom, User = Custom
    }

    /// <summary>Type of LoadCategory <code>Enumeration</code></summary>
    public enum LoadCategory
    {
        OperatingWeight = 0,
        TestWeight = 1,
        EmptyWeight = 2,
        DesignWeight = 3,
        Wind = 4,
        Snow = 5,
        Distributed = 6,
        Acceleration = 7,
        SAM = 8,
        Thermal = 9,
        Settlement = 10,
        ColdSpring = 11,
        Dummy = 12,
        UserDefined = 13,
        // Names the loads part (034) uses: live load cases of the LTM module and fastener cases.
        LTMLive = 14,
        Fastener = 15,
        Modal = 16,
        EXTR = 17,
        superElement = 18
    }

    /// <summary>Type of WeightOption <code>Enumeration</code></summary>
    public enum WeightOption
    {
        /// <summary>
        /// Undefined (-1) is distinct from None (0): a default-initialized field reads as None, not
        /// Undefined.
        /// </summary>
        Undefined = -1,
        None = 0,
        Operating = 1,
        Test = 2,
        Empty = 3,
        Design = 4,
        Erection = 5,
        Dry = 6,
        InitialOnly = 7,
        ColdSpringsOnly = 8,
        NoColdSpringsOnly = 9,
        Unknowns = 10,
        IGNORED = 11,
        Filled = 12
    }

    /// <summary>Type of ModalCombination <code>Enumeration</code></summary>
    public enum ModalCombination
    {
        None = 0,
        Grouping = 1,
        TenPercent = 2,
        DoubleSum = 3,
        SRSS = 4,
        AllCoupling = 5,
        Rosenblueth = 6,
        DerKiureghian = 7
    }

    /// <summary>Type of SecondaryCombination <code>Enumeration</code></summary>
    public enum SecondaryCombination
    {
        Absolute = 0,
        SRSS = 1
    }

    /// <summary>Type of RigidCorrection <code>Enumeration</code></summary>
    public enum RigidCorrection
    {
        /// <summary>
        /// SRSS is 0 here, unlike the other combination enums where 0 is Absolute or None, so a
        /// default-initialized RigidCorrection is SRSS.
        /// </summary>
        SRSS = 0,
        None = 1,
        Absolute = 2,
        SRSSWithModal = 3,
        Gupta = 4,
        LindleyYow = 5
    }

    /// <summary>Type of SpectrumType <code>Enumeration</code></summary>
    public enum SpectrumType
    {
        X_Y_Z = 0,
        X_YZ = 1,
        Y_XZ = 2,
        Z_XY = 3,
        XYZ = 4,
        // The spectrum sources of 011's Source combo, in the combo's order.
        SDRS = X_Y_Z, TimeSeries = X_YZ, GroundAcceleration = Y_XZ, RRS = Z_XY, AbsoluteAcceleration = XYZ
    }

    /// <summary>Type of SpatialCombination <code>Enumeration</code></summary>
    public enum SpatialCombination
    {
        Absolute = 0,
        SRSS = 1,
        Newmark = 2,
        Rigid = Absolute
    }

    /// <summary>Type of LevelCombination <code>Enumeration</code></summary>
    public enum LevelCombination
    {
        AbsoluteWithoutPhase = 0,
        SRSSWithoutPhase = 1,
        Algebraic = 2,
        AbsoluteWithPhase = 3,
        SRSSWithPhase = 4,
        Envelope = 5,
        SRSSCounterphase = 6
    }

    /// <summary>Type of ResultType <code>Enumeration</code></summary>
    public enum ResultType
    {
        /// <summary>
        /// None is -1 so that Displacements is 0; a default-initialized ResultType is
        /// Displacements, not None.
        /// </summary>
        None = -1,
        Displacements = 0,
        Reactions = 1,
        Forces = 2,
        RestraintForces = 3,
        Stresses = 4,
        Anchors = 5,
        Joints = 6,
        Accelerations = 7,
        Sif = 8,
        Plastic = 9,
        TemperatureChange = 10
    }

    /// <summary>Type of ResidualRunMoment <code>Enumeration</code></summary>
    public enum ResidualRunMoment
    {
        PIPESTRESS = 0,
        PIPESTRESS_Center = 1,
        Optimized = 2,
        Optimized_Center = 3,
        Simple = 4,
        PIPESTRESS_Branch = 5,
        Normal = 0,
        Vector = 0
    }

    /// <summary>Type of MoveMode <code>Enumeration</code></summary>
    public enum MoveMode
    {
        Translation = 0,
        Rotation = 1,
        Mirror = 2,
        Translate = Translation,
        Rotate = Rotation
    }

    /// <summary>Type of PinnedCase <code>Enumeration</code></summary>
    public enum PinnedCase
    {
        Design = 0,
        DesignAndTest = 1,
        DesignAndEmpty = 2,
        None = 3,
        Weight = 4,
        Operating = 5,
        Filled = 6,
        Empty = 7
    }

    /// <summary>Type of OvalizationOption <code>Enumeration</code></summary>
    public enum OvalizationOption
    {
        Circular = 0,
        Elliptical = 1,
        Discontinuity = 2,
        None = 0
    }

    /// <summary>Type of StiffenerConfiguration <code>Enumeration</code></summary>
    public enum StiffenerConfiguration
    {
        None = 0,
        Web = 1,
        Flange = 2,
        WebFlange = 3,
        Special = 4,
        Complete = 5,
        LeftHorn = 6,
        RightHorn = 7,
        LeftRightHorn = 8,
        LeftJackLeg = 9,
        RightJackLeg = 10,
        Unknown = -1,
        // The stiffener layouts the anchor-plate drawing (025 StiffenerHelper) builds.
        TOP_ONLY = 11,
        BOTTOM_ONLY = 12,
        BOTH = 13,
        MIDDLE = 14,
        MIDDLE_WITH_EXTRA = 15,
        // The layouts with filling sheets of the FEA anchor-plate model (018).
        With2StiffenersWithFillingSheets = 16,
        With3StiffenersWithFillingSheets = 17
    }

    /// <summary>Type of StratificationType <code>Enumeration</code></summary>
    public enum StratificationType
    {
        HorizontalLinear = 0,
        HorizontalStep = 1,
        HorizontalLaminar = 2,
        HorizontalGu = 3,
        Skewed = 4,
        General = 5,
        // Ordered: the .fre writer compares them (Uniform < Constant < Gaussian <= Filled).
        Uniform = 6,
        Constant = 7,
        Gaussian = 8,
        Filled = 9,
        Transient = 10,
        Equivalent = 11,
        Gradient = 12
    }

    /// <summary>Type of MaterialLibraryType <code>Enumeration</code></summary>
    public enum MaterialLibraryType
    {
        /// <summary>
        /// No explicit values: members take 0 to 3 by position, matching the Piping to Welding
        /// values of MaterialTarget; reordering breaks that match.
        /// </summary>
        Piping,
        Structure,
        Bolting,
        Welding,
        // Names 011 uses: pipe and standard libraries are piping ones, flange libraries bolting ones.
        Pipe = Piping, Standard = Piping, Flange = Bolting
    }

    /// <summary>Type of MaterialTarget <code>Enumeration</code></summary>
    public enum MaterialTarget
    {
        /// <summary>
        /// None is -1 so Piping to Welding line up with MaterialLibraryType's implicit 0 to 3.
        /// </summary>
        None = -1,
        Piping = 0,
        Structure = 1,
        Bolting = 2,
        Welding = 3
    }

    /// <summary>Type of MaterialFamily <code>Enumeration</code></summary>
    public enum MaterialFamily
    {
        /// <summary>
        /// There is no zero member, so a default-initialized MaterialFamily holds 0, which is not a
        /// named value.
        /// </summary>
        Steel = 1,
        Composite = 2,
        HDPE = 3,
        RCCMRx = 4,
        // Names 011 uses: carbon steel, composites (laminates, GRP), plastics and the special
        // (RCC-MRx) family; NONSPECIFIE is the unspecified family.
        NONSPECIFIE = 0, Carbon = Steel, CarbonSteel = Steel, GRP = Composite, PlasticFRP = Composite,
        LAMINE = Composite, Plastic = HDPE, PLASTIQUE = HDPE, SPECIALE = RCCMRx
    }

    /// <summary>Type of MaterialType <code>Enumeration</code></summary>
    public enum MaterialType
    {
        /// <summary>
        /// No member has value 0, so a default-initialized MaterialType holds an unnamed 0; value
        /// 100 stands apart from the 1 to 11 range.
        /// </summary>
        CarbonSteel = 1,
        LowAlloySteel = 2,
        MartensiticSteel = 3,
        AusteniticSteel = 4,
        NickelChromeSteel = 5,
        NickelCopperSteel = 6,
        Other = 9,
        Composite = 10,
        HDPE = 11,
        RCCMRx = 100,
        Titanium = 7,
        Cast = 8,
        // The codes compare against these: a type above them is not metallic, not steel or not
        // ferrous.
        Metallic = Other,
        Steel = Other,
        Ferrous = AusteniticSteel,
        Af_SA_336 = 101,
        Af_SA_182 = 102,
        Af_SA_479 = 103,
        Af_SA_105 = 104,
        Af_SA_266 = 105,
        Af_SA_516 = 106,
        Af_SA_532 = 107,
        Af_SA_572 = 108,
        Af_RCC_M = 109,
        Custom = 110,
        // Names 011 uses for the plastic, laminate and special kinds and the two pipeline kinds.
        PLASTIC = HDPE, TYPE_HDPE = HDPE, _11 = HDPE, LAMINAR = Composite, SPECIAL = RCCMRx, _100 = RCCMRx,
        PIPELINE = 111, BUNDLE = 112,
        // The kind 005's structure catalogue import gives its materials.
        Isotropic = 113,
        Bimetal = 114,
        THERMAL_EXPANSION = 115
    }

    /// <summary>Type of LinearRestraintType <code>Enumeration</code></summary>
    public enum LinearRestraintType
    {
        Translational = 0,
        Rotational = 1,
        Snubber = 2,
        Restraint = Translational,
        // A friction restraint, which 005's pipe link counts as one transverse direction.
        ALLOWABLE_FRICTION = 3
    }

    /// <summary>Type of WaterProperty <code>Enumeration</code></summary>
    public enum WaterProperty
    {
        /// <summary>
        /// Implicit values 0 to 9 follow declaration order, so inserting or reordering members
        /// changes the number of every later member.
        /// </summary>
        v,
        h,
        s,
        cp,
        cv,
        w,
        av,
        kt,
        mu,
        co
    }

    /// <summary>Type of UNIT <code>Enumeration</code></summary>
    public enum UNIT
    {
        // Common
        Length,
        /// <summary>
        /// Members are numbered implicitly from Length = 0; inserting a member anywhere shifts the
        /// value of all later units, including any numbers already stored.
        /// </summary>
        Diameter,
        Area,
        Inertia,
        Angle,
        Displacement,
        Rotation,

        Mass,
        LinearMass,
        Density,
        RotationInertia,

        Force,
        Moment,
        LinearForce,
        SurficialForce,

        Pressure,
        Stress,
        YoungModulus,

        // Stiffness
        TranslationStiffness,
        RotationStiffness,
        TranRotStiffness,

        // Thermal
        Temperature,
        TemperatureGradient,
        LinearThermalExpansion,
        ThermalExpansionCoefficient,

        Acceleration,
        Time,
        FlowRate,
        FilmCoefficient,

        ThermalConductivity,
        ThermalDiffusivity,

        // AVL
        SectionArea,
        SectionInertia,
        SectionModulus,
        SectionWarping,

        TranslationFlexibility,
        LinearFrictionForce,

        Duration,

        RDisplacement,
        RRotation,
        RAcceleration,
        RForce,
        RMoment,
        RStress,
        RMass,
        RStrain,

        Dimensionless
    };

    /// <summary>Type of SupportType <code>Enumeration</code></summary>
    public enum SupportType
    {
        /// <summary>
        /// Restraint is 1 and Snubber 2, unlike LinearRestraintType where Snubber is also 2 but
        /// Translational is 0; the two enums do not map one-to-one.
        /// </summary>
        RotationalRestraint = 0,
        Restraint = 1,
        Snubber = 2,
        VariableSupportSpringHanger = 3,
        ConstantSupportHanger = 4,
        // Names 011's support selection switches on.
        TranslationalRestraint = Restraint, Snubbers = Snubber, VariableSpring = VariableSupportSpringHanger,
        ConstantSpring = ConstantSupportHanger
    }

    #endregion enumerations
}
