using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;
using MetaPiping;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK.Services.File;
using Xunit;

// The host tests set the process-wide settings folder (XDG_CONFIG_HOME): their classes run one
// after the other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MetaPiping.Tests
{
    // The model, its file pages and the undoable commands of the core part, joined as the program
    // joins them: the command history answers to the host that the start creates.
    public class CoreModelTests : TestHost
    {
        public CoreModelTests() : base("core")
        {
        }

        // The history the model plug-in creates at start, answering to the host, on a model whose
        // node numbering is set up as LoadMetal does.
        private static CommandController StartCommands(Model model)
        {
            ModelHelper.InitializeNodeIndex(model);
            MainViewModel host = NewHost();
            host.Initialize();
            CommandController commands = new CommandController();
            commands.SetApplication(host);
            commands.model = model;
            return commands;
        }

        private static Model TwoNodeModel()
        {
            Model model = new Model();
            model.Layers.Add(new Layer());
            model.Nodes.Add(new Node("10") { Coor = new Point3D(0, 0, 0) });
            model.Nodes.Add(new Node("20") { Coor = new Point3D(2, 0, 0) });
            return model;
        }

        [Fact]
        public void ModelObjectsSavedAndLoadedBack()
        {
            Model model = TwoNodeModel();
            Rigid rigid = new Rigid { Node1 = model.Nodes[0], Node2 = model.Nodes[1], DL = new Vector3D(2, 0, 0), XDir = new Vector3D(0, 1, 0), Mass = 12.5, Label = "R1" };
            model.Elements.Add(rigid);
            model.ReindexNodesAndElements();
            string file = Path.Combine(folder, "page.pmf");
            new ObdanixSerializer(file).Serialize(new Dictionary<string, object>
            {
                { "Nodes", model.Nodes.Select(n => (object)n.GetProperties(model)).ToList() },
                { "Elements", model.Elements.Select(e => (object)e.GetProperties(model)).ToList() },
            });

            Dictionary<string, object> page = new ObdanixSerializer(file).Deserialize();
            Model loaded = new Model();
            loaded.Layers.Add(new Layer());
            foreach (Dictionary<string, object> properties in (List<object>)page["Nodes"])
            {
                Node node = new Node();
                node.SetProperties(properties, loaded, Model.Version);
                loaded.Nodes.Add(node);
            }
            Dictionary<string, object> element = (Dictionary<string, object>)((List<object>)page["Elements"])[0];
            Rigid read = new Rigid();
            read.SetProperties(element, loaded, Model.Version);

            Assert.Equal(new[] { "10", "20" }, loaded.Nodes.Select(n => n.Name));
            Assert.Equal(new Point3D(2, 0, 0), loaded.Nodes[1].Coor);
            Assert.Same(loaded.Nodes[1], read.Node2);
            Assert.Equal(new Vector3D(2, 0, 0), read.DL);
            Assert.Equal(new Vector3D(0, 1, 0), read.XDir);
            Assert.Equal(12.5, read.Mass);
            Assert.Equal("R1", read.Label);
            Assert.Equal("Rigid", (string)element[Marker.ElementTypeKey]);
        }

        [Fact]
        public void PageKeepsNumberKindsAndNesting()
        {
            string file = Path.Combine(folder, "kinds.json");
            new ObdanixSerializer(file).Serialize(new Dictionary<string, object>
            {
                { "Count", 3 }, { "Big", 5000000000L }, { "Length", 2.0 }, { "On", true }, { "Name", "x" }, { "None", null },
                { "Inner", new Dictionary<string, object> { { "List", new List<object> { 1, 1.5, "a" } } } },
            });

            Dictionary<string, object> page = new ObdanixSerializer(file).Deserialize();

            // Whole numbers come back as int (long when too big) and reals as double, as the
            // readers cast them.
            Assert.IsType<int>(page["Count"]);
            Assert.IsType<long>(page["Big"]);
            Assert.IsType<double>(page["Length"]);
            Assert.True((bool)page["On"]);
            Assert.Null(page["None"]);
            List<object> list = (List<object>)((Dictionary<string, object>)page["Inner"])["List"];
            Assert.Equal(new object[] { 1, 1.5, "a" }, list);
        }

        [Fact]
        public void FreInputGivesTheModelSettingsAndCards()
        {
            // The card library the model plug-in loads at start.
            string library = Path.Combine(folder, "cards.lib");
            File.WriteAllText(library, string.Join("\n", "(ST)", "[#]{0}", "[PIPE Pipe run]", "  PT=i\\t:Point", "  OD=r\\t:Outside diameter", ""));
            PSLibrary.Initialize(library);
            Model model = new Model();
            model.DefaultOperatingDensity = 800;
            var lines = new List<string>
            {
                "IDEN CODE=F SYS_UNITS=1 Z-AXIS=false DELIM=/ PLANT='North Unit' ENGINEER='J Smith'",
                "INFO EDITION=4",
                "PIPE PT=10 OD=0.2",
            };

            // Only the room temperature is given: the densities left as NaN keep the model's own.
            model.ReadFreFile("", lines, 20, double.NaN, double.NaN);

            Assert.Equal(UNITSYSTEM.USA, model.Units.UnitSystem);
            Assert.Same(model.Units, model.OutUnits);
            Assert.Equal("North Unit", model.Plant);
            Assert.Equal("J Smith", model.Engineer);
            Assert.False(model.ZVertical);
            Assert.Equal('F', model.CalculationCode.Code);
            Assert.Equal(4, model.CalculationCode.Edition);
            Assert.Equal(20, model.DefaultRoomTemperature);
            Assert.Equal(800, model.DefaultOperatingDensity);
            FreCard pipe = model.Cards.Single(c => c.Name == "PIPE");
            Assert.Equal("10", pipe.GetString("PT"));
        }

        [Fact]
        public void CommandUndoneAndRedone()
        {
            Model model = TwoNodeModel();
            CommandController commands = StartCommands(model);
            CurrentPipingValues values = new CurrentPipingValues { NextNodeName = "30" };

            // A rigid from node 20 to a new node: the node is a child command of the rigid.
            commands.AddCommand(new AddRigidCommand(model, model.Nodes[1], null, 1, 0, 0, 0, 1, 0, 0.01, 5, values));
            Rigid rigid = Assert.IsType<Rigid>(Assert.Single(model.Elements));
            Assert.Equal("30", rigid.Node2.Name);
            Assert.Equal(new Point3D(3, 0, 0), rigid.Node2.Coor);
            Assert.Contains(rigid, model.Nodes[1].Elements);
            Assert.Equal(3, model.Nodes.Count);

            commands.UndoLastCommand();
            Assert.Empty(model.Elements);
            Assert.Equal(2, model.Nodes.Count);
            Assert.DoesNotContain(rigid, model.Nodes[1].Elements);

            commands.RedoNextCommand();
            Assert.Same(rigid, Assert.Single(model.Elements));
            Assert.Equal(3, model.Nodes.Count);
        }

        [Fact]
        public void NewCommandDropsTheUndoneOnes()
        {
            Model model = TwoNodeModel();
            CommandController commands = StartCommands(model);
            commands.AddCommand(new ModifyNodeNameCommand(model, model.Nodes[0], "11"));
            commands.AddCommand(new ModifyNodeNameCommand(model, model.Nodes[0], "12"));
            commands.UndoLastCommand();
            Assert.Equal("11", model.Nodes[0].Name);

            commands.AddCommand(new ModifyNodeNameCommand(model, model.Nodes[1], "21"));
            // "12" was dropped with the redo tail: redo has nothing left, undo goes back in order.
            commands.RedoNextCommand();
            Assert.Equal("11", model.Nodes[0].Name);
            commands.UndoLastCommand();
            commands.UndoLastCommand();
            Assert.Equal(new[] { "10", "20" }, model.Nodes.Select(n => n.Name));
            // Nothing left to undo: the history ignores it.
            commands.UndoLastCommand();
            Assert.Equal(new[] { "10", "20" }, model.Nodes.Select(n => n.Name));
        }

        [Fact]
        public void RenamedNodeKeepsLaterNewNamesAboveIt()
        {
            Model model = TwoNodeModel();
            model.Nodes[1].Name = "25";
            CommandController commands = StartCommands(model);
            // Names on a grid of 10: "25" is off the grid, so the counter stands at 20.
            ModelHelper.InitializeNodeIndex(model, 10, 10);

            commands.AddCommand(new ModifyNodeNameCommand(model, model.Nodes[1], "90"));
            Assert.Equal("100", ModelHelper.CreateNodeName());
        }

        [Fact]
        public void ElementEditsSwapContentsBothWays()
        {
            Model model = TwoNodeModel();
            Rigid rigid = new Rigid { Node1 = model.Nodes[0], Node2 = model.Nodes[1], DL = new Vector3D(2, 0, 0), Diameter = 0.1, Mass = 5 };
            model.Elements.Add(rigid);
            CommandController commands = StartCommands(model);

            commands.AddCommand(new ModifyRigidCommand(model, rigid, 0, 0, 1, 0.2, 8, null));
            Assert.Equal(8, rigid.Mass);
            Assert.Equal(0.2, rigid.Diameter);
            Assert.Equal(new Vector3D(0, 0, 1), rigid.XDir);

            commands.UndoLastCommand();
            Assert.Equal(5, rigid.Mass);
            Assert.Equal(0.1, rigid.Diameter);
            Assert.Equal(new Vector3D(), rigid.XDir);
        }

        [Fact]
        public void NodeEditsAndRemovalKeepPlaces()
        {
            Model model = TwoNodeModel();
            model.Nodes.Insert(1, new Node("15") { Coor = new Point3D(1, 0, 0) });
            CommandController commands = StartCommands(model);

            commands.AddCommand(new ModifyNodeCommand(model, model.Nodes[0], "10", 0.5, 0.2, 0.01, JointType.None));
            Assert.Equal(0.5, model.Nodes[0].Mismatch);
            commands.UndoLastCommand();
            Assert.Equal(0, model.Nodes[0].Mismatch);

            Node middle = model.Nodes[1];
            commands.AddCommand(new RemoveEmptyNodeCommand(model, new List<Node> { middle }));
            Assert.Equal(new[] { "10", "20" }, model.Nodes.Select(n => n.Name));
            // The node goes back where it stood, not at the end.
            commands.UndoLastCommand();
            Assert.Same(middle, model.Nodes[1]);
        }

        [Fact]
        public void SharedMaterialIsNotRemoved()
        {
            Model model = TwoNodeModel();
            RegularMaterial steel = new RegularMaterial { Name = "A106" };
            model.Materials.Add(steel);
            Rigid first = new Rigid { Node1 = model.Nodes[0], Node2 = model.Nodes[1], Material = steel };
            Rigid second = new Rigid { Node1 = model.Nodes[1], Node2 = model.Nodes[0], Material = steel };
            model.Elements.Add(first);
            model.Elements.Add(second);
            CommandController commands = StartCommands(model);

            commands.AddCommand(new RemoveMaterialCommand(model, first));
            Assert.Contains(steel, model.Materials);

            model.Elements.Remove(second);
            commands.AddCommand(new RemoveMaterialCommand(model, first));
            Assert.DoesNotContain(steel, model.Materials);
            commands.UndoLastCommand();
            Assert.Contains(steel, model.Materials);
        }

        [Fact]
        public void NodeSifGoesBeforeTheLinkSifsOfItsNode()
        {
            Model model = TwoNodeModel();
            UserSIF link = new UserSIF { NodeAt = model.Nodes[0], NodeAf = model.Nodes[1] };
            model.UserSIFs.Add(link);
            CommandController commands = StartCommands(model);
            UserSIF atNode = new UserSIF { NodeAt = model.Nodes[0] };

            commands.AddCommand(new AddSifCommand(model, atNode));
            Assert.Equal(new[] { atNode, link }, model.UserSIFs);
            commands.UndoLastCommand();
            Assert.Equal(new[] { link }, model.UserSIFs);
        }

        [Fact]
        public void BeamSectionWithStructurePropertiesIsSavedAndLoadedBack()
        {
            Model model = new Model();
            BeamSection written = new BeamSection(-1, "HEA100") { Type = BeamSectionType.I, StructureProperties = true,
                A = 2.12e-3, Ax = 1e-3, Ay = 2e-3, Ix = 3.49e-6, Iy = 1.34e-6, It = 5.2e-8, WT = 1.5e-5, Wx = 7e-4, Wy = 8e-4, WElx = 7.3e-5, WEly = 2.7e-5 };

            Dictionary<string, object> properties = written.GetProperties(model);
            BeamSection read = new BeamSection(-1, "");
            read.SetProperties(properties, model, Model.Version);

            Assert.Equal(BeamSectionType.I, read.Type);
            Assert.Equal(1.5e-5, read.WT);
            Assert.Equal(7.3e-5, read.WElx);
        }

        [Fact]
        public void SectionListIsSavedAndLoadedBackThroughItsConverter()
        {
            List<Section> written = new List<Section> { new PipeSection(-1, "4in", 0.1143, 0.006), new PipeSection(-1, "8in", 0.2191, 0.008) };
            ListSectionsConverter converter = new ListSectionsConverter();

            string json = Newtonsoft.Json.JsonConvert.SerializeObject(written, converter);
            List<Section> read = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Section>>(json, converter);

            Assert.All(read, x => Assert.IsType<PipeSection>(x));
            Assert.Equal(new[] { "4in", "8in" }, read.Select(x => x.Name));
        }

        [Fact]
        public void FastenerConcreteFactorsAreSavedAndLoadedBackPerClass()
        {
            Model model = new Model();
            Fastener written = new Fastener("M12");
            written.PsicCr.Add(ConcreteClass.C20, 1.0);
            written.PsicCr.Add(ConcreteClass.C25, 1.1);
            string file = Path.Combine(folder, "fastener.json");
            new ObdanixSerializer(file).Serialize(written.GetProperties(model));

            Fastener read = new Fastener("");
            read.SetProperties(new ObdanixSerializer(file).Deserialize(), model, Model.Version);

            Assert.Equal(1.0, read.PsicCr[ConcreteClass.C20]);
            Assert.Equal(1.1, read.PsicCr[ConcreteClass.C25]);
        }

        [Fact]
        public void SpectrumLoadedIntoAShallowCloneLeavesTheSourceLevels()
        {
            Model model = new Model();
            RSpectrum source = new RSpectrum(-1) { Name = "S1" };
            source.RLevels.Add(new RLevel { Name = "Floor 1" });
            RSpectrum clone = (RSpectrum)source.ShallowClone();

            clone.SetProperties(new RSpectrum(-1) { Name = "S2" }.GetProperties(model), model, Model.Version);

            Assert.Empty(clone.RLevels);
            Assert.Equal("Floor 1", Assert.Single(source.RLevels).Name);
        }

        [Fact]
        public void UnknownCommandNameIsRefused()
        {
            Assert.ThrowsAny<Exception>(() => CommandFactory.Instance.Create("NoSuchCommand"));
        }
    }
}
