using System;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using MetaPiping;
using Obdanix.BeamStress.Access;
using Obdanix.MetaStructure.Core;
using Obdanix.Registry;
using Obdanix.SDK;
using Obdanix.Translation;
using Xunit;

namespace MetaPiping.Tests
{
    // Catalogue import of the structure plug-in (005): AccessConnector runs the BeamStress access
    // program (012), named by the MetaStructure/Import/Converter setting, and turns its rows into
    // library objects.
    public class StructureTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "structure-" + Guid.NewGuid());
        private readonly string configHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public StructureTests()
        {
            Directory.CreateDirectory(Path.Combine(folder, "Extensions"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(folder, "config"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
            Directory.Delete(folder, true);
        }

        // The BeamStress program as built beside this repository's other projects.
        private static string BeamStressProgram()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "MetaPiping.sln")))
                dir = dir.Parent;
            return Path.Combine(dir.FullName, "012_ObdanixBeamStressAccess", "bin", "Debug", "net10.0",
                Path.GetFileNameWithoutExtension(typeof(AccessContoller).Assembly.Location));
        }

        private string MaterialCatalogue(params string[] values)
        {
            var file = Path.Combine(folder, "catalogue.db");
            var fields = AccessContoller.GetMaterialTableFields();
            using (var connection = new SqliteConnection("Data Source=" + file))
            {
                connection.Open();
                var create = connection.CreateCommand();
                create.CommandText = $"CREATE TABLE MATERIAU ({string.Join(",", fields.Select(f => "\"" + f + "\" TEXT"))})";
                create.ExecuteNonQuery();
                var insert = connection.CreateCommand();
                insert.CommandText = $"INSERT INTO MATERIAU VALUES ({string.Join(",", fields.Select((f, i) => "$p" + i))})";
                for (int i = 0; i < fields.Count; i++)
                    insert.Parameters.AddWithValue("$p" + i, i < values.Length ? values[i] : "0");
                insert.ExecuteNonQuery();
            }
            SqliteConnection.ClearAllPools();
            return file;
        }

        private MainViewModel Host()
        {
            MainViewModel host = new MainViewModel(null, null, new Translator(), null, new PluginRegistry(Path.Combine(folder, "Extensions")), null, "MetaPiping");
            host.Initialize();
            return host;
        }

        [Fact]
        public void ImportsMaterialsThroughTheBeamStressProgram()
        {
            MainViewModel host = Host();
            host.GetSettingsController().AddSettingFilename("MetaStructure", "Import", "Converter", BeamStressProgram());
            // The table names are hidden in the part's string table; the host names 012's table.
            AccessConnector.Materials = "Materials";

            var rows = AccessConnector.Import(host, MaterialCatalogue("S235", "210000", "7850", "12", "235", "360", "140"), AccessConnector.Materials);

            string row = Assert.Single(rows);
            var material = AccessConnector.CreateMaterial(row.Split(';'));
            Assert.Equal("S235", material.Denomination);
            Assert.Equal(7850.0, material.RO);
            Assert.Equal(210000.0, material.Properties[0].EH);
            Assert.Equal(235.0, material.Properties[0].SY);
            Assert.Equal(360.0, material.Properties[0].SU);
            Assert.Equal(140.0, material.Properties[0].SH);
        }

        [Fact]
        public void CatalogueRowsWithUnknownCodesOrTextAreReadAsAbsent()
        {
            var section = new string[29];
            section[0] = "HEA 100";
            section[1] = "99";
            Assert.Null(AccessConnector.CreateSection(section));

            var material = AccessConnector.CreateMaterial(new[] { "S235", "stiff", "7850", "12", "235", "360", "140" });
            Assert.Equal(0.0, material.Properties[0].EH);
        }
    }
}
