/*
 * Partial members of Model that copy one model's settings onto another, turn the active unit
 * system into conversion factors, log messages and find local axes at nodes and restraints. Most
 * of the code maps between original elements and the ordered lists of pieces they were split into,
 * held in the SubElements dictionary, and back again through SupElements. Lookups that take an
 * original element or a node pair look in SubElements first and fall back to the original element
 * or to the Elements list, so callers get a usable element whether or not a split happened.
 */
using System.Collections.Generic;
using System.Linq;

namespace Obdanix.MetaPiping.Core
{
    public partial class Model
    {
        /// <summary>
        /// Assigns each listed member directly from other, with no new collections made here, so
        /// for reference-typed members both models then share the same objects. SubElements,
        /// SupElements and the m_ factors are not assigned here.
        /// </summary>
        public void ShallowCopy(Model other)
        {
            Cards = other.Cards;
            Nodes = other.Nodes;
            LumpedMasses = other.LumpedMasses;
            Materials = other.Materials;
            Sections = other.Sections;
            Elements = other.Elements;
            Restraints = other.Restraints;
            Joints = other.Joints;
            DLCSs = other.DLCSs;
            Tees = other.Tees;
            StaticCases = other.StaticCases;
            THFCases = other.THFCases;
            RPrimCases = other.RPrimCases;
            RSecCases = other.RSecCases;
            CombiCases = other.CombiCases;
            StressCases = other.StressCases;
            RSpectra = other.RSpectra;
            ThermalCases = other.ThermalCases;
            LoadSets = other.LoadSets;
            ExternalCases = other.ExternalCases;
            THFEvents = other.THFEvents;
            PipingCodes = other.PipingCodes;
            DesignConditions = other.DesignConditions;
            UserSIFs = other.UserSIFs;
            Soils = other.Soils;
            RestrainedNodes = other.RestrainedNodes;
            Layers = other.Layers;
            Specifications = other.Specifications;
            Links = other.Links;
            Units = other.Units;
            OutUnits = other.OutUnits;
            DefaultRoomTemperature = other.DefaultRoomTemperature;
            DefaultOperatingDensity = other.DefaultOperatingDensity;
            DefaultTestDensity = other.DefaultTestDensity;
            ZVertical = other.ZVertical;
            MassModeling = other.MassModeling;
            ColdModulus = other.ColdModulus;
            HotAllowable = other.HotAllowable;
            PressureStiffening = other.PressureStiffening;
            PressureElongation = other.PressureElongation;
            SimplePressureStress = other.SimplePressureStress;
            BranchModeling = other.BranchModeling;
            ModalAnalysis = other.ModalAnalysis;
            ModalRefCase = other.ModalRefCase;
            CutOffFrequency = other.CutOffFrequency;
            MassGenerationFrequency = other.MassGenerationFrequency;
            NbMaxModes = other.NbMaxModes;
            ModalSets = other.ModalSets;
            Plant = other.Plant;
            Engineer = other.Engineer;
            Title = other.Title;
            CalculationCode = other.CalculationCode;
            DefaultDesignCondition = other.DefaultDesignCondition;
            JobNumber = other.JobNumber;
            BranchForcesAtSurface = other.BranchForcesAtSurface;
            ThermalCyclesPerElement = other.ThermalCyclesPerElement;
            TrueTransientRange = other.TrueTransientRange;
            AlternativeKe = other.AlternativeKe;
            Average3Sm = other.Average3Sm;
            ResidualRunMoment = other.ResidualRunMoment;
            OutputFatigueAtAllPoints = other.OutputFatigueAtAllPoints;
            OutputEq12And13Always = other.OutputEq12And13Always;
            ExtrapolateFatigueCurves = other.ExtrapolateFatigueCurves;
            ExtrapolateCreepCurves = other.ExtrapolateCreepCurves;
            RB3661_15 = other.RB3661_15;
            ReducerModulus = other.ReducerModulus;
            RB3662_24 = other.RB3662_24;
            RB3662_Relaxation = other.RB3662_Relaxation;
            SteelToConcreteRatio = other.SteelToConcreteRatio;
            ConsistentMasses = other.ConsistentMasses;
            BendMeshAngle = other.BendMeshAngle;
            Errors = other.Errors;
        }

        /// <summary>
        /// Reads every factor from the current Units, so it must run after Units is set and again
        /// whenever Units changes. Each factor is the multiplier Units.GetUnitMultiplier returns
        /// for that UNIT kind.
        /// </summary>
        private void SetUnitFactors()
        {
            // Conversion factors
            m_LengthFactor = Units.GetUnitMultiplier(UNIT.Length);
            m_DiameterFactor = Units.GetUnitMultiplier(UNIT.Diameter);
            m_AreaFactor = Units.GetUnitMultiplier(UNIT.Area);
            m_InertiaFactor = Units.GetUnitMultiplier(UNIT.Inertia);
            m_PressureFactor = Units.GetUnitMultiplier(UNIT.Pressure);
            m_ForceFactor = Units.GetUnitMultiplier(UNIT.Force);
            m_MomentFactor = Units.GetUnitMultiplier(UNIT.Moment);
            m_DisplacementFactor = Units.GetUnitMultiplier(UNIT.Displacement);

            // Rotation is not taken from Units: it always uses a multiplier of 1.
            m_RotationFactor = 1.0;

            m_YoungModulusFactor = Units.GetUnitMultiplier(UNIT.YoungModulus);
            m_LinearThermalExpansionFactor = Units.GetUnitMultiplier(UNIT.LinearThermalExpansion);
            m_ThermalExpansionCoefficientFactor = Units.GetUnitMultiplier(UNIT.ThermalExpansionCoefficient);
            m_StressFactor = Units.GetUnitMultiplier(UNIT.Stress);
            m_MassFactor = Units.GetUnitMultiplier(UNIT.Mass);
            m_LinearMassFactor = Units.GetUnitMultiplier(UNIT.LinearMass);
            m_DensityFactor = Units.GetUnitMultiplier(UNIT.Density);
            m_TranslationStiffnessFactor = Units.GetUnitMultiplier(UNIT.TranslationStiffness);
            m_RotationStiffnessFactor = Units.GetUnitMultiplier(UNIT.RotationStiffness);
            m_TranRotStiffnessFactor = Units.GetUnitMultiplier(UNIT.TranRotStiffness);
            // Flexibility is the inverse of stiffness, so its factor is the reciprocal; for
            // example, a stiffness multiplier of 1000 gives a flexibility multiplier of 0.001. A
            // multiplier of 0 gives infinity here, not an exception, because this is double
            // division.
            m_TranslationFlexibilityFactor = 1.0 / m_TranslationStiffnessFactor;
            m_RotationFlexibilityFactor = 1.0 / m_RotationStiffnessFactor;
            // Metric gives 0.001, USA gives the middle constant, and any other unit system falls
            // through to the last constant.
            reponseQueue = Units.UnitSystem == UNITSYSTEM.Metric ? 0.001 : Units.UnitSystem == UNITSYSTEM.USA ? 0.0002248089430997105 : 0.2248089430997105;
            m_LinearForceFactor = Units.GetUnitMultiplier(UNIT.LinearForce);
            m_TemperatureGradientFactor = Units.GetUnitMultiplier(UNIT.TemperatureGradient);
            m_LinearFrictionForceFactor = Units.GetUnitMultiplier(UNIT.LinearFrictionForce);
            // True for every unit system other than Metric, not only USA.
            m_IsNonMetric = Units.UnitSystem != UNITSYSTEM.Metric;
        }

        /// <summary>
        /// Adds an entry to Errors, with the point's X fixed at -1 and the severity carried in its
        /// Y, an empty second argument and the given subcategory.
        /// </summary>
        private void AddMessage(string message, char subcategory, int severity)
        {
            Errors.Add(new FreError(new System.Drawing.Point(-1, severity), "", message, subcategory));
        }

        /// <summary>
        /// Uses the first DLCS in DLCSs that the matcher reports as at this node. With none, the
        /// node uses the global axes.
        /// </summary>
        public void GetLocalAxesAtNode(Node node, out System.Windows.Media.Media3D.Vector3D x, out System.Windows.Media.Media3D.Vector3D y, out System.Windows.Media.Media3D.Vector3D z)
        {
            var matcher = new DLCSNodeMatcher();
            matcher.node = node;
            var dlcs = DLCSs.Find(matcher.IsAtNode);
            if (dlcs == null)
            {
                x = new System.Windows.Media.Media3D.Vector3D(1, 0, 0);
                y = new System.Windows.Media.Media3D.Vector3D(0, 1, 0);
                z = new System.Windows.Media.Media3D.Vector3D(0, 0, 1);
                return;
            }
            x = dlcs.X;
            // Vector3D is a struct, so normalizing the local copy leaves the DLCS's own vectors
            // unchanged.
            x.Normalize();
            z = dlcs.Z;
            z.Normalize();
            // Y is derived rather than read, as Z cross X; for example, X (2,0,0) and Z (0,0,3)
            // normalize to (1,0,0) and (0,0,1), giving Y (0,1,0).
            y = System.Windows.Media.Media3D.Vector3D.CrossProduct(z, x);
        }

        /// <summary>
        /// Checks the cases in a fixed order, and the first one that applies wins: a StructLink's
        /// own axes, then the node's DLCS for a Local system, then the global axes, and finally the
        /// attached element's axes.
        /// </summary>
        public void GetLocalAxesAtRestraint(Restraint restr, out System.Windows.Media.Media3D.Vector3D x, out System.Windows.Media.Media3D.Vector3D y, out System.Windows.Media.Media3D.Vector3D z)
        {
            var slink = restr as StructLink;
            if (slink != null)
            {
                x = slink.X;
                y = slink.Y;
                z = slink.Z;
                return;
            }
            if (restr.LCS == CoordinateSystem.Local)
            {
                GetLocalAxesAtNode(restr.Node, out x, out y, out z);
                return;
            }
            // The global axes apply both for an explicit Global system and for any restraint with
            // no attached element.
            if (restr.AttachedElement == null || restr.LCS == CoordinateSystem.Global)
            {
                x = new System.Windows.Media.Media3D.Vector3D(1, 0, 0);
                y = new System.Windows.Media.Media3D.Vector3D(0, 1, 0);
                z = new System.Windows.Media.Media3D.Vector3D(0, 0, 1);
                return;
            }
            // Any node other than the element's Node1 is treated as end 1.
            var end = restr.Node == restr.AttachedElement.Node1 ? 0 : 1;
            restr.AttachedElement.GetLocalAxes(end, out x, out y, out z);
        }

        /// <summary>
        /// The end is 0 only when node is originalElem.Node1; every other node, including one not
        /// on the element, gives 1.
        /// </summary>
        public void FindSubElement(Element originalElem, Node node, out Element elem, out int end)
        {
            end = originalElem.Node1 == node ? 0 : 1;
            FindSubElement(originalElem, end, out elem);
        }

        /// <summary>
        /// SubElements holds each split original's pieces in order from Node1 to Node2, so end 0
        /// takes the first piece and any other end takes the last. An element that was never split
        /// is returned as is.
        /// </summary>
        public void FindSubElement(Element originalElem, int end, out Element elem)
        {
            List<Element> subElements;
            if (SubElements == null || !SubElements.TryGetValue(originalElem, out subElements))
            {
                elem = originalElem;
                return;
            }
            elem = end == 0 ? subElements.First() : subElements.Last();
        }

        /// <summary>
        /// Matches a node pair in either direction. When the original runs from nodeAt to nodeAf,
        /// the piece at nodeAt is the first one and end is 0. When it runs the other way, the piece
        /// at nodeAt is the last one and end is 1.
        /// </summary>
        public void FindSubElement(Node nodeAt, Node nodeAf, out Element elem, out int end)
        {
            if (SubElements != null)
            {
                // Split originals are searched before Elements, and the first match in dictionary
                // enumeration order wins.
                foreach (var sup in SubElements)
                {
                    var original = sup.Key;
                    if (original.Node1 == nodeAt && original.Node2 == nodeAf)
                    {
                        elem = sup.Value[0];
                        end = 0;
                        return;
                    }
                    if (original.Node1 == nodeAf && original.Node2 == nodeAt)
                    {
                        elem = sup.Value[sup.Value.Count - 1];
                        end = 1;
                        return;
                    }
                }
            }
            // Falls back to unsplit matching with the same orientation rule. If nothing matches,
            // elem is null and end is -1.
            foreach (var elm in Elements)
            {
                if (elm.Node1 == nodeAt && elm.Node2 == nodeAf)
                {
                    elem = elm;
                    end = 0;
                    return;
                }
                if (elm.Node1 == nodeAf && elm.Node2 == nodeAt)
                {
                    elem = elm;
                    end = 1;
                    return;
                }
            }
            elem = null;
            end = -1;
        }

        /// <summary>
        /// Matches the pair in either direction, so the returned list is always in the original's
        /// Node1-to-Node2 order, whichever node is passed first.
        /// </summary>
        public List<Element> FindSubElements(Node nodeAt, Node nodeAf)
        {
            if (SubElements != null)
            {
                foreach (var sup in SubElements)
                {
                    var original = sup.Key;
                    if (original.Node1 == nodeAt && original.Node2 == nodeAf || original.Node1 == nodeAf && original.Node2 == nodeAt)
                    {
                        // Returns the list stored in SubElements itself, so changing it changes
                        // the split record.
                        return sup.Value;
                    }
                }
            }

            foreach (var elm in Elements)
            {
                if (elm.Node1 == nodeAt && elm.Node2 == nodeAf || elm.Node1 == nodeAf && elm.Node2 == nodeAt)
                {
                    // An unsplit match is wrapped in a new one-item list. Null is returned only
                    // when neither search finds the pair.
                    return new List<Element>() { elm };
                }
            }
            return null;
        }

        /// <summary>
        /// Never returns null: an element with no split record comes back wrapped in a one-item
        /// list.
        /// </summary>
        public List<Element> FindSubElements(Element originalElem)
        {
            List<Element> subElements;
            if (SubElements != null && SubElements.TryGetValue(originalElem, out subElements))
            {
                return subElements;
            }
            return new List<Element>() { originalElem };
        }

        public void FindSubRun(Element originalRun, Node node, out Element run, out int end)
        {
            // The end is set before the lookup, so callers get it even when the run was not split.
            end = originalRun.Node1 == node ? 0 : 1;

            List<Element> subRuns;
            if (SubElements == null || !SubElements.TryGetValue(originalRun, out subRuns))
            {
                run = originalRun;
                return;
            }
            var endRun = end == 0 ? subRuns.First() : subRuns.Last();
            // The piece at the requested end is used only if it is a Pipe. Otherwise the piece
            // next to it, one step inward, is taken; for example, with four pieces and end 1, a
            // last piece that is not a Pipe gives subRuns[2].
            if (endRun is Pipe)
            {
                run = endRun;
                return;
            }
            run = end == 0 ? subRuns[1] : subRuns[subRuns.Count - 2];
        }

        /// <summary>
        /// Reverse of the SubElements lookup: it maps a piece back to the original it came from, or
        /// returns elem unchanged if it is not a recorded piece. Unlike the lookups above, it does
        /// not check for null, so SupElements must already exist when this is called.
        /// </summary>
        public Element FindSupElement(Element elem)
        {
            Element elemFound;
            if (SupElements.TryGetValue(elem, out elemFound))
            {
                return elemFound;
            }

            return elem;
        }
    }
}
