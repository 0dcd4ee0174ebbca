using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Media3D;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Selection;
using Xunit;
using WorkplaneController = Obdanix.MetaPiping.Conception.DrawController;

namespace MetaPiping.Tests
{
    // The object the design part (021) hands to Python scripts, on the history and selection that
    // the start creates.
    public class ConceptionScriptTests : ConceptionHost
    {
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
