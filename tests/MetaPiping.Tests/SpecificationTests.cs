using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using MetaPiping;
using Newtonsoft.Json.Linq;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Specification;
using Obdanix.SDK;
using Xunit;

namespace MetaPiping.Tests
{
    // The Specification part's runtime service (SpecController) and the library view models behind
    // its settings pages, on a data source and a study folder of this machine, joined to the host as
    // the plug-in joins them after the start (Specification.CurrentDataSourceChanged).
    public class SpecificationTests : TestHost
    {
        private readonly MainViewModel host;
        private readonly string study;

        public SpecificationTests() : base("spec")
        {
            host = NewHost();
            host.Initialize();
            host.SetDatasDirectory(Path.Combine(folder, "Datas"));
            study = Path.Combine(folder, "Project", "Study1");
            Directory.CreateDirectory(study);
        }

        private SpecController StartController()
        {
            SpecController controller = new SpecController();
            controller.SetApplication(host);
            return controller;
        }

        private static StudyModel Study(string aSpecification) => new StudyModel(ObdanixModule.PIPING) { Specification = aSpecification };

        [Fact]
        public void StudyOpenWritesItsOwnLibraries()
        {
            SpecController controller = StartController();
            controller.SetCurrentStudy(study, Study(""));

            foreach (string file in new[] { Global.SpecificationFilename, Global.PipingLibraryFilename, Global.MaterialLibraryFilename, Global.BeamSectionLibraryFilename, "specPreferences.json" })
                Assert.True(File.Exists(Path.Combine(study, file)), file);
            // The study's specification points at the study's own libraries.
            JObject written = JObject.Parse(File.ReadAllText(Path.Combine(study, Global.SpecificationFilename)));
            Assert.Equal(Global.MaterialLibraryFilename, (string)written["MaterialLibrary"]);
            Assert.Equal(Global.PipingLibraryFilename, (string)written["PipeLibrary"]);

            // A folder that is not there closes the study: no libraries, nothing written.
            string missing = Path.Combine(folder, "Project", "Gone");
            controller.SetCurrentStudy(missing, Study(""));
            Assert.Equal("", controller.currentWorkingDirectory);
            Assert.Null(controller.outofspecPipingLibrary);
            Assert.False(Directory.Exists(missing));
        }

        [Fact]
        public void StudyLibrariesAreSavedAndGiveBeamSectionsInMKS()
        {
            SpecController controller = StartController();
            controller.SetCurrentStudy(study, Study(""));
            MaterialModel material = controller.outofspecMaterialLibrary.AddMaterial();
            material.Denomination = "P265GH";
            material.Description = "Steel P265GH";
            BeamSection section = new BeamSection(0, "1") { Description = "IPE200", H = 200 };
            controller.outofspecBeamSectionLibrary.Sections.Add(section);
            controller.outofspecPipingLibrary.AddPipeGroup("DN100");
            // The Specification dialog's OK.
            controller.SaveOutOfSpecMaterialLibrary();
            controller.SaveOutOfSpecBeamSectionLibrary();
            controller.SaveOutOfSpecPipingLibrary();

            SpecController reopened = StartController();
            reopened.SetCurrentStudy(study, Study(""));
            Assert.NotNull(reopened.outofspecPipingLibrary.GetPipeGroupByName("DN100"));
            BeamSpecificationModel beam = new BeamSpecificationModel { SectionName = "IPE200", MaterialName = "Steel P265GH" };
            // Library values are in the library's units (mm); the section handed out is in MKS and
            // the library keeps its own.
            Assert.Equal(0.2, reopened.GetMKSSectionWithSpecBeam(beam).H, 9);
            Assert.Equal(200, reopened.outofspecBeamSectionLibrary.GetSectionByDescription("IPE200").H);
            Assert.Equal("P265GH", reopened.GetMaterialWithSpecBeam(beam).Denomination);
            Assert.Null(reopened.GetMKSSectionWithSpecBeam(new BeamSpecificationModel { SectionName = "HEA100" }));
        }

        [Fact]
        public void ModelSectionsGoToTheStudyPipingLibrary()
        {
            SpecController controller = StartController();
            Model model = new Model();
            PipeSection named = new PipeSection(0, "4", 0.1143, 0.00602);
            PipeSection unnamed = new PipeSection(0, "", 0.2191, 0.00818);
            model.Sections.AddRange(new Section[] { named, unnamed });
            // The model as the model observers hand it over (SetModel), then the study open as the
            // editor runs it.
            controller.model = model;
            controller.SetCurrentStudy(study, Study(""));

            controller.AddModelSectionsToPipingLibrary(model.Sections);

            // An unnamed section takes the number after the highest one.
            Assert.Equal("5", unnamed.Name);
            PipingLibraryModel written = new PipingLibraryModel("");
            written.LoadFromFile(Path.Combine(study, Global.PipingLibraryFilename));
            Assert.NotNull(written.GetPipeGroupByName(PipeGroupModel.BuildDenomination(0.1143, 4)));
            Assert.NotNull(written.GetPipeGroupByName(PipeGroupModel.BuildDenomination(0.2191, 4)));

            // Sections the study's specification does not hold make the model out of it, and an
            // unnamed one is numbered on the way.
            PipeSection another = new PipeSection(0, "", 0.0603, 0.0039);
            model.Sections.Insert(0, another);
            Assert.False(controller.IsOutOfSpecificationCompatible(model));
            Assert.Equal("6", another.Name);
        }

        [Fact]
        public void ElementOfNoLoadedSpecificationTakesTheStudyLibraries()
        {
            SpecController controller = StartController();
            Model model = new Model();
            model.Specifications.Add("SPEC-GONE");
            controller.model = model;
            controller.SetCurrentStudy(study, Study(""));
            controller.outofspecPipingLibrary.AddPipeGroup("DN100");
            controller.InitializeSpecificationLibraries();

            // A specification the data source does not hold is not loaded, so 9001 names none.
            Pipe pipe = new Pipe { Section = new PipeSection(0, "9001", 0.1143, 0.00602) };
            Assert.Equal(controller.GetOutOfSpecName(), controller.InitializeSelectionSpecificationOfSection(pipe));
            Assert.Same(controller.outofspecPipingLibrary, controller.selectionPipingLibrary);
            Assert.NotNull(controller.GetPipeGroupByName("DN100", true));
            Assert.Null(controller.GetPipeGroupByName("DN150", true));
            Assert.True(controller.IsSpecificationCompatible(model));
        }

        [Fact]
        public void PreferencesKeepEachLibraryFolder()
        {
            SpecController controller = StartController();
            controller.SetCurrentStudy(study, Study(""));
            SpecificationPreferences preferences = SpecificationPreferences.LoadFromFile(controller);
            preferences.Replace("SPEC-L", DatabaseType.Specification, study);
            preferences.Replace("SPEC-L", DatabaseType.Specification, folder);
            preferences.SaveToFile();

            SpecificationPreferences read = SpecificationPreferences.LoadFromFile(controller);
            Assert.Equal(folder, read.GetDirectory("SPEC-L", DatabaseType.Specification));
            // A name never recorded gives the central folder of its kind.
            Assert.False(read.Exists("M9", DatabaseType.Material));
            Assert.Equal(controller.GetMaterialLibrariesDirectory(), read.GetDirectory("M9", DatabaseType.Material));
            Assert.Throws<ArgumentException>(() => read.Add("SPEC-L", DatabaseType.Specification, study));

            // A file that is not JSON gives no preferences.
            File.WriteAllText(Path.Combine(study, "specPreferences.json"), "{ not json");
            Assert.Null(SpecificationPreferences.LoadFromFile(controller));
        }

        [Fact]
        public void MaterialLibrariesAreFoundByNameAndUnits()
        {
            // The database page's material editor: a library added, filled and saved.
            var materials = new MaterialLibraryViewModel(host);
            Directory.CreateDirectory(materials.GetMaterialDirectory());
            materials.AddLibrary("M1");
            MaterialLibraryModel library = MaterialLibraryViewModel.LoadLibrary(materials.GetMaterialDirectory(), "M1");
            library.AddMaterial().Denomination = "P265GH";
            library.Units = UNITSYSTEM.USA;
            materials.SaveLibrary("M1", library);

            // A library moved into a sub-folder is still found by its name, and saved there.
            string sub = Path.Combine(materials.GetMaterialDirectory(), "Old");
            Directory.CreateDirectory(sub);
            File.Move(MaterialLibraryViewModel.GetLibraryFullPath(materials.GetMaterialDirectory(), "M1"), Path.Combine(sub, "M1.mat"));
            Assert.True(materials.LibraryExists("M1"));
            Assert.NotNull(MaterialLibraryViewModel.LoadLibrary(materials.GetMaterialDirectory(), "M1").GetMaterialByDenomination("P265GH"));
            Assert.Equal(new List<string> { "M1" }, MaterialLibraryViewModel.FindLibrariesByUnits(materials.GetMaterialDirectory(), UNITSYSTEM.USA, library.Target));
            Assert.Empty(MaterialLibraryViewModel.FindLibrariesByUnits(materials.GetMaterialDirectory(), UNITSYSTEM.Metric, library.Target));
            Assert.Null(MaterialLibraryViewModel.LoadLibrary(materials.GetMaterialDirectory(), ""));

            materials.DeleteLibrary("M1");
            Assert.False(File.Exists(Path.Combine(sub, "M1.mat")));
        }

        [Fact]
        public void CreepStepsStopAtTheMaximumTemperature()
        {
            Assert.Equal(new List<int> { 537, 550, 600, 650, 700, 750, 790 }, InspectSpecialMaterialWindow.GenerateSteps(537, 790));
        }

        [Fact]
        public void MaterialLibrariesSkipFilesThatAreNoLibrary()
        {
            var materials = new MaterialLibraryViewModel(host);
            Directory.CreateDirectory(materials.GetMaterialDirectory());
            materials.AddLibrary("M1");
            File.WriteAllText(Path.Combine(materials.GetMaterialDirectory(), "notes.txt"), "not a library");
            MaterialLibraryModel library = MaterialLibraryViewModel.LoadLibrary(materials.GetMaterialDirectory(), "M1");

            Assert.Equal(new List<string> { "M1" }, MaterialLibraryViewModel.FindLibraries(materials.GetMaterialDirectory(), library.Target));
        }

        [Fact]
        public void PipingLibrariesSkipFilesThatAreNoLibrary()
        {
            var piping = new PipingLibraryViewModel(host);
            Directory.CreateDirectory(piping.GetPipingDirectory());
            piping.AddLibrary("P1");
            File.WriteAllText(Path.Combine(piping.GetPipingDirectory(), "notes.txt"), "not a library");
            UNITSYSTEM units = PipingLibraryViewModel.LoadLibrary(piping.GetPipingDirectory(), "P1").Units;

            Assert.Equal(new List<string> { "P1" }, PipingLibraryViewModel.FindLibrariesByUnits(piping.GetPipingDirectory(), units));
        }
    }
}
