using System.Collections.Generic;

namespace Obdanix.Script
{
    // the dictionary class where words and corresponding methods are added
    public class CodeDictionary
    {
        private Dictionary<string, Dictionary<string, string>> _RecordItem = new Dictionary<string, Dictionary<string, string>>();

        public void AddWord(string aWord)
        {
            // throws if the word is already present, since Dictionary.Add rejects duplicates
            _RecordItem.Add(aWord, new Dictionary<string, string>());
        }

        /// <summary>
        /// unknown words are ignored and a repeated method keeps its first description
        /// </summary>
        public void AddMethod(string aWord, string aMethod, string aMethodDescription)
        {
            Dictionary<string, string> Methods = default;
            if (!_RecordItem.ContainsKey(aWord))
                return;
            else
                Methods = _RecordItem[aWord];
            if (!Methods.ContainsKey(aMethod))
                Methods.Add(aMethod, aMethodDescription);
        }

        /// <summary>
        /// null for an unknown word, otherwise the stored dictionary itself
        /// </summary>
        public Dictionary<string, string> GetMethods(string aWord)
        {
            if (_RecordItem.ContainsKey(aWord))
                return _RecordItem[aWord];
            else
                return null;
        }
    }
}
