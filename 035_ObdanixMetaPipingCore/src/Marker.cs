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
        public static readonly string PageNodeArray = AnnotationInterpreter.HiddenString(1748);
        public static readonly string PageCutOffFrequency = AnnotationInterpreter.HiddenString(1800);
        public static readonly string PageMaximumNumberOfModes = AnnotationInterpreter.HiddenString(1804);
        public static readonly string CaseRefCaseKey = AnnotationInterpreter.HiddenString(1808);
        public static readonly string PageVersionKey = AnnotationInterpreter.HiddenString(3792);
        public static readonly string PageJobNumberKey = AnnotationInterpreter.HiddenString(3796);
        public static readonly string PageZVerticalKey = AnnotationInterpreter.HiddenString(3800);
        public static readonly string PageInUnitsKey = AnnotationInterpreter.HiddenString(3804);
        public static readonly string PageOutUnitsKey = AnnotationInterpreter.HiddenString(3808);
        public static readonly string PagePlantKey = AnnotationInterpreter.HiddenString(3812);
        public static readonly string PageEngineerKey = AnnotationInterpreter.HiddenString(3816);
        public static readonly string PageTitleKey = AnnotationInterpreter.HiddenString(3820);
        public static readonly string PageDefRoomTempKey = AnnotationInterpreter.HiddenString(3824);
        public static readonly string PageDefOpDensityKey = AnnotationInterpreter.HiddenString(3828);
        public static readonly string PageDefTsDensityKey = AnnotationInterpreter.HiddenString(3832);
        public static readonly string PageColdModulusKey = AnnotationInterpreter.HiddenString(3836);
        public static readonly string PageHotAllowableKey = AnnotationInterpreter.HiddenString(3840);
        public static readonly string PagePressureStiffeningKey = AnnotationInterpreter.HiddenString(3844);
        public static readonly string PagePressureElongKey = AnnotationInterpreter.HiddenString(3848);
        public static readonly string PageSimplePressureStressKey = AnnotationInterpreter.HiddenString(3852);
        public static readonly string PageMassModelingKey = AnnotationInterpreter.HiddenString(3856);
        public static readonly string PageBranchModelingKey = AnnotationInterpreter.HiddenString(3860);
        public static readonly string PageBranchForcesAtSurface = AnnotationInterpreter.HiddenString(3864);
        public static readonly string PageThermalCyclesPerElement = AnnotationInterpreter.HiddenString(3868);
        public static readonly string PageTrueTransientRange = AnnotationInterpreter.HiddenString(3872);
        public static readonly string PageAlternativeKe = AnnotationInterpreter.HiddenString(3876);
        public static readonly string PageAverage3Sm = AnnotationInterpreter.HiddenString(3880);
        public static readonly string PageResidualRunMoment = AnnotationInterpreter.HiddenString(3884);
        public static readonly string PageOutputAllPoints = AnnotationInterpreter.HiddenString(3888);
        public static readonly string PageOutputEq12And13Always = AnnotationInterpreter.HiddenString(3892);
        public static readonly string PageExtrapolateFatigueCurves = AnnotationInterpreter.HiddenString(3896);
        public static readonly string PageExtrapolateCreepCurves = AnnotationInterpreter.HiddenString(3900);
        public static readonly string PageRB3661_15 = AnnotationInterpreter.HiddenString(3904);
        public static readonly string PageReducerModulus = AnnotationInterpreter.HiddenString(3908);
        public static readonly string PageRB3662_24 = AnnotationInterpreter.HiddenString(3912);
        public static readonly string PageRB3662_RelaxationOnPressureChange = AnnotationInterpreter.HiddenString(3916);
        public static readonly string PageSteelToConcreteRatio = AnnotationInterpreter.HiddenString(3920);
        public static readonly string PageConsistentMasses = AnnotationInterpreter.HiddenString(3924);
        public static readonly string PageBendMeshAngle = AnnotationInterpreter.HiddenString(3928);
        public static readonly string PageDefDesignCondKey = AnnotationInterpreter.HiddenString(3932);
        public static readonly string PageDesignCondArray = AnnotationInterpreter.HiddenString(3936);
        public static readonly string PageCalccodeNameKey = AnnotationInterpreter.HiddenString(3940);
        public static readonly string PageCalccodeEditionKey = AnnotationInterpreter.HiddenString(3944);
        public static readonly string EquipmentCodeKey = AnnotationInterpreter.HiddenString(3948);
        public static readonly string PageAnchorCodeKey = AnnotationInterpreter.HiddenString(3952);
        public static readonly string PageAnchorCalculationCodeEditionKey = AnnotationInterpreter.HiddenString(3956);
        public static readonly string PageCalccodeKey = AnnotationInterpreter.HiddenString(3960);
        public static readonly string PageCalccodeListKey = AnnotationInterpreter.HiddenString(3964);
        public static readonly string PageLayerArray = AnnotationInterpreter.HiddenString(3968);
        public static readonly string PageSoilArray = AnnotationInterpreter.HiddenString(3972);
        public static readonly string PageSectionArray = AnnotationInterpreter.HiddenString(3976);
        public static readonly string PageMaterialArray = AnnotationInterpreter.HiddenString(3980);
        public static readonly string PageElementArray = AnnotationInterpreter.HiddenString(3984);
        public static readonly string PageRestraintArray = AnnotationInterpreter.HiddenString(3988);
        public static readonly string PageJointArray = AnnotationInterpreter.HiddenString(3992);
        public static readonly string PageMassArray = AnnotationInterpreter.HiddenString(3996);
        public static readonly string PageTeeArray = AnnotationInterpreter.HiddenString(4000);
        public static readonly string PageDlcsArray = AnnotationInterpreter.HiddenString(4004);
        public static readonly string PageUserSifArray = AnnotationInterpreter.HiddenString(4008);
        public static readonly string PageSpecArray = AnnotationInterpreter.HiddenString(4012);
        public static readonly string PageLinkArray = AnnotationInterpreter.HiddenString(4016);
        public static readonly string PageStaticCaseArray = AnnotationInterpreter.HiddenString(4020);
        public static readonly string PageThfEventArray = AnnotationInterpreter.HiddenString(4024);
        public static readonly string PageThfCaseArray = AnnotationInterpreter.HiddenString(4028);
        public static readonly string PageRSpectrumArray = AnnotationInterpreter.HiddenString(4032);
        public static readonly string PageRPrimCaseArray = AnnotationInterpreter.HiddenString(4036);
        public static readonly string PageRSecCaseArray = AnnotationInterpreter.HiddenString(4040);
        public static readonly string PageCombiCaseArray = AnnotationInterpreter.HiddenString(4044);
        public static readonly string PageStressCaseArray = AnnotationInterpreter.HiddenString(4048);
        public static readonly string PageThermalCaseArray = AnnotationInterpreter.HiddenString(4052);
        public static readonly string PageLoadSetArray = AnnotationInterpreter.HiddenString(4056);
        public static readonly string PageExternalCase = AnnotationInterpreter.HiddenString(4060);
        public static readonly string PageModalAnalysis = AnnotationInterpreter.HiddenString(4064);
        public static readonly string PageMassGenerationFrequency = AnnotationInterpreter.HiddenString(4068);
        public static readonly string PageModalReferenceCase = AnnotationInterpreter.HiddenString(4072);
        public static readonly string PageModalSetArray = AnnotationInterpreter.HiddenString(4076);
        public static readonly string ElementInode1 = "NodeIndex";
        public static readonly string ElementTypeKey = "Type";
        public static readonly string LinkTypeKey = "Type";
        public static readonly string MaterialTypeKey = "CLASS";
        public static readonly string PageResidualMomentNotCombined = nameof(PageResidualMomentNotCombined);
        public static readonly string RestraintTypeKey = "Restraint_Description";
        public static readonly string SectionTypeKey = EncyclopediaIndex.Type;
    }
}
