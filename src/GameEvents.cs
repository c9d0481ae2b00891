/// <summary>
/// The game's Messenger signals; each is defined by name when the class is first used.
/// </summary>
public static class GameEvents
{
	/// <summary>
	/// Each field holds the int that Messenger.SignalHash returns for its name, so code that posts
	/// or listens compares these ints rather than the names themselves.
	/// </summary>
	public static readonly int Bowl = Messenger.SignalHash("Bowl");
	/// <summary>
	/// CricketBall.Remove posts this once for each closed ball, before any LBW or Stumped post, so
	/// a listener to the out already sees the ball counted.
	/// </summary>
	public static readonly int BowlCompleted = Messenger.SignalHash("BowlCompleted");
	public static readonly int Bowled = Messenger.SignalHash("Bowled");
	public static readonly int ContinueOut = Messenger.SignalHash("ContinueOut");
	public static readonly int GameOver = Messenger.SignalHash("GameOver");
	public static readonly int InPlay = Messenger.SignalHash("InPlay");
	/// <summary>
	/// CricketBall.Remove posts LBW for a ball that passed the bat and reached the stumps while
	/// ZacController.Instance.direction is 0.
	/// </summary>
	public static readonly int LBW = Messenger.SignalHash("LBW");
	public static readonly int MachineReady = Messenger.SignalHash("MachineReady");
	public static readonly int Pause = Messenger.SignalHash("Pause");
	public static readonly int Play = Messenger.SignalHash("Play");
	public static readonly int PlayerReady = Messenger.SignalHash("PlayerReady");
	public static readonly int PreResetGame = Messenger.SignalHash("PreResetGame");
	public static readonly int Ready = Messenger.SignalHash("Ready");
	public static readonly int ResetGame = Messenger.SignalHash("ResetGame");
	public static readonly int Shotgun = Messenger.SignalHash("Shotgun");
	/// <summary>
	/// Every other out that CricketBall.Remove posts is Stumped, including a hit bomb and a missed
	/// ball at the stumps with any other direction.
	/// </summary>
	public static readonly int Stumped = Messenger.SignalHash("Stumped");
	public static readonly int UIComplete = Messenger.SignalHash("UIComplete");
	public static readonly int Unpause = Messenger.SignalHash("Unpause");
	public static readonly int UpdateData = Messenger.SignalHash("UpdateData");
	public static readonly int Wait = Messenger.SignalHash("Wait");
	public static readonly int WaitForBounty = Messenger.SignalHash("WaitForBounty");
	public static readonly int WaitForInput = Messenger.SignalHash("WaitForInput");
	public static readonly int WaitForMachine = Messenger.SignalHash("WaitForMachine");
}
