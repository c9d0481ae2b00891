using UnityEngine;

/// <summary>
/// The bowled ball. Each ball is closed once: its result, and an out, go to the game, then it goes
/// back to the pool.
/// </summary>
public class CricketBall : MonoBehaviour, ISpawnable
{
	/// <summary>
	/// The ball in flight; null once it has been removed.
	/// </summary>
	public static CricketBall currentBall;

	public BallType type;
	public string hitSound;
	[ObjectFactoryPrototypeReference] public string hitEffect;

	public HitResult result;
	public BowlEvent bowlEvent;
	public Vector3 bouncePosition;
	public Vector3 velocity;

	private bool removed;

	public void OnSpawn()
	{
		currentBall = this;
		result = HitResult.None;
		removed = false;
		// Kinematic until a hit launches it.
		rigidbody.isKinematic = true;
	}

	public void OnRecycle()
	{
	}

	private void Update()
	{
		if (currentBall == this)
		{
			bowlEvent.Update();
		}
	}

	/// <summary>
	/// Closes the ball; later calls are ignored. A miss stored at the swing is kept over the NoShot
	/// that ends the flight, and after a swing that connects, that NoShot waits for the hit.
	/// </summary>
	public void Remove(HitResult hitResult)
	{
		if (removed || (hitResult == HitResult.NoShot && result == HitResult.None && bowlEvent.inputTime > 0f))
		{
			return;
		}
		removed = true;

		if (hitResult != HitResult.NoShot || result == HitResult.None)
		{
			result = hitResult;
		}

		// A ball that passed the bat (NoShot, Wrong, Early, Late) is out when it reaches the
		// stumps' lane, the middle one, below the high axes: LBW with the batter in that lane,
		// else stumped. A hit bomb is stumped.
		bool missed = result >= HitResult.NoShot && result < HitResult.None;
		bool atStumps = bowlEvent.lane + bowlEvent.bounceDirection == bowlEvent.machine.pitch.laneCount / 2 && bowlEvent.axis <= 1;
		bool isOut = result == HitResult.Bomb || (missed && atStumps);
		int outSignal = missed && ZacController.Instance.direction == 0 ? GameEvents.LBW : GameEvents.Stumped;
		int over = GameController.OverBalls;

		bowlEvent.Remove();
		MessageBallResult.Send(result, over);
		currentBall = null;
		if (isOut)
		{
			MessageBallResult.Send(HitResult.Out, over);
		}

		// BowlCompleted counts the ball before the out is posted, so the out screen finds this
		// ball's result at OverBalls - 1.
		Messenger.Post(GameEvents.BowlCompleted);
		if (isOut)
		{
			Messenger.Post(outSignal);
		}

		// A hit ball flies on under its rigidbody before it is recycled.
		if (missed)
		{
			ObjectFactory.Recycle(gameObject);
		}
		else
		{
			ObjectFactory.Recycle(gameObject, 3f);
		}
	}

	/// <summary>
	/// Recycles the ball now. A hit bomb is closed here.
	/// </summary>
	public void RemoveImmediate()
	{
		Remove(HitResult.Bomb);
		ObjectFactory.Recycle(gameObject);
	}
}
