using System;
using System.Collections.Generic;
using System.IO;

namespace Obdanix.SDK.Helpers
{
    /// <summary>
    /// Collects the lines of a run log in memory and writes them to its file on Save.
    /// </summary>
    public class Logger
    {
        private readonly string m_Filename;
        private readonly List<string> m_Lines = new List<string>();

        public Logger(string aFilename)
        {
            m_Filename = aFilename;
        }

        public void Add(string aLine)
        {
            m_Lines.Add(aLine);
        }

        public void AddSpace()
        {
            m_Lines.Add("");
        }

        public void Save()
        {
            File.WriteAllLines(m_Filename, m_Lines);
        }
    }
}
