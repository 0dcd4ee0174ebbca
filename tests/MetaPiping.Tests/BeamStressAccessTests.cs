using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Data.Sqlite;
using Obdanix.BeamStress.Access;
using Xunit;

namespace MetaPiping.Tests
{
    // The BeamStress access tool, run as its users run it: the built program with two arguments.
    public class BeamStressAccessTests
    {
        private static string Run(params string[] args)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            start.ArgumentList.Add(typeof(AccessContoller).Assembly.Location);
            foreach (var arg in args)
                start.ArgumentList.Add(arg);
            using var process = Process.Start(start);
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output.TrimEnd('\r', '\n');
        }

        // A catalogue with the tables and columns that the tool's field lists name; each row holds
        // "<column><row key>" in every field, rows inserted against the ORDER BY.
        private static string MakeCatalogue()
        {
            var file = Path.Combine(Path.GetTempPath(), "beamstress-" + Guid.NewGuid() + ".db");
            using var connection = new SqliteConnection("Data Source=" + file);
            connection.Open();
            void Table(string name, List<string> fields)
            {
                var command = connection.CreateCommand();
                command.CommandText = $"CREATE TABLE {name} ({string.Join(",", fields.Select(f => "\"" + f + "\" TEXT"))})";
                command.ExecuteNonQuery();
                foreach (var key in new[] { "B", "A" })
                {
                    var insert = connection.CreateCommand();
                    insert.CommandText = $"INSERT INTO {name} VALUES ({string.Join(",", fields.Select((f, i) => "$p" + i))})";
                    for (int i = 0; i < fields.Count; i++)
                        insert.Parameters.AddWithValue("$p" + i, fields[i] + key);
                    insert.ExecuteNonQuery();
                }
            }
            Table("MATERIAU", AccessContoller.GetMaterialTableFields());
            Table("OTUA", AccessContoller.GetSectionTableFields());
            Table("CHEVILLES", AccessContoller.GetFastenerTableFields());
            SqliteConnection.ClearAllPools();
            return file;
        }

        [Theory]
        [InlineData("Materials", "MATERIAU")]
        [InlineData("Sections", "PROFILE")]
        [InlineData("Fasteners", "NOM")]
        public void PrintsTheTableOrderedAsBase64Rows(string table, string orderColumn)
        {
            var fields = table == "Materials" ? AccessContoller.GetMaterialTableFields()
                : table == "Sections" ? AccessContoller.GetSectionTableFields()
                : AccessContoller.GetFastenerTableFields();
            var output = Run(MakeCatalogue(), table);

            var rows = Encoding.Unicode.GetString(Convert.FromBase64String(output)).Split(',');
            Assert.Equal(2, rows.Length);
            Assert.Equal(string.Join(";", fields.Select(f => f + "A")), rows[0]);
            Assert.Equal(string.Join(";", fields.Select(f => f + "B")), rows[1]);
            Assert.Contains(orderColumn + "A", rows[0].Split(';'));
        }

        // A name holding the row and field separators keeps every row and field in its place.
        [Fact]
        public void KeepsRowsAndFieldsOfANameWithSeparators()
        {
            var catalogue = MakeCatalogue();
            using (var connection = new SqliteConnection("Data Source=" + catalogue))
            {
                connection.Open();
                var update = connection.CreateCommand();
                update.CommandText = "UPDATE MATERIAU SET MATERIAU = 'Acier; S235,2' WHERE MATERIAU = 'MATERIAUA'";
                update.ExecuteNonQuery();
            }
            SqliteConnection.ClearAllPools();

            var rows = Encoding.Unicode.GetString(Convert.FromBase64String(Run(catalogue, "Materials"))).Split(',');
            Assert.Equal(2, rows.Length);
            Assert.Equal(new[] { "Acier  S235.2", "YOUNGA" }, rows[0].Split(';').Take(2));
            Assert.Equal(AccessContoller.GetMaterialTableFields().Count, rows[0].Split(';').Length);
        }

        [Fact]
        public void PrintsAnEmptyLineOnAWrongCall()
        {
            var catalogue = MakeCatalogue();
            Assert.Equal("", Run(catalogue, "Clamps"));
            Assert.Equal("", Run(catalogue + ".missing", "Materials"));
            Assert.Equal("", Run(catalogue));
        }
    }
}
