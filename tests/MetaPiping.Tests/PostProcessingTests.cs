using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using MetaPiping;
using Obdanix.MetaPiping.Core;
using Obdanix.PostProcessing;
using Xunit;

namespace MetaPiping.Tests
{
    // The post-processing definition (032): the TRIFLEX POST.R import and the definition file,
    // on a definition made as the brick's Edit button makes it.
    public class PostProcessingTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "post-" + Guid.NewGuid());

        public PostProcessingTests()
        {
            LicenseManager.Validate(typeof(MainWindow));
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void PostRImportReadsTheTitleAndGroupsAndListsBadCards()
        {
            string file = Path.Combine(folder, "POST.R");
            File.WriteAllLines(file, new[]
            {
                "* comment",
                "FTIL Flange study",
                "FGS",
                "FGST MN=0",
                "FGST MN=3 C1=2 F1=1.5",
                "END*",
                "FGST MN=4 C1=2"
            });
            PostModel post = new PostModel(new Model());
            List<string> errors = new List<string>();

            Assert.True(post.ImportPOSTR(file, errors));

            Assert.Equal("Flange study", post.Title);
            PostGroup group = Assert.Single(post.Groups);
            Assert.Equal(2, group.Groups[0]);
            Assert.Equal(1.5, group.Multipliers[0]);
            Assert.Equal(GroupCombinationMethod.Multiply, group.Method);
            Assert.Equal(2, errors.Count);
        }

        [Fact]
        public void PostRImportOfAMissingFileFails()
        {
            List<string> errors = new List<string>();
            Assert.False(new PostModel(new Model()).ImportPOSTR(Path.Combine(folder, "none.R"), errors));
            Assert.Single(errors);
        }

        [Fact]
        public void DefinitionSavedIsLoadedBack()
        {
            PostModel post = new PostModel(new Model());
            post.Name = "P1";
            post.Title = "Flanges";
            post.FlangeCode = 'A';
            post.FlangeMethod = 2;
            string file = Path.Combine(folder, "P1.post");

            post.SaveToFile(file);
            PostModel loaded = new PostModel(new Model());
            loaded.LoadFromFile(file);

            Assert.Equal("P1", loaded.Name);
            Assert.Equal("Flanges", loaded.Title);
            Assert.Equal('A', loaded.FlangeCode);
            Assert.Equal(2, loaded.FlangeMethod);
        }
    }
}
