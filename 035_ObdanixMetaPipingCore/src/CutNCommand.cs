/*
 * Splits one pipe into several equal, collinear pipes as an undoable edit. The constructor builds
 * every new node and pipe clone once and links them to each other, leaving the original pipe
 * unchanged. Redo inserts them into the model, shortens the original to end at the first new node,
 * and hands its far node, tee slot and loads to the parts. Undo reverses those steps, and the same
 * objects are reused on each Redo after an Undo.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Media.Media3D;
using Obdanix.Wrappers;
using Newtonsoft.Json;

namespace Obdanix.MetaPiping.Core
{
    public class CutNCommand : BaseCommand
    {
        private Pipe _pipe;
        /// <summary>
        /// Position in Elements just after the original pipe; Redo inserts the new pipes from here
        /// and Undo removes them from here.
        /// </summary>
        private int _elementIndex;
        private int _count;
        private Tee _tee;
        private int _teeMember;
        private List<Pipe> _newPipes;
        private List<Node> _newNodes;

        /// <summary>
        /// Cuts aPipe into aCount equal pipes; the last one takes the pipe's place in a tee at its far
        /// end.
        /// </summary>
        public CutNCommand(Model aConceptionModel, Pipe aPipe, int aCount)
            : base(aConceptionModel)
        {
            _pipe = aPipe;
            _count = aCount;
            _elementIndex = aConceptionModel.Elements.IndexOf(aPipe) + 1;
            _tee = ModelHelper.TeeAtPipeNode(aConceptionModel, aPipe, aPipe.Node2, out _teeMember);
            _newPipes = new List<Pipe> { aPipe };
            _newNodes = new List<Node>();
            // Each part gets an equal share of the direction vector: DL (6,0,0) cut in 3 gives
            // step (2,0,0), so the new nodes sit at Node1 + (2,0,0) and Node1 + (4,0,0).
            Vector3D step = aPipe.DL / aCount;
            // The new nodes, then the pipe's own far node last; pipe i + 1 runs from node i to node i + 1.
            for (int i = 1; i < aCount; i++)
            {
                _newNodes.Add(new Node(ModelHelper.CreateNodeName()) { Coor = aPipe.Node1.Coor + step * i });
            }
            _newNodes.Add(aPipe.Node2);
            for (int i = 0; i < aCount - 1; i++)
            {
                Pipe pipe = (Pipe)aPipe.ShallowClone();
                pipe.Node1 = _newNodes[i];
                pipe.Node2 = _newNodes[i + 1];
                pipe.DL = step;
                // Node links are set once here, not in Redo. Node i holds the pipe ending at it
                // and the one starting at it, so with 3 parts node 0 holds the original and the
                // first clone.
                _newNodes[i].Elements.Add(_newPipes[i]);
                _newNodes[i].Elements.Add(pipe);
                _newPipes.Add(pipe);
            }
        }

        #region EditableGroup
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            if (!AnnotationInterpreter.PrepareIssuer(144))
                return;

            for (int i = 0; i < _count - 1; i++)
                conceptionModel.Nodes.Add(_newNodes[i]);

            for (int j = 0; j < _count - 1; j++)
                conceptionModel.Elements.Insert(_elementIndex + j, _newPipes[j + 1]);

            // The far node swaps the original for the last part before Node2 is reassigned, since
            // afterwards _pipe.Node2 no longer refers to it.
            _pipe.Node2.Elements.Remove(_pipe);
            _pipe.Node2.Elements.Add(_newPipes[_newPipes.Count - 1]);
            _pipe.Node2 = _newNodes[0];
            // Recomputed from coordinates, so the original ends up one step long, e.g. (2,0,0).
            _pipe.DL = _pipe.Node2.Coor - _pipe.Node1.Coor;

            if (_tee != null)
                ModelHelper.SetTeeMember(_tee, _newPipes[_newPipes.Count - 1], _teeMember);

            for (int k = 0; k < _count - 1; k++)
                ModelHelper.CopyElementloads(conceptionModel, _pipe, _newPipes[k + 1], false);

            for (int i = 0; i < _count - 1; i++)
                ModelHelper.NodeNameAdded(conceptionModel, _newNodes[i].Name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            if (!AnnotationInterpreter.PrepareIssuer(148))
                return;

            for (int i = 0; i < _count - 1; i++)
                conceptionModel.Nodes.Remove(_newNodes[i]);

            // Removing at the same index count - 1 times relies on the clones still occupying the
            // slots right after the original, as Redo left them.
            for (int j = 0; j < _count - 1; j++)
                conceptionModel.Elements.RemoveAt(_elementIndex);

            _pipe.Node2 = _newNodes[_newNodes.Count - 1];
            _pipe.Node2.Elements.Remove(_newPipes[_newPipes.Count - 1]);
            _pipe.Node2.Elements.Add(_pipe);
            // Node2 is the far node again, so DL returns to the full length, e.g. (6,0,0).
            _pipe.DL = _pipe.Node2.Coor - _pipe.Node1.Coor;

            if (_tee != null)
                ModelHelper.SetTeeMember(_tee, _pipe, _teeMember);

            for (int k = 0; k < _count - 1; k++)
                ModelHelper.RemoveElementloads(conceptionModel, _newPipes[k + 1], false);

            for (int m = 0; m < _count - 1; m++)
                ModelHelper.NodeNameRemoved(conceptionModel, _newNodes[m].Name);
        }

        #endregion EditableGroup
    }
}
