using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obdanix.Controls;
using Xunit;

namespace MetaPiping.Tests
{
    public class FileHierarchyTests : IDisposable
    {
        private readonly string m_Root = Path.Combine(Path.GetTempPath(), "hierarchy-" + Guid.NewGuid().ToString("N"));

        public FileHierarchyTests()
        {
            Directory.CreateDirectory(Path.Combine(m_Root, "b-folder"));
            Directory.CreateDirectory(Path.Combine(m_Root, "a-folder"));
            File.WriteAllText(Path.Combine(m_Root, "z.js"), "");
            File.WriteAllText(Path.Combine(m_Root, "main.js"), "");
            File.WriteAllText(Path.Combine(m_Root, "notes.txt"), "");
        }

        public void Dispose()
        {
            Directory.Delete(m_Root, true);
        }

        private List<string> Names(IEnumerable<string> aPaths)
        {
            return aPaths.Select(Path.GetFileName).ToList();
        }

        [Fact]
        public void ListsFoldersThenMatchingFiles()
        {
            Assert.Equal(new[] { "a-folder", "b-folder", "main.js", "z.js" }, Names(FileHierarchyPage.GetEntries(m_Root, "*.js", null)));
            // A filter that is no pattern lists every file.
            Assert.Equal(5, FileHierarchyPage.GetEntries(m_Root, "Clamp", null).Count);
        }

        [Fact]
        public void OwnerDecidesWhichFilesAreListedAndWhatIsAFile()
        {
            var asked = new List<HierarchyEventType>();
            Func<string, HierarchyEventType, bool> onEvent = (path, type) =>
            {
                asked.Add(type);
                return type == HierarchyEventType.isFileAuthorized ? Path.GetFileName(path) != "z.js" : path.EndsWith("a-folder");
            };
            Assert.Equal(new[] { "a-folder", "b-folder", "main.js" }, Names(FileHierarchyPage.GetEntries(m_Root, "*.js", onEvent)));
            Assert.True(asked.All(type => type == HierarchyEventType.isFileAuthorized));
            Assert.True(FileHierarchyPage.IsFile(Path.Combine(m_Root, "a-folder"), onEvent));
            Assert.False(FileHierarchyPage.IsFile(Path.Combine(m_Root, "b-folder"), null));
            Assert.Throws<DirectoryNotFoundException>(() => FileHierarchyPage.GetEntries(Path.Combine(m_Root, "missing"), "*", null));
        }
    }
}
