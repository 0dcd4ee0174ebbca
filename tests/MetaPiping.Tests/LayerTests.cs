using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Media.Media3D;
using MetaPiping;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Layers;
using Xunit;

namespace MetaPiping.Tests
{
    // The current layer and the layer editing of the layer plug-in, joined as LayerEditor joins them:
    // its LayerController in the view model, the core layer commands answering to the host.
    public class LayerTests : TestHost
    {
        public LayerTests() : base("layers")
        {
        }

        private static Model TwoLayerModel()
        {
            Model model = new Model();
            model.Layers.Add(new Layer("Base", true));
            model.Layers.Add(new Layer("Supports", true));
            return model;
        }

        private static LayerViewModel StartLayers(Model model)
        {
            MainViewModel host = NewHost();
            host.Initialize();
            CommandController commands = new CommandController();
            commands.SetApplication(host);
            commands.model = model;
            LayerViewModel viewModel = new LayerViewModel();
            viewModel.SetLayerController(new LayerController(null));
            viewModel.SetApplication(host);
            viewModel.SetCommandController(commands);
            viewModel.SetDesignModel(model);
            viewModel.layerController.SetDesignModel(model);
            return viewModel;
        }

        [Fact]
        public void NewModelGivesTheCurrentLayer()
        {
            Model model = TwoLayerModel();
            LayerController layers = new LayerController(null);
            layers.SetDesignModel(TwoLayerModel());
            layers.SetDesignModel(model);
            Assert.Same(model.Layers[0], layers.CurrentLayer);
            Assert.Equal("Base", layers.CurrentLayerName);
        }

        [Fact]
        public void AddedLayerIsCurrentUntilUndone()
        {
            Model model = TwoLayerModel();
            LayerViewModel layers = StartLayers(model);
            layers.AddLayer("Pipes");
            Assert.Equal(3, model.Layers.Count);
            Assert.Equal(2, layers.layerController.CurrentLayerIndex);
            Assert.Equal("Pipes", layers.layerController.CurrentLayerName);
            layers.commandController.UndoLastCommand();
            Assert.Equal(2, model.Layers.Count);
            Assert.Equal("Base", layers.layerController.CurrentLayerName);
        }

        [Fact]
        public void RemovedLayerHandsItsElementsOnAndTheLastLayerStays()
        {
            Model model = TwoLayerModel();
            model.Nodes.Add(new Node("10") { Coor = new Point3D(0, 0, 0) });
            model.Nodes.Add(new Node("20") { Coor = new Point3D(2, 0, 0) });
            Rigid rigid = new Rigid { Node1 = model.Nodes[0], Node2 = model.Nodes[1], DL = new Vector3D(2, 0, 0), Layer = model.Layers[1] };
            model.Elements.Add(rigid);
            LayerViewModel layers = StartLayers(model);
            layers.RemoveLayer(model.Layers[1]);
            Assert.Single(model.Layers);
            Assert.Same(model.Layers[0], rigid.Layer);
            Assert.Same(model.Layers[0], layers.layerController.CurrentLayer);
            layers.RemoveLayer(model.Layers[0]);
            Assert.Single(model.Layers);
        }

        [Fact]
        public void HiddenLayerShowsAgainOnUndo()
        {
            Model model = TwoLayerModel();
            LayerViewModel layers = StartLayers(model);
            layers.SetLayerVisibility(model.Layers[1], false);
            Assert.False(model.Layers[1].Visible);
            layers.commandController.UndoLastCommand();
            Assert.True(model.Layers[1].Visible);
        }
    }
}
