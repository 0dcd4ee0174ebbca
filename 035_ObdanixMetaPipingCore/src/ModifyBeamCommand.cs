using System.Windows.Media.Media3D;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    using Obdanix.Helper;

    /// <summary>
    /// Applies an edit by swapping the beam's contents with a helper beam, so one swap applies the
    /// edit and the same swap reverts it.
    /// </summary>
    public class ModifyBeamCommand : BaseCommand
    {
        /// <summary>
        /// The value of the beam.
        /// </summary>
        private Beam _Beam;

        /// <summary>
        /// The helper object (which is our neutral state).
        /// </summary>
        private Beam helperBeam;

        /// <summary>
        /// Whether the modification applies to the beam.
        /// </summary>
        private bool isApplicable;

        /// <summary>
        /// Gives aBeam the section, material and beam values of the current values.
        /// </summary>
        public ModifyBeamCommand(Model aConceptionModel, Beam aBeam, CurrentPipingValues aCurrentPipingValues)
            : this(aConceptionModel, aBeam, aBeam.MassModel, aBeam.Mass, aBeam.XDir.X, aBeam.XDir.Y, aBeam.XDir.Z, aCurrentPipingValues)
        {
        }

        public ModifyBeamCommand(Model aConceptionModel, Beam aBeam, MassModel aMassModel, double aMass, double aXX, double aXY, double aXZ, CurrentPipingValues aCurrentPipingValues)
            : base(aConceptionModel)
        {
            _Beam = aBeam;
            helperBeam = (Beam)aBeam.ShallowClone();
            helperBeam.MassModel = aMassModel;
            helperBeam.Mass = aMass;
            helperBeam.XDir = new Vector3D(aXX, aXY, aXZ);
            isApplicable = aCurrentPipingValues != null;
            if (!isApplicable)
                return;
            if (aCurrentPipingValues.SpecMaterial != null)
            {
                ElementCommandHelper.UpdateMaterial(this, aConceptionModel, aBeam, aCurrentPipingValues, out Material material);
                helperBeam.Material = material;
            }
            ElementCommandHelper.SetBeamValues(this, aConceptionModel, helperBeam, aCurrentPipingValues);
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            // When the edit does not apply, both directions do nothing, which keeps redo and undo
            // symmetric.
            if (isApplicable)
            {
                base.Redo();

                // After this swap the helper holds the values from before the edit.
                ModelHelper.SwapContents(_Beam, helperBeam);

                // Refreshes the nodes held by the beam after the swap.
                ModelHelper.SetNodeCoorInput(_Beam.Node1);
                ModelHelper.SetNodeCoorInput(_Beam.Node2);
            }
        }

        /// <summary>
        /// Un-executes the command.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            if (isApplicable)
            {
                // The swap comes before the base undo, mirroring redo where the base call comes
                // first.
                ModelHelper.SwapContents(_Beam, helperBeam);

                // super !
                base.Undo();

                // Refreshes the nodes held by the beam once its earlier contents are restored.
                ModelHelper.SetNodeCoorInput(_Beam.Node1);
                ModelHelper.SetNodeCoorInput(_Beam.Node2);
            }
        }
    }
}
