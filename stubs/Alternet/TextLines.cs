// Stands in for the Alternet editor's line list (Alternet.Editor.Wpf): the lines the text editor
// holds, as 016's .fre editor loads, saves, clears and reads them. Changes made through this list
// directly are not undoable and drop the undo history. Called members only.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Alternet.Editor.Wpf
{
    /// <summary>How the Tab key indents.</summary>
    public interface ITabulation
    {
        /// <summary>Tab inserts spaces up to the next tab stop instead of a tab character.</summary>
        bool UseSpaces { get; set; }
    }

    public class TextLines : IList<string>, ITabulation
    {
        private readonly TextSource owner;
        internal readonly List<string> Items = new List<string>();

        internal TextLines(TextSource owner)
        {
            this.owner = owner;
        }

        public bool UseSpaces { get; set; }
        public int TabSize { get; set; } = 4;

        /// <summary>Reads the file's lines in the given encoding; the text counts as unmodified.</summary>
        public void LoadFile(string fileName, Encoding encoding)
        {
            string[] lines = File.ReadAllLines(fileName, encoding);
            Items.Clear();
            Items.AddRange(lines);
            owner.Reset();
        }

        /// <summary>Writes the lines to the file in the given encoding; the text counts as unmodified.</summary>
        public void SaveFile(string fileName, Encoding encoding)
        {
            File.WriteAllText(fileName, string.Join("\r\n", Items), encoding);
            owner.Modified = false;
        }

        public string this[int index]
        {
            get => Items[index];
            set
            {
                Items[index] = value ?? "";
                owner.ExternalChange();
            }
        }

        public int Count => Items.Count;
        public bool IsReadOnly => false;

        public void Add(string item)
        {
            Items.Add(item ?? "");
            owner.ExternalChange();
        }

        public void Insert(int index, string item)
        {
            Items.Insert(index, item ?? "");
            owner.ExternalChange();
        }

        public void RemoveAt(int index)
        {
            Items.RemoveAt(index);
            owner.ExternalChange();
        }

        public bool Remove(string item)
        {
            int index = Items.IndexOf(item);
            if (index < 0)
                return false;
            RemoveAt(index);
            return true;
        }

        public void Clear()
        {
            Items.Clear();
            owner.Reset();
        }

        public bool Contains(string item) => Items.Contains(item);
        public int IndexOf(string item) => Items.IndexOf(item);
        public void CopyTo(string[] array, int arrayIndex) => Items.CopyTo(array, arrayIndex);
        public IEnumerator<string> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => Items.GetEnumerator();
    }
}
