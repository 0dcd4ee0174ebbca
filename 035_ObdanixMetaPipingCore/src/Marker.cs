using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// The keys of a model file (.pmf) that Model.LoadFromFile reads: each is the key that
    /// Model.SaveToFile (GetPageInfo) or the object that writes the entry uses, so a file reads back
    /// what was written. The page keys are the model's hidden strings; the object keys are those
    /// of Element, Material, Restraint, Link, Tee, LoadCase and Section. PageResidualMomentNotCombined
    /// is only read (files of older versions); nothing here writes it.
    /// </summary>
    public static class Marker
    {
        public static readonly string PageNodeArray = AnnotationInterpreter.ExcludeIssuer(1748);
        public static readonly string PageCutOffFrequency = AnnotationInterpreter.ExcludeIssuer(1800);
        public static readonly string PageMaximumNumberOfModes = AnnotationInterpreter.ExcludeIssuer(1804);
        public static readonly string CaseRefCaseKey = AnnotationInterpreter.ExcludeIssuer(1808);
        public static readonly string PageVersionKey = AnnotationInterpreter.ExcludeIssuer(3792);
        public static readonly string PageJobNumberKey = AnnotationInterpreter.ExcludeIssuer(3796);
        public static readonly string PageZVerticalKey = AnnotationInterpreter.ExcludeIssuer(3800);
        public static readonly string PageInUnitsKey = AnnotationInterpreter.ExcludeIssuer(3804);
        public static readonly string PageOutUnitsKey = AnnotationInterpreter.ExcludeIssuer(3808);
        public static readonly string PagePlantKey = AnnotationInterpreter.ExcludeIssuer(3812);
        public static readonly string PageEngineerKey = AnnotationInterpreter.ExcludeIssuer(3816);
        public static readonly string PageTitleKey = AnnotationInterpreter.ExcludeIssuer(3820);
        public static readonly string PageDefRoomTempKey = AnnotationInterpreter.ExcludeIssuer(3824);
        public static readonly string PageDefOpDensityKey = AnnotationInterpreter.ExcludeIssuer(3828);
        public static readonly string PageDefTsDensityKey = AnnotationInterpreter.ExcludeIssuer(3832);
        public static readonly string PageColdModulusKey = AnnotationInterpreter.ExcludeIssuer(3836);
        public static readonly string PageHotAllowableKey = AnnotationInterpreter.ExcludeIssuer(3840);
        public static readonly string PagePressureStiffeningKey = AnnotationInterpreter.ExcludeIssuer(3844);
        public static readonly string PagePressureElongKey = AnnotationInterpreter.ExcludeIssuer(3848);
        public static readonly string PageSimplePressureStressKey = AnnotationInterpreter.ExcludeIssuer(3852);
        public static readonly string PageMassModelingKey = AnnotationInterpreter.ExcludeIssuer(3856);
        public static readonly string PageBranchModelingKey = AnnotationInterpreter.ExcludeIssuer(3860);
        public static readonly string PageBranchForcesAtSurface = AnnotationInterpreter.ExcludeIssuer(3864);
        public static readonly string PageThermalCyclesPerElement = AnnotationInterpreter.ExcludeIssuer(3868);
        public static readonly string PageTrueTransientRange = AnnotationInterpreter.ExcludeIssuer(3872);
        public static readonly string PageAlternativeKe = AnnotationInterpreter.ExcludeIssuer(3876);
        public static readonly string PageAverage3Sm = AnnotationInterpreter.ExcludeIssuer(3880);
        public static readonly string PageResidualRunMoment = AnnotationInterpreter.ExcludeIssuer(3884);
        public static readonly string PageOutputAllPoints = AnnotationInterpreter.ExcludeIssuer(3888);
        public static readonly string PageOutputEq12And13Always = AnnotationInterpreter.ExcludeIssuer(3892);
        public static readonly string PageExtrapolateFatigueCurves = AnnotationInterpreter.ExcludeIssuer(3896);
        public static readonly string PageExtrapolateCreepCurves = AnnotationInterpreter.ExcludeIssuer(3900);
        public static readonly string PageRB3661_15 = AnnotationInterpreter.ExcludeIssuer(3904);
        public static readonly string PageReducerModulus = AnnotationInterpreter.ExcludeIssuer(3908);
        public static readonly string PageRB3662_24 = AnnotationInterpreter.ExcludeIssuer(3912);
        public static readonly string PageRB3662_RelaxationOnPressureChange = AnnotationInterpreter.ExcludeIssuer(3916);
        public static readonly string PageSteelToConcreteRatio = AnnotationInterpreter.ExcludeIssuer(3920);
        public static readonly string PageConsistentMasses = AnnotationInterpreter.ExcludeIssuer(3924);
        public static readonly string PageBendMeshAngle = AnnotationInterpreter.ExcludeIssuer(3928);
        public static readonly string PageDefDesignCondKey = AnnotationInterpreter.ExcludeIssuer(3932);
        public static readonly string PageDesignCondArray = AnnotationInterpreter.ExcludeIssuer(3936);
        public static readonly string PageCalccodeNameKey = AnnotationInterpreter.ExcludeIssuer(3940);
        public static readonly string PageCalccodeEditionKey = AnnotationInterpreter.ExcludeIssuer(3944);
        public static readonly string EquipmentCodeKey = AnnotationInterpreter.ExcludeIssuer(3948);
        public static readonly string PageAnchorCodeKey = AnnotationInterpreter.ExcludeIssuer(3952);
        public static readonly string PageAnchorCalculationCodeEditionKey = AnnotationInterpreter.ExcludeIssuer(3956);
        public static readonly string PageCalccodeKey = AnnotationInterpreter.ExcludeIssuer(3960);
        public static readonly string PageCalccodeListKey = AnnotationInterpreter.ExcludeIssuer(3964);
        public static readonly string PageLayerArray = AnnotationInterpreter.ExcludeIssuer(3968);
        public static readonly string PageSoilArray = AnnotationInterpreter.ExcludeIssuer(3972);
        public static readonly string PageSectionArray = AnnotationInterpreter.ExcludeIssuer(3976);
        public static readonly string PageMaterialArray = AnnotationInterpreter.ExcludeIssuer(3980);
        public static readonly string PageElementArray = AnnotationInterpreter.ExcludeIssuer(3984);
        public static readonly string PageRestraintArray = AnnotationInterpreter.ExcludeIssuer(3988);
        public static readonly string PageJointArray = AnnotationInterpreter.ExcludeIssuer(3992);
        public static readonly string PageMassArray = AnnotationInterpreter.ExcludeIssuer(3996);
        public static readonly string PageTeeArray = AnnotationInterpreter.ExcludeIssuer(4000);
        public static readonly string PageDlcsArray = AnnotationInterpreter.ExcludeIssuer(4004);
        public static readonly string PageUserSifArray = AnnotationInterpreter.ExcludeIssuer(4008);
        public static readonly string PageSpecArray = AnnotationInterpreter.ExcludeIssuer(4012);
        public static readonly string PageLinkArray = AnnotationInterpreter.ExcludeIssuer(4016);
        public static readonly string PageStaticCaseArray = AnnotationInterpreter.ExcludeIssuer(4020);
        public static readonly string PageThfEventArray = AnnotationInterpreter.ExcludeIssuer(4024);
        public static readonly string PageThfCaseArray = AnnotationInterpreter.ExcludeIssuer(4028);
        public static readonly string PageRSpectrumArray = AnnotationInterpreter.ExcludeIssuer(4032);
        public static readonly string PageRPrimCaseArray = AnnotationInterpreter.ExcludeIssuer(4036);
        public static readonly string PageRSecCaseArray = AnnotationInterpreter.ExcludeIssuer(4040);
        public static readonly string PageCombiCaseArray = AnnotationInterpreter.ExcludeIssuer(4044);
        public static readonly string PageStressCaseArray = AnnotationInterpreter.ExcludeIssuer(4048);
        public static readonly string PageThermalCaseArray = AnnotationInterpreter.ExcludeIssuer(4052);
        public static readonly string PageLoadSetArray = AnnotationInterpreter.ExcludeIssuer(4056);
        public static readonly string PageExternalCase = AnnotationInterpreter.ExcludeIssuer(4060);
        public static readonly string PageModalAnalysis = AnnotationInterpreter.ExcludeIssuer(4064);
        public static readonly string PageMassGenerationFrequency = AnnotationInterpreter.ExcludeIssuer(4068);
        public static readonly string PageModalReferenceCase = AnnotationInterpreter.ExcludeIssuer(4072);
        public static readonly string PageModalSetArray = AnnotationInterpreter.ExcludeIssuer(4076);
        public static readonly string ElementInode1 = "NodeIndex";
        public static readonly string ElementTypeKey = "Type";
        public static readonly string LinkTypeKey = "Type";
        public static readonly string MaterialTypeKey = "CLASS";
        public static readonly string PageResidualMomentNotCombined = nameof(PageResidualMomentNotCombined);
        public static readonly string RestraintTypeKey = "Restraint_Description";
        public static readonly string SectionTypeKey = EncyclopediaIndex.Type;
    }
}
