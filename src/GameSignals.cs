/*
 * Defines each state machine signal once, as the int that EventSignal.Define returns for a lower
 * camel case name, with 0 as the second argument throughout. Many names match GameEvents fields,
 * but those values come from Messenger.SignalHash, a different call, so a value here should not be
 * assumed equal to the GameEvents one of the same name.
 */
using bbHsmFrameworkInternals;

/// <summary>
/// Signals of the game's and the HUD's state machines.
/// </summary>
public static class GameSignals
{
	public static readonly int Bowl = EventSignal.Define("bowl", 0);
	/// <summary>
	/// CardPicked, GotoMainMenu, OverComplete and Tutorial have no GameEvents field of the same
	/// name.
	/// </summary>
	public static readonly int CardPicked = EventSignal.Define("cardPicked", 0);
	public static readonly int ContinueOut = EventSignal.Define("continueOut", 0);
	public static readonly int GameOver = EventSignal.Define("gameOver", 0);
	public static readonly int GotoMainMenu = EventSignal.Define("gotoMainMenu", 0);
	public static readonly int InPlay = EventSignal.Define("inPlay", 0);
	public static readonly int LBW = EventSignal.Define("lbw", 0);
	public static readonly int OverComplete = EventSignal.Define("overComplete", 0);
	public static readonly int Pause = EventSignal.Define("pause", 0);
	public static readonly int Play = EventSignal.Define("play", 0);
	public static readonly int PlayerReady = EventSignal.Define("playerReady", 0);
	public static readonly int Ready = EventSignal.Define("ready", 0);
	public static readonly int Stumped = EventSignal.Define("stumped", 0);
	public static readonly int Tutorial = EventSignal.Define("tutorial", 0);
	public static readonly int UIComplete = EventSignal.Define("uiComplete", 0);
	public static readonly int Unpause = EventSignal.Define("unpause", 0);
	public static readonly int UpdateData = EventSignal.Define("updateData", 0);
	public static readonly int Wait = EventSignal.Define("wait", 0);
	public static readonly int WaitForBounty = EventSignal.Define("waitForBounty", 0);
	public static readonly int WaitForInput = EventSignal.Define("waitForInput", 0);
}
