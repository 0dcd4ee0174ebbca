namespace Obdanix.MetaPiping.Load
{
    /// <summary>
    /// The curve that TransientUtils.DrawTransientCurve draws from a transient's time steps.
    /// </summary>
    public enum TransientCurveType
    {
        Temperature,
        Pressure,
        Flowrate,
        State,
        AllWater,
        FilmCoefficient,
        AllFilm
    }
}
