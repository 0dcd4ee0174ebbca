/// <summary>
/// PNG row filter types with their standard codes, from None as zero to Paeth as four.
/// </summary>
internal enum PngFilterType
{
	None = 0,
	Sub = 1,
	Up = 2,
	Average = 3,
	Paeth = 4
}
