using System;
using System.Collections.Generic;
using System.IO;
using Obdanix.DataSource;
using Obdanix.Script;
using Obdanix.SDK;
using Xunit;

namespace MetaPiping.Tests
{
    // The data source's folder lists, as ProjectExplorer keeps them in its settings file.
    public class HomeTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "home-" + Guid.NewGuid());

        public HomeTests() => Directory.CreateDirectory(folder);

        public void Dispose() => Directory.Delete(folder, true);

        [Fact]
        public void DataFolderListIsSavedAndLoaded()
        {
            string file = Path.Combine(folder, "dataSource.time");
            string defaultDatas = Path.Combine(folder, "projects");
            string other = Path.Combine(folder, "other");
            var first = new DataSourceViewModel(file, defaultDatas);
            Assert.Equal(defaultDatas, first.GetCurrentDatasDirectory());
            first.AddDatasDirectory(other);
            first.SetCurrentDatasDirectory(other);

            var again = new DataSourceViewModel(file, defaultDatas);
            Assert.Equal(new[] { defaultDatas, other }, again.GetDatasDirectories());
            Assert.Equal(other, again.GetCurrentDatasDirectory());
            // An index outside the list gives no folder.
            Assert.Equal("", again.GetDatasDirectoryByIndex(2));
        }

        [Fact]
        public void FirstDataFolderFollowsTheDefault()
        {
            string file = Path.Combine(folder, "dataSource.time");
            new DataSourceViewModel(file, Path.Combine(folder, "old"));
            var moved = new DataSourceViewModel(file, Path.Combine(folder, "new"));
            Assert.Equal(Path.Combine(folder, "new"), moved.GetDatasDirectoryByIndex(0));
            Assert.Contains("\"" + Path.Combine(folder, "new").Replace("\\", "\\\\") + "\"", File.ReadAllText(file));
        }
    
        // The script page's completion list: a word gives its methods, each with its first description.
        [Fact]
        public void CompletionDictionaryGivesAWordsMethods()
        {
            var dict = new CodeDictionary();
            dict.AddWord("Script");
            dict.AddMethod("Script", "OnSave", "Script");
            dict.AddMethod("Script", "OnSave", "Python");
            dict.AddMethod("Other", "Close", "Script");
            Assert.Equal(new Dictionary<string, string> { ["OnSave"] = "Script" }, dict.GetMethods("Script"));
            Assert.Null(dict.GetMethods("Other"));
        }

        // A script's settings file, as the script page keeps it beside the script.
        [Fact]
        public void ScriptSettingsAreCreatedSavedAndLoaded()
        {
            string file = Path.Combine(folder, "script.json");
            var script = new ScriptModel(ScriptType.Design, ObdanixModule.MetaPiping);
            // A missing file is written from the current values and reported as not read.
            Assert.False(script.LoadFromFile(file));
            Assert.True(File.Exists(file));

            script.Inputs.Add("model");
            script.ButtonName = "Check";
            script.SaveToFile(file);

            var again = new ScriptModel(ScriptType.Project, ObdanixModule.Application);
            Assert.True(again.LoadFromFile(file));
            Assert.Equal(ScriptType.Design, again.Type);
            Assert.Equal(new[] { "model" }, again.Inputs);
            Assert.Equal("Check", again.ButtonName);
            Assert.Equal(folder, again.getScriptDirectory());
        }
    }
}
