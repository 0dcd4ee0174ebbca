/// <summary>
/// Exposes a point's display color and its position as a tuple of three decimals.
/// </summary>
internal interface IColoredPoint
{
	ColorPoint GetDisplayColor();
	(decimal, decimal, decimal) GetPosition();
}
