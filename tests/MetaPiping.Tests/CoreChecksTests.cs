using System;
using System.Collections.Generic;
using System.IO;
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
    }
}
