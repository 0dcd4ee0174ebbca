/// <summary>
/// Supplies the current settings data to its callers.
/// </summary>
internal interface ISettingsProvider
{
	SettingsData GetSettings();
}
