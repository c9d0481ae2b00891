/// <summary>
/// Declares shared game enums for screen areas, easing and looping, camera fades, hit results,
/// state events, months, spin, swipes and batting postures. Area numbers a 3×3 grid row by row from
/// 0 to 8, with Invalid and None both 9.
/// </summary>
public enum Area
{
	UpperLeft,
	UpperCenter,
	UpperRight,
	MiddleLeft,
	MiddleCenter,
	MiddleRight,
	LowerLeft,
	LowerCenter,
	LowerRight,
	Invalid,
	None = Invalid,
}

public enum BBJuiceLoopType
{
	RunOnce,
	Loop,
	PingPong,
	None = RunOnce,
}

public enum BBTweenType
{
	Linear,
	Quad,
	Cubic,
	Quart,
	SmoothStep,
	BackIn,
	BackOut,
	BackInOut,
	BounceOut,
	BounceIn,
	BounceInOut,
	CircIn,
	CircOut,
	CircInOut,
	CubicIn,
	CubicOut,
	CubicInOut,
	ElasticIn,
	ElasticOut,
	ElasticInOut,
	ExpoIn,
	ExpoOut,
	ExpoInOut,
	QuadIn,
	QuadOut,
	QuadInOut,
	QuartIn,
	QuartOut,
	QuartInOut,
	QuintIn,
	QuintOut,
	QuintInOut,
	SineIn,
	SineOut,
	SineInOut,
}

public enum CameraFadeAction
{
	None,
	FadeInOnAwake,
	FadeOutOnAwake,
	BlockOnAwake,
	Managed,
}

public enum HitResult
{
	/// <summary>
	/// Values count up from -7, so Late is -1 and None 0. OneRun, TwoRuns, FourRuns and SixRuns
	/// equal their run counts, but NoRuns is 7 and CrazyRuns 8.
	/// </summary>
	Bomb = -7,
	Out,
	Zero,
	NoShot,
	Wrong,
	Early,
	Late,
	None,
	OneRun,
	TwoRuns,
	FourRuns = 4,
	SixRuns = 6,
	NoRuns = 7,
	CrazyRuns = 8,
	EarlyMiss = Early,
	LateMiss = Late,
}

public enum MecanimStateEvent
{
	Enter,
	Exit,
	Update,
}

public enum Month
{
	/// <summary>
	/// Unknown takes 0, so January is 1 and December 12.
	/// </summary>
	Unknown,
	January,
	February,
	March,
	April,
	May,
	June,
	July,
	August,
	September,
	October,
	November,
	December,
}

public enum SpinType
{
	Accumulative,
	Absolute,
}

public enum SwipeGestureType
{
	/// <summary>
	/// TouchDown is -2 and TouchUp -1, so Tap is 0. SingleTap and Down are aliases of existing
	/// values.
	/// </summary>
	TouchDown = -2,
	TouchUp,
	Tap,
	SwipeUp,
	SwipeDown,
	SwipeLeft,
	SwipeRight,
	Down = SwipeDown,
	SingleTap = Tap,
}

public enum ZacBattingPosture
{
	Idle = -1,
	LoftDrive,
	SquareCut,
	CoverDrive,
	RunDown,
	Block,
	Sweep,
	Pull,
	Hook,
	JumpSlog,
}
