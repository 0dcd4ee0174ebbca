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
    public class StructureTests : TestHost
    {
        public StructureTests() : base("structure")
        {
            Directory.CreateDirectory(Path.Combine(folder, "Extensions"));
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

        // A one-row catalogue table in the SQLite file that the Jet stand-in opens; columns not given are "0".
        private string Catalogue(string table, System.Collections.Generic.List<string> fields, params string[] values)
        {
            var file = Path.Combine(folder, "catalogue.db");
            using (var connection = new SqliteConnection("Data Source=" + file))
            {
                connection.Open();
                var create = connection.CreateCommand();
                create.CommandText = $"CREATE TABLE {table} ({string.Join(",", fields.Select(f => "\"" + f + "\" TEXT"))})";
                create.ExecuteNonQuery();
                var insert = connection.CreateCommand();
                insert.CommandText = $"INSERT INTO {table} VALUES ({string.Join(",", fields.Select((f, i) => "$p" + i))})";
                for (int i = 0; i < fields.Count; i++)
                    insert.Parameters.AddWithValue("$p" + i, i < values.Length ? values[i] : "0");
                insert.ExecuteNonQuery();
            }
            SqliteConnection.ClearAllPools();
            return file;
        }

        private string MaterialCatalogue(params string[] values) => Catalogue("MATERIAU", AccessContoller.GetMaterialTableFields(), values);

        private MainViewModel Host()
        {
            // The converter is looked up in the host's extensions folder.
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
        public void ImportsSectionsThroughTheBeamStressProgram()
        {
            MainViewModel host = Host();
            host.GetSettingsController().AddSettingFilename("MetaStructure", "Import", "Converter", BeamStressProgram());
            AccessConnector.Sections = "Sections";
            // A rectangular hollow series (code 10) with equal sides, areas in mm2 and moduli in mm3.
            var file = Catalogue("OTUA", AccessContoller.GetSectionTableFields(),
                "SHS 100x5", "10", "100", "100", "5", "5", "0", "1840", "920", "920", "5550", "5550", "0", "2770000", "2770000");

            var rows = AccessConnector.Import(host, file, AccessConnector.Sections);

            var section = AccessConnector.CreateSection(Assert.Single(rows).Split(';'));
            Assert.Equal("SHS 100x5", section.Name);
            Assert.Equal(Obdanix.MetaPiping.Core.BeamSectionType.PipeSerieXTra, section.Type);
            Assert.Equal(18.4, section.A, 9);
            Assert.Equal(55.5, section.Wy, 9);
            Assert.Equal(2770000.0, section.Ix);
        }

        [Fact]
        public void ImportsFastenersThroughTheBeamStressProgram()
        {
            MainViewModel host = Host();
            host.GetSettingsController().AddSettingFilename("MetaStructure", "Import", "Converter", BeamStressProgram());
            AccessConnector.Fasteners = "Fasteners";
            var values = Enumerable.Repeat("0", 82).ToArray();
            values[0] = "M12 anchor";
            values[1] = "ETA-01/0001";
            values[20] = "12000";   // NRks, N
            values[27] = "85000000"; // MRks0, Nmm
            values[37] = "1.1";     // cracked concrete factor of C16/20
            values[45] = "1.3";     // uncracked, C16/20
            values[46] = "1.4";     // uncracked, C20/25
            values[66] = "0.05";    // DeltaN0Cr, m
            var file = Catalogue("CHEVILLES", AccessContoller.GetFastenerTableFields(), values);

            var rows = AccessConnector.Import(host, file, AccessConnector.Fasteners);

            var fastener = AccessConnector.CreateFastener(Assert.Single(rows).Split(';'));
            Assert.Equal("M12 anchor", fastener.Name);
            Assert.Equal(12.0, fastener.NRks);
            Assert.Equal(85.0, fastener.MRks0);
            Assert.Equal(50.0, fastener.DeltaN0Cr, 9);
            // A zero factor leaves its concrete class out.
            Assert.Equal(1.1, Assert.Single(fastener.PsicCr, p => p.Key == Obdanix.MetaPiping.Core.ConcreteClass.C16).Value);
            Assert.Single(fastener.PsicCr);
            Assert.Equal(1.4, fastener.PsicUcr[Obdanix.MetaPiping.Core.ConcreteClass.C20]);
            Assert.Equal(2, fastener.PsicUcr.Count);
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
