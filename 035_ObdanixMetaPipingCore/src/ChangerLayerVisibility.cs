/*
 * Changes one layer's Visible flag as an undoable step. The constructor captures the flag's prior
 * value so Undo can restore it, and an optional callback runs after each change.
 */
namespace Obdanix.MetaPiping.Core
{
    public class ChangerLayerVisibility : BaseCommand
    {
        private Layer m_Layer;

        private bool m_OldVisible;

        private bool m_NewVisible;

        private OnChangeLayerTerminateMethod m_OnChangeLayerTerminate;

        public ChangerLayerVisibility(Model aConceptionModel, Layer aLayer, bool aVisible, OnChangeLayerTerminateMethod aOnChangeLayerTerminate)
            : base(aConceptionModel)
        {
            m_Layer = aLayer;
            // Captured when the command is built, not when Redo runs. If visibility changes in
            // between, Undo restores this earlier value.
            m_OldVisible = aLayer.Visible;
            m_NewVisible = aVisible;
            m_OnChangeLayerTerminate = aOnChangeLayerTerminate;
        }

        public override void Redo()
        {
            m_Layer.Visible = m_NewVisible;
            // A null callback skips notification.
            if (m_OnChangeLayerTerminate != null)
            {
                m_OnChangeLayerTerminate();
            }
        }

        public override void Undo()
        {
            m_Layer.Visible = m_OldVisible;
            if (m_OnChangeLayerTerminate != null)
            {
                m_OnChangeLayerTerminate();
            }
        }

        internal static bool AssetValue()
        {
            return true;
        }

        internal static bool RemoveValue()
        {
            return false;
        }
    }
}
