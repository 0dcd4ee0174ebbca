/*
 * Moves a list of model objects onto one layer and back again. The constructor records each
 * object's current layer in a list that runs parallel to the object list. Redo puts every Element
 * or Restraint on the new layer, and Undo restores each one from the matching index. Objects of
 * any other type keep their layer but are still passed to the per-object callback. A terminating
 * callback runs once after each pass, and either callback may be null.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class ChangeLayerCommand : BaseCommand
    {
        private Layer m_NewLayer;

        /// <summary>
        /// Stored by reference. m_OldLayers is matched to it by index, so the list must keep its
        /// length and order between construction and Undo.
        /// </summary>
        private List<object> m_Objects;

        private List<Layer> m_OldLayers;

        private OnChangeLayerOfObjectMethod m_OnChangeLayerOfObject;

        private OnChangeLayerTerminateMethod m_OnChangeLayerTerminate;

        public ChangeLayerCommand(Model aConceptionModel, List<object> aObjects, Layer aNewLayer, OnChangeLayerOfObjectMethod aOnChangeLayerOfObject, OnChangeLayerTerminateMethod aOnChangeLayerTerminate)
            : base(aConceptionModel)
        {
            m_Objects = aObjects;
            m_NewLayer = aNewLayer;
            m_OnChangeLayerOfObject = aOnChangeLayerOfObject;
            m_OnChangeLayerTerminate = aOnChangeLayerTerminate;
            // The layers before the change, one per object, for Undo.
            m_OldLayers = new List<Layer>();
            foreach (object current in aObjects)
            {
                // Element is tested before Restraint, the same order Redo and Undo use. Any other
                // object gets a null entry so the indexes stay aligned.
                if (current is Element element)
                    m_OldLayers.Add(element.Layer);
                else if (current is Restraint restraint)
                    m_OldLayers.Add(restraint.Layer);
                else
                    m_OldLayers.Add(null);
            }
        }

        public override void Redo()
        {
            foreach (object current in m_Objects)
            {
                Element element = current as Element;
                if (element != null)
                {
                    element.Layer = m_NewLayer;
                }
                else
                {
                    Restraint restraint = current as Restraint;
                    if (restraint != null)
                    {
                        restraint.Layer = m_NewLayer;
                    }
                }
                // Runs for every object, including those that are neither Element nor Restraint,
                // and passes the layer the command meant to give it.
                if (m_OnChangeLayerOfObject != null)
                {
                    m_OnChangeLayerOfObject(current, m_NewLayer);
                }
            }
            // Runs once, after all objects have been updated. RemoveLayerCommand passes null here.
            if (m_OnChangeLayerTerminate != null)
            {
                m_OnChangeLayerTerminate();
            }
        }

        public override void Undo()
        {
            // An index loop is used so each object is paired with its entry in m_OldLayers. For
            // objects [e1, r1] with old layers [A, B], e1 returns to A and r1 returns to B.
            for (int i = 0; i < m_Objects.Count; i++)
            {
                object current = m_Objects[i];
                Layer oldLayer = m_OldLayers[i];
                Element element = current as Element;
                if (element != null)
                {
                    element.Layer = oldLayer;
                }
                else
                {
                    Restraint restraint = current as Restraint;
                    if (restraint != null)
                    {
                        restraint.Layer = oldLayer;
                    }
                }
                if (m_OnChangeLayerOfObject != null)
                {
                    m_OnChangeLayerOfObject(current, oldLayer);
                }
            }
            if (m_OnChangeLayerTerminate != null)
            {
                m_OnChangeLayerTerminate();
            }
        }

        internal static bool PostValue()
        {
            return true;
        }

        internal static bool ChangeValue()
        {
            return false;
        }
    }
}
