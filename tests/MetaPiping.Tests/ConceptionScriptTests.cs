using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Media3D;
using MetaPiping;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Selection;
using Obdanix.Registry;
using Obdanix.Translation;
using Xunit;
using WorkplaneController = Obdanix.MetaPiping.Conception.DrawController;

namespace MetaPiping.Tests
{
    // The object the design part (021) hands to Python scripts, on the history and selection that
    // the start creates.
    public class ConceptionScriptTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "conception-" + Guid.NewGuid());
        private readonly string configHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        private readonly Model model = new Model();
        private readonly CommandController commands = new CommandController();
        private readonly SelectionController selection = new SelectionController();

        public ConceptionScriptTests()
        {
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(folder, "config"));
            MainViewModel host = new MainViewModel(null, null, new Translator(), null, new PluginRegistry(null), null, "MetaPiping");
            host.Initialize();
            model.Layers.Add(new Layer());
            model.Nodes.Add(new Node("10") { Coor = new Point3D(0, 0, 0) });
            model.Nodes.Add(new Node("20") { Coor = new Point3D(2, 0, 0) });
            ModelHelper.InitializeNodeIndex(model);
            commands.SetApplication(host);
            commands.model = model;
            selection.model = model;
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
            Directory.Delete(folder, true);
        }

        private Pipe PipeFrom10To20()
        {
            Pipe pipe = new Pipe { Node1 = model.Nodes[0], Node2 = model.Nodes[1], DL = new Vector3D(2, 0, 0) };
            model.Nodes[0].Elements.Add(pipe);
            model.Nodes[1].Elements.Add(pipe);
            model.Elements.Add(pipe);
            return pipe;
        }

        private DesignController ScriptApi()
        {
            return new DesignController(null, selection, commands, null, null, null, folder, folder, "PipeStress");
        }

        [Fact]
        public void ScriptApiRunsItsCommandsThroughTheUndoHistory()
        {
            DesignController api = ScriptApi();
            Pipe pipe = PipeFrom10To20();
            UserSIF sif = new UserSIF { NodeAt = pipe.Node1, NodeAf = pipe.Node2, IsBodySIF = true };

            api.executeCommand(new AddSifCommand(api.getMetal(), sif));
            Assert.Same(model, api.getMetal());
            Assert.Contains(sif, model.UserSIFs);

            commands.UndoLastCommand();
            Assert.Empty(model.UserSIFs);
            Assert.Equal(folder, api.getScriptDirectory());
        }

        [Fact]
        public void ScriptApiTellsTypesByTheirNamesAndBaseClasses()
        {
            DesignController api = ScriptApi();
            Pipe pipe = PipeFrom10To20();
            Assert.Equal("Pipe", api.getType(pipe));
            Assert.True(api.isType(pipe, "Piping"));
            Assert.True(api.isType(pipe, "Element"));
            Assert.False(api.isType(pipe, "Node"));
        }

        [Fact]
        public void ScriptApiGivesTheVerticalOfTheModel()
        {
            DesignController api = ScriptApi();
            model.ZVertical = true;
            Assert.Equal(new Vector3D(0, 0, 1), api.getVerticalVector());
            model.ZVertical = false;
            Assert.Equal(new Vector3D(0, 1, 0), api.getVerticalVector());
        }

        [Fact]
        public void ScriptApiFindsTheModelOfAPickedObject()
        {
            DesignController api = ScriptApi();
            Pipe pipe = PipeFrom10To20();
            Assert.Same(model, api.getMetalWithSelection(pipe));
            Assert.Same(model, api.getMetalWithSelection(model.Nodes[0]));

            // An object of no model (and no linked study) has none.
            Assert.Null(api.getMetalWithSelection(new Node("99")));
        }
    }
}
