/*
 * Groups bellow type entries under one pressure rating string, as the middle level between a
 * bellow model and its type items.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Obdanix.Helper;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    public class BellowPressionItem
    {
        public string PN { get; set; } = AnnotationInterpreter.HiddenString(6877);

        public List<BellowTypeItem> Items { get; set; } = new List<BellowTypeItem>();
    }
}
