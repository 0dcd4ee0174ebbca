/*
 * Adds a layer to the model as an undoable step and switches the current layer: Redo appends the
 * layer and reports its name through the callback, and Undo removes that same instance and reports
 * the name that was current before.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class AddLayerCommand : BaseCommand
    {
        private Layer m_Layer;

        private string m_PreviousLayerName;

        private OnChangeCurrentLayerMethod m_OnChangeCurrentLayer;

        public AddLayerCommand(Model aConceptionModel, Layer aLayer, string aPreviousLayerName, OnChangeCurrentLayerMethod aOnChangeCurrentLayer)
            : base(aConceptionModel)
        {
            m_Layer = aLayer;
            m_PreviousLayerName = aPreviousLayerName;
            m_OnChangeCurrentLayer = aOnChangeCurrentLayer;
        }

        public override void Redo()
        {
            conceptionModel.Layers.Add(m_Layer);
            m_OnChangeCurrentLayer(m_Layer.Name);
        }

        public override void Undo()
        {
            conceptionModel.Layers.Remove(m_Layer);
            // The previous name is supplied by the caller at construction, so Undo returns to
            // whatever layer was current at that time.
            m_OnChangeCurrentLayer(m_PreviousLayerName);
        }

        internal static bool OrderValue()
        {
            return true;
        }

        internal static bool InvokeValue()
        {
            return false;
        }
    }
}
