using System.Collections.Generic;
using Obdanix.Helper;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// This command removes a material to model.
    /// </summary>
    public class RemoveMaterialCommand : BaseCommand
    {
        private Material m_Material;
        /// <summary>
        /// A material still in use is left in the model, and both Redo and Undo then do nothing.
        /// </summary>
        private bool m_IsUsed;

        /// <summary>
        /// Removes the material of aElement unless another element of the model still uses it.
        /// </summary>
        public RemoveMaterialCommand(Model aConceptionModel, Element aElement)
            : base(aConceptionModel)
        {
            m_Material = aElement.Material;
            m_IsUsed = aConceptionModel.Elements.Exists(e => e != aElement && e.Material == m_Material);
        }

        /// <inheritdoc />
        public override void Redo()
        {
            if (!m_IsUsed)
                conceptionModel.Materials.Remove(m_Material);
        }
        
        /// <inheritdoc />
        public override void Undo()
        {
            if (!m_IsUsed)
                conceptionModel.Materials.Add(m_Material);
        }
    }
}
