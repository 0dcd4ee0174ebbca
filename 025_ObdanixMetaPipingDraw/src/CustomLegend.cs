using System.Collections.Generic;

namespace Obdanix.MetaPiping.Draw
{
    /// <summary>
    /// A legend of named colours drawn over the scene.
    /// </summary>
    public class CustomLegend
    {
        public double fontSize;
        public Dictionary<string, System.Drawing.Color> legendLines = new Dictionary<string, System.Drawing.Color>();
    }
}
