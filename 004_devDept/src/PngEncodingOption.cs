/// <summary>
/// PNG encoding options, of which adaptive filtering is the only one defined.
/// </summary>
internal enum PngEncodingOption
{
	AdaptiveFiltering = 0
}
