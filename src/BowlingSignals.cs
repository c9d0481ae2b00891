/*
 * Registers the bowling event signals once through EventSignal.Define and keeps each returned id
 * in a static field for later use.
 */
using bbHsmFrameworkInternals;

public static class BowlingSignals
{
	public static int Call = EventSignal.Define("call", 0);

	public static int Dismiss = EventSignal.Define("dismiss", 0);

	public static int InPlace = EventSignal.Define("inPlace", 0);

	public static int Wait = EventSignal.Define("wait", 0);

	public static int Idle = EventSignal.Define("idle", 0);

	public static int Active = EventSignal.Define("active", 0);

	/// <summary>
	/// Bowl is the only signal defined with a second argument of 1; every other one passes 0.
	/// </summary>
	public static int Bowl = EventSignal.Define("bowl",1);

	public static int BowledOut = EventSignal.Define("bowledOut", 0);

	public static int OverFinished = EventSignal.Define("overFinished", 0);

	public static int GameOver = EventSignal.Define("gameOver", 0);
}
