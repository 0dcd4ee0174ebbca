namespace Obdanix.MetaPiping.Draw
{
    /// <summary>
    /// How superposed (inner and outer) elements are shown. disabled is the zero value
    /// (GetSuperposition reports any other value as on); SwapSuperposition cycles through
    /// All_Solid, Out_Transp_In_Solid, Out_Only and In_Only, which the view page names
    /// Conceptual, Geometric, Hybrid and Original.
    /// </summary>
    public enum SuperpositionMode
    {
        disabled,
        All_Solid,
        Out_Transp_In_Solid,
        Out_Only,
        In_Only,
        Superposition,

        Conceptual = All_Solid,
        Geometric = Out_Transp_In_Solid,
        Hybrid = Out_Only,
        Original = In_Only
    }
}
