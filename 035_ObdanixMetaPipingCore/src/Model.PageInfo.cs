/*
 * Builds a dictionary of a model's settings and contents, keyed by strings from
 * AnnotationInterpreter.HiddenString. Scalar settings come first. Many optional ones are added
 * only when they differ from a default, such as a non-empty string, a true flag, a non-zero number
 * or a non-default enum value. Each collection is then turned into a list by passing every item
 * through its matching Get…Properties method, so the result nests dictionaries and lists. It ends
 * with the modal-analysis settings, which depend on one another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    public partial class Model
    {
        /// <summary>
        /// NoInlining keeps the JIT from inlining this method into its callers, so it always runs
        /// as its own stack frame.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dictionary<string, object> GetPageInfo()
        {
            Dictionary<string, object> properties = null;

            if (AnnotationInterpreter.PrepareIssuer(1008))
            {
            }
            else
            {
                // Each key may appear only once. Dictionary.Add throws ArgumentException on a
                // duplicate key, so no two entries may share a HiddenString argument.
                properties = new Dictionary<string, object>();
                // These entries are added every time, whatever their values, so the built
                // dictionary always holds them.
                properties.Add(AnnotationInterpreter.HiddenString(3792), Version);
                properties.Add(AnnotationInterpreter.HiddenString(3796), JobNumber);
                properties.Add(AnnotationInterpreter.HiddenString(3800), ZVertical);
                // Only the UnitSystem of each unit set is stored, not the unit objects themselves.
                properties.Add(AnnotationInterpreter.HiddenString(3804), Units.UnitSystem);
                properties.Add(AnnotationInterpreter.HiddenString(3808), OutUnits.UnitSystem);
                // The test is against "" exactly, so a null Plant still counts as not equal and is
                // added. For example, Plant "" is skipped, Plant null adds a null value, and Plant
                // "X" adds "X". The same applies to Engineer and Title.
                if (Plant != "")
                {
                    properties.Add(AnnotationInterpreter.HiddenString(3812), Plant);
                }
                if (Engineer != "")
                {
                    properties.Add(AnnotationInterpreter.HiddenString(3816), Engineer);
                }
                if (Title != "")
                {
                    properties.Add(AnnotationInterpreter.HiddenString(3820), Title);
                }
                // These numeric defaults are written without a zero check, unlike
                // SteelToConcreteRatio and BendMeshAngle further down.
                properties.Add(AnnotationInterpreter.HiddenString(3824), DefaultRoomTemperature);
                properties.Add(AnnotationInterpreter.HiddenString(3828), DefaultOperatingDensity);
                properties.Add(AnnotationInterpreter.HiddenString(3832), DefaultTestDensity);
                properties.Add(AnnotationInterpreter.HiddenString(3836), ColdModulus);
                properties.Add(AnnotationInterpreter.HiddenString(3840), HotAllowable);
                properties.Add(AnnotationInterpreter.HiddenString(3844), PressureStiffening);
                properties.Add(AnnotationInterpreter.HiddenString(3848), PressureElongation);
                properties.Add(AnnotationInterpreter.HiddenString(3852), SimplePressureStress);
                properties.Add(AnnotationInterpreter.HiddenString(3856), MassModeling);
                properties.Add(AnnotationInterpreter.HiddenString(3860), BranchModeling);
                // Each boolean option from here on is added only when it is true, so a false
                // option leaves no key at all. Its value, when present, is always true.
                if (BranchForcesAtSurface)
                {
                    properties.Add(AnnotationInterpreter.HiddenString(3864), BranchForcesAtSurface);
                }
                if (ThermalCyclesPerElement)
                {
                    properties.Add(AnnotationInterpreter.HiddenString(3868), ThermalCyclesPerElement);
                }
                if (TrueTransientRange)
                {
                    properties.Add(AnnotationInterpreter.HiddenString(3872), TrueTransientRange);
                }
                if (AlternativeKe)
                {
                    properties.Add(AnnotationInterpreter.HiddenString(3876), AlternativeKe);
                }
                if (Average3Sm)
                {
                    properties.Add(AnnotationInterpreter.HiddenString(3880), Average3Sm);
                }
                // The enum is stored only when it differs from ResidualRunMoment.Vector, so a
                // missing key here stands for Vector.
                if (ResidualRunMoment != ResidualRunMoment.Vector)
                {
                    properties.Add(AnnotationInterpreter.HiddenString(3884), ResidualRunMoment);
                }
                if (OutputFatigueAtAllPoints)
                {
                    properties.Add(AnnotationInterpreter.HiddenString(3888), OutputFatigueAtAllPoints);
                }
                if (OutputEq12And13Always)
                {
                    properties.Add(AnnotationInterpreter.HiddenString(3892), OutputEq12And13Always);
                }
                if (ExtrapolateFatigueCurves)
                {
                    properties.Add(AnnotationInterpreter.HiddenString(3896), ExtrapolateFatigueCurves);
                }
                if (ExtrapolateCreepCurves)
                {
                    properties.Add(AnnotationInterpreter.HiddenString(3900), ExtrapolateCreepCurves);
                }
                if (RB3661_15)
                {
                    properties.Add(AnnotationInterpreter.HiddenString(3904), RB3661_15);
                }
                // As with ResidualRunMoment, the key is left out when the value is the default,
                // ReducerModulus.Small.
                if (ReducerModulus != ReducerModulus.Small)
                {
                    properties.Add(AnnotationInterpreter.HiddenString(3908), ReducerModulus);
                }
                if (RB3662_24)
                {
                    properties.Add(AnnotationInterpreter.HiddenString(3912), RB3662_24);
                }
                if (RB3662_Relaxation)
                {
                    properties.Add(AnnotationInterpreter.HiddenString(3916), RB3662_Relaxation);
                }
                // This is an exact comparison with zero. A ratio of exactly 0 is omitted, while
                // any other value, even a very small one, is written.
                if (SteelToConcreteRatio != 0)
                {
                    properties.Add(AnnotationInterpreter.HiddenString(3920), SteelToConcreteRatio);
                }
                if (ConsistentMasses)
                {
                    properties.Add(AnnotationInterpreter.HiddenString(3924), ConsistentMasses);
                }
            }
            // The bend mesh angle is added only when it is non-zero.
            if (BendMeshAngle != 0)
            {
                properties.Add(AnnotationInterpreter.HiddenString(3928), BendMeshAngle);
            }
            // The default design condition is stored as a nested dictionary that it builds itself,
            // given this model. The named conditions on the next line are each mapped through
            // GetOperatingConditionProperties, in list order.
            properties.Add(AnnotationInterpreter.HiddenString(3932), DefaultDesignCondition.GetProperties(this));
            // ToList runs the Select right away, so the stored value is a built list rather than a
            // deferred query.
            properties.Add(AnnotationInterpreter.HiddenString(3936), DesignConditions.Select(GetOperatingConditionProperties).ToList());
            // The calculation code block is written only when a code is set. Otherwise the key is
            // absent, not set to null.
            if (CalculationCode != null)
            {
                // Code, Edition and Target are always present in the nested dictionary whenever it
                // exists.
                Dictionary<string, object> codeProperties = new Dictionary<string, object> {
                    { AnnotationInterpreter.HiddenString(3940), CalculationCode.Code },
                    { AnnotationInterpreter.HiddenString(3944), CalculationCode.Edition },
                    { AnnotationInterpreter.HiddenString(3948), CalculationCode.Target }
                };
                // The as-cast gives null when CalculationCode is not a StructureCode, which skips
                // the anchor entries below.
                StructureCode structureCode = CalculationCode as StructureCode;
                // Anchor code and edition are added only for a StructureCode whose AnchorCode is
                // set. Both fields are added together or not at all.
                if (structureCode != null && structureCode.AnchorCode != null)
                {
                    codeProperties.Add(AnnotationInterpreter.HiddenString(3952), structureCode.AnchorCode.Code);
                    codeProperties.Add(AnnotationInterpreter.HiddenString(3956), structureCode.AnchorCode.Edition);
                }
                // The nested code dictionary goes into the result under its own key, so its keys
                // live in a separate space from the top-level ones.
                properties.Add(AnnotationInterpreter.HiddenString(3960), codeProperties);
            }
            properties.Add(AnnotationInterpreter.HiddenString(3964), PipingCodes.Select(ManagerQueueException.cs.GetPipingCodeProperties).ToList());
            // Each collection below is mapped item by item, in collection order. An empty
            // collection still adds its key with an empty list.
            properties.Add(AnnotationInterpreter.HiddenString(3968), Layers.Select(GetLayerProperties).ToList());
            properties.Add(AnnotationInterpreter.HiddenString(3972), Soils.Select(GetSoilProperties).ToList());
            properties.Add(AnnotationInterpreter.HiddenString(1748), Nodes.Select(GetNodeProperties).ToList());
            properties.Add(AnnotationInterpreter.HiddenString(3976), Sections.Select(GetSectionProperties).ToList());
            properties.Add(AnnotationInterpreter.HiddenString(3980), Materials.Select(GetMaterialProperties).ToList());
            properties.Add(AnnotationInterpreter.HiddenString(3984), Elements.Select(GetElementProperties).ToList());
            properties.Add(AnnotationInterpreter.HiddenString(3988), Restraints.Select(GetRestraintProperties).ToList());
            // Unlike most collections here, Joints is skipped entirely when empty, so no empty
            // list is written for it.
            if (Joints.Count > 0)
            {
                properties.Add(AnnotationInterpreter.HiddenString(3992), Joints.Select(GetJointProperties).ToList());
            }
            properties.Add(AnnotationInterpreter.HiddenString(3996), LumpedMasses.Select(GetLumpedMassProperties).ToList());
            properties.Add(AnnotationInterpreter.HiddenString(4000), Tees.Select(GetTeeProperties).ToList());
            properties.Add(AnnotationInterpreter.HiddenString(4004), DLCSs.Select(GetDLCSProperties).ToList());
            properties.Add(AnnotationInterpreter.HiddenString(4008), UserSIFs.Select(GetUserSIFProperties).ToList());
            // Specifications is stored as it is, without being mapped through a property method.
            properties.Add(AnnotationInterpreter.HiddenString(4012), Specifications);
            properties.Add(AnnotationInterpreter.HiddenString(4016), Links.Select(GetLinkProperties).ToList());
            properties.Add(AnnotationInterpreter.HiddenString(4020), StaticCases.Select(GetStaticCaseProperties).ToList());
            properties.Add(AnnotationInterpreter.HiddenString(4024), THFEvents.Select(GetTHFEventProperties).ToList());
            properties.Add(AnnotationInterpreter.HiddenString(4028), THFCases.Select(GetTHFCaseProperties).ToList());
            properties.Add(AnnotationInterpreter.HiddenString(4032), RSpectra.Select(GetRSpectrumProperties).ToList());
            properties.Add(AnnotationInterpreter.HiddenString(4036), RPrimCases.Select(GetRPrimCaseProperties).ToList());
            properties.Add(AnnotationInterpreter.HiddenString(4040), RSecCases.Select(GetRSecCaseProperties).ToList());
            properties.Add(AnnotationInterpreter.HiddenString(4044), CombiCases.Select(GetCombiCaseProperties).ToList());
            properties.Add(AnnotationInterpreter.HiddenString(4048), StressCases.Select(GetStressCaseProperties).ToList());
            properties.Add(AnnotationInterpreter.HiddenString(4052), ThermalCases.Select(GetThermalCaseProperties).ToList());
            properties.Add(AnnotationInterpreter.HiddenString(4056), LoadSets.Select(GetLoadSetProperties).ToList());
            properties.Add(AnnotationInterpreter.HiddenString(4060), ExternalCases.Select(GetExternalCaseProperties).ToList());

            // The modal flag is written only when true.
            if (ModalAnalysis)
            {
                properties.Add(AnnotationInterpreter.HiddenString(4064), ModalAnalysis);
            }
            // The cut-off frequency is written whenever modal analysis is on, even when it is
            // zero. For example, ModalAnalysis false with CutOffFrequency 0 writes nothing, while
            // ModalAnalysis true with CutOffFrequency 0 writes 0.
            if (ModalAnalysis || CutOffFrequency != 0)
            {
                properties.Add(AnnotationInterpreter.HiddenString(1800), CutOffFrequency);
            }
            // This follows the same rule as the cut-off frequency. MassGenerationFrequency is
            // forced out when modal analysis is on, and otherwise written only when non-zero.
            if (ModalAnalysis || MassGenerationFrequency != 0)
            {
                properties.Add(AnnotationInterpreter.HiddenString(4068), MassGenerationFrequency);
            }
            // NbMaxModes does not depend on ModalAnalysis and is written only when non-zero.
            if (NbMaxModes != 0)
            {
                properties.Add(AnnotationInterpreter.HiddenString(1804), NbMaxModes);
            }
            // Only the reference case's Number is stored, not its full properties. It points to a
            // case that is listed elsewhere in the dictionary.
            if (ModalRefCase != null)
            {
                properties.Add(AnnotationInterpreter.HiddenString(4072), ModalRefCase.Number);
            }
            // Modal sets are written only when at least one exists, in the same way as Joints.
            if (ModalSets.Count > 0)
            {
                properties.Add(AnnotationInterpreter.HiddenString(4076), ModalSets.Select(GetModalSetProperties).ToList());
            }
            // The caller receives the dictionary this method built.
            return properties;
        }
    }
}
