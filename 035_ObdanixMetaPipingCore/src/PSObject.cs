/*
 * Serves as the base for model objects that remember their source line, with -1 meaning none.
 * Derived classes extend GetProperties and SetProperties to build and read the property
 * dictionary.
 */
using System;
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public abstract class PSObject
    {
        protected PSObject()
        {
        }

        protected PSObject(int line)
        {
            Line = line;
        }

        public virtual Dictionary<string, Object> GetProperties(Model aModel)
        {
            var dict = new Dictionary<string, Object>();
            // A line of -1 is not written, and SetProperties turns a missing key back into -1.
            if (Line != -1)
            {
                dict.Add("Line", Line);
            }
            return dict;
        }
        public virtual void SetProperties(Dictionary<string, Object> aProperties, Model aModel, int aVersion)
        {
            Object dummy;
            Line = aProperties.TryGetValue("Line", out dummy) ? (int)dummy : -1;
        }

        private int m_Line = -1;
        public int Line
        {
            get { return this.m_Line; }
            set { this.m_Line = value; }
        }
    }
}
