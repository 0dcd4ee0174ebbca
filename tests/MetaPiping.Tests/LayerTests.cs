using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Layers;
using Xunit;

namespace MetaPiping.Tests
{
    // The current layer that the layer plug-in shares with the pages creating elements.
    public class LayerTests
    {
        private static Model TwoLayerModel()
        {
            Model model = new Model();
            model.Layers.Add(new Layer("Base", true));
            model.Layers.Add(new Layer("Supports", true));
            return model;
        }

        [Fact]
        public void FirstModelGivesTheCurrentLayer()
        {
            Model model = TwoLayerModel();
            LayerController layers = new LayerController(null);
            layers.SetDesignModel(model);
            layers.SetDesignModel(TwoLayerModel());
            Assert.Same(model.Layers[0], layers.CurrentLayer);
            Assert.Equal("Base", layers.CurrentLayerName);
        }
    }
}
