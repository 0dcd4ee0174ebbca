namespace Obdanix.MetaPiping.Core
{
    public class AddBranchCommand : BaseCommand
    {
        /// <summary>
        /// Draws a branch pipe from the tee's node to aNode (a new node at the tee's node + (aDX, aDY,
        /// aDZ) when null) and adds the tee there, its runs being the pipes already at the node.
        /// </summary>
        public AddBranchCommand(Model aConceptionModel, Tee aTee, Node aNode, double aDX, double aDY, double aDZ, CurrentTeeValues aTeeValues, CurrentPipingValues aCurrentPipingValues)
            : base(aConceptionModel)
        {
            if (aTee.Run1 == null)
                aTee.Run1 = ModelHelper.GetPreviousElementOnNode(aTee.Node) as Pipe;
            if (aTee.Run2 == null)
                aTee.Run2 = ModelHelper.GetNextElementOnNode(aTee.Node) as Pipe;
            AddPipeCommand branch = new AddPipeCommand(aConceptionModel, aTee.Node, aNode, aDX, aDY, aDZ, 0, 0, 0, aCurrentPipingValues, -1);
            AddChild(branch);
            aTee.Branch = branch.Pipe;
            AddChild(new AddTeeCommand(aConceptionModel, aTee, aTeeValues));
        }

        /// <summary>
        /// Returns a fixed value.
        /// </summary>
        internal static bool ComputeValue()
        {
            return true;
        }

        internal static bool WriteValue()
        {
            return false;
        }
    }
}
