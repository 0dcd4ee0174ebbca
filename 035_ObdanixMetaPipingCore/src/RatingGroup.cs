/*
 * Names a list of rating values, the lowest tier of the library's material groups; Values stays
 * null until assigned or deserialized.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class RatingGroup
    {
        private string _name;
        private List<RatingValue> _values;

        public string Name
        {
            get => _name;
            set => _name = value;
        }

        public List<RatingValue> Values
        {
            get => _values;
            set => _values = value;
        }
    }
}
