/*
 * Converts support stiffness values between user-entered text and metric (MKS) numbers, where
 * blank text stands for the default stiffness of the support kind, and also provides property and
 * matching helpers for the model. ConvertTr/RoStiffnessToMKS and their FromMKS counterparts form a
 * round trip: a value equal to the kind's default is shown as blank, and blank is read back as
 * that default. The defaults come from private lookups keyed by strings from
 * AnnotationInterpreter.HiddenString. The nested matcher classes hold a value in a public field
 * and expose predicates that compare model objects against it, so that field must be set before a
 * predicate is used.
 */
using Obdanix.Controls;
using Obdanix.SDK;
using Obdanix.Wrappers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Obdanix.MetaPiping.Core
{
    #region PIPE STRESS MODEL

    public partial class Model
    {
        /// <summary>
        /// Converts a translational stiffness typed by the user into metric; an empty value stands
        /// for the default of the support kind obj, taken from GetDefaultTrStiffness.
        /// </summary>
        public double ConvertTrStiffnessToMKS(string obj, string value)
        {
            // Only the exact empty string selects the default; whitespace-only text is passed to
            // the unit parser like any other value.
            if (value == "")
            {
                return GetDefaultTrStiffness(obj);
            }
            else
            {
                return Units.ConvertToMKS(UNIT.TranslationStiffness, value);
            }
        }

        /// <summary>
        /// Inverse of ConvertTrStiffnessToMKS: a value within an absolute 1E-9 (in MKS units) of
        /// the kind's default comes back as an empty string. For an unknown kind the default is
        /// 0.0, so a stiffness of 0.0 shows as blank and ConvertTrStiffnessToMKS turns that blank
        /// back into 0.0.
        /// </summary>
        public string ConvertTrStiffnessFromMKS(string obj, double value)
        {
            if (System.Math.Abs(value - GetDefaultTrStiffness(obj)) <= 1E-9)
            {
                return "";
            }
            else
            {
                // Values that differ from the default are formatted in the current display unit
                // for translational stiffness.
                return Units.ConvertFromMKSToString(UNIT.TranslationStiffness, value, 20, false);
            }
        }

        /// <summary>
        /// Rotational counterpart of ConvertTrStiffnessToMKS; an empty value yields the default
        /// from GetDefaultRoStiffness.
        /// </summary>
        public double ConvertRoStiffnessToMKS(string obj, string value)
        {
            if (value == "")
            {
                return GetDefaultRoStiffness(obj);
            }
            else
            {
                return Units.ConvertToMKS(UNIT.RotationStiffness, value);
            }
        }

        /// <summary>
        /// Rotational counterpart of ConvertTrStiffnessFromMKS, using the same 1E-9 tolerance
        /// against GetDefaultRoStiffness, so a rotational default also shows as blank.
        /// </summary>
        public string ConvertRoStiffnessFromMKS(string obj, double value)
        {
            if (System.Math.Abs(value - GetDefaultRoStiffness(obj)) <= 1E-9)
            {
                return "";
            }
            else
            {
                return Units.ConvertFromMKSToString(UNIT.RotationStiffness, value, 20, false);
            }
        }

        #region Private_Routines

        /// <summary>
        /// Compares obj with each key string in turn using ordinal, case-sensitive string equality,
        /// and the first match wins. Keys 4104 and 4116 both give RSTN_STIFF, and any unmatched
        /// kind gives 0.0.
        /// </summary>
        double GetDefaultTrStiffness(string obj)
        {
            if (obj == AnnotationInterpreter.HiddenString(4100))
            {
                return ANCH_TSTIFF;
            }
            else if (obj == AnnotationInterpreter.HiddenString(4104))
            {
                return RSTN_STIFF;
            }
            else if (obj == AnnotationInterpreter.HiddenString(4108))
            {
                return SNUB_STIFF;
            }
            else if (obj == AnnotationInterpreter.HiddenString(4112))
            {
                return VSUP_STIFF;
            }
            else if (obj == AnnotationInterpreter.HiddenString(4116))
            {
                return RSTN_STIFF;
            }
            else if (obj == AnnotationInterpreter.HiddenString(4120))
            {
                return SPRS_TSTIFF;
            }
            else
            {
                // The 0.0 fallback means that, for an unlisted kind, a blank entry converts to
                // zero stiffness.
                return 0.0;
            }
        }

        /// <summary>
        /// Default rotational stiffness for a support kind. The key set differs from GetDefaultTrStiffness: 4104,
        /// 4108 and 4112 have no rotational default here, and 4124 appears only here.
        /// </summary>
        double GetDefaultRoStiffness(string obj)
        {
            // Keys 4124 and 4116 both resolve to ROTR_STIFF, and any kind not listed falls through
            // to 0.0, in the same way as the translational lookup.
            if (obj == AnnotationInterpreter.HiddenString(4100))
            {
                return ANCH_RSTIFF;
            }
            else if (obj == AnnotationInterpreter.HiddenString(4124))
            {
                return ROTR_STIFF;
            }
            else if (obj == AnnotationInterpreter.HiddenString(4116))
            {
                return ROTR_STIFF;
            }
            else if (obj == AnnotationInterpreter.HiddenString(4120))
            {
                return SPRS_RSTIFF;
            }
            else
            {
                return 0.0;
            }
        }

        #endregion

        #region Connection

        /// <summary>
        /// Each helper in this region forwards to the object's own GetProperties, passing this
        /// model, and returns that object's name-to-value property dictionary unchanged.
        /// </summary>
        Dictionary<string, object> GetOperatingConditionProperties(OperatingCondition condition)
        {
            return condition.GetProperties(this);
        }

        Dictionary<string, object> GetLayerProperties(Layer layer)
        {
            return layer.GetProperties(this);
        }

        Dictionary<string, object> GetSoilProperties(Soil soil)
        {
            return soil.GetProperties(this);
        }

        Dictionary<string, object> GetNodeProperties(Node node)
        {
            return node.GetProperties(this);
        }

        Dictionary<string, object> GetSectionProperties(Section section)
        {
            return section.GetProperties(this);
        }

        Dictionary<string, object> GetMaterialProperties(Material material)
        {
            return material.GetProperties(this);
        }

        Dictionary<string, object> GetElementProperties(Element element)
        {
            return element.GetProperties(this);
        }

        Dictionary<string, object> GetRestraintProperties(Restraint restraint)
        {
            return restraint.GetProperties(this);
        }

        Dictionary<string, object> GetJointProperties(Joint joint)
        {
            return joint.GetProperties(this);
        }

        Dictionary<string, object> GetLumpedMassProperties(LumpedMass mass)
        {
            return mass.GetProperties(this);
        }

        /// <summary>
        /// Takes a node-to-tee pair but uses only the Tee value; the node key plays no part in the
        /// result.
        /// </summary>
        Dictionary<string, object> GetTeeProperties(KeyValuePair<Node, Tee> tee)
        {
            return tee.Value.GetProperties(this);
        }

        Dictionary<string, object> GetDLCSProperties(DLCS dlcs)
        {
            return dlcs.GetProperties(this);
        }

        Dictionary<string, object> GetUserSIFProperties(UserSIF sif)
        {
            return sif.GetProperties(this);
        }

        Dictionary<string, object> GetLinkProperties(Link link)
        {
            return link.GetProperties(this);
        }

        Dictionary<string, object> GetStaticCaseProperties(StaticCase staticCase)
        {
            return staticCase.GetProperties(this);
        }

        Dictionary<string, object> GetTHFEventProperties(THFEvent thfEvent)
        {
            return thfEvent.GetProperties(this);
        }

        Dictionary<string, object> GetTHFCaseProperties(THFCase thfCase)
        {
            return thfCase.GetProperties(this);
        }

        Dictionary<string, object> GetRSpectrumProperties(RSpectrum spectrum)
        {
            return spectrum.GetProperties(this);
        }

        Dictionary<string, object> GetRPrimCaseProperties(RPrimCase primCase)
        {
            return primCase.GetProperties(this);
        }

        Dictionary<string, object> GetRSecCaseProperties(RSecCase secCase)
        {
            return secCase.GetProperties(this);
        }

        Dictionary<string, object> GetCombiCaseProperties(CombiCase combiCase)
        {
            return combiCase.GetProperties(this);
        }

        Dictionary<string, object> GetStressCaseProperties(StressCase stressCase)
        {
            return stressCase.GetProperties(this);
        }

        Dictionary<string, object> GetThermalCaseProperties(ThermalCase thermalCase)
        {
            return thermalCase.GetProperties(this);
        }

        Dictionary<string, object> GetLoadSetProperties(LoadSet loadSet)
        {
            return loadSet.GetProperties(this);
        }

        Dictionary<string, object> GetExternalCaseProperties(ExternalCase externalCase)
        {
            return externalCase.GetProperties(this);
        }

        Dictionary<string, object> GetModalSetProperties(ModalSet modalSet)
        {
            return modalSet.GetProperties(this);
        }

        #endregion

        /// <summary>
        /// Returns the constant true regardless of any model state.
        /// </summary>
        internal static bool ValidateRegistry()
        {
            return true;
        }

        /// <summary>
        /// Returns the constant false regardless of any model state.
        /// </summary>
        internal static bool IncludeRegistry()
        {
            return false;
        }

        /// <summary>
        /// Despite its name this class does not derive from Exception; it is a serializable holder
        /// of predicate methods. The static cs instance gives a shared receiver for them, and the
        /// delegate fields have no initializers, so they stay null until assigned.
        /// </summary>
        [Serializable]
        sealed class ManagerQueueException
        {
            public static readonly ManagerQueueException cs = new ManagerQueueException();
            public static Predicate<Material> dd;
            public static Predicate<FreField> de, df, dg, dh, di;
            public static Func<Section, bool> dj, dk;
            public static Func<Element, bool> dm, dn, dp, dq;

            public ManagerQueueException()
            {

            }

            #region Configuration

            /// <summary>
            /// Tests the field name against key 2680, the same key ManageConfig uses, so the two
            /// always agree.
            /// </summary>
            internal bool DisableConfig(FreField field)
            {
                return field.Name == AnnotationInterpreter.HiddenString(2680);
            }

            internal bool RunConfig(Element e)
            {
                return e is Piping;
            }

            /// <summary>
            /// Dereferences x.Node2 without a null check, so it requires every element passed in to
            /// have a second node.
            /// </summary>
            internal bool HasUnnamedNode2(Element x)
            {
                return x.Node2.Name == "";
            }

            internal bool ConcatConfig(Element x)
            {
                return x is Piping;
            }

            internal bool StartConfig(Element e)
            {
                return e is Piping;
            }

            internal bool IsBend(Element x)
            {
                return x is Bend;
            }

            /// <summary>
            /// Comparison for sorting nodes in ascending Index order: negative when p comes first,
            /// zero for equal indices, positive otherwise.
            /// </summary>
            internal int CompareNodeIndex(Node p, Node q)
            {
                return p.Index.CompareTo(q.Index);
            }

            internal bool IsHDPEMaterial(Material m)
            {
                return m is HDPEMaterial;
            }

            /// <summary>
            /// The next several predicates each match a FreField by exact name against a single key
            /// string; the key number alone tells them apart.
            /// </summary>
            internal bool IsCombinationField(FreField x)
            {
                return x.Name == AnnotationInterpreter.HiddenString(2344);
            }

            internal bool IsLevelField(FreField field)
            {
                return field.Name == AnnotationInterpreter.HiddenString(2348);
            }

            internal bool FlushConfig(FreField field)
            {
                return field.Name == AnnotationInterpreter.HiddenString(2448);
            }

            internal bool IsPoissonField(FreField x)
            {
                return x.Name == AnnotationInterpreter.HiddenString(2740);
            }

            internal bool IsRoomTemperatureField(FreField x)
            {
                return x.Name == AnnotationInterpreter.HiddenString(2724);
            }

            internal bool PatchConfig(Section s)
            {
                return s is PipeSection;
            }

            internal bool SelectConfig(Section s)
            {
                return s is PipeSection;
            }

            /// <summary>
            /// Accepts pipes, bends and reducers but not other Piping types; CountConfig applies
            /// the identical test.
            /// </summary>
            internal bool RateConfig(Element e)
            {
                return (e is Pipe) || (e is Bend) || (e is Reducer);
            }

            internal bool CountConfig(Element e)
            {
                return (e is Pipe) || (e is Bend) || (e is Reducer);
            }

            /// <summary>
            /// Matches only Pipe, unlike RateConfig, which also accepts bends and reducers;
            /// LogoutConfig applies the same test.
            /// </summary>
            internal bool ResetConfig(Element x)
            {
                return x is Pipe;
            }

            internal bool LogoutConfig(Element x)
            {
                return x is Pipe;
            }

            internal bool IsMultiRestraint(Restraint r)
            {
                return r is MultiRestraint;
            }

            internal bool IsNonLinearRestraint(Restraint r)
            {
                return r is NonLinearRestraint;
            }

            internal bool UpdateConfig(Element b)
            {
                return b is Beam;
            }

            /// <summary>
            /// Returns true for every material type other than Composite.
            /// </summary>
            internal bool IsNotComposite(Material m)
            {
                return m.Type != MaterialType.Composite;
            }

            /// <summary>
            /// The as-cast yields null for anything that is not a Pipe, so non-pipes return false
            /// before Glue is read.
            /// </summary>
            internal bool IsGluedPipe(Element e)
            {
                Pipe p = e as Pipe;

                return p != null && p.Glue;
            }

            internal bool ReflectConfig(FreField f)
            {
                return f.Name == AnnotationInterpreter.HiddenString(2688);
            }

            internal bool AwakeConfig(FreField f)
            {
                return f.Name == AnnotationInterpreter.HiddenString(2692);
            }

            internal bool ManageConfig(FreField f)
            {
                return f.Name == AnnotationInterpreter.HiddenString(2680);
            }

            internal bool PushConfig(FreField f)
            {
                return f.Name == AnnotationInterpreter.HiddenString(2676);
            }

            internal bool RegisterConfig(FreField f)
            {
                return f.Name == AnnotationInterpreter.HiddenString(2552);
            }

            /// <summary>
            /// Builds a new two-entry dictionary on each call, holding the piping code and its
            /// edition under keys 3940 and 3944.
            /// </summary>
            internal Dictionary<string, object> GetPipingCodeProperties(PipingCode pc)
            {
                return new Dictionary<string, object>()
                {
                    { AnnotationInterpreter.HiddenString(3940), pc.Code },
                    { AnnotationInterpreter.HiddenString(3944), pc.Edition }
                };
            }

            internal bool ResolveConfig(Element e)
            {
                return e is Beam;
            }

            #endregion

            /// <summary>
            /// Both static members return fixed constants and read no state.
            /// </summary>
            internal static bool CalculateAttribute() { return true; }

            internal static bool StopAttribute() { return false; }
        }

        /// <summary>
        /// Matches a static case by number; RFModal must be assigned before HasNumber is used.
        /// </summary>
        sealed class StaticCaseNumberMatcher
        {
            public int RFModal;

            #region Configuration

            /// <summary>
            /// RFModal is a plain int, so it is 0 until assigned and would then match a static case
            /// numbered 0.
            /// </summary>
            internal bool HasNumber(StaticCase l)
            {
                return l.Number == RFModal;
            }

            #endregion

            internal static bool PushAttribute() { return true; }

            internal static bool LoginAttribute() { return false; }
        }

        sealed class ThermalCaseCardMatcher
        {
            public FreCard psc;

            #region Configuration

            internal bool RevertConfig(ThermalCase thc)
            {
                // Reads the integer at key 2300 from the card on every call, passing 0 as the
                // second argument; psc must be set before use. The four predicates in this class
                // have identical bodies.
                return (thc.Number == psc.GetInteger(AnnotationInterpreter.HiddenString(2300), 0));
            }

            internal bool ReadFacade(ThermalCase thc)
            {
                return (thc.Number == psc.GetInteger(AnnotationInterpreter.HiddenString(2300), 0));
            }

            internal bool SetupFacade(ThermalCase thc)
            {
                return (thc.Number == psc.GetInteger(AnnotationInterpreter.HiddenString(2300), 0));
            }

            internal bool CustomizeFacade(ThermalCase thc)
            {
                return (thc.Number == psc.GetInteger(AnnotationInterpreter.HiddenString(2300), 0));
            }

            #endregion

            internal static bool SelectAttribute() { return true; }

            internal static bool DestroyAttribute() { return false; }
        }

        sealed class NumberCodeNameMatcher
        {
            /// <summary>
            /// One matcher instance serves several lookups: number for case searches, pc for piping
            /// codes and cd for material and section names. Only the field a given predicate reads
            /// needs to be set.
            /// </summary>
            public int number;
            public char pc;
            public string cd;

            #region Configuration

            internal bool IsCombiCaseNumber(CombiCase cc)
            {
                // Combination, static and load cases must match number exactly, including its
                // sign.
                return (cc.Number == number);
            }

            internal bool IsStaticCaseNumber(StaticCase cc)
            {
                return (cc.Number == number);
            }

            internal bool IsLoadCaseNumber(LoadCase cc)
            {
                return (cc.Number == number);
            }

            internal bool IsThermalCaseNumber(ThermalCase cc)
            {
                // Thermal cases are compared against the absolute value, so number -3 matches
                // thermal case 3, while the other case predicates would need 3 itself.
                return (cc.Number == System.Math.Abs(number));
            }

            internal bool IsPipingCode(PipingCode pcc)
            {
                return (pcc.Code == pc);
            }

            internal bool IsMaterialName(Material m)
            {
                return m.Name == cd;
            }

            internal bool IsPipeSectionName(Section c)
            {
                // A section that shares the name but is not a PipeSection is rejected.
                return (c is PipeSection && c.Name == cd);
            }

            #endregion

            internal static bool CompareAttribute() { return true; }

            internal static bool AwakeAttribute() { return false; }
        }

        sealed class IndexedFieldMatcher
        {
            public int j;

            #region Configuration

            internal bool IsIndexedField(FreField s)
            {
                // The expected name is built by formatting key 3460 with j, so each value of j
                // selects a different field name.
                return s.Name == string.Format(AnnotationInterpreter.HiddenString(3460), j);
            }

            #endregion

            internal static bool InterruptAttribute() { return true; }

            internal static bool MapAttribute() { return false; }
        }

        /// <summary>Matches the node of a given name.</summary>
        sealed class NodeNameMatcher
        {
            public string name;

            internal bool HasName(Node n)
            {
                return n.Name == name;
            }
        }

        /// <summary>Matches an element of a given material.</summary>
        sealed class MaterialMatcher
        {
            public Material mat;

            /// <summary>
            /// Compares the element's material with mat using ==, so both must refer to the same
            /// instance unless Material overrides equality.
            /// </summary>
            internal bool UsesMaterial(Element e)
            {
                return e.Material == mat;
            }
        }

        /// <summary>Matches the level field (key 2348) that names a given spectrum level.</summary>
        sealed class LevelFieldMatcher
        {
            public RLevel lv;

            internal bool NamesLevel(FreField f)
            {
                // Short-circuit evaluation means lv is read only for fields that already carry the
                // level key; lv must be set before such a field is tested.
                return f.Name == AnnotationInterpreter.HiddenString(2348) && f.Value == lv.Name;
            }
        }

        /// <summary>Matches the restraints, lumped mass, local coordinate system and node SIFs of a node.</summary>
        sealed class NodeMatcher
        {
            public Node node;

            /// <summary>
            /// All four predicates compare against the same node field, so one instance can filter
            /// restraints, lumped masses, coordinate systems and SIFs at a single node.
            /// </summary>
            internal bool IsRestraintAtNode(Restraint r)
            {
                return r.Node == node;
            }

            internal bool IsLumpedMassAtNode(LumpedMass m)
            {
                return m.Node == node;
            }

            internal bool IsDLCSAtNode(DLCS d)
            {
                return d.NodeAt == node;
            }

            internal bool IsSIFAtNode(UserSIF s)
            {
                return s.NodeAt == node;
            }
        }

        /// <summary>Matches a piping of a given section.</summary>
        sealed class PipingSectionMatcher
        {
            public PipeSection section;

            internal bool IsPipingOfSection(Element e)
            {
                // The type pattern rejects elements that are not Piping before Section is read, so
                // beams and other elements never match.
                return e is Piping p && p.Section == section;
            }
        }

        /// <summary>Matches the local coordinate system at a node.</summary>
        sealed class DLCSNodeMatcher
        {
            public Node node;

            /// <summary>
            /// Performs the same test as NodeMatcher.IsDLCSAtNode, but against this class's own
            /// node field, which must be set separately.
            /// </summary>
            internal bool IsAtNode(DLCS d)
            {
                return d.NodeAt == node;
            }
        }
    }

    #endregion
}
