/// <summary>
/// Stroke corner join styles: miter, round or bevel.
/// </summary>
internal enum LineJoin
{
	Miter = 0,
	Round = 1,
	Bevel = 2
}
