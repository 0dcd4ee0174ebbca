/*
 * Mutable bag of picture settings with no validation or defaults.
 */
using System.Collections.Generic;

namespace Obdanix.FEA
{
   public class PictureParams
    {
        public int ResultType { get; set; }
        /// <summary>
        /// Starts null until assigned.
        /// </summary>
        public List<string> Groups { get; set; }
        public  int View { get; set; }
        public double Factor { get; set; }
        public int Dim { get; set; }
    }
}
