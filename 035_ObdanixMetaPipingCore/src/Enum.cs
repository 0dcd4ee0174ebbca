using System;
using System.Linq;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Selects which family of design code applies: piping, structural steel, or anchors.
    /// </summary>
    public enum CodeTarget
    {
        Piping,
        Structure,
        Anchor
    };

    /// <summary>
    /// Coordinate system
    /// </summary>
    public enum CoordinateSystem
    {
        /// <summary>
        /// Common frame
        /// </summary>
        Global,
        /// <summary>
        /// Connected element frame
        /// </summary>
        LocalToConnectedElement,
        /// <summary>
        /// Preceding element frame
        /// </summary>
        LocalToPrecedingElement,
        /// <summary>
        /// Following element frame
        /// </summary>
        LocalToFollowingElement,
        /// <summary>
        /// Element frame
        /// </summary>
        Local,
        Private,
        None = Global
    };
    
    public enum FastenerType
    {
        Mechanical,
        Bonded,
        CastIn,
        // Names 011 uses: a bolt is the mechanical fastener; studs and screws get numbers of their own.
        Bolt = Mechanical, Stud = 3, Screw = 4
    }
     public enum CurveType
    {
        X,
        Y,
        Z,
        XY,
        XZ,
        YZ,
        XYZ
    }
    public enum CopyMode
    {
        Translation,
        Rotation,
        Mirror
    }

    /// <summary>
    /// None means there is no distributed load. The other members are load kinds named after their
    /// source.
    /// </summary>
    public enum DistributedLoadType
    {
        None,
        WIND,
        SNOW,
        FDIS,
        Arm,
        Force
    }

    /// <summary>
    /// Mode combination method
    /// </summary>
    public enum CombinationMethod
    {
        /// <summary>
        /// Absolute combination of peaks (SUM|Ai|) = (|A1|+|A2|+...).
        /// </summary>
        Algebraic,
        /// <summary>
        /// Square of absolute value combination of peaks (SUM|Ai|²)
        /// </summary>
        Absolute,
        /// <summary>
        /// Square root of sum of squared peaks (Sq( SUM(Ai²) )) = Sqrt(A1²+A2²+...).
        /// </summary>
        SRSS,
        /// <summary>
        /// Square root of sum of squared peaks (Sq( SUM(Ai²) )) = Sqrt(A1²+A2²+...).
        /// Use absolute peaks for other type of mode combinations (ComCQC).
        /// </summary>
        Seismic,
        /// <summary>
        /// Maximum of absolute peaks
        /// </summary>
        MaxAbsolute,
        /// <summary>
        /// Maximum of resultant combined from vector component modes (SQRT(A²+B²+C²))
        /// </summary>
        MaxResultant,
        /// <summary>
        /// Maximum algebraic peaks
        /// </summary>
        MaxAlgebraic,
        /// <summary>
        /// Minimum algebraic peaks
        /// </summary>
        MinAlgebraic,
        /// <summary>
        /// Algebraic range of peaks (MAX(Ai) - MIN(Ai))
        /// </summary>
        Range,
        /// <summary>
        /// Range of result components : MAX( (MR1+MX2)², |(MR1-MX2)² + (MT1+MT2)²| ) → pb poussage ne chargement différent
        /// </summary>
        MomentRange,
        /// <summary>
        /// Range of result components : MAX( (S1+S2)², |(S1-S2)² + 4(SL1+SL2)²| )
        /// </summary>
        StressRange,
        Envelope,
        SignedSrss,
        LogicStatement
    }

    /// <summary>
    /// Peaks combination order
    /// </summary>
    public enum CombinationOrder
    {
        /// <summary>
        /// Combines modes within the level, then takes spatial components squared root
        /// </summary>
        LevelModalSpatial,
        /// <summary>
        /// Combines modes within the level, then combine the modes
        /// </summary>
        LevelSpatialModal,
        /// <summary>
        /// Square root of the sum of squared peaks then combine each level of the common component
        /// </summary>
        ModalLevelSpatial
    };

    /// <summary>
    /// All is -1 so that it sits outside the range of real component kinds, which start at 0.
    /// </summary>
    public enum ComponentType
    {
        All = -1,
        Valve,
        Flange,
        Bellow,
        Socket,
        // Names 011 uses.
        VALVE = Valve, FLANGE = Flange, BELLOW = Bellow, SOCKET = Socket, None = All
    }

    /// <summary>
    /// Starts at 1, so a default value of 0 matches no member.
    /// </summary>
    public enum BellowType
    {
        Axial = 1,
        LateralSingle,
        LateralAll,
        AngularSingle,
        AngularAll,
        Simple
    }

    /// <summary>
    /// Ordered from weakest to strongest grade, so ordinal comparison follows grade order.
    /// </summary>
    public enum ConcreteClass
    {
        C20,
        C25,
        C30,
        C35,
        C40,
        C45,
        C50,
        C55,
        C60,
        // C16/20, the first class of 005's fastener catalogue; last, so stored numbers keep.
        C16
    }


    public enum BeamJointType
    {
        Joint,
        BoltedJoint,
        WeldedJoint
    }
    public enum BeamExtremity
    {
        None,
        Front,
        Back,
        Miter,
        Plate,
        // End shapes and end states the beam page (021) offers.
        Straight,
        Notched,
        Extended,
        GROUND,
        LMiter,
        TJoint,
        RemoveDoubleEnd,
        RemoveSingleEnd,
        FreeEnd
    }
    public enum BeamSectionType
    {
        NonStandard,
        I,
        Channel,
        Rect,
        Tee,
        EqualAngle,
        UnequalAngle,
        Round,
        Plate,
        // Names 011 uses for the same shapes; the shapes no member held get numbers of their own.
        ISection = I, IBeam = I, CSection = Channel, C = Channel, LSection = EqualAngle, L = EqualAngle,
        BoxSection = Rect, TubularSection = Round, Tube = Round, T_SectionOnFlange = Tee, RectangleSection = Plate,
        UserDefinedSection = NonStandard, None = NonStandard, T_SectionOnWeb = 9, Bar = 10, H = 11, RBeam = 12,
        // The section families of 005's catalogue import (AccessConnector), each listed apart.
        PipeSerieRect = 13, UniformI = 14, RoundRods = 15, PipeSerieAuto = 16, PipeSerieStd = 17, EuropeDPN = 18,
        PipeSerieXTraAuto = 19, PipeSerieXTra = 20, PipeSerieCar = 21
    }

    public enum BeamSectionFabrication
    {
        HotRolled,
        ColdRolled,
        Welded,
        // Names 011 switches on.
        Standard = HotRolled, Imported = ColdRolled, Fabricated = Welded,
        // A catalogue section (005) whose rolling is not given.
        UnSpecified = 3
    }
    /// <summary>
    /// Upper-case names, so ToString and Enum.Parse work with these exact spellings.
    /// </summary>
    public enum FlangeType
    {
        WELDINGNECK, SLIPON, LAPJOINT, THREADED, SOCKETWELDING, BLIND,
        Z, N, WN = WELDINGNECK, SO = SLIPON, LJ = LAPJOINT, BL = BLIND
    }
}
