/*
 * Tests the hierarchical state machine on small trees of states whose entry and exit actions write
 * to a shared log. Each test builds states under hsm.Root with Add and wires transitions by event
 * signal. It then starts the machine and posts events, and Expect checks the log lines that
 * appeared since the last check. The tests cover default entry into first children, the order of
 * exits, actions and entries, guard order, bubbling to ancestors, shallow and deep history, start
 * and stop, and events posted from inside an entry action.
 */
using System;
using System.Collections.Generic;
using bbHsmFramework;
using bbHsmFrameworkInternals;
using Xunit;

namespace Game.Tests
{
	public class HsmTests
	{
		/// <summary>
		/// The five signals are made once for the class and are shared by every test instance.
		/// </summary>
		private static readonly int Go = EventSignal.Define("HsmTests.Go", 0);
		private static readonly int Next = EventSignal.Define("HsmTests.Next", 0);
		private static readonly int Pause = EventSignal.Define("HsmTests.Pause", 0);
		private static readonly int Unpause = EventSignal.Define("HsmTests.Unpause", 0);
		private static readonly int Tick = EventSignal.Define("HsmTests.Tick", 0);

		/// <summary>
		/// xUnit makes a new instance for each test, so each test starts with an empty log.
		/// </summary>
		private readonly List<string> log = new List<string>();

		/// <summary>
		/// Makes a child state whose entry and exit actions log "enter name" and "exit name", the
		/// lines that Expect later compares.
		/// </summary>
		private IState Add(IState parent, string name)
		{
			return parent.CreateState(name, () => log.Add("enter " + name), () => log.Add("exit " + name));
		}

		/// <summary>
		/// Compares the whole log, in order, and then clears it. Calling it with no arguments
		/// asserts that nothing was logged.
		/// </summary>
		private void Expect(params string[] lines)
		{
			Assert.Equal(lines, log.ToArray());
			log.Clear();
		}

		[Fact]
		public void L1_GameLikeMachineRunsStatesGuardsHistoryAndOrder()
		{
			// Start enters intro, the root's first child, and Go enters inPlay and then its first
			// child wait. Next is tried against wait's transitions in the order they were made.
			// The one to card is guarded by earnedCard, still false, so the unguarded one to play
			// fires, and play enters its first child over.
			Hsm hsm = new Hsm("Hud");
			IState intro = Add(hsm.Root, "intro");
			IState inPlay = Add(hsm.Root, "inPlay");
			IState pause = Add(hsm.Root, "pause");
			IState wait = Add(inPlay, "wait");
			IState play = Add(inPlay, "play");
			IState card = Add(inPlay, "card");
			IState over = Add(play, "over");
			bool earnedCard = false;
			intro.CreateTransition(Go, inPlay);
			wait.CreateTransition(Next, card, null, null, () => earnedCard);
			wait.CreateTransition(Next, play);
			inPlay.CreateTransition(Pause, pause);
			pause.CreateTransition(Unpause, inPlay.DeepHistory);

			hsm.Start();
			hsm.Post(Go);
			hsm.Post(Next);
			Expect("enter intro", "exit intro", "enter inPlay", "enter wait", "exit wait", "enter play", "enter over");
			// Pause arrives while over is innermost and bubbles through play to inPlay, which
			// exits the three innermost states first. Unpause targets the deep history, which
			// restores inPlay.play.over rather than inPlay's first child wait.
			hsm.Post(Pause);
			hsm.Post(Unpause);
			Expect("exit over", "exit play", "exit inPlay", "enter pause", "exit pause", "enter inPlay", "enter play", "enter over");
			Assert.True(hsm.Root.Active && inPlay.Active && play.Active && over.Active);
			Assert.False(wait.Active || card.Active || pause.Active || intro.Active);
			// Depth counts from the root, so over, under inPlay and play, is 3.
			Assert.Equal("Hud.inPlay.play.over", over.QualifiedName);
			Assert.Equal(3, over.Depth);
			Assert.Equal("Hud.inPlay.H*", inPlay.DeepHistory.QualifiedName);
			// Each read of DeepHistory yields the same object.
			Assert.Same(inPlay.DeepHistory, inPlay.DeepHistory);
			Assert.Equal("null", Safe.Name(null));
		}

		[Fact]
		public void ExitInnermostFirstThenActionThenEnterOutermostFirst()
		{
			Hsm hsm = new Hsm();
			IState a = Add(hsm.Root, "a");
			IState a1 = Add(a, "a1");
			Add(a1, "a11");
			IState b = Add(hsm.Root, "b");
			Add(b, "b1");
			bool activeInEntry = false;
			IState b2 = null;
			// b2 is assigned before its entry action can run. The flag records whether b2 and its
			// parent are already marked active when that action runs.
			b2 = b.CreateState("b2", () => activeInEntry = b2.Active && b.Active);
			// The action runs after all exits and before any entry, as the next Expect shows.
			a1.CreateTransition(Go, b, () => log.Add("action"));
			// From an ancestor to its descendant is local: the ancestor is not exited.
			hsm.Root.CreateTransition(Next, a1);
			a.CreateTransition(Unpause, a1);
			// A transition with no target only runs its action: a1 is neither exited nor
			// re-entered.
			a1.CreateTransition(Tick, () => log.Add("tick"));

			hsm.Start();
			Expect("enter a", "enter a1", "enter a11");
			hsm.Post(Tick);
			Expect("tick");
			hsm.Post(Go);
			Expect("exit a11", "exit a1", "exit a", "action", "enter b", "enter b1");
			// Next bubbles from b1 up to the root, which exits b1 and b, then enters a and a1's
			// default chain down to a11.
			hsm.Post(Next);
			Expect("exit b1", "exit b", "enter a", "enter a1", "enter a11");
			Assert.True(hsm.Active);
			// From a to its own child a1: a stays active, while a1 and a11 are exited and entered
			// again.
			hsm.Post(Unpause);
			Expect("exit a11", "exit a1", "enter a1", "enter a11");

			// A transition added while the machine runs still works. Pause bubbles from a11 to a
			// and goes to b2 instead of b's first child b1.
			a.CreateTransition(Pause, b2);
			hsm.Post(Pause);
			Assert.True(activeInEntry);
			Assert.True(b2.Active);
		}

		[Theory]
		[InlineData(false, "first")]
		[InlineData(true, "second")]
		public void FirstTransitionWhoseGuardPassesFires(bool firstBlocked, string expected)
		{
			// s is made without actions, so only the entry of the chosen target is logged. With
			// firstBlocked false the first guard passes. With it true the second one, which always
			// passes, fires instead, so the unguarded third is never reached.
			Hsm hsm = new Hsm();
			IState s = hsm.Root.CreateState("s");
			IState first = Add(hsm.Root, "first");
			IState second = Add(hsm.Root, "second");
			IState third = Add(hsm.Root, "third");
			s.CreateTransition(Go, first, guardCondition: () => !firstBlocked);
			s.CreateTransition(Go, second, guardCondition: () => true);
			s.CreateTransition(Go, third);

			hsm.Start();
			hsm.Post(Go);
			Expect("enter " + expected);
		}

		[Fact]
		public void UnhandledEventBubblesAndAFiredTransitionConsumesIt()
		{
			Hsm hsm = new Hsm();
			IState p = Add(hsm.Root, "p");
			IState c = Add(p, "c");
			IState other = Add(hsm.Root, "other");
			IState last = Add(hsm.Root, "last");
			p.CreateTransition(Go, other);
			c.CreateTransition(Next, other);
			p.CreateTransition(Next, last);
			hsm.Root.CreateTransition(Tick, last);

			// c has no Go transition, so Go bubbles to p, which consumes it.
			hsm.Start();
			hsm.Post(Go);
			Expect("enter p", "enter c", "exit c", "exit p", "enter other");

			// Tick bubbles from other to the root, which moves to last.
			hsm.Post(Tick);
			Assert.True(last.Active);
			Assert.False(other.Active);

			// Stop and a new Start rebuild the default configuration p.c, and the clear drops
			// those log lines.
			hsm.Stop();
			hsm.Start();
			log.Clear();
			// Both c and p handle Next. The innermost, c, fires, and p's transition to last is not
			// used.
			hsm.Post(Next);
			Expect("exit c", "exit p", "enter other");
		}

		[Theory]
		[InlineData(true, true, "enter inPlay", "enter play", "enter p2", "enter q2")]
		[InlineData(false, true, "enter inPlay", "enter play", "enter p1")]
		[InlineData(true, false, "enter inPlay", "enter wait")]
		public void HistoryRestoresTheLastConfiguration(bool deep, bool visited, params string[] expected)
		{
			// Deep history after a visit to inPlay.play.p2.q2 restores the whole chain. Shallow
			// history restores only play, which then enters its first child p1. Without a visit,
			// the history of inPlay falls back to its default child wait.
			Hsm hsm = BuildHistoryMachine(deep);
			hsm.Start();
			if (visited)
			{
				hsm.Post(Go);
				hsm.Post(Next);
				// The first Next goes from wait to play, entering p1. The second goes from p1 to
				// q2, exiting p1 and entering p2 and then q2.
				hsm.Post(Next);
			}
			// Without a visit the machine is still in intro, which has its own Pause transition.
			hsm.Post(Pause);
			log.Clear();
			hsm.Post(Unpause);
			// Only the single exit of pause is removed, so the expected lines list the entries
			// alone.
			log.Remove("exit pause");
			Expect(expected);
		}

		private Hsm BuildHistoryMachine(bool deep)
		{
			Hsm hsm = new Hsm();
			IState intro = Add(hsm.Root, "intro");
			IState inPlay = Add(hsm.Root, "inPlay");
			IState pause = Add(hsm.Root, "pause");
			IState wait = Add(inPlay, "wait");
			IState play = Add(inPlay, "play");
			IState p1 = Add(play, "p1");
			IState p2 = Add(play, "p2");
			Add(p2, "q1");
			IState q2 = Add(p2, "q2");
			intro.CreateTransition(Go, inPlay);
			intro.CreateTransition(Pause, pause);
			wait.CreateTransition(Next, play);
			p1.CreateTransition(Next, q2);
			inPlay.CreateTransition(Pause, pause);
			pause.CreateTransition(Unpause, deep ? inPlay.DeepHistory : inPlay.ShallowHistory);
			return hsm;
		}

		[Fact]
		public void StopBeforeStartIsHarmlessAndStopExitsInnermostFirst()
		{
			Hsm hsm = new Hsm();
			IState a = Add(hsm.Root, "a");
			Add(a, "a1");
			IState b = Add(hsm.Root, "b");
			a.CreateTransition(Go, b);

			// Stop before Start must not throw, and a Post while stopped changes nothing.
			Assert.Null(Record.Exception(() => hsm.Stop()));
			hsm.Post(Go);
			Assert.False(hsm.Active);
			Expect();

			hsm.Start();
			// A second Start, like the second Stop below, has no effect and logs nothing more.
			hsm.Start();
			Expect("enter a", "enter a1");
			hsm.Stop();
			hsm.Stop();
			Expect("exit a1", "exit a");
			Assert.False(hsm.Active || a.Active);
			hsm.Post(Go);
			Expect();
		}

		[Fact]
		public void PostFromAnEntryActionRunsAfterTheTransition()
		{
			Hsm hsm = new Hsm();
			IState a = Add(hsm.Root, "a");
			// b's entry action posts Next while the Go transition is still under way.
			IState b = hsm.Root.CreateState("b", () => { log.Add("enter b"); hsm.Post(Next); }, () => log.Add("exit b"));
			IState b1 = Add(b, "b1");
			IState c = Add(hsm.Root, "c");
			a.CreateTransition(Go, b);
			b1.CreateTransition(Next, c);

			hsm.Start();
			log.Clear();
			hsm.Post(Go);
			// b1 is entered before Next is handled, so the posted event waits until the transition
			// finishes. Then b1 handles it and moves to c.
			Expect("exit a", "enter b", "enter b1", "exit b1", "exit b", "enter c");
			Assert.True(c.Active);
		}
	}
}
