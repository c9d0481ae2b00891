// Stand-in for the engine's scripting API: coroutines and the things they wait for.
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		/// <summary>
		/// Priority is only stored and nothing in these stubs reads it, whereas Unity uses it to
		/// order pending asynchronous loads.
		/// </summary>
		public int priority { get; set; }
	}

	internal enum CoroutinePhase
	{
		Update,
		Fixed,
		EndOfFrame
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal bool done;
		private object waitingOn;
		private float resumeAt;
		private int yieldFrame;
		private int yieldFixedStep;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}

		/// <summary>
		/// Runs the routine to its next yield, and notes what it waits for.
		/// </summary>
		internal void Step()
		{
			if(done)
			{
				return;
			}
			bool more;
			try
			{
				more = routine.MoveNext();
			}
			catch(Exception e)
			{
				Engine.ReportException(e);
				more = false;
			}
			if(!more || done)
			{
				Stop();
				return;
			}
			waitingOn = routine.Current;
			yieldFrame = Time.frameCount;
			yieldFixedStep = Engine.fixedSteps;
			if(waitingOn is WaitForSeconds wait)
			{
				resumeAt = Time.time + wait.seconds;
			}
			Engine.Track(this);
		}

		internal bool Ready(CoroutinePhase phase)
		{
			if(done)
			{
				return false;
			}
			if(waitingOn is WaitForEndOfFrame)
			{
				return phase == CoroutinePhase.EndOfFrame;
			}
			if(waitingOn is WaitForFixedUpdate)
			{
				return phase == CoroutinePhase.Fixed && Engine.fixedSteps > yieldFixedStep;
			}
			if(phase != CoroutinePhase.Update || Time.frameCount <= yieldFrame)
			{
				return false;
			}
			if(waitingOn is WaitForSeconds)
			{
				return Time.time >= resumeAt;
			}
			if(waitingOn is Coroutine inner)
			{
				return inner.done;
			}
			if(waitingOn is AsyncOperation operation)
			{
				return operation.isDone;
			}
			if(waitingOn is WWW www)
			{
				return www.isDone;
			}
			return true;
		}

		internal void Stop()
		{
			done = true;
			owner.coroutines.Remove(this);
		}
	}
}
