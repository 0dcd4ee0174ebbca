// Stands in for the outside Pipsys converter: the Pipsys file format is read by no served package and
// is not rebuilt here, so a conversion says so through an IOException, which the Pipsys brick reports
// as a failed conversion.
using System.IO;

namespace Obdanix.MetaPiping.Pipsys
{
    public static class PipsysConverter
    {
        public static void ConvertToFre(string pipsysFilename, string freFilename, bool createModel, bool verbose)
        {
            throw new IOException("The Pipsys converter is not part of this build: " + pipsysFilename + " is not converted.");
        }
    }
}
