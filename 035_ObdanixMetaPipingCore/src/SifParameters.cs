/*
 * Pairs a user SIF with a dictionary of SIF values; both are stored as given, by reference.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class SifParameters
    {
        public UserSIF userSIF;
        public Dictionary<string, double> sifValues;

        public SifParameters(UserSIF aUserSIF, Dictionary<string, double> aSifValues)
        {
            userSIF = aUserSIF;
            sifValues = aSifValues;
        }
    }
}
