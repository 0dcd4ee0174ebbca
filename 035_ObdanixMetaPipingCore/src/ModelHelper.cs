/*
 * Keeps a shared counter that hands out numeric node names in steps of a fixed increment, and
 * offers lookups that find sections, materials, elements, masses and coordinate systems in a
 * model. The counter lives in static fields: InitializeNodeIndex sets the start and step and scans
 * the model, the NodeName* callbacks keep the counter in step as names are added, removed or
 * renamed, and CreateNodeName advances it. The section finders walk the model's sections in order
 * and return the first match, or null. The small matcher classes hold one value in a field so that
 * their methods can serve as predicates for Find calls.
 */
using Obdanix.SDK;
using System.Collections.Generic;
using System;
using Obdanix.Wrappers;
using Newtonsoft.Json;

namespace Obdanix.MetaPiping.Core
{
    public static partial class ModelHelper
    {
        static Dictionary<object, string> m_ElementUniqueNames = new Dictionary<object, string>();
        static Dictionary<object, object> m_EntityMap = new Dictionary<object, object>();
        /// <summary>
        /// Start and step set by InitializeNodeIndex; both stay 0 until it is called.
        /// </summary>
        static int m_NodeIndexStart = 0;
        static int m_NodeIndexIncrement = 0;
        /// <summary>
        /// Highest numeric node name seen, rounded down to a multiple of the step, so the next name
        /// from CreateNodeName is one step above it.
        /// </summary>
        static int m_NodeIndex = 0;
        /// <summary>
        /// These public static fields hold the current context; they are shared across the whole
        /// process and any caller can replace them.
        /// </summary>
        public static IObdanixApplication application;
        public static ProjectModel currentProjectModel;
        public static StudyLinks linkedModels = new StudyLinks();
        public static StudyLinks distantStructures = new StudyLinks();
        public static StudyModel currentStudy;
        public static Model currentModel;
        /// <summary>
        /// Returns false without changing anything unless start is a multiple of increment. That
        /// rule matters because CalculateNodeIndex rounds down to a multiple of the step: with
        /// start 5 and step 10 an empty model would give -5, rounded to 0, and the first name would
        /// be 10 instead of 5.
        /// </summary>
        public static bool InitializeNodeIndex(Model model, int start = 1, int increment = 1)
        {
            if (start % increment != 0)
                return false;
            m_NodeIndexStart = start;
            m_NodeIndexIncrement = increment;
            CalculateNodeIndex(model);
            return true;
        }

        public static void CalculateNodeIndex(Model model)
        {
            // Begins one step below start, so a model without numeric names makes CreateNodeName
            // return start itself.
            m_NodeIndex = m_NodeIndexStart - m_NodeIndexIncrement;
            int result;
            foreach (Node node in model.Nodes)
            {
                // Names that aren't integers are skipped; only values above the running maximum
                // count.
                if (int.TryParse(node.Name, out result) && result > m_NodeIndex)
                    m_NodeIndex = result;
            }
            // Example with start 10 and step 10 and names "25", "7" and "abc": the maximum is 25,
            // it rounds down to 20, and the next name is 30.
            m_NodeIndex -= m_NodeIndex % m_NodeIndexIncrement;
        }

        public static void NodeNameAdded(Model model, string name)
        {
            // The counter only moves up here, so a new name at or below it needs no work. With
            // step 10 and counter 20, adding "47" sets it to 40, and the next name is 50.
            if (int.TryParse(name, out int result) && result > m_NodeIndex)
            {
                m_NodeIndex = result - (result % m_NodeIndexIncrement);
            }
        }

        public static void NodeNameRemoved(Model model, string name)
        {
            // Removing a name at or above the counter may lower the real maximum, so the model is
            // scanned again; lower names can't affect it. The model is expected to no longer hold
            // the removed node at this point, or the rescan finds it again.
            if (int.TryParse(name, out int result) && result >= m_NodeIndex)
            {
                CalculateNodeIndex(model);
            }
        }

        public static void NodeNameChanged(Model model, string oldName, string newName)
        {
            // A new name above the counter raises it exactly as in NodeNameAdded, and no rescan is
            // needed then.
            if (int.TryParse(newName, out int result) && result > m_NodeIndex)
            {
                m_NodeIndex = result - (result % m_NodeIndexIncrement);
                return;
            }
            // Otherwise the old name may have been the maximum, so a rescan as in NodeNameRemoved
            // is done.
            if (int.TryParse(oldName, out result) && result >= m_NodeIndex)
            {
                CalculateNodeIndex(model);
            }
        }

        /// <summary>
        /// Advances the counter before returning it, so two calls in a row give different names. It
        /// doesn't check the model; NodeNameExists is a separate linear search by exact name.
        /// </summary>
        public static string CreateNodeName()
        {
            m_NodeIndex += m_NodeIndexIncrement;
            return m_NodeIndex.ToString();
        }

        public static bool NodeNameExists(Model model, string aNodeName)
        {
            foreach (Node node in model.Nodes)
                if (node.Name == aNodeName)
                    return true;
            return false;
        }
        /// <summary>
        /// For each bend at the node, renames its third node to the first node's name, then the
        /// text from AnnotationInterpreter.HiddenString(0x10), then the second node's name. Other
        /// element types at the node are left as they are.
        /// </summary>
        public static void ForceBendNode3Name(Node aNode)
        {
            foreach (Element element in aNode.Elements)
            {
                var bend = element as Bend;
                if (bend != null) 
                    bend.Node3.Name = bend.Node1.Name + AnnotationInterpreter.HiddenString(0x10) + bend.Node2.Name;
            }
        }
        /// <summary>
        /// Name comparison uses string equality, which is case-sensitive. A null model or no match
        /// gives null, and the first matching pipe section in the model's order wins.
        /// </summary>
        public static PipeSection FindSectionByName(Model conceptionModel, string aName)
        {
            if (conceptionModel != null)
            {
                foreach (Section section in conceptionModel.Sections)
                {
                    if (section is PipeSection && section.Name == aName)
                    {
                        return (PipeSection)section;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same as FindSectionByName, but the thickness must also lie within the absolute
        /// tolerance, including its bounds.
        /// </summary>
        public static PipeSection FindSectionByNameAndThickness(Model conceptionModel, string aName, double aThickness, double tolerance)
        {
            if (conceptionModel != null)
            {
                foreach (Section section in conceptionModel.Sections)
                {
                    if (section is PipeSection && section.Name == aName && Math.Abs(((PipeSection)section).Thickness - aThickness) <= tolerance)
                    {
                        return (PipeSection)section;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Every property is compared with exact ==, with no tolerance, so values that differ only
        /// by rounding won't match, and a NaN argument never matches.
        /// </summary>
        public static PipeSection FindSectionByProperties(Model conceptionModel, double aMKSDiameter, 
                                                            double aMKSThickness, double aMKSMass, double aMKSInsulationThickness, 
                                                            double aMKSCorrosion, double aMKSErosion, OvalizationOption aMKSOvalizationOption,
                                                            double aMKSOvalizationRatio, double aMKSLinerThickness, double aMKSTopCoatThickness,
                                                            double aMKSSpecialThickness, double aMKSBendThickness, double aMKSOperatingDensity,
                                                            double aMKSTestDensity)
        {
            if (conceptionModel != null)
            {
                foreach (Section section in conceptionModel.Sections)
                {
                    PipeSection pipeSection = section as PipeSection;
                    if (pipeSection != null &&
                        pipeSection.Diameter == aMKSDiameter &&
                        pipeSection.LinearMass == aMKSMass &&
                        pipeSection.Thickness == aMKSThickness &&
                        pipeSection.InsulationThickness == aMKSInsulationThickness &&
                        pipeSection.SpecialThickness == aMKSSpecialThickness &&
                        pipeSection.Corrosion == aMKSCorrosion &&
                        pipeSection.Erosion == aMKSErosion &&
                        pipeSection.OvalizationOption == aMKSOvalizationOption && pipeSection.OvalizationRatio == aMKSOvalizationRatio &&
                        pipeSection.LinerThickness == aMKSLinerThickness &&
                        pipeSection.TopCoatThickness == aMKSTopCoatThickness &&
                        pipeSection.OperatingDensity == aMKSOperatingDensity &&
                        pipeSection.TestDensity == aMKSTestDensity &&
                        pipeSection.BendThickness == aMKSBendThickness)
                    {
                        return pipeSection;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// One absolute tolerance covers diameter, thickness and linear mass together. With
        /// tolerance 0.001, a diameter of 0.1145 matches a request for 0.1143 because the
        /// difference is 0.0002.
        /// </summary>
        public static PipeSection FindSection(Model conceptionModel, double aDiameter, double aThickness, double aLinearMass, double tolerance)
        {
            if (conceptionModel != null)
            {
                foreach (Section section in conceptionModel.Sections)
                {
                    if (section is PipeSection &&
                        Math.Abs(((PipeSection)section).Diameter - aDiameter) <= tolerance &&
                        Math.Abs(((PipeSection)section).Thickness - aThickness) <= tolerance &&
                        Math.Abs(((PipeSection)section).LinearMass - aLinearMass) <= tolerance)
                    {
                        return (PipeSection)section;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A section counts as used if any piping has it as its section, or any reducer has it as
        /// Section2; both checks compare references, not values. Pipings are searched first and a
        /// hit there skips the reducer search.
        /// </summary>
        public static bool PipeSectionIsUsed(Model conceptionModel, PipeSection aPipeSection)
        {
            SectionMatcher matcher = new SectionMatcher();
            matcher.aPipeSection = aPipeSection;
            if (conceptionModel.Elements.Find(matcher.IsPipingOfSection) != null)
            {
                return true;
            }
            return conceptionModel.Elements.Find(matcher.IsReducerEndingInSection) != null;
        }

        /// <summary>
        /// Expects a non-null model, since it reads Sections with no null check. The beam type must
        /// be equal and the ten dimensions and properties must each lie within the same absolute
        /// tolerance.
        /// </summary>
        public static BeamSection FindSection(Model conceptionModel, BeamSectionType aType, double aH, double aB, double aTw, double aTf, double aA, double aAx, double aAy, double aIx, double aIy, double aIt, double tolerance)
        {
            foreach (Section section in conceptionModel.Sections)
            {
                if (section is BeamSection && aType == ((BeamSection)section).Type &&
                     Math.Abs(((BeamSection)section).H - aH) <= tolerance &&
                     Math.Abs(((BeamSection)section).B - aB) <= tolerance &&
                     Math.Abs(((BeamSection)section).Tw - aTw) <= tolerance &&
                     Math.Abs(((BeamSection)section).Tf - aTf) <= tolerance &&
                     Math.Abs(((BeamSection)section).A - aA) <= tolerance &&
                     Math.Abs(((BeamSection)section).Ax - aAx) <= tolerance &&
                     Math.Abs(((BeamSection)section).Ay - aAy) <= tolerance &&
                     Math.Abs(((BeamSection)section).Ix - aIx) <= tolerance &&
                     Math.Abs(((BeamSection)section).Iy - aIy) <= tolerance &&
                     Math.Abs(((BeamSection)section).It - aIt) <= tolerance)
                {
                    return (BeamSection)section;
                }
            }
            return null;
        }

        public static BeamSection FindSection(Model conceptionModel, BeamSection aBeamSection)
        {
            // A null section to look for gives null. Otherwise the comparison is left to
            // BeamSection.Equal, with a tolerance of 1e-9.
            if (aBeamSection != null)
            {
                foreach (Section section in conceptionModel.Sections)
                {
                    if (section is BeamSection && ((BeamSection)section).Equal(aBeamSection, 1e-9))
                    {
                        return (BeamSection)section;
                    }
                }
            }
            return null;
        }

        /// <summary>Matches a piping of a given section (IsPipingOfSection) or a reducer ending in it (IsReducerEndingInSection).</summary>
        sealed class SectionMatcher
        {
            /// <summary>
            /// Set before IsPipingOfSection or IsReducerEndingInSection is used as a predicate; a
            /// null value matches elements whose section is null.
            /// </summary>
            public PipeSection aPipeSection;

            internal bool IsPipingOfSection(Element e)
            {
                // Reference comparison, so an equal but separate PipeSection instance doesn't
                // match.
                return e is Piping p && p.Section == aPipeSection;
            }

            internal bool IsReducerEndingInSection(Element e)
            {
                return e is Reducer r && r.Section2 == aPipeSection;
            }
        }

        /// <summary>Matches the material of a given name.</summary>
        sealed class MaterialNameMatcher
        {
            public string aMaterialName;

            internal bool HasName(Material m)
            {
                return m.Name == aMaterialName;
            }
        }

        /// <summary>Matches the material of a given description.</summary>
        sealed class MaterialDescriptionMatcher
        {
            public string aMaterialDescription;

            internal bool HasDescription(Material m)
            {
                return m.Description == aMaterialDescription;
            }
        }

        /// <summary>Matches what uses a material: an element (ElementUsesMaterial), an element or its beam
        /// joint plates (SetQueue), an anchor plate or its weld (PlateUsesMaterial).</summary>
        sealed class MaterialUseMatcher
        {
            public Material material;

            internal bool ElementUsesMaterial(Element e)
            {
                return e.Material == material;
            }

            internal bool SetQueue(Element e)
            {
                return e.Material == material;
            }

            internal bool PlateUsesMaterial(Restraint r)
            {
                // Only anchor plates can match; any other restraint type gives false.
                return r is AnchorPlate plate && (plate.PlateMaterial == material || plate.WeldMaterial == material);
            }
        }

        /// <summary>Matches any other element than a given one.</summary>
        sealed class OtherElementMatcher
        {
            public Element aElement;

            internal bool IsOtherElement(Element e)
            {
                // Reference inequality, so every element except that exact instance matches.
                return e != aElement;
            }
        }

        /// <summary>Matches the element between two nodes of given names, either way round.</summary>
        sealed class NodeNamesMatcher
        {
            public string aNode1Name;
            public string aNode2Name;

            internal bool JoinsNodes(Element e)
            {
                // Both orientations are tried, so an element from node "A" to node "B" also
                // matches the request "B", "A". Names compare case-sensitively.
                return (e.Node1.Name == aNode1Name && e.Node2.Name == aNode2Name)
                    || (e.Node1.Name == aNode2Name && e.Node2.Name == aNode1Name);
            }
        }

        /// <summary>Matches the lumped mass at a node.</summary>
        sealed class LumpedMassAtNodeMatcher
        {
            public Node aNode;

            internal bool IsAtNode(LumpedMass m)
            {
                // Compares node references, not node names.
                return m.Node == aNode;
            }
        }

        /// <summary>Matches the local coordinate system at a node.</summary>
        sealed class DLCSAtNodeMatcher
        {
            public Node aNode;

            internal bool IsAtNode(DLCS d)
            {
                // Matches on NodeAt by reference, so a system at a different node with the same
                // name doesn't match.
                return d.NodeAt == aNode;
            }
        }
    }
}
