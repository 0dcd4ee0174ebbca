using System.Windows.Media.Media3D;
using System.Runtime.CompilerServices;

using Newtonsoft.Json;
namespace Obdanix.MetaPiping.Core
{
    using Obdanix.Helper;

    /// <summary>
    /// Adds one beam to the model under a system id; undo removes it from the same system and
    /// refreshes both end nodes.
    /// </summary>
    public class AddBeamCommand : BaseCommand
    {
        /// <summary>
        /// A beam of the section, material and beam values of the current values, from aNode1 to
        /// aNode2 (a new node when null).
        /// </summary>
        public AddBeamCommand(Model aConceptionModel, Node aNode1, Node aNode2, double aDX, double aDY, double aDZ, MassModel aMassModel, double aMass,
                              double aXX, double aXY, double aXZ, CurrentPipingValues aCurrentPipingValues, int aSystemId = -1)
            : base(aConceptionModel)
        {
            Beam = new Beam();
            ElementCommandHelper.SetUpElement(this, aConceptionModel, Beam, aNode1, aNode2, aDX, aDY, aDZ, aXX, aXY, aXZ, aCurrentPipingValues);
            Beam.MassModel = aMassModel;
            Beam.Mass = aMass;
            ElementCommandHelper.SetBeamValues(this, aConceptionModel, Beam, aCurrentPipingValues);
            m_SystemId = aSystemId;
        }

        /// <summary>
        /// The added beam.
        /// </summary>
        public Beam Beam { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; } 

        /// <summary>
        /// The system (action) id in which the beam has been assigned.
        /// </summary>
        int m_SystemId;

        /// <summary>
        /// Whether the beam's material and section must be linked to the model's ones.
        /// </summary>
        bool m_LinkToModel;

        /// <summary>
        /// Executes the command.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            // Linking happens before the base call and the insertion, so the beam enters the model
            // holding the model's own material and section instances rather than separate copies.
            if (m_LinkToModel)
            {
                // link to the current section.
                this.Beam.Material  = ModelHelper  .FindMaterial(conceptionModel, this.Beam.Material.Name);
                
                this.Beam.Section   =   ModelHelper.FindSection(conceptionModel, this.Beam.Section);
            }

            // super.
            base.Redo();

            // add.
            ModelHelper.AddElementToModel(conceptionModel, this.Beam, m_SystemId);

            // Both end nodes are refreshed after insertion, when the beam is already part of the
            // model.
            ModelHelper.SetNodeCoorInput(this.Beam.Node1);
            ModelHelper.SetNodeCoorInput(this.Beam.Node2);
        }

        /// <summary>
        /// Un-executes the command.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            // remove.
            ModelHelper.RemoveElementFromModel(conceptionModel, this.Beam, m_SystemId);

            // super.
            base.Undo();

            // Undo runs in reverse order: remove first, then the base undo, then refresh the nodes
            // the beam left.
            ModelHelper.SetNodeCoorInput(this.Beam.Node1);
            ModelHelper.SetNodeCoorInput(this.Beam.Node2);
        }
    }
}
