/// <summary>
/// Stroke end styles: butt, round or projecting square.
/// </summary>
internal enum LineCap
{
	Butt = 0,
	Round = 1,
	ProjectingSquare = 2
}
