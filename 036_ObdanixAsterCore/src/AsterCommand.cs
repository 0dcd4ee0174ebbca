/*
 * Collects a command's own fields and named groups of field sets, then writes them as indented
 * text lines through a StreamWriter. AddField and AddFieldValue fill the command's own field list.
 * Add_Ffield opens a group, and the other Add_Ffield calls fill the latest group's latest set.
 * Every value call appends to the most recently created field, so a field or group must be added
 * before its values. Output writes a head line, the own fields, each group with at least one set,
 * and a closing line, passing every field to InitFactory.
 */
using System.Collections.Generic;
using System.IO;
using Obdanix.Aster.Core.Messages;
using System.Runtime.CompilerServices;

namespace Obdanix.Aster.Core
{
    public partial class AsterCommand
    {    
        private string list;
        private string attribute;
        /// <summary>
        /// The command's own fields, written in insertion order.
        /// </summary>
        private List<PageCallbackWorker> m_Reg;
        private List<Creator> m_Mapper;
        /// <summary>
        /// Latest group, the target of every Add_Ffield call that takes no name; it stays null
        /// until Add_Ffield runs.
        /// </summary>
        private Creator repository;
        /// <summary>
        /// Latest own field; AddFieldValue dereferences it, so AddField must have been called
        /// first.
        /// </summary>
        private PageCallbackWorker _Identifier;
        private string specification;

        /// <summary>
        /// A command named <paramref name="name"/>, its result given to <paramref name="result"/>
        /// when that is not empty, each line written after <paramref name="prefix"/>.
        /// </summary>
        public AsterCommand(string name, string result, string prefix)
        {
            list = name;
            attribute = result;
            specification = prefix;
            m_Reg = new List<PageCallbackWorker>();
            m_Mapper = new List<Creator>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddField(string name, string value = "")
        {
            // Replacing the current field makes later AddFieldValue calls extend this field, not
            // earlier ones.
            _Identifier = new PageCallbackWorker(name, value);
            m_Reg.Add(_Identifier);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddFieldValue(string value)
        {
            _Identifier.ManageToken(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add_Ffield(string name)
        {
            repository = new Creator(name);
            m_Mapper.Add(repository);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add_FfieldFieldSet()
        {
            // Opens a new empty set in the current group; later Add_FfieldField calls land in it.
            repository.ResolveToken();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add_FfieldField(string name, string value = "")
        {
            repository.PatchToken(name, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add_FfieldFieldValue(string value)
        {
            repository.AwakeToken(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitFactory(StreamWriter writer, string line, PageCallbackWorker field)
        {
            // Returns without writing anything when WritePrototype(4) is false.
            if (!AccountCandidateMessage.WritePrototype(4))
            {
                return;
            }
            // An empty name is skipped, so such a field writes only its values.
            if (field.m_Test != "")
            {
                line = line + field.m_Test + AccountCandidateMessage.HiddenString(244);
            }
            // Exactly one value is written inline; zero or several values take the list form
            // below.
            if (field.m_Page.Count == 1)
            {
                line = line + field.m_Page[0] + AccountCandidateMessage.HiddenString(248);
            }
            else
            {
                line += AccountCandidateMessage.HiddenString(252);
                // Wrapped lines are padded to this column so values line up; if the line is 20
                // characters long here, each continuation line starts with 20 spaces.
                int indent = line.Length;
                foreach (string value in field.m_Page)
                {
                    // The length is checked before a value is appended, so a written line can run
                    // past 150 by one value and its separator.
                    if (line.Length > 150)
                    {
                        writer.WriteLine(line);
                        line = new string(' ', indent);
                    }
                    line = line + value + AccountCandidateMessage.HiddenString(180);
                }
                line += AccountCandidateMessage.HiddenString(256);
            }
            writer.WriteLine(line);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Output(StreamWriter file)
        {
            // Returns without writing when WritePrototype(8) is true.
            if (AccountCandidateMessage.WritePrototype(8))
            {
                return;
            }
            string line;
            string indent;
            if (attribute == "")
            {
                line = specification + list + AccountCandidateMessage.HiddenString(252);
                // For name "run" with an empty result, the indent is the prefix plus 4 spaces;
                // with result "x" the other branch gives 1 + 3 + 4 = 8 spaces.
                indent = specification + new string(' ', list.Length + 1);
            }
            else
            {
                line = specification + attribute + AccountCandidateMessage.HiddenString(244) + list + AccountCandidateMessage.HiddenString(252);
                indent = specification + new string(' ', attribute.Length + list.Length + 4);
            }
            foreach (PageCallbackWorker field in m_Reg)
            {
                // Only the first field is written after the head text; later fields start at the
                // bare indent. With no own fields, the head text carries over to the first written
                // group.
                InitFactory(file, line, field);
                line = indent;
            }
            foreach (Creator creator in m_Mapper)
            {
                // Groups with no sets are skipped entirely, including those made by Add_Ffield
                // alone.
                if (creator.connection.Count != 0)
                {
                    // Fields in a set are indented past the group name plus 4 columns; setIndent
                    // extends that further for continuation fields.
                    string factorIndent = indent + new string(' ', creator._Service.Length + 4);
                    string setIndent = factorIndent + AccountCandidateMessage.HiddenString(260);
                    line = line + creator._Service + AccountCandidateMessage.HiddenString(264);
                    foreach (List<PageCallbackWorker> fieldSet in creator.connection)
                    {
                        line += AccountCandidateMessage.HiddenString(268);
                        foreach (PageCallbackWorker field in fieldSet)
                        {
                            InitFactory(file, line, field);
                            // After a set's first field, the remaining fields start at setIndent.
                            line = setIndent;
                        }
                        // Each set is closed on its own line, then the group after all its sets.
                        file.WriteLine(setIndent + AccountCandidateMessage.HiddenString(256));
                        line = factorIndent;
                    }
                    file.WriteLine(factorIndent + AccountCandidateMessage.HiddenString(256));
                    // Resetting to the indent lets the next group start on a fresh line.
                    line = indent;
                }
            }
            file.WriteLine(indent + AccountCandidateMessage.HiddenString(272));
        }

        internal static bool ConcatConnection()
        {
            return true;
        }

        internal static bool MoveConnection()
        {
            return false;
        }

        private partial class PageCallbackWorker
        {
            public string m_Test;
            public List<string> m_Page;

            public PageCallbackWorker(string name, string value)
            {
                m_Test = name;
                m_Page = new List<string>();
                // An empty value creates the field with no values; later ManageToken calls add
                // them.
                if (value != "")
                {
                    m_Page.Add(value);
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ManageToken(string value)
            {
                m_Page.Add(value);
            }

            internal static bool WriteConnection()
            {
                return true;
            }

            internal static bool LogoutConnection()
            {
                return false;
            }
        }

        private partial class Creator
        {
            public string _Service;
            /// <summary>
            /// Each inner list is one set of fields in this group.
            /// </summary>
            public List<List<PageCallbackWorker>> connection;
            /// <summary>
            /// Current set; null until ResolveToken or the first PatchToken creates one.
            /// </summary>
            public List<PageCallbackWorker> interpreter;
            /// <summary>
            /// Last field added to the current set; AwakeToken appends values to it.
            /// </summary>
            public PageCallbackWorker reponse;

            public Creator(string name)
            {
                _Service = name;
                connection = new List<List<PageCallbackWorker>>();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ResolveToken()
            {
                interpreter = new List<PageCallbackWorker>();
                connection.Add(interpreter);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void PatchToken(string name, string value = "")
            {
                // A field added before any explicit set start opens a set automatically.
                if (interpreter == null)
                {
                    ResolveToken();
                }
                reponse = new PageCallbackWorker(name, value);
                interpreter.Add(reponse);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void AwakeToken(string value)
            {
                reponse.ManageToken(value);
            }

            internal static bool ReflectConnection()
            {
                return true;
            }

            internal static bool ManageConnection()
            {
                return false;
            }

        }
    }
}
