using System;
using System.Collections.Generic;
using System.IO;
using Alternet.Common;
using Alternet.Syntax;
using Alternet.Syntax.CodeCompletion;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Metal.Pages;
using Xunit;

namespace MetaPiping.Tests
{
    // The .fre card editor's syntax service, as the editor page sets it up (FreParser as the
    // editor's lexer, the card library read from its file).
    public class FreEditorTests : IDisposable
    {
        private readonly string library = Path.Combine(Path.GetTempPath(), "frelib-" + Guid.NewGuid() + ".lib");

        public FreEditorTests()
        {
            File.WriteAllLines(library, new[]
            {
                "(TY)",
                "[Anchor]{A}",
                "[Guide]{G}",
                "(ST)",
                "[COOR Coordinates of a node]",
                "PT=s\\t:Point name",
                "DX=r\\t:Offset along X\\u:m|ft",
                "DY=r\\t:Offset along Y\\u:m|ft",
                "[RIGI Rigid element]",
                "PT=s\\t:Point name",
                "[REST Restraint]",
                "TY=s\\t:Restraint type\\f:TY",
            });
            PSLibrary.Initialize(library);
        }

        public void Dispose()
        {
            File.Delete(library);
        }

        private static FreParser Parser(params string[] lines)
        {
            return new FreParser { Strings = new List<string>(lines) };
        }

        [Fact]
        public void CardsOfTheLibraryPassAndOthersAreMarked()
        {
            FreParser parser = Parser("COOR PT=10 DX=1.0", "     DY=2.0", "XXXX PT=1", "AB", "RIGI PT=20");
            List<ISyntaxError> errors = new List<ISyntaxError>();
            Assert.Equal(2, parser.GetSyntaxErrors(errors));
            Assert.Equal((2, "XXXX"), (errors[0].Position.Y, errors[0].Name));
            Assert.Equal((3, "AB"), (errors[1].Position.Y, errors[1].Name));

            // A second pass over the corrected text replaces the list.
            parser.Strings[2] = "RIGI PT=1";
            parser.Strings[3] = "";
            Assert.Equal(0, parser.GetSyntaxErrors(errors));
        }

        [Fact]
        public void KnownCardsAndFieldNamesAreColoured()
        {
            FreParser parser = Parser();
            StringItemInfo[] known = parser.ParseText("COOR PT=10");
            StringItemInfo[] unknown = parser.ParseText("XXXX PT=10 * note");
            Assert.NotEqual(known[0].TextStyle, unknown[0].TextStyle);
            Assert.Equal(known[5].TextStyle, unknown[5].TextStyle);
            Assert.NotEqual(known[0].TextStyle, known[5].TextStyle);
            // Everything after '*' is comment.
            Assert.Equal(unknown[12].TextStyle, unknown[16].TextStyle);
            Assert.NotEqual(unknown[5].TextStyle, unknown[12].TextStyle);
        }

        [Fact]
        public void CompletionListsTheCardsAndTheValuesOfAField()
        {
            FreParser parser = Parser("REST PT=1", "     TY=");
            CodeCompletionArgs cards = new CodeCompletionArgs { CompletionType = CodeCompletionType.ListMembers };
            parser.CodeCompletion("", new StringItemInfo[0], new System.Drawing.Point(0, 2), cards);
            IListMembers list = (IListMembers)cards.Provider;
            Assert.True(cards.NeedShow);
            Assert.Equal(new[] { "COOR", "RIGI", "REST" }, new[] { list[0].InsertText, list[1].InsertText, list[2].InsertText });

            // After "TY=" on the card's continuation line: the values of the field's list.
            CodeCompletionArgs values = new CodeCompletionArgs { CompletionType = CodeCompletionType.CompleteWord };
            parser.CodeCompletion("     TY=", parser.ParseText("     TY="), new System.Drawing.Point(8, 1), values);
            list = (IListMembers)values.Provider;
            Assert.Equal(("A", "G - Guide"), (list[0].InsertText, list[1].Name));

            // A field without a value list, or a card list asked for inside a line, shows nothing.
            CodeCompletionArgs none = new CodeCompletionArgs { CompletionType = CodeCompletionType.CompleteWord };
            parser.CodeCompletion("REST PT=", parser.ParseText("REST PT="), new System.Drawing.Point(8, 0), none);
            Assert.False(none.NeedShow);
            CodeCompletionArgs inside = new CodeCompletionArgs { CompletionType = CodeCompletionType.ListMembers };
            parser.CodeCompletion("REST", new StringItemInfo[0], new System.Drawing.Point(2, 0), inside);
            Assert.False(inside.NeedShow);
        }

        [Fact]
        public void AnEqualsSignAtTheLineStartCompletesNothing()
        {
            FreParser parser = Parser("=    TY");
            CodeCompletionArgs args = new CodeCompletionArgs { CompletionType = CodeCompletionType.CompleteWord };
            parser.CodeCompletion("=    TY", parser.ParseText("=    TY"), new System.Drawing.Point(1, 0), args);
            Assert.False(args.NeedShow);
        }

        [Fact]
        public void ACardWithContinuationLinesFolds()
        {
            FreParser parser = Parser("COOR PT=10 DX=1.0", "* comment", "     DY=2.0", "RIGI PT=20", "COOR PT=30");
            List<IRange> ranges = new List<IRange>();
            Assert.Equal(1, parser.Outline(ranges));
            Assert.Equal((0, 2), (ranges[0].StartPoint.Y, ranges[0].EndPoint.Y));
            Assert.Equal("     DY=2.0".Length, ranges[0].EndPoint.X);
        }
    }
}
