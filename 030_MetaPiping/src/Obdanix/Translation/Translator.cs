using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;

namespace Obdanix.Translation
{
    /// <summary>
    /// Translates the program's texts through a table read from a JSON file of
    /// "text": "translation" pairs; a text with no entry stays as it is.
    /// </summary>
    public class Translator
    {
        private Dictionary<string, string> table = new Dictionary<string, string>();

        /// <summary>
        /// Reads the table of the file; with no file the texts stay as they are.
        /// </summary>
        public void Load(string aFilename)
        {
            table = File.Exists(aFilename)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(aFilename)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();
        }

        /// <summary>
        /// The translation of the text, or the text itself.
        /// </summary>
        public string Translate(string aText)
        {
            if (aText != null && table.TryGetValue(aText, out string translated))
                return translated;
            return aText;
        }
    }
}
