using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using MetaPiping;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.Reporting;
using Telerik.Windows.Documents.Flow.Model;
using Xunit;

namespace MetaPiping.Tests
{
    // The Reporting plug-in's logic under its ribbon tab: the per-study reporting settings, the
    // placeholder values the report filler reads, and the report engine's library look-up and save.
    public class ReportingTests : TestHost
    {
        private readonly string study;

        public ReportingTests() : base("reporting")
        {
            study = Path.Combine(folder, "Study1");
            Directory.CreateDirectory(study);
        }

        [Fact]
        public void StudyReportingFilesAreSavedInTheStudyAndReadBack()
        {
            ReportingViewModel viewModel = new ReportingViewModel();
            viewModel.InitializeWorkingDirectory(study);
            viewModel.SetReportingFiles("template.docx", "table.docx", "report.pdf");
            Assert.True(File.Exists(Path.Combine(study, "Study1" + ReportingConstant.JSON_FILE)));

            ReportingViewModel reopened = new ReportingViewModel();
            reopened.InitializeWorkingDirectory(study);
            reopened.GetReportingFiles(out string template, out string table, out string report);
            Assert.Equal(("template.docx", "table.docx", "report.pdf"), (template, table, report));
            Assert.Equal(Path.Combine(study, "template.docx"), reopened.GetTemplateFilename());
            // The report always gets the report extension, whatever name was typed.
            Assert.Equal(Path.Combine(study, "report" + ReportingConstant.REPORT_EXTENSION), reopened.GetReporFilename());
        }

        [Fact]
        public void AReportNeedsItsTemplateItsTableAndAName()
        {
            ReportingViewModel viewModel = new ReportingViewModel();
            viewModel.InitializeWorkingDirectory(study);
            viewModel.SetReportingFiles("template.docx", "table.docx", "report");
            Assert.False(viewModel.CanGenerateReport());

            File.WriteAllText(viewModel.GetTemplateFilename(), "t");
            File.WriteAllText(viewModel.GetTableFilename(), "t");
            Assert.True(viewModel.CanGenerateReport());
            viewModel.SetReportingFiles("template.docx", "table.docx", "");
            Assert.False(viewModel.CanGenerateReport());

            // Choosing new templates first removes the study's copies and clears the names.
            viewModel.RemoveReportingFiles();
            Assert.False(File.Exists(Path.Combine(study, "template.docx")));
            viewModel.GetReportingFiles(out string template, out string table, out string report);
            Assert.Equal(("", "", ""), (template, table, report));
        }

        [Fact]
        public void AStudyWithoutSettingsGetsTheDefaultFile()
        {
            string file = Path.Combine(study, "Study1" + ReportingConstant.JSON_FILE);
            ReportingModel model = new ReportingModel();
            Assert.False(model.LoadFromFile(file));
            Assert.True(File.Exists(file));
            Assert.True(model.LoadFromFile(file));
            Assert.Equal(1, model.Version);
        }

        [Fact]
        public void ABrokenSettingsFileGivesNoNames()
        {
            File.WriteAllText(Path.Combine(study, "Study1" + ReportingConstant.JSON_FILE), "{\"TemplateFilename\":");
            ReportingViewModel viewModel = new ReportingViewModel();
            viewModel.InitializeWorkingDirectory(study);
            viewModel.GetReportingFiles(out string template, out string table, out string report);
            Assert.Equal(("", "", ""), (template, table, report));
        }

        [Fact]
        public void PlaceholderValuesAreReadAsJson()
        {
            PlaceHolder screenshot = new PlaceHolder(ReportingKey.Key_SCREENSHOT,
                new List<string> { "{\"View\":3,\"Mode\":1,\"LoadCase\":2,\"Factor\":2.5,\"Layers\":[\"Pipes\"]}" });
            ScreenshotParams view = screenshot.Deserialize<ScreenshotParams>(0);
            Assert.Equal((3, 1, 2, 2.5), (view.View, view.Mode, view.LoadCase, view.Factor));
            Assert.Equal(new[] { "Pipes" }, view.Layers);

            PlaceHolder results = new PlaceHolder("DISPLACEMENTS", new List<string> { "{\"LoadCase\":4,\"NMax\":10}" });
            Assert.Equal(10, results.Deserialize<ResultParams>(0).NMax);
            Assert.True(PlaceHolder.Contains(new List<PlaceHolder> { screenshot, results }, results.FullText()));
            Assert.False(PlaceHolder.Contains(new List<PlaceHolder> { screenshot }, results.FullText()));
        }

        [Fact]
        public void AMissingOrBrokenPlaceholderValueGivesNoParameters()
        {
            PlaceHolder placeHolder = new PlaceHolder("SCREENSHOT", new List<string> { "{View:" });
            Assert.Null(placeHolder.Deserialize<ScreenshotParams>(0));
            Assert.Null(placeHolder.Deserialize<ScreenshotParams>(1));
            Assert.Null(placeHolder.Deserialize<ScreenshotParams>(-1));
        }

        [Fact]
        public void TheFillerCopiesOneTableBlockPerSectionWithItsValues()
        {
            Model model = new Model();
            model.Sections.Add(new PipeSection(-1, "P2", 0.2, 0.01));
            model.Sections.Add(new PipeSection(-1, "P1", 0.1, 0.005));
            DrawController draw = new DrawController();
            draw.SetModel(model, ModelType.Design);
            // No solver: the model's tables only.
            CommonDocumentFiller filler = new CommonDocumentFiller(null, "Study1", "report", study, null, draw);

            RadFlowDocument table = new RadFlowDocument();
            Paragraph row = new Paragraph(table);
            row.Inlines.Add(new Run(table) { Text = "@Name@ @Diameter@ @Unknown@" });
            // The table keys are hidden strings (empty here): an empty key is the sections' table.
            List<string> rows = filler.FillBlock(row, new PlaceHolder(""), ReportSection.Content)
                .Select(block => ((Run)((Paragraph)block).Inlines[0]).Text).ToList();
            Assert.Equal(new[] { "P1 " + 0.1.ToString(CultureInfo.CurrentCulture) + " @Unknown@", "P2 " + 0.2.ToString(CultureInfo.CurrentCulture) + " @Unknown@" }, rows);
            Assert.Equal("@Name@ @Diameter@ @Unknown@", ((Run)row.Inlines[0]).Text);

            // Header and footer blocks come once, with no row written into them.
            BlockBase header = Assert.Single(filler.FillBlock(row, new PlaceHolder(""), ReportSection.Header));
            Assert.Equal("@Name@ @Diameter@ @Unknown@", ((Run)((Paragraph)header).Inlines[0]).Text);
            Assert.Empty(filler.FillBlock(row, new PlaceHolder("NO TABLE"), ReportSection.Content));
        }

        [Fact]
        public void TemplatesAndTablesAreFoundInTheDataFolder()
        {
            MainViewModel host = NewHost();
            string datas = Path.Combine(folder, "Datas");
            Directory.CreateDirectory(Path.Combine(datas, "Company", "Piping"));
            File.WriteAllText(Path.Combine(datas, "Company", "Piping", "Stress.docx"), "t");
            host.SetDatasDirectory(datas);

            ReportController controller = new ReportController();
            Assert.Equal(Path.Combine(datas, "Company", "Piping", "Stress.docx"), controller.SearchTemplateFilename(host, "stress.docx"));
            Assert.Equal("", controller.SearchTableFilename(host, "Other.docx"));

            host.SetDatasDirectory(Path.Combine(folder, "NoDatas"));
            Assert.Equal("", controller.SearchTemplateFilename(host, "Stress.docx"));
        }

        [Fact]
        public void AReportIsNotWrittenInAnUnknownFormat()
        {
            string report = Path.Combine(study, "report.xyz");
            Assert.False(new ReportController().SaveAs(report));
            Assert.False(File.Exists(report));
        }
    }
}
