using System.Dynamic;
using System.Windows.Media.Media3D;
using Newtonsoft.Json.Linq;

namespace Obdanix.MetaPiping.Core
{
    public partial class Model
    {
    }
}
