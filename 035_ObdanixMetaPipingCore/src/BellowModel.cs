/*
 * Holds bellow data for one nominal diameter as a list of pressure items, each listing type
 * entries, and maps a BellowType value to one of five display texts.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Obdanix.Helper;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    public class BellowModel
    {
        public string DN { get; set; } = AnnotationInterpreter.HiddenString(6928);

        public List<BellowPressionItem> Items { get; set; } = new List<BellowPressionItem>();

        public static List<string> GetBellowTypeTexts() => new List<string>(new string[]{
            AnnotationInterpreter.HiddenString(6132), 
            AnnotationInterpreter.HiddenString(6872), 
            AnnotationInterpreter.HiddenString(6876), 
            AnnotationInterpreter.HiddenString(6880), 
            AnnotationInterpreter.HiddenString(6884)
        });

        /// <summary>
        /// The enum value is a 1-based index, so value 1 gives the first text and any value outside
        /// 1 to 5 throws.
        /// </summary>
        public static string GetBellowTypeString(BellowType aType) => GetBellowTypeTexts()[((int)aType) - 1];
    }
}
