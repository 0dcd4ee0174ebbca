/*
 * Defines the undo/redo base for model edits. A command keeps the model it works on and a list of
 * child commands. Redo runs the children in the order they were added and Undo runs them in
 * reverse, so a compound edit unwinds the way it was built. Subclasses add children in their
 * constructors and either extend these methods or replace them. CreateRestraints is a shared
 * helper that builds one restraint per node for the commands that create restraints.
 */
using System.Collections.Generic;
using System.Linq;

namespace Obdanix.MetaPiping.Core
{
    public class CommandInfos
    {
        public string Name;

        public Dictionary<string, string> Params;
    }

    public class BaseCommand
    {
        private CommandList childCommands;

        protected CommandInfos commandInfos;

        protected Model conceptionModel;

        public bool NeedToReloadModelAfterCommand;

        public bool NeedToSaveModelAfterCommand;

        public BaseCommand(Model aConceptionModel)
        {
            conceptionModel = aConceptionModel;
            childCommands = new CommandList();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void Redo()
        {
            foreach (BaseCommand childCommand in childCommands)
            {
                childCommand.Redo();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void Undo()
        {
            // Reverse order lets a later child rely on what an earlier child created, such as a
            // bend's nodes, and still be undone before it.
            foreach (BaseCommand childCommand in this.childCommands.Reverse<BaseCommand>())
            {
                childCommand.Undo();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddChild(BaseCommand childCommand) => childCommands.Add(childCommand);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual CommandInfos GetInfos() => commandInfos;

        /// <summary>
        /// One restraint per node, in the given frame, level, layer and label, the rest set by aSet; the attached element of node i is the i-th of the list.
        /// </summary>
        protected static List<T> CreateRestraints<T>(List<Node> aNodes, CoordinateSystem aCoordinateSystem, List<Element> aAttachedElements, string aLevel,
            Layer aLayer, string aLabel, System.Action<T> aSet) where T : Restraint, new()
        {
            var restraints = new List<T>();
            for (int i = 0; i < aNodes.Count; i++)
            {
                var restraint = new T { Node = aNodes[i], LCS = aCoordinateSystem, Level = aLevel, Layer = aLayer, Label = aLabel,
                    AttachedElement = aAttachedElements != null && i < aAttachedElements.Count ? aAttachedElements[i] : null };
                // aSet runs after the common fields are set, so it can also overwrite them.
                aSet(restraint);
                restraints.Add(restraint);
            }
            return restraints;
        }
    }
}
