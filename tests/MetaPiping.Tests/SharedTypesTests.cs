using System;
using System.Collections.Generic;
using System.IO;
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Xunit;

namespace MetaPiping.Tests
{
    // The helpers that several parts share: unit conversion, imperial lengths and number
    // formatting, file searches and the PIPESTRESS card fields.
    public class SharedTypesTests
    {
        [Fact]
        public void UnitsConvertBetweenTheStoredAndTheShownUnits()
        {
            var usa = new Units(UNITSYSTEM.USA);
            var metric = new Units(UNITSYSTEM.Metric);
            Assert.Equal(3.048, usa.ConvertToMKS(UNIT.Length, "10"), 9);
            Assert.Equal(1.0, usa.ConvertFromMKS(UNIT.Diameter, 0.0254), 9);
            Assert.Equal(212.0, usa.ConvertTemperatureFromMKS(100.0), 9);
            Assert.Equal(100.0, usa.ConvertFromMKS(UNIT.Temperature, 37.7777777777778), 9);
            // A library value given in inches, converted into a metric model's millimetres.
            Assert.Equal(25.4, metric.ConvertFrom(usa, UNIT.Diameter, 1.0), 9);
            Assert.Equal(25.4, metric.GetConversionFactorFrom(usa, UNIT.Diameter), 9);
            Assert.Equal("2.5 kN", metric.ConvertFromMKSToString(UNIT.Force, 2500.0, 3, true));
            // Typed text that is not a number counts as 0, which the pages refuse as a length.
            Assert.Equal(0.0, metric.ConvertToMKS(UNIT.Length, "abc"));
            Assert.Equal(0.0, metric.ConvertToMKS(UNIT.Length, ""));
        }

        [Fact]
        public void ImperialLengthsAreReadAndWrittenInFeetAndInches()
        {
            double value = 7.0;
            Assert.True(StrUtils.ReadImperialLength("3'-4 1/2\"", ref value));
            Assert.Equal(40.5, value, 9);
            Assert.True(StrUtils.ReadImperialLength("2'", ref value, 0.0254));
            Assert.Equal(24 * 0.0254, value, 9);
            Assert.True(StrUtils.ReadImperialLength("12.25", ref value));
            Assert.Equal(12.25, value, 9);
            value = 7.0;
            Assert.False(StrUtils.ReadImperialLength("3 feet", ref value));
            Assert.False(StrUtils.ReadImperialLength("1/0\"", ref value));
            Assert.Equal(7.0, value);
            Assert.Equal("3'-4.5\"", StrUtils.WriteImperialLength(40.5, 1.0, 20));
            Assert.Equal("-6\"", StrUtils.WriteImperialLength(-6.0, 1.0, 20));
            Assert.Equal("1'-0\"", StrUtils.WriteImperialLength(11.9999, 1.0, 2));
        }

        [Fact]
        public void NumbersAreFormattedWithAPointAndTheAskedDecimals()
        {
            Assert.Equal("1.235", StrUtils.SmartFormat(1.23456, 3));
            Assert.Equal("2", StrUtils.SmartFormat(2.0000001, 3));
            Assert.Equal("0", StrUtils.SmartFormat(-0.0001, 2));
            Assert.Equal("12.30", StrUtils.Format(0.123, 100, 2));
            Assert.Equal("12345.68", FreCard.FormatNumber(12345.6789, 8));
            Assert.True(FreCard.FormatNumber(1.2345e-12, 8).Length <= 8);
        }

        [Fact]
        public void FileNamesAreCheckedAndFilesFoundInFolderTrees()
        {
            Assert.True(FileUtils.IsValidFilename("Study 1", false));
            Assert.False(FileUtils.IsValidFilename("a:b", false));
            Assert.False(FileUtils.IsValidFilename("CON", false));
            Assert.False(FileUtils.IsValidFilename("name.", false));
            Assert.False(FileUtils.IsValidFilename("Study 1", false, false));
            Assert.False(FileUtils.IsValidFilename("sub/name", false));
            Assert.True(FileUtils.IsValidFilename("sub/name", true));

            string root = Path.Combine(Path.GetTempPath(), "shared-" + Guid.NewGuid());
            Directory.CreateDirectory(Path.Combine(root, "a", "Project"));
            File.WriteAllText(Path.Combine(root, "top.txt"), "");
            File.WriteAllText(Path.Combine(root, "a", "x.study.zip"), "");
            File.WriteAllText(Path.Combine(root, "a", "Project", "table.docx"), "");
            try
            {
                Assert.Equal(Path.Combine(root, "a", "Project", "table.docx"), FileUtils.FindFirstFileInSubDirectories(root, "table.docx"));
                Assert.Equal("", FileUtils.FindFirstFileInSubDirectories(root, "missing.docx"));
                Assert.Equal(new List<string> { Path.Combine(root, "a", "x.study.zip") },
                    FileUtils.FindAllFilesWithExtensionInDirectory(root, new List<string> { ".study.zip" }, true));
                Assert.Empty(FileUtils.FindAllFilesWithExtensionInDirectory(root, new List<string> { ".study.zip" }, false));
                Assert.Equal(Path.Combine(root, "a", "Project"), FileUtils.FindDirectory(root, "Project"));
                Assert.Equal("", FileUtils.FindDirectory(root, "Other"));
                Assert.Equal(new List<string> { "top.txt" }, FileUtils.GetShortFilenamesInDirectory(root));
                Assert.Empty(FileUtils.GetShortFilenamesInDirectory(Path.Combine(root, "none")));

                string copy = root + "-copy";
                FileUtils.CopyDirectory(root, copy, true);
                Assert.True(File.Exists(Path.Combine(copy, "a", "Project", "table.docx")));
                FileUtils.EmptyDirectory(copy);
                Assert.Empty(Directory.GetFileSystemEntries(copy));
                Directory.Delete(copy);
                Assert.Throws<DirectoryNotFoundException>(() => FileUtils.CopyDirectory(Path.Combine(root, "none"), copy, true));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void CardFieldsHoldValuesInTheShownUnitsAndAreWrittenOnLines()
        {
            var card = new FreCard("PIPE", -1, -1);
            // 2 bar stored in pascals, written with the bar multiplier.
            card.SetFieldValue("PR", 200000.0, 1e5, 15, false);
            card.SetFieldValue("TE", 0.0, 1.0, 15, false);
            card.SetFieldValue("T0", 0.0, 1.0, 15, false, true);
            card.SetFieldValue("DE", "Line 1", '/');
            Assert.Equal("2", card.GetString("PR"));
            Assert.Equal("", card.GetString("TE"));
            Assert.Equal(200000.0, card.GetReal("PR", 0.0, 1e5, false));
            Assert.Equal(-1.0, card.GetReal("DE", -1.0));
            Assert.Equal(3, new FreCard { Fields = { new FreField("N", "3.0") } }.GetInteger("N", 0));
            Assert.Equal(9, card.GetInteger("DE", 9));
            card.SetFieldValue("PR", "", false);
            Assert.Equal(-1.0, card.GetReal("PR", -1.0));

            var lines = new List<string>();
            int count = 0;
            var longCard = new FreCard("COOR", 0);
            for (int i = 0; i < 12; i++)
                longCard.AddField("X" + i, "123456.5");
            longCard.OutputText(lines, ref count);
            Assert.Equal(2, count);
            Assert.StartsWith("COOR X0=123456.5", lines[0]);
            Assert.StartsWith("*    X", lines[1]);
            Assert.All(lines, l => Assert.True(l.Length <= FreCard.LineWidth));
        }
    }

    // Study types as the project part stores them, seen by the solvers on the started host.
    public class StudyTypeTests : TestHost
    {
        public StudyTypeTests() : base("studytype")
        {
        }

        [Fact]
        public void AStudyMadeFromTheExplorerIsAPipingStudyThatThePipeStressSolverTakes()
        {
            // The explorer's first menu item makes a project for MetaPiping_Core.
            string project = Path.Combine(folder, "Line");
            new Obdanix.MetaPiping.Project.ProjectViewModel(null).CreateNewProject(project, new System.Windows.Point(0, 0), "", "Line1", Obdanix.SDK.ObdanixModule.MetaPiping_Core);

            var host = NewHost();
            host.Initialize();
            var studies = new Obdanix.MetaPiping.Project.ProjectViewModel(host);
            studies.OpenProject(project);
            Assert.Equal("Line1", studies.GetCurrentStudyName());
            // Aster takes every study, PipeStress the piping ones.
            Assert.Equal(2, studies.GetSolvers().Count);
        }
    }
}
