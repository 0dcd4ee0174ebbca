/*
 * CurrentPipingValues is a flat record of the piping values in effect for an edit: layer, label,
 * material and section with their specification objects, plus bend, reducer, node, long-weld,
 * effective-size and beam data. Its static factories build one from a node, a piping, a pipe
 * specification or a material, and each fills only its own subset, leaving every other field at
 * its default (null, zero or false). Clone makes a new instance by assigning field to field, so
 * reference-typed fields end up shared between the original and the copy rather than duplicated.
 * CurrentTeeValues holds a tee type, sizes and a set of plain values with a matching Clone, and
 * SpecOptions carries a single radius-check flag.
 */
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// This class use for current Value of Piping object
    /// </summary>
    public class CurrentPipingValues
    {
        /// <summary>
        /// Layer and the specification objects below are references: Clone shares them, while the
        /// factories that set SpecMaterial, SpecPipe and SpecSection always create new instances
        /// and fill those, so the result never points at a piping's own Material or Section object.
        /// </summary>
        public Layer Layer;
        public string Label;
        public string MaterialName;
        public MaterialModel SpecMaterial;
        public string SectionName;
        public PipeModel SpecPipe;
        public SpecificationPipe SpecSection;
        /// <summary>
        /// None of the factories in this class set IsGlue, so every value they build has it false;
        /// Clone carries it over.
        /// </summary>
        public bool IsGlue;

      /// <summary>
      /// Bending Property Values
      /// </summary>
        public double MKS_BendRadius;
        public bool MKS_BendMiter;
        public double MKS_BendSpacing;
        public int MKS_BendElements;
        public int MKS_BendFlange;
        public double MKS_BendFlex;
        public SpecificationBend SpecBend;

      /// <summary>
      /// Reducer Property Values
      /// </summary>
        public double MKS_ReducerLength;
        public double MKS_ReducerAngle;
        public double MKS_ReducerFlexibilityFactor;
        public double MKS_ReducerL12;
        public double MKS_ReducerR12;
        public SpecificationReducer SpecReducer;

      /// <summary>
      /// Node Property Values
      /// </summary>
        public JointType NodeJointType;
        public double MKS_NodeMismatch;
        public double MKS_NodeFilletLength;
        public double MKS_NodeTMax;
        public string NextNodeName;
        /// <summary>
        /// Cycles 0, 1, 2 as nodes are added (AddNodeCommand).
        /// </summary>
        public int Coordinate;

         /// <summary>
         /// Long weld information
         /// </summary>
        public LongWeldType LongWeldType;
        public double MKS_LongWeldMismatch;

        /// <summary>
        /// Effective Property Values
        /// </summary>
        public double MKS_EffectiveDiameter;
        public double MKS_EffectiveThickness;

        // Beam
        public BeamSection MKS_SpecBeamSection;
        public BeamExtremity BeamExtremity1;
        public BeamExtremity BeamExtremity2;
        public int BeamIndexExtremity1;
        public int BeamIndexExtremity2;
        public double BeamOffset1;
        public double BeamOffset2;
        public Joint BeamJoint1;
        public Joint BeamJoint2;
        public MaterialModel Joint1PlateMaterial;
        public MaterialModel Joint1BoltMaterial;
        public MaterialModel Joint2PlateMaterial;
        public MaterialModel Joint2BoltMaterial;
        public MaterialModel Joint1WeldMaterial;
        public MaterialModel Joint2WeldMaterial;

        /// <summary>
        /// Beam checking data
        /// </summary>
        public double BeamBucklingX;
        public double BeamBucklingY;
        public double BeamBucklingZ;
        public LTBModel BeamLTBModel;
        public bool BeamIsCable;

        /// Model checking flag
        public bool CheckModel; // Tells if we must check partially or entire model

        /// <summary>
        /// Clone itself and return itself
        /// </summary>
        /// <returns></returns>
        public CurrentPipingValues Clone()
        {
            // Object initializer assignment: value-typed fields are copied, while Layer, the
            // specification objects, the beam section, joints and joint materials are the same
            // objects in both instances, so changing one of them through the clone also changes it
            // for the original.
            CurrentPipingValues cloneValues = new CurrentPipingValues()
            {
                Layer = this.Layer,
                Label = this.Label,
                MaterialName = this.MaterialName,
                SpecMaterial = this.SpecMaterial,
                SectionName = this.SectionName,
                SpecPipe = this.SpecPipe,
                SpecSection = this.SpecSection,
                // Bend Values
                MKS_BendRadius = this.MKS_BendRadius,
                MKS_BendMiter = this.MKS_BendMiter,
                MKS_BendSpacing = this.MKS_BendSpacing,
                MKS_BendElements = this.MKS_BendElements,
                MKS_BendFlange = this.MKS_BendFlange,
                MKS_BendFlex = this.MKS_BendFlex,
                SpecBend = this.SpecBend,
                // Reducer Values
                MKS_ReducerLength = this.MKS_ReducerLength,
                MKS_ReducerAngle = this.MKS_ReducerAngle,
                MKS_ReducerFlexibilityFactor = this.MKS_ReducerFlexibilityFactor,
                MKS_ReducerL12 = this.MKS_ReducerL12,
                MKS_ReducerR12 = this.MKS_ReducerR12,
                SpecReducer = this.SpecReducer,
                // Node Values
                NodeJointType = this.NodeJointType,
                MKS_NodeMismatch = this.MKS_NodeMismatch,
                MKS_NodeFilletLength = this.MKS_NodeFilletLength,
                MKS_NodeTMax = this.MKS_NodeTMax,
                NextNodeName = this.NextNodeName,
                // Long weld values
                LongWeldType = this.LongWeldType,
                MKS_LongWeldMismatch = this.MKS_LongWeldMismatch,
                // Effective Property Values
                MKS_EffectiveDiameter = this.MKS_EffectiveDiameter,
                MKS_EffectiveThickness = this.MKS_EffectiveThickness,
                // Beam
                MKS_SpecBeamSection = this.MKS_SpecBeamSection,
                BeamExtremity1 = this.BeamExtremity1,
                BeamExtremity2 = this.BeamExtremity2,
                BeamIndexExtremity1 = this.BeamIndexExtremity1,
                BeamIndexExtremity2 = this.BeamIndexExtremity2,
                BeamOffset1 = this.BeamOffset1,
                BeamOffset2 = this.BeamOffset2,
                BeamJoint1 = this.BeamJoint1,
                BeamJoint2 = this.BeamJoint2,
                Joint1PlateMaterial = this.Joint1PlateMaterial,
                Joint1BoltMaterial = this.Joint1BoltMaterial,
                Joint1WeldMaterial = this.Joint1WeldMaterial,
                Joint2PlateMaterial = this.Joint2PlateMaterial,
                Joint2BoltMaterial = this.Joint2BoltMaterial,
                Joint2WeldMaterial = this.Joint2WeldMaterial,
                BeamBucklingX = this.BeamBucklingX,
                BeamBucklingY = this.BeamBucklingY,
                BeamBucklingZ = this.BeamBucklingZ,
                BeamLTBModel = this.BeamLTBModel,
                BeamIsCable = this.BeamIsCable,

                // Model answer
                CheckModel = this.CheckModel,

                // Glue Information
                IsGlue = this.IsGlue
            };
            return cloneValues;
        }

        /// <summary>
        /// Only NodeJointType is taken from the node; the result has no material, section or layer,
        /// so callers needing those must fill them afterwards.
        /// </summary>
        public static CurrentPipingValues CreateCurrentPipingValuesFromNode(Model aModel, Node aNode)
        {
            CurrentPipingValues CurrentValues = new CurrentPipingValues();

            CurrentValues.NodeJointType = aNode.JointType;

            return CurrentValues;
        }

        public static CurrentPipingValues CreateCurrentPipingValuesFromPiping(Model aModel, Piping aPiping)
        {
            CurrentPipingValues CurrentValues = new CurrentPipingValues();

            CurrentValues.Layer = aPiping.Layer;
            CurrentValues.Label = aPiping.Label;
            // Material.Name and Section.Name are read directly, so a piping with a null Material
            // or Section throws NullReferenceException here before anything is returned.
            CurrentValues.MaterialName = aPiping.Material.Name;
            CurrentValues.SpecMaterial = new MaterialModel("");
            CurrentValues.SpecMaterial.Clone(aModel, aPiping.Material);
            CurrentValues.SectionName = aPiping.Section.Name;
            CurrentValues.SpecPipe = new PipeModel("", "");
            CurrentValues.SpecPipe.Clone(aModel, aPiping.Section);
            CurrentValues.SpecSection = new SpecificationPipe();
            CurrentValues.SpecSection.Clone(aModel, aPiping);

            // The is-check guards each as-cast below, so the casts never yield null inside this
            // block.
            if (aPiping is Bend)
            {
                CurrentValues.MKS_BendRadius = (aPiping as Bend).Radius;
                CurrentValues.MKS_BendMiter = (aPiping as Bend).Miter;
                CurrentValues.MKS_BendSpacing = (aPiping as Bend).Spacing;
                CurrentValues.MKS_BendElements = (aPiping as Bend).NbDivisions;
                CurrentValues.MKS_BendFlange = (aPiping as Bend).NbFlanges;
                CurrentValues.MKS_BendFlex = (aPiping as Bend).UserFlex;
            }
            // The joint type comes from the piping's second node (Node2), not its first.
            CurrentValues.NodeJointType = aPiping.Node2.JointType;
            CurrentValues.LongWeldType = aPiping.LongWeldType;
            CurrentValues.MKS_LongWeldMismatch = aPiping.LongWeldMismatch;
            CurrentValues.MKS_EffectiveDiameter = aPiping.EffectiveDiameter;
            CurrentValues.MKS_EffectiveThickness = aPiping.EffectiveThickness;

            return CurrentValues;
        }

        /// <summary>
        /// Unlike the piping factory, this one copies the given objects through the one-argument
        /// Clone overloads, without the model, and leaves Label null.
        /// </summary>
        public static CurrentPipingValues CreateCurrentPipingValuesFromSpec(Model aModel, string aMaterialName, MaterialModel aMaterialModel, string aSectionName, PipeModel aPipeModel, SpecificationPipe aSpecificationPipe, Layer aLayer)
        {
            CurrentPipingValues CurrentValues = new CurrentPipingValues()
            {
                Layer = aLayer,
                MaterialName = aMaterialName,
                SpecMaterial = new MaterialModel("")
            };
            CurrentValues.SpecMaterial.Clone(aMaterialModel);
            CurrentValues.SectionName = aSectionName;
            CurrentValues.SpecPipe = new PipeModel("", "");
            CurrentValues.SpecPipe.Clone(aPipeModel);
            CurrentValues.SpecSection = new SpecificationPipe();
            CurrentValues.SpecSection.Clone(aSpecificationPipe);

            CurrentValues.NodeJointType = aSpecificationPipe.Connection;
            CurrentValues.LongWeldType = aSpecificationPipe.LongWeldType;

            // The specification stores the mismatch in model units, so it is converted to MKS with
            // the Diameter unit; the piping factory above reads LongWeldMismatch from the piping
            // without any conversion.
            CurrentValues.MKS_LongWeldMismatch = aModel.Units.ConvertToMKS(UNIT.Diameter, aSpecificationPipe.LongWeldMismatch);

            return CurrentValues;
        }

        /// <summary>
        /// Only the material name and a new MaterialModel filled from aMaterial are set; every
        /// other field stays at its default.
        /// </summary>
        public static CurrentPipingValues CreateCurrentPipingValuesFromMaterial(Model aModel, Material aMaterial)
        {
            CurrentPipingValues CurrentValues = new CurrentPipingValues()
            {
                MaterialName = aMaterial.Name,
                SpecMaterial = new MaterialModel("")
            };
            CurrentValues.SpecMaterial.Clone(aModel, aMaterial);

            return CurrentValues;
        }
    }

    public partial class CurrentTeeValues
    {
        public TeeType Type;
        public double TN;
        public double RP;
        public double PD;
        public double R2;
        public double RX;
        public double RE;
        public double L1;
        public bool VariableThickness;
        public double CollectorSize;
        public double BranchSize;

        /// <summary>
        /// Leaves all fields at their defaults, so Type is its default value and every size is zero
        /// until assigned.
        /// </summary>
        public CurrentTeeValues()
        {
        }

        public CurrentTeeValues(TeeType aType, double aTN, double aRP, double aPD, double aR2, double aRX, double aRE, double aL1, bool aVariableThickness, double aCollectorSize, double aBranchSize)
        {
            Type = aType;
            TN = aTN;
            RP = aRP;
            PD = aPD;
            R2 = aR2;
            RX = aRX;
            RE = aRE;
            L1 = aL1;
            VariableThickness = aVariableThickness;
            CollectorSize = aCollectorSize;
            BranchSize = aBranchSize;
        }

        /// <summary>
        /// Passes the eleven values through the full constructor in declaration order, so
        /// reordering constructor parameters means changing this call too.
        /// </summary>
        public CurrentTeeValues Clone()
        {
            return new CurrentTeeValues(this.Type, this.TN, this.RP, this.PD, this.R2, this.RX, this.RE, this.L1, this.VariableThickness, this.CollectorSize, this.BranchSize);
        }
    }

    /// <summary>
    /// Wraps a single flag; CheckRadius is false on a new instance until set.
    /// </summary>
    public class SpecOptions
    {
        private bool m_CheckRadius;

        public bool CheckRadius { get => m_CheckRadius; set => m_CheckRadius = value; }
    }
}
