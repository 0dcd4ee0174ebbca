/// <summary>
/// Looks up font data by font name, returning a FontData value.
/// </summary>
internal interface IFontProvider
{
	FontData FindFont(string name);
}
