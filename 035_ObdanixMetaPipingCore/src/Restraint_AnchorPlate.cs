using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Creates one anchor plate; child commands run through base.Redo and base.Undo.
    /// </summary>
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
        private AnchorPlate m_AnchorPlate;
        private AnchorPlate m_SourceAnchorPlate;
        private AddMaterialCommand m_AddMaterialCommand;
        private AddMaterialCommand m_AddSecondMaterialCommand;
        private Element m_AttachedElement;

        public override void Redo()
        {
            // Children run before the plate is added, so anything the plate depends on is in the
            // model first.
            base.Redo();

            this.conceptionModel.Restraints.Add(m_AnchorPlate);
        }

        public override void Undo()
        {
            // Reverse of Redo: the plate leaves the model before the children are undone.
            this.conceptionModel.Restraints.Remove(m_AnchorPlate);
            base.Undo();
        }
    }

    public class ModifyRestraintsToAnchorPlateCommand : BaseCommand
    {
    }


}
