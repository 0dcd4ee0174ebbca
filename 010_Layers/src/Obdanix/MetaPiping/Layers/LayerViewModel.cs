namespace Obdanix.MetaPiping.Layers
{
    using Obdanix.MetaPiping.Core;
    using Obdanix.MetaPiping.Selection;
    using Obdanix.MetaPiping.Specification;
    using Obdanix.SDK;

    /// <summary>
    /// Holds the application services the layer page works with; each setter only stores the
    /// reference it is given.
    /// </summary>
    public class LayerViewModel
    {
        #region Public

        /// <summary>
        /// All members are public fields, so any holder of the view model may replace them without
        /// going through the setters.
        /// </summary>
        public IObdanixApplication Application;

        public Model model;

        public SelectionController selectionController;

        public CommandController commandController;

        public SpecController specController;

        /// <summary>
        /// Set only through SetLayerController; the editor shown here never calls it, so it stays
        /// null unless other code does.
        /// </summary>
        public LayerController layerController;

        #region Responsibility methods

        public void SetApplication(IObdanixApplication application)
        {
            this.Application = application;
        }

        public void SetDesignModel(Model aModel)
        {
            this.model = aModel;
        }

        public void SetSelectionController(SelectionController aSelectionController)
        {
            this.selectionController = aSelectionController;
        }

        public void SetCommandController(CommandController aCommandController)
        {
            this.commandController = aCommandController;
        }

        public void SetSpecificationController(SpecController aSpecificationController)
        {
            this.specController = aSpecificationController;
        }

        public void SetLayerController(LayerController aLayerController)
        {
            this.layerController = aLayerController;
        }

        #endregion

        #endregion
    }
}
