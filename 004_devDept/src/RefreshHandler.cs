/// <summary>
/// Callback signature that takes no arguments and returns nothing, for refresh notifications.
/// </summary>
internal delegate void RefreshHandler();
