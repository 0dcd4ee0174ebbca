using System.Collections.Generic;

namespace Obdanix.MetaPiping.Draw
{
    /// <summary>
    /// Legend of named colours drawn in the corner of the 3D view, one swatch and label a line,
    /// in the order the lines are added; fontSize is the line height in pixels.
    /// </summary>
    public class CustomLegend
    {
        public int fontSize = 12;
        public Dictionary<string, System.Drawing.Color> legendLines = new Dictionary<string, System.Drawing.Color>();
    }
}
