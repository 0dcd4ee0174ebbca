/*
 * Names a list of rating groups, the middle tier between the library's material groups and their
 * values; Ratings stays null until assigned.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class MaterialGroup
    {
        private string _name;
        private List<RatingGroup> _ratings;

        public string Name
        {
            get => _name;
            set => _name = value;
        }

        public List<RatingGroup> Ratings
        {
            get => _ratings;
            set => _ratings = value;
        }
    }
}
