/*
 * Static helpers for a piping model, all driven by their arguments except the study lookup, which
 * reads the shared linkedModels, currentStudy and currentModel state. One group finds things in a
 * Model: which model and directory belong to a study, whether a node, restraint or element is in a
 * model, which restraints, bends, valves, lump masses, DLCS entries or static loads touch a node.
 * GetNodeStatus chains those node searches into one ranked code. A second group copies element and
 * node properties, each Bend copy building on the Piping copy and that on the Element copy. A
 * third group builds Material objects from a MaterialModel after unit conversion and derives an
 * identifier string from a material.
 */
using Obdanix.Helper;
using System.Collections.Generic;
using System.Reflection;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    public static partial class ModelHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void getLinkedModelAndFileByStudyID(int aStudyID, out Model model, out String directory)
        {
            // Both outputs start as null, so a study ID found in neither the linked models nor the
            // current study returns null model and null directory.
            model = null;
            directory = null;

            // Linked models are searched first and the first matching entry wins; entries whose
            // model is null are skipped even if the study ID matches.
            foreach (var data in linkedModels.datas)
            {
                if (data.model != null && data.study.Id == aStudyID)
                {
                    model = data.model;
                    directory = data.study.StudyDirectory;
                    return;
                }
            }

            //Primary or standalone study
            if (aStudyID == currentStudy.Id)
            {
                model = currentModel;
                directory = currentStudy.StudyDirectory;
            }
        }
        /// <summary>
        /// Returns true only if aSelected is a Node, Restraint or Element held in the matching
        /// collection of aModel; any other object, including null, gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsSelectedFromModel(object aSelected, Model aModel)
        {
            Node n;
            Restraint r;
            Element e;
            if ((n = aSelected as Node) != null)
                return aModel.Nodes.Contains(n);
            else if ((r = aSelected as Restraint) != null)
                return aModel.Restraints.Contains(r);
            else if ((e = aSelected as Element) != null)
                return aModel.Elements.Contains(e);
            return false;
        }

        /// <summary>
        /// Collects every restraint of the model whose Node is the same reference as aNode, in
        /// model order; the list is empty when none match.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Restraint> GetValidRestraintOnNode(Node aNode, Model aModel)
        {
            List<Restraint> l = new List<Restraint>();

            foreach (Restraint r in aModel.Restraints)
                if (r.Node == aNode)
                    l.Add(r);

            return l;
        }

        /// <summary>
        /// Copies only these six element attributes; node references and all other members of the
        /// target keep their current values.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CopyElementProperties(Element aSource, Element aTarget)
        {
            aTarget.RoomTemperature = aSource.RoomTemperature;
            aTarget.Label = aSource.Label;
            aTarget.Layer = aSource.Layer;
            aTarget.Diameter = aSource.Diameter;
            aTarget.Mass = aSource.Mass;
            aTarget.MassModel = aSource.MassModel;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CopyPipingProperties(Piping aSource, Piping aTarget)
        {
            // The element-level fields are copied first, then the piping-specific ones, so a
            // Piping target receives both sets.
            CopyElementProperties(aSource, aTarget);
            aTarget.LongWeldType = aSource.LongWeldType;
            aTarget.LongWeldMismatch = aSource.LongWeldMismatch;
            aTarget.DesignCondition = aSource.DesignCondition;
            aTarget.PipingCode = aSource.PipingCode;
            aTarget.StressOff = aSource.StressOff;
            aTarget.Soil = aSource.Soil;
            aTarget.ThicknessFactor = aSource.ThicknessFactor;
            aTarget.EffectiveDiameter = aSource.EffectiveDiameter;
            aTarget.EffectiveThickness = aSource.EffectiveThickness;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CopyBendProperties(Bend aSource, Bend aTarget)
        {
            // Going through CopyPipingProperties means a bend copy also carries all piping and
            // element fields before the bend geometry below.
            CopyPipingProperties(aSource, aTarget);

            aTarget.Miter = aSource.Miter;
            aTarget.Radius = aSource.Radius;
            aTarget.Angle = aSource.Angle;
            aTarget.NbDivisions = aSource.NbDivisions;
            aTarget.Spacing = aSource.Spacing;
            aTarget.NbFlanges = aSource.NbFlanges;
            aTarget.UserFlex = aSource.UserFlex;
        }

        /// <summary>
        /// Copies joint and weld-related attributes only; coordinates and attached elements are not
        /// touched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CopyNodeProperties(Node aSource, Node aTarget)
        {
            aTarget.JointType = aSource.JointType;
            aTarget.Mismatch = aSource.Mismatch;
            aTarget.FilletLength = aSource.FilletLength;
            aTarget.TMax = aSource.TMax;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetNodeCoorInput(Node aNode)
        {
            // A node with no attached elements is flagged as coordinate input; as soon as one
            // element is attached the flag becomes false.
            aNode.IsCoorInput = aNode.Elements.Count == 0;
        }

        /// <summary>
        /// True when some restraint sits on aElementNode and names aElement as its attached
        /// element; both references must match on the same restraint.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsElementAttachedToLocalRestraintOnNode(Model aModel, Element aElement, Node aElementNode)
        {
            foreach (Restraint r in aModel.Restraints)
                if (r.Node == aElementNode && r.AttachedElement == aElement)
                    return true;

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Bend> FindBendsOnNode(Model aModel, Node aNode)
        {
            List<Bend> l = new List<Bend>();

            foreach (Element e in aModel.Elements)
            {
                Bend b = e as Bend;
                if (b != null)
                {
                    // A bend using aNode at several positions is still added once, since the test
                    // is a single OR followed by one Add.
                    if (b.Node1 == aNode || b.Node2 == aNode || b.Node3 == aNode)
                        l.Add(b);
                }
            }

            return l;
        }

        /// <summary>
        /// Returns the first bend in element order whose Node3 is aNode, or null; Node1 and Node2
        /// are not checked here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Bend IsNodeABendNode3(Model aModel, Node aNode)
        {
            foreach (Element e in aModel.Elements)
            {
                Bend b = e as Bend;
                if (b != null)
                {
                    if (b.Node3 == aNode)
                        return b;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first valve whose PB or PC node is aNode, or null when no valve uses it that
        /// way.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Valve IsNodeaValveSpecialNode(Model aModel, Node aNode)
        {
            foreach (Element e in aModel.Elements)
            {
                Valve n = e as Valve;
                if (n != null)
                {
                    if (n.PB == aNode || n.PC == aNode)
                        return n;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks only for the node as a key in each static case's NodeLoads; the load value found
        /// is ignored, and cases with no NodeLoads map are skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool NodeContainsLoad(Model aModel, Node aNode)
        {
            foreach (StaticCase sc in aModel.StaticCases)
            {
                if (sc.NodeLoads == null)
                    continue;

                NodeLoad load;

                if (sc.NodeLoads.TryGetValue(aNode, out load))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns a ranked code where the first test that matches wins, so a node with attached
        /// elements returns 1 even if it also carries loads. Example: a node in the model with no
        /// elements that is the Node3 of a bend returns 2; one with no elements, bend, valve, lump
        /// mass or DLCS use but with a static load returns 6; with none of these it returns 10.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetNodeStatus(Model aModel, Node aNode)
        {
            // A node that is not in the model returns 0 before any other test.
            if (!IsSelectedFromModel(aNode, aModel))
                return 0;

            if (aNode.Elements.Count > 0)
                return 1;

            if (IsNodeABendNode3(aModel, aNode) != null)
                return 2;

            if (IsNodeaValveSpecialNode(aModel, aNode) != null)
                return 3;

            if (FindLumpMassWithNode(aModel, aNode) != null)
                return 4;

            if (FindDLCSWithNode(aModel, aNode) != null)
                return 5;

            if (NodeContainsLoad(aModel, aNode))
                return 6;

            return 10;
        }

        /// <summary>
        /// Material types fall into three groups, the eight steel-like types listed, HDPE alone,
        /// and RCCMRx alone, and two types match only inside one group. Example: AusteniticSteel
        /// with Composite gives true, HDPE with CarbonSteel gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool AreMaterialTypesFromSameClassType(MaterialType aType1, MaterialType aType2)
        {
            switch (aType1)
            {
                case MaterialType.CarbonSteel:
                case MaterialType.LowAlloySteel:
                case MaterialType.MartensiticSteel:
                case MaterialType.AusteniticSteel:
                case MaterialType.NickelChromeSteel:
                case MaterialType.NickelCopperSteel:
                case MaterialType.Other:
                case MaterialType.Composite:
                    if (aType2 == MaterialType.CarbonSteel || aType2 == MaterialType.LowAlloySteel
                        || aType2 == MaterialType.MartensiticSteel || aType2 == MaterialType.AusteniticSteel
                        || aType2 == MaterialType.NickelChromeSteel || aType2 == MaterialType.NickelCopperSteel
                        || aType2 == MaterialType.Other || aType2 == MaterialType.Composite)
                        return true;
                    break;
                case MaterialType.HDPE:
                    if (aType2 == MaterialType.HDPE)
                        return true;
                    break;
                case MaterialType.RCCMRx:
                    if (aType2 == MaterialType.RCCMRx)
                        return true;
                    break;
            }

            // Any aType1 not named in a case ends here and gives false, even when aType2 is the
            // same value.
            return false;
        }

        /// <summary>
        /// Converts the model's temperatures, density and HDPE expansion coefficient to MKS using
        /// aModel.Units, then builds the material through the full overload.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Material CreatePipeMaterial(Model aModel, MaterialModel aPipeMaterial)
        {
            return CreatePipeMaterial(aPipeMaterial.Denomination, aPipeMaterial.Description, aPipeMaterial.MaterialType,
                aModel.Units.ConvertTemperatureToMKS(aPipeMaterial.RefTemp), aModel.Units.ConvertTemperatureToMKS(aPipeMaterial.MaxTemperature),
                aPipeMaterial.ThermalExpansionOption, aModel.Units.ConvertToMKS(UNIT.Density, aPipeMaterial.RO), aPipeMaterial.SG,
                aPipeMaterial.GetProperties(aModel.Units, true), aModel.Units.ConvertToMKS(UNIT.ThermalExpansionCoefficient, aPipeMaterial.HDPE_EX),
                aPipeMaterial.HDPE_Spec, aPipeMaterial.RCCMRx_Spec);
        }

        /// <summary>
        /// Same conversion as the Model overload but with the Units object passed in directly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Material CreatePipeMaterial(Units aUnits, MaterialModel aPipeMaterial)
        {
            return CreatePipeMaterial(aPipeMaterial.Denomination, aPipeMaterial.Description, aPipeMaterial.MaterialType,
                aUnits.ConvertTemperatureToMKS(aPipeMaterial.RefTemp), aUnits.ConvertTemperatureToMKS(aPipeMaterial.MaxTemperature),
                aPipeMaterial.ThermalExpansionOption, aUnits.ConvertToMKS(UNIT.Density, aPipeMaterial.RO), aPipeMaterial.SG,
                aPipeMaterial.GetProperties(aUnits, true), aUnits.ConvertToMKS(UNIT.ThermalExpansionCoefficient, aPipeMaterial.HDPE_EX),
                aPipeMaterial.HDPE_Spec, aPipeMaterial.RCCMRx_Spec);
        }

        /// <summary>
        /// The concrete class depends only on aType: HDPE, RCCMRx, or RegularMaterial for every
        /// other type. Each object is built with -1 as its constructor argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Material CreatePipeMaterial(string aName, string aDescription, MaterialType aType, double aRefTemperature, 
            double aMaxTemperature, int aThermalExpansionOption, double aDensity, double aPoisson,
            SortedList<double, Dictionary<string, double>> aProperties, double aHDPEThermalExpansionCoef, HDPESpec aHDPESpec, string aRCCMRxSpec)
        {
            Material m;

            switch (aType)
            {
                case MaterialType.HDPE:
                        // The HDPE material receives the thermal expansion coefficient and HDPE
                        // spec, but not aProperties or aThermalExpansionOption.
                        m = new HDPEMaterial(-1)
                        {
                            Name = aName,
                            Description = aDescription,
                            Type = aType,
                            RefTemperature = aRefTemperature,
                            MaxTemperature = aMaxTemperature,
                            ThermalExpansionOption = 2, // it's forced to be 2 for HDPE
                            Density = aDensity,
                            Poisson = aPoisson,
                            EX = aHDPEThermalExpansionCoef,
                            Spec = aHDPESpec
                        };
                    break;
                case MaterialType.RCCMRx:
                    {
                        // Only name, description and spec are set for RCCMRx; temperatures,
                        // density, Poisson and properties passed in are not stored.
                        m = new RCCMRxMaterial(-1)
                        {
                            Name = aName,
                            Description = aDescription,
                            Spec = aRCCMRxSpec
                        };
                    }
                    break;
                default:
                        m = new RegularMaterial(-1)
                        {
                            Name = aName,
                            Description = aDescription,
                            Type = aType,
                            RefTemperature = aRefTemperature,
                            MaxTemperature = aMaxTemperature,
                            ThermalExpansionOption = aThermalExpansionOption,
                            Density = aDensity,
                            Poisson = aPoisson,
                            Properties = aProperties
                        };
                    break;
            }

            return m;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetMaterialID(Material material)
        {
            // HDPE materials get a composed code, RCCMRx materials get a prefixed spec, and every
            // other material returns its Name.
            HDPEMaterial hdpe = material as HDPEMaterial;

            if (hdpe != null)
            {
                int hundred;

                // EX is compared within 1e-09 against three fixed values giving a base of 2000,
                // 3000 or 4000; an EX matching none of them falls back to 2000.
                if (Compare.Equal(hdpe.EX, 0.00018, 1e-09))
                    hundred = 2000;
                else if (Compare.Equal(hdpe.EX, 0.000162, 1e-09))
                    hundred = 3000;
                else if (Compare.Equal(hdpe.EX, 0.000144, 1e-09))
                    hundred = 4000;
                else
                    hundred = 2000;

                // Only RefTemperature values exactly 20, 25 or 15 change the base; any other value
                // leaves it as set above.
                if (hdpe.RefTemperature == 20)
                {
                    hundred += 0;
                }
                else if (hdpe.RefTemperature == 25)
                {
                    hundred += 25;
                }
                else if (hdpe.RefTemperature == 15)
                {
                    hundred += 15;
                }

                int last;

                // The default spec value is tested first and gives 2; ASTM gives 4, ASME gives 3,
                // and anything else 1.
                if (hdpe.Spec == default(HDPESpec))
                    last = 2;
                else if (hdpe.Spec == HDPESpec.ASTM)
                    last = 4;
                else if (hdpe.Spec == HDPESpec.ASME)
                    last = 3;
                else
                    last = 1;

                // Example: EX 0.000162, RefTemperature 25 and spec ASME, if ASME is not the
                // default value, give 3000 + 25 and suffix 3, so "3025-3".
                return String.Format("{0}-{1}", hundred, last);
            }

            RCCMRxMaterial rccm = material as RCCMRxMaterial;

            if (rccm != null)
                return "RCC-MRx " + rccm.Spec;

            return material.Name;
        }
    }
}
