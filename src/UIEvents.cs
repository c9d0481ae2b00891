/// <summary>
/// Messenger signals of the menus.
/// </summary>
public static class UIEvents
{
	public static readonly int RefreshUpgrades = Messenger.SignalHash("RefreshUpgrades");
}
