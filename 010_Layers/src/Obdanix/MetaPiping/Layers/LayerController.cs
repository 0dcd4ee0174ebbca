namespace Obdanix.MetaPiping.Layers
{
    using Obdanix.MetaPiping.Core;

    using System.Windows.Controls;

    /// <summary>
    /// Tracks the layer that is current in the design model, shared with every plugin that observes
    /// layers.
    /// </summary>
    public class LayerController
    {
        public Layer CurrentLayer { get => this.m_CurrentLayer; set => this.m_CurrentLayer = value; }

        public int CurrentLayerIndex { get => this.m_CurrentLayerIndex; set => this.m_CurrentLayerIndex = value; }

        public string CurrentLayerName { get => this.m_CurrentLayerName; set => this.m_CurrentLayerName = value; }

        public LayerController(System.Action<Image, Frame, System.Action> aOnFillTabControl)
        {
            this.CurrentLayer = null;
            // An index of -1 means no layer has been chosen yet; SetDesignModel relies on this
            // sentinel.
            this.CurrentLayerIndex = -1;
            this.CurrentLayerName = "";
            this.m_OnFillTabControl = aOnFillTabControl;
        }
        #region Public Methods

        public void FillTabControlItem(Image TabItemImage, Frame TabContent, System.Action OnChangeTabItemVisibility)
        {
            // The callback is optional; with null, filling the tab control does nothing.
            if (this.m_OnFillTabControl != null)
            {
                this.m_OnFillTabControl(TabItemImage, TabContent, OnChangeTabItemVisibility);
            }
        }

        public void SelectTab(Page aTabPage, Obdanix.SDK.ObdanixModule aStudyType)
        {
            // The conception page calls this for every side tab it shows. Nothing in the part tells
            // what the choice of tab changes for the current layer; the layer page itself is
            // refreshed by the model and selection notifications of LayerEditor.
        }

        public void SetDesignModel(Model aModel)
        {
            // The first created model, and each later different model, sets the current layer to
            // its first layer; setting the same model again keeps the earlier choice. Assumes the
            // model has at least one layer, else indexing layer 0 throws.
            if (this.CurrentLayerIndex == -1 || !object.ReferenceEquals(this.m_DesignModel, aModel))
            {
                this.m_DesignModel = aModel;
                this.CurrentLayerIndex = 0;
                this.CurrentLayer = aModel.Layers[this.CurrentLayerIndex];
                this.CurrentLayerName = this.CurrentLayer.Name;
            }
        }

        #endregion

        #region Private Members

        private Layer m_CurrentLayer;

        private int m_CurrentLayerIndex;

        private string m_CurrentLayerName;

        private System.Action<Image, Frame, System.Action> m_OnFillTabControl;

        private Model m_DesignModel;

        #endregion

    }
}
