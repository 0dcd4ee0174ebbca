using System.Collections.Generic;

using Obdanix.SDK.Geometries;
using Obdanix.SDK.Geometries.Map;
using Obdanix.SDK.Commands;
using Obdanix.Controls.ViewModels;
using Obdanix.SDK.Graphics;
using Obdanix.SDK.Graphics.Ribbon;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Adds its nonlinear restraints on Redo and removes the same instances on Undo.
    /// </summary>
    public class CreateNonLinearRestraintCommand : BaseCommand
    {
        private List<NonLinearRestraint> m_RestraintList;
        public override void Redo()
        {
            foreach (NonLinearRestraint item in this.m_RestraintList)
            {
                this.conceptionModel.Restraints.Add(item);
            }
        }

        public override void Undo()
        {
            foreach (NonLinearRestraint item in this.m_RestraintList)
            {
                this.conceptionModel.Restraints.Remove(item);
            }
        }
    }
}
