/*
 * Holds the application, model and controllers that the layer editor sets, and carries out layer
 * edits against them. Adding, removing and visibility changes go through the command controller.
 * Renaming and choosing the current layer act directly on the layer and on the shared
 * LayerController. The model, command controller and layer controller must be set before the
 * editing methods are called, since each of those methods dereferences them.
 */
namespace Obdanix.MetaPiping.Layers
{
    using Obdanix.MetaPiping.Core;
    using Obdanix.MetaPiping.Selection;
    using Obdanix.MetaPiping.Specification;
    using Obdanix.SDK;

    public class LayerViewModel
    {
        #region Public

        public IObdanixApplication Application;

        public Model model;

        public SelectionController selectionController;

        public CommandController commandController;

        public SpecController specController;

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

        #region Layer editing

        /// <summary>
        /// Adds a visible layer under the given name through the command controller; the new layer
        /// becomes the current one.
        /// </summary>
        public void AddLayer(string aName)
        {
            Layer layer = new Layer();
            layer.Name = aName;
            layer.Visible = true;
            // The command receives the current layer's name and SetCurrentLayer as a callback,
            // which selects a layer by name on the shared controller.
            this.commandController.AddCommand(new AddLayerCommand(this.model, layer, this.layerController.CurrentLayerName, SetCurrentLayer));
        }

        /// <summary>
        /// Removes a layer through the command controller; its elements and restraints go to the
        /// first other layer. The last layer is kept.
        /// </summary>
        public void RemoveLayer(Layer aLayer)
        {
            // For layers [A, B, C], removing A targets B and removing B targets A.
            Layer newLayer = this.model.Layers.Find(l => l != aLayer);
            if (newLayer == null)
                return;
            this.commandController.AddCommand(new RemoveLayerCommand(this.model, aLayer, newLayer, null, SetCurrentLayer));
        }

        public void RenameLayer(Layer aLayer, string aName)
        {
            // Renaming bypasses the command controller. The controller's cached name is updated
            // only when the renamed layer is the current one, which keeps CurrentLayerName in
            // step.
            aLayer.Name = aName;
            if (aLayer == this.layerController.CurrentLayer)
                this.layerController.CurrentLayerName = aName;
        }

        public void SetLayerVisibility(Layer aLayer, bool aVisible)
        {
            this.commandController.AddCommand(new ChangerLayerVisibility(this.model, aLayer, aVisible, null));
        }

        /// <summary>
        /// Makes the named layer current; a name that no layer holds makes the first layer current.
        /// </summary>
        public void SetCurrentLayer(string aLayerName)
        {
            // Names are matched exactly and the first match wins. For layers [Base, Pipes], the
            // name Pipes gives index 1 and an unknown name gives 0, which needs at least one layer
            // to exist.
            int index = this.model.Layers.FindIndex(l => l.Name == aLayerName);
            if (index == -1)
                index = 0;
            this.layerController.CurrentLayerIndex = index;
            this.layerController.CurrentLayer = this.model.Layers[index];
            // The stored name is read back from the layer, so it equals the argument only when a
            // match was found.
            this.layerController.CurrentLayerName = this.layerController.CurrentLayer.Name;
        }

        #endregion

        #endregion
    }
}
