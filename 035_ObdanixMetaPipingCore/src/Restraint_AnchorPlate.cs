/*
 * Builds anchor plate restraints and swaps them in as undoable commands. CreateAnchorPlateCommand
 * sets up a deep copy of an edited plate in its constructor and registers material commands as
 * children. On Redo it puts that copy into the model's Restraints, and Undo takes it out again in
 * mirrored order. ModifyRestraintsToAnchorPlateCommand chains the removal of one existing
 * restraint with such a creation at the same node, so the two steps undo together.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class CreateAnchorPlateCommand : BaseCommand
    {
        private Node m_Node;
        private CoordinateSystem m_CoordinateSystem;
        private string m_Level;
        private double m_Dx;
        private double m_Dy;
        private double m_Dz;
        private double m_Rx;
        private double m_Ry;
        private double m_Rz;
        private Layer m_Layer;
        /// <summary>
        /// This is the model object the command adds and removes. The same instance is used on
        /// every Redo, so an undo followed by a redo brings back the identical plate.
        /// </summary>
        private AnchorPlate m_AnchorPlate;
        private AnchorPlate m_SourceAnchorPlate;
        private AddMaterialCommand m_AddMaterialCommand;
        private AddMaterialCommand m_AddSecondMaterialCommand;
        private Element m_AttachedElement;

        /// <summary>
        /// An anchor plate at aNode made from a copy of aSourceAnchorPlate (the plate the page edits)
        /// with the given frame, stiffnesses, layer and label; the plate and weld materials, when given,
        /// are added (or reused) by child commands.
        /// </summary>
        public CreateAnchorPlateCommand(Model aConceptionModel, Node aNode, CoordinateSystem aCoordinateSystem, Element aAttachedElement, string aLevel,
            double aDx, double aDy, double aDz, double aRx, double aRy, double aRz, Layer aLayer, AnchorPlate aSourceAnchorPlate,
            MaterialModel aPlateMaterial, MaterialModel aWeldMaterial)
            : base(aConceptionModel)
        {
            m_Node = aNode;
            m_CoordinateSystem = aCoordinateSystem;
            m_AttachedElement = aAttachedElement;
            m_Level = aLevel;
            m_Dx = aDx;
            m_Dy = aDy;
            m_Dz = aDz;
            m_Rx = aRx;
            m_Ry = aRy;
            m_Rz = aRz;
            m_Layer = aLayer;
            m_SourceAnchorPlate = aSourceAnchorPlate;
            // Cloning keeps later edits to the source plate from reaching the plate placed in the
            // model. The source plate itself never enters Restraints.
            m_AnchorPlate = aSourceAnchorPlate.DeepClone();
            m_AnchorPlate.Node = aNode;
            m_AnchorPlate.LCS = aCoordinateSystem;
            m_AnchorPlate.AttachedElement = aAttachedElement;
            m_AnchorPlate.Level = aLevel;
            // The translational arguments aDx..aDz go into Kx..Kz and aRx..aRz go into Krx..Krz,
            // as stiffnesses rather than as a direction.
            m_AnchorPlate.Kx = aDx;
            m_AnchorPlate.Ky = aDy;
            m_AnchorPlate.Kz = aDz;
            m_AnchorPlate.Krx = aRx;
            m_AnchorPlate.Kry = aRy;
            m_AnchorPlate.Krz = aRz;
            m_AnchorPlate.Layer = aLayer;
            // A null material creates no child command and leaves the plate material as the clone
            // carried it.
            if (aPlateMaterial != null)
            {
                m_AddMaterialCommand = new AddMaterialCommand(aConceptionModel, new CurrentPipingValues { SpecMaterial = aPlateMaterial });
                AddChild(m_AddMaterialCommand);
                // The material is read from the child right after it is built, so the plate refers
                // to that object before any Redo has run.
                m_AnchorPlate.PlateMaterial = m_AddMaterialCommand.Material;
            }
            if (aWeldMaterial != null)
            {
                m_AddSecondMaterialCommand = new AddMaterialCommand(aConceptionModel, new CurrentPipingValues { SpecMaterial = aWeldMaterial });
                AddChild(m_AddSecondMaterialCommand);
                m_AnchorPlate.WeldMaterial = m_AddSecondMaterialCommand.Material;
            }
        }

        public override void Redo()
        {
            // The base step runs before the plate is added, and Undo calls it only after removing
            // the plate, so the two stay in mirrored order.
            base.Redo();

            this.conceptionModel.Restraints.Add(m_AnchorPlate);
        }

        public override void Undo()
        {
            this.conceptionModel.Restraints.Remove(m_AnchorPlate);
            base.Undo();
        }
    }

    public class ModifyRestraintsToAnchorPlateCommand : BaseCommand
    {
        /// <summary>
        /// Replaces aRestraint by an anchor plate at its node (see CreateAnchorPlateCommand).
        /// </summary>
        public ModifyRestraintsToAnchorPlateCommand(Model aConceptionModel, Restraint aRestraint, CoordinateSystem aCoordinateSystem, Element aAttachedElement, string aLevel,
            double aDx, double aDy, double aDz, double aRx, double aRy, double aRz, Layer aLayer, AnchorPlate aSourceAnchorPlate,
            MaterialModel aPlateMaterial, MaterialModel aWeldMaterial)
            : base(aConceptionModel)
        {
            // The removal child is registered before the creation child. The node is read from
            // aRestraint here, while the restraint still carries it.
            AddChild(new RemoveRestraintCommand(aConceptionModel, new List<Restraint> { aRestraint }));
            AddChild(new CreateAnchorPlateCommand(aConceptionModel, aRestraint.Node, aCoordinateSystem, aAttachedElement, aLevel, aDx, aDy, aDz, aRx, aRy, aRz,
                                                  aLayer, aSourceAnchorPlate, aPlateMaterial, aWeldMaterial));
        }

    }


}
