/*
 * Precomputes Animator hashes for the batter: full-path Base Layer state names for each stroke and
 * plain parameter names. It also maps a batting posture to the matching state hash.
 */
using UnityEngine;

public static class ZacHash
{
	public static int Idle = Animator.StringToHash("Base Layer.idle");

	public static int Sweep = Animator.StringToHash("Base Layer.sweep");

	public static int Block = Animator.StringToHash("Base Layer.block");

	public static int RunDown = Animator.StringToHash("Base Layer.runDown");

	public static int CoverDrive = Animator.StringToHash("Base Layer.coverDrive");

	public static int Cut = Animator.StringToHash("Base Layer.cut");

	public static int DoubleStep = Animator.StringToHash("Base Layer.doubleStep");

	public static int PowerSlog = Animator.StringToHash("Base Layer.powerSlog");

	public static int Hook = Animator.StringToHash("Base Layer.hook");

	public static int Pull = Animator.StringToHash("Base Layer.pull");

	public static int LoftDrive = Animator.StringToHash("Base Layer.loftDrive");

	/// <summary>
	/// These are parameter names with no layer prefix, unlike the state paths above.
	/// </summary>
	public static int PlayShot = Animator.StringToHash("playShot");

	public static int Shot = Animator.StringToHash("shot");

	public static int Out = Animator.StringToHash("out");

	public static int IdleVariance = Animator.StringToHash("idleVarience");

	public static int Shotgun = Animator.StringToHash("shotgun");

	public static int ShotgunDirection = Animator.StringToHash("shotGunDirection");

	/// <summary>
	/// Maps each listed posture to its stroke state hash, with SquareCut going to Cut. Any posture
	/// not listed falls back to Idle, so this method never returns DoubleStep or PowerSlog.
	/// </summary>
	public static int StateFromPosture(ZacBattingPosture posture)
	{
		return posture switch
		{
			ZacBattingPosture.Idle => Idle, 
			ZacBattingPosture.Sweep => Sweep, 
			ZacBattingPosture.Block => Block, 
			ZacBattingPosture.RunDown => RunDown, 
			ZacBattingPosture.CoverDrive => CoverDrive, 
			ZacBattingPosture.SquareCut => Cut, 
			ZacBattingPosture.Hook => Hook, 
			ZacBattingPosture.Pull => Pull, 
			ZacBattingPosture.LoftDrive => LoftDrive, 
			_ => Idle, 
		};
	}
}
