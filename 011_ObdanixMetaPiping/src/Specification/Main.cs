using Obdanix.MetaPiping.Core;

namespace Obdanix.MetaPiping.Specification
{
    /// <summary>
    /// The model whose units the spectrum page shows in its tooltips.
    /// </summary>
    public static class Main
    {
        public static Model AppState = new Model();
    }
}
