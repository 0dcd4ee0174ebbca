/*
 * Removes one tee from the model's Tees collection, keyed by its node, on Redo, and adds the same
 * tee back under that node on Undo. No pipe axes are touched.
 */
namespace Obdanix.MetaPiping.Core
{
    public class RemoveTeeCommand : BaseCommand
    {
        private Tee m_Tee;

        public RemoveTeeCommand(Model aConceptionModel, Tee aTee)
            : base(aConceptionModel)
        {
            m_Tee = aTee;
        }

        public override void Redo()
        {
            conceptionModel.Tees.Remove(m_Tee.Node);
        }

        public override void Undo()
        {
            conceptionModel.Tees.Add(m_Tee.Node, m_Tee);
        }

        internal static bool ManageValue()
        {
            return true;
        }

        internal static bool CancelValue()
        {
            return false;
        }
    }
}
