/*
 * Maps each registered word to its method names and descriptions, which the completion code reads.
 * A word must be added before its methods.
 */
using System.Collections.Generic;

namespace Obdanix.Script
{
    // the dictionary class where words and corresponding methods are added
    public class CodeDictionary
    {
        private Dictionary<string, Dictionary<string, string>> _Words = new Dictionary<string, Dictionary<string, string>>();

        public void AddWord(string aWord)
        {
            // Dictionary.Add throws if the word is already present.
            _Words.Add(aWord, new Dictionary<string, string>());
        }

        public void AddMethod(string aWord, string aMethod, string aMethodDescription)
        {
            Dictionary<string, string> Methods = default;
            if (!_Words.ContainsKey(aWord))
                return;
            else
                Methods = _Words[aWord];
            // Methods for unknown words are dropped, and a repeated method keeps its first
            // description.
            if (!Methods.ContainsKey(aMethod))
                Methods.Add(aMethod, aMethodDescription);
        }

        public Dictionary<string, string> GetMethods(string aWord)
        {
            // Returns the stored map itself, so later AddMethod calls show in it.
            if (_Words.ContainsKey(aWord))
                return _Words[aWord];
            else
                return null;
        }
    }
}
