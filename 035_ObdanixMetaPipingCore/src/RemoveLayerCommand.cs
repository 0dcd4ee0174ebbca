/*
 * Removes a layer and moves its objects to a replacement layer as one undoable step. The
 * constructor records the layer's index and registers, via AddChild, a ChangeLayerCommand over
 * every element and restraint currently on the layer. Redo calls the base Redo before dropping the
 * layer. Undo reinserts the layer at its old index before calling the base Undo.
 */
using System.Collections.Generic;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    public class RemoveLayerCommand : BaseCommand
    {
        private int m_LayerIndex;

        private List<object> m_ObjectsOfLayer;

        private Layer m_Layer;

        private OnChangeCurrentLayerMethod m_OnChangeCurrentLayer;

        /// <summary>
        /// Removes aLayer; its elements and restraints go to aNewLayer through a child
        /// ChangeLayerCommand.
        /// </summary>
        public RemoveLayerCommand(Model aConceptionModel, Layer aLayer, Layer aNewLayer, OnChangeLayerOfObjectMethod aOnChangeLayerOfObject, OnChangeCurrentLayerMethod aOnChangeCurrentLayer)
            : base(aConceptionModel)
        {
            m_Layer = aLayer;
            // Taken at construction so Undo puts the layer back in the same slot. IndexOf gives -1
            // if the layer is not in the list.
            m_LayerIndex = aConceptionModel.Layers.IndexOf(aLayer);
            m_OnChangeCurrentLayer = aOnChangeCurrentLayer;
            AddChangeLayerOfObjects(aLayer, aNewLayer, aOnChangeLayerOfObject);
        }

        private void AddChangeLayerOfObjects(Layer aOldLayer, Layer aNewLayer, OnChangeLayerOfObjectMethod aOnChangeLayerOfObject)
        {
            m_ObjectsOfLayer = new List<object>();
            // Objects are gathered only once, here, so anything put on the layer after
            // construction is not moved.
            foreach (Element element in conceptionModel.Elements)
            {
                if (element.Layer == aOldLayer)
                {
                    m_ObjectsOfLayer.Add(element);
                }
            }
            foreach (Restraint restraint in conceptionModel.Restraints)
            {
                if (restraint.Layer == aOldLayer)
                {
                    m_ObjectsOfLayer.Add(restraint);
                }
            }
            // The terminate callback is null, so the child gives only per-object notification.
            ChangeLayerCommand changeLayerCommand = new ChangeLayerCommand(conceptionModel, m_ObjectsOfLayer, aNewLayer, aOnChangeLayerOfObject, null);
            AddChild(changeLayerCommand);
        }

        public override void Redo()
        {
            base.Redo();
            conceptionModel.Layers.Remove(m_Layer);
            // After removal, the current layer is switched to a fixed name rather than to the
            // replacement layer's name.
            m_OnChangeCurrentLayer(AnnotationInterpreter.HiddenString(68));
        }

        public override void Undo()
        {
            // The layer is reinserted before the base Undo, so the objects return to a layer that
            // is back in the list.
            conceptionModel.Layers.Insert(m_LayerIndex, m_Layer);
            base.Undo();
            m_OnChangeCurrentLayer(m_Layer.Name);
        }

        internal static bool ListValue()
        {
            return true;
        }

        internal static bool ConnectValue()
        {
            return false;
        }
    }
}
