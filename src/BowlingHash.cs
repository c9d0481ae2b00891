/*
 * Precomputes Animator hash ids for the bowling animator's parameters and one state, so callers
 * set or compare ints instead of hashing strings on every use.
 */
using UnityEngine;

public static class BowlingHash
{
	public static int Direction = Animator.StringToHash("direction");

	public static int Height = Animator.StringToHash("height");

	public static int Power = Animator.StringToHash("power");

	public static int Energy = Animator.StringToHash("energy");

	public static int Shot = Animator.StringToHash("shot");

	public static int MovementStyle = Animator.StringToHash("movementStyle");

	public static int MovementSpeed = Animator.StringToHash("movementSpeed");

	public static int LaneChange = Animator.StringToHash("laneChange");

	/// <summary>
	/// This is a layer-qualified state path, unlike the plain parameter names above.
	/// </summary>
	public static int ShotState = Animator.StringToHash("Shoot.Shot");
}
