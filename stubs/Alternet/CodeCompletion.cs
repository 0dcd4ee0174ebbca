// Stands in for the Alternet code-completion types (Alternet.Syntax.CodeCompletion) that 016's
// FreParser fills and the stand-in editor shows: member lists and quick info. Called members only.
using System.Collections.Generic;

namespace Alternet.Syntax.CodeCompletion
{
    public enum CodeCompletionType
    {
        None,
        ListMembers,
        CompleteWord,
        QuickInfo,
    }

    /// <summary>What the parser hands back for the editor to show.</summary>
    public interface ICodeCompletionProvider
    {
    }

    /// <summary>The request the editor makes and the answer the parser fills in.</summary>
    public class CodeCompletionArgs
    {
        /// <summary>What asked for completion: a typed character, a key or the mouse.</summary>
        public CodeCompletionType CompletionType { get; set; }
        public ICodeCompletionProvider Provider { get; set; }
        public bool NeedShow { get; set; }
        /// <summary>The answer is shown as a tool tip rather than a list.</summary>
        public bool ToolTip { get; set; }
    }

    public interface IListMember
    {
        string Name { get; set; }
        string Description { get; set; }
        string InsertText { get; set; }
    }

    public class ListMember : IListMember
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string InsertText { get; set; }
    }

    public interface IListMembers : ICodeCompletionProvider
    {
        int Count { get; }
        IListMember this[int index] { get; }
        bool NeedSort { get; }
        IListMember CreateListMember();
        void Add(IListMember member);
    }

    /// <summary>A list of members to pick one from; the pick is inserted at the caret.</summary>
    public class ListMembers : IListMembers
    {
        private readonly List<IListMember> members = new List<IListMember>();

        public int Count => members.Count;
        public IListMember this[int index] => members[index];
        /// <summary>The list is shown sorted by name.</summary>
        public virtual bool NeedSort => true;
        public virtual IListMember CreateListMember() => new ListMember();
        public void Add(IListMember member) => members.Add(member);
    }

    /// <summary>A text shown as a tool tip.</summary>
    public class QuickInfo : ICodeCompletionProvider
    {
        public string Text { get; set; }
    }
}
