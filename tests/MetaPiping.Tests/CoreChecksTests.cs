using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obdanix.MetaPiping.Core;
using Xunit;

namespace MetaPiping.Tests
{
    // Core (035): the card library, the JSON libraries and the code tables, through the classes
    // the program calls.
    public class CoreChecksTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "corechecks-" + Guid.NewGuid().ToString("N"));

        public CoreChecksTests() => Directory.CreateDirectory(_dir);

        public void Dispose() => Directory.Delete(_dir, true);

        private string Write(string name, string text)
        {
            string path = Path.Combine(_dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void CardLibraryIsParsedIntoCardsFieldsAndValueLists()
        {
            string lib = Write("ps.lib", string.Join("\n",
                "(YN)",
                "[No]{0}",
                "[Yes]{1}",
                "(ST)",
                "[#]{1}",
                "[ANCH Anchor point]",
                "{ANCR ANCX",
                "  NO=I\\t:Node number\\f:YN\\u:-|mm ",
                "}",
                ""));

            PSLibrary.Initialize(lib);

            Assert.Equal(new[] { "0", "1" }, PSLibrary.PSFunctions["YN"].Values);
            Assert.Equal(new[] { "No", "Yes" }, PSLibrary.PSFunctions["YN"].Descriptions);
            Assert.False(PSLibrary.PSFunctions.ContainsKey("ST"));
            PSCard card = PSLibrary.PSCards["ANCH"];
            Assert.Equal("Anchor point", card.Description);
            Assert.Equal((CardType)1, card.Type);
            Assert.Same(card, PSLibrary.PSCards["ANCR"]);
            Assert.Same(card, PSLibrary.PSCards["ANCX"]);
            PSField field = card.PSFields["NO"];
            Assert.Equal('I', field.Type);
            Assert.Equal("Node number", field.Description);
            Assert.Equal("YN", field.Function);
            Assert.Equal(new[] { "-", "mm" }, field.Units);
        }

        private void LoadPipeCardLibrary()
        {
            PSLibrary.Initialize(Write("pipe.lib", string.Join("\n",
                "(ST)",
                "[#]{0}",
                "[PIPE Pipe run]",
                "  PT=i\\t:Point",
                "  OD=r\\t:Outside diameter",
                "  #D=l\\t:Length along an axis",
                "")));
        }

        [Fact]
        public void FreCardsAreParsedWithTheirFieldsTitlesAndContinuations()
        {
            LoadPipeCardLibrary();
            var lines = new List<string>
            {
                "* Header title",
                "PIPE PT=10 OD=0.2",
                "     XD=1.5 * run end",
                "PIPE PT=20",
            };
            var cards = new List<FreCard>();
            var errors = new List<FreError>();

            FreReader.ReadCards("", lines, cards, errors, out int units, out char delimitor, out bool zVertical);

            Assert.Empty(errors);
            Assert.Equal(2, cards.Count);
            Assert.Equal("PIPE", cards[0].Name);
            Assert.Equal(new[] { "* Header title" }, cards[0].Titles);
            Assert.Equal(new[] { "PT=10", "OD=0.2", "XD=1.5", "#= run end" },
                cards[0].Fields.Select(f => f.Name + "=" + f.Value));
            Assert.Equal(2, cards[0].Fields.Single(f => f.Name == "XD").Line);
            Assert.Equal("20", cards[1].Fields.Single(f => f.Name == "PT").Value);

            FreReader.ReadCurrentCard(2, lines, out FreCard current, out units, out delimitor, out zVertical, out int start, out int end);
            Assert.Equal((1, 2), (start, end));
            Assert.Equal("1.5", current.Fields.Single(f => f.Name == "XD").Value);
            FreReader.ReadCurrentCard(-1, lines.Take(3).ToList(), out current, out units, out delimitor, out zVertical, out start, out end);
            Assert.Null(current);
        }

        [Fact]
        public void FreCardErrorsAreReported()
        {
            LoadPipeCardLibrary();
            var lines = new List<string>
            {
                "BEAM AA=1",
                "PIPE PT=x",
                "PIPE QQ=1",
                "PIPE PT=1 PT=2",
                "PIPEPT=1",
                "     OD=1",
            };
            var errors = new List<FreError>();

            FreReader.CheckCards(lines, errors, out int units, out char delimitor);

            Assert.Equal(new[] { "Unsupported card.", "Invalid value.", "Invalid keyword.", "Cannot repeat usage.", "Card and parameters must be seperated by space." },
                errors.Select(e => e.Description));
            Assert.Equal(new[] { "BEAM", "x", "QQ", "PT", "PIPE" }, errors.Select(e => e.Name));
        }

        [Fact]
        public void FreIdentificationAndInfoCardsGiveTheStudySettings()
        {
            var lines = new List<string>
            {
                "IDEN CODE=F SYS_UNITS=1 Z-AXIS=false PLANT='North Unit'",
                "     DELIM=/ Z_AXIS=Y ENGINEER='J Smith'",
                "INFO EDITION=4",
            };

            FreReader.ReadInfo(lines, out char code, out int edition, out int units, out bool zVertical, out string plant, out string engineer);
            Assert.Equal('F', code);
            Assert.Equal(4, edition);
            Assert.Equal(1, units);
            Assert.False(zVertical);
            Assert.Equal("North Unit", plant);
            Assert.Equal("J Smith", engineer);

            FreReader.ReadIDEN(lines, out int idenUnits, out char delimitor, out bool idenZVertical);
            Assert.Equal(1, idenUnits);
            Assert.Equal('/', delimitor);
            Assert.False(idenZVertical);
        }

        [Fact]
        public void RatingCurveLibraryIsSavedAndLoadedBack()
        {
            string file = Path.Combine(_dir, "ratings.json");
            var saved = new RatingCurveLibraryModel
            {
                Name = "Flanges",
                Units = (UNITSYSTEM)1,
                Materials = new List<MaterialGroup>
                {
                    new MaterialGroup
                    {
                        Name = "1.1",
                        Ratings = new List<RatingGroup>
                        {
                            new RatingGroup { Name = "150", Values = new List<RatingValue> { new RatingValue { Temperature = 38, Pressure = 19.6 } } }
                        }
                    }
                }
            };
            saved.SaveToFile(file);

            var loaded = new RatingCurveLibraryModel();
            Assert.True(loaded.LoadFromFile(file));
            Assert.Equal(1, loaded.Version);
            Assert.Equal("Flanges", loaded.Name);
            Assert.Equal((UNITSYSTEM)1, loaded.Units);
            RatingValue value = loaded.Materials[0].Ratings[0].Values[0];
            Assert.Equal(38, value.Temperature);
            Assert.Equal(19.6, value.Pressure);
        }

        [Fact]
        public void MissingLibraryFileIsWrittenFromTheCurrentStateAndReportedFalse()
        {
            string file = Path.Combine(_dir, "new.json");
            var library = new RatingCurveLibraryModel { Name = "Start" };

            Assert.False(library.LoadFromFile(file));
            Assert.True(File.Exists(file));
            var again = new RatingCurveLibraryModel();
            Assert.True(again.LoadFromFile(file));
            Assert.Equal("Start", again.Name);
        }

        [Fact]
        public void ComponentLibraryFileHoldingNullIsReportedFalse()
        {
            string file = Write("components.json", "null");

            Assert.False(new ComponentLibraryModel().LoadFromFile(file));
        }

        [Fact]
        public void SupportLibraryFileThatIsNotJsonIsReportedFalse()
        {
            string file = Write("supports.json", "{ not json");

            Assert.False(new SupportLibraryModel().LoadFromFile(file));
        }

        [Fact]
        public void ProjectIsSavedAndLoadedBackWithItsStudiesAndTheirFolders()
        {
            var project = new ProjectModel { ProjectDirectory = _dir, CurrentStudy = "Pump" };
            var pump = new StudyModel(Obdanix.SDK.ObdanixModule.Piping) { StudyName = "Pump", Id = 3 };
            pump.Links.Add(7);
            project.ProjectStudies.Add(pump);
            string outside = Directory.CreateDirectory(Path.Combine(_dir, "outside")).FullName;
            project.ProjectStudies.Add(new StudyModel(Obdanix.SDK.ObdanixModule.Piping) { StudyName = "Rack", Id = 7, StudyDirectory = outside });

            var loaded = Newtonsoft.Json.JsonConvert.DeserializeObject<ProjectModel>(Newtonsoft.Json.JsonConvert.SerializeObject(project));

            Assert.Equal("Pump", loaded.GetCurrentStudy().StudyName);
            Assert.Equal(new[] { 7 }, loaded.GetCurrentStudy().Links);
            Assert.Equal(1, loaded.IndexOfStudy("Rack"));
            Assert.Equal(-1, loaded.IndexOfStudy("None"));
            Assert.Null(loaded.GetStudyByID(9));
            Assert.Equal(Path.Combine(_dir, "Pump"), loaded.GetCurrentStudyDirectory());
            Assert.Equal(outside, loaded.GetStudyDirectory(loaded.GetStudyByID(7)));
            loaded.GetStudyByID(7).StudyDirectory = Path.Combine(_dir, "gone");
            Assert.Equal(Path.Combine(_dir, "Rack"), loaded.GetStudyDirectory(loaded.GetStudyByID(7)));
        }

        [Fact]
        public void SpectrumCurvesFollowTheSpectrumType()
        {
            var first = new SpectrumCurve(CurveType.Y);
            first.Points.Add(new System.Windows.Point(1.0, 0.5));
            var damping = new SpectrumDamping { Curves = new List<SpectrumCurve> { first } };

            damping.SetSpectrumType(SpectrumType.X_Y_Z);
            Assert.Equal(new[] { CurveType.X, CurveType.Y, CurveType.Z }, damping.Curves.Select(c => c.Type));
            Assert.Same(first, damping.Curves[0]);

            damping.SetSpectrumType(SpectrumType.XYZ);
            Assert.Equal(new[] { CurveType.XYZ }, damping.Curves.Select(c => c.Type));
            Assert.Single(damping.Curves[0].Points);
        }

        [Fact]
        public void SymmetricMatrixIsInvertedAndANonPositiveOneGivesNull()
        {
            var m = new SquareMatrix(2, MatrixType.Symmetric, 0.0);
            m[0, 0] = 4; m[0, 1] = 2; m[1, 1] = 3;
            SquareMatrix inv = m.Invert();
            Assert.Equal(3.0 / 8, inv[0, 0], 12);
            Assert.Equal(-2.0 / 8, inv[0, 1], 12);
            Assert.Equal(-2.0 / 8, inv[1, 0], 12);
            Assert.Equal(4.0 / 8, inv[1, 1], 12);

            var singular = new SquareMatrix(2, MatrixType.Symmetric, 1.0);
            Assert.Null(singular.Invert());
            Assert.Throws<Exception>(() => new SquareMatrix(2, MatrixType.General, 1.0).Invert());
        }

        [Fact]
        public void TransferMatrixInverseUndoesTheTransfer()
        {
            SquareMatrix t = SquareMatrix.TransferMatrix(1.0, 2.0, 3.0);
            SquareMatrix product = t * t.Invert();
            for (int i = 0; i < 6; i++)
                for (int j = 0; j < 6; j++)
                    Assert.Equal(i == j ? 1.0 : 0.0, product[i, j], 12);
        }

        // One length-framed record: 4-byte length, data, 4-byte length.
        private static void WriteRecord(BinaryWriter w, byte[] data)
        {
            w.Write(data.Length);
            w.Write(data);
            w.Write(data.Length);
        }

        [Fact]
        public void SequentialRecordsAreReadInTurnAndTheEndIsFound()
        {
            var stream = new MemoryStream();
            using (var w = new BinaryWriter(stream, System.Text.Encoding.ASCII, true))
            {
                WriteRecord(w, System.Text.Encoding.ASCII.GetBytes("HEADER01 extra"));
                var second = new MemoryStream();
                using (var w2 = new BinaryWriter(second)) { w2.Write(42); w2.Write(2.5); }
                WriteRecord(w, second.ToArray());
            }
            stream.Position = 0;

            var reader = new SequentialBinaryReader(stream);
            Assert.Equal("HEADER01", reader.ReadString(8));
            reader.NextRecord();
            long start = reader.RecordStartPosition();
            Assert.Equal(22, start);
            Assert.Equal(42, reader.ReadInt32());
            Assert.Equal(2.5, reader.ReadDouble());
            reader.NextRecord();
            Assert.True(reader.IsEndOfPipestressFile());

            reader.GoToRecord(start);
            Assert.Equal(42, reader.ReadInt32());
        }

        [Fact]
        public void ReadingPastASequentialRecordIsAnError()
        {
            var stream = new MemoryStream();
            using (var w = new BinaryWriter(stream, System.Text.Encoding.ASCII, true))
            {
                WriteRecord(w, new byte[] { 1, 2, 3, 4 });
                WriteRecord(w, new byte[] { 5, 6, 7, 8 });
            }
            stream.Position = 0;

            var reader = new SequentialBinaryReader(stream);
            reader.ReadInt32();
            reader.ReadInt32();
            Assert.Throws<Exception>(() => reader.ReadInt32());
        }

        [Fact]
        public void DirectRecordsAreReachedByNumber()
        {
            var stream = new MemoryStream();
            using (var w = new BinaryWriter(stream, System.Text.Encoding.ASCII, true))
                for (int record = 0; record < 3; record++)
                {
                    w.Write(record * 10);
                    w.Write(new byte[12]);
                }
            stream.Position = 0;

            var reader = new DirectBinaryReader(stream, 16);
            Assert.Equal(0, reader.ReadInt32());
            reader.GoToRecord(2);
            Assert.Equal(20, reader.ReadInt32());
            reader.GoToRecord(1);
            Assert.Equal(10, reader.ReadInt32());
            reader.NextRecord();
            Assert.Equal(2, reader.CurrentRecord);
            Assert.Equal(20, reader.ReadInt32());
        }
    }
}
