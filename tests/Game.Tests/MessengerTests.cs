/*
 * Checks the Messenger's two delivery paths: typed messages sent with Send and named signals
 * posted by hash. Each test registers handlers that write to the shared log, sends or posts, then
 * compares the log with the expected order. The tests cover listener order, Use cutting a send
 * short, changes made during delivery, registration rules, static handlers and the thresholds a
 * metric change spans. Board adds scene scripts that register in OnEnable and remove themselves in
 * OnDisable, so enabling a component decides whether it hears anything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>L2 Messaging: typed messages and named signals with ordered listeners.</summary>
	public class MessengerTests
	{
		/// <summary>
		/// Hashed once per name. GetSignal maps a hash back to its name, which is why handlers can
		/// log "MessengerTests.Ping". The undefined-signal test checks that hashing the same name
		/// again gives the same value.
		/// </summary>
		private static readonly int Ping = Messenger.SignalHash("MessengerTests.Ping");
		private static readonly int Pong = Messenger.SignalHash("MessengerTests.Pong");

		/// <summary>
		/// xUnit builds a new instance for each test, so every test starts with an empty log.
		/// </summary>
		private readonly List<string> log = new List<string>();

		public MessengerTests()
		{
			// A reset destroys the last test's singletons; they are made afresh on first use.
			Engine.Reset();
		}

		/// <summary>A scene script that listens while enabled, as the game's pages and machines do.</summary>
		private class Board : MonoBehaviour
		{
			public List<string> log;
			/// <summary>
			/// Passed to Listen as the delivery order: lower values are heard first, whatever the
			/// order of registration.
			/// </summary>
			public int order;

			/// <summary>
			/// Registering here and removing in OnDisable ties hearing to the enabled flag, so
			/// disabling a Board stops its delivery.
			/// </summary>
			void OnEnable()
			{
				Messenger.Listen<MessageAnnouncement>(OnAnnouncement, order);
				Messenger.Listen(Ping, OnPing, order);
			}

			void OnDisable()
			{
				Messenger.RemoveListener<MessageAnnouncement>(OnAnnouncement);
				Messenger.RemoveListener(Ping, OnPing);
			}

			void OnAnnouncement(MessageAnnouncement m) { log.Add(name + " " + m.message); }

			void OnPing(MessageSignal s) { log.Add(name + " " + Messenger.MessengerSignal.GetSignal(s.signal)); }
		}

		/// <summary>
		/// Builds a handler that appends text to the log and, when use is true, calls Use so that
		/// later listeners miss that send.
		/// </summary>
		private Action<T> Note<T>(string text, bool use = false) where T : Message
		{
			return m => { log.Add(text); if(use) m.Use(); };
		}

		[Fact]
		public void L2_ScriptsHearMessagesAndSignalsLowestOrderFirstWhileEnabled()
		{
			Board late = null;
			// late is created first but has order 10 and early has -5, so early must be heard
			// first. That only works because OnEnable reads the order set inside Build.
			Engine.Build(() =>
			{
				late = new GameObject("late").AddComponent<Board>();
				late.log = log;
				late.order = 10;
				Board early = new GameObject("early").AddComponent<Board>();
				early.log = log;
				early.order = -5;
			});
			MessageAnnouncement.Send("FOUR!");
			Messenger.Post(Ping);
			late.enabled = false;
			MessageAnnouncement.Send("SIX!");
			// late hears FOUR! and Ping, but once disabled it misses SIX!, so SIX! has one line
			// only.
			Assert.Equal(new[] { "early FOUR!", "late FOUR!", "early MessengerTests.Ping", "late MessengerTests.Ping", "early SIX!" }, log);
		}

		[Fact]
		public void L2_UseStopsLaterListenersForThatSendOnly()
		{
			// Registered with orders 2, 1, 0 and delivered 0, 1. "second" uses the message, so
			// "third" never runs.
			Messenger.Listen(Note<MessageAnnouncement>("third"), 2);
			Messenger.Listen(Note<MessageAnnouncement>("second", use: true), 1);
			Messenger.Listen(Note<MessageAnnouncement>("first"), 0);
			MessageAnnouncement sent = MessageAnnouncement.Send("x");
			Assert.True(sent.used);
			// Sending the same used object again delivers from the first listener again, so Use
			// only stops the send it happened in.
			sent.SendMessage();
			// Registered without an order, it runs before "ping late" at order 1 and uses each
			// post, so "ping late" hears neither post.
			Messenger.Listen(Ping, Note<MessageSignal>("ping used", use: true));
			Messenger.Listen(Ping, Note<MessageSignal>("ping late"), 1);
			Messenger.Post(Ping);
			Messenger.Post(Ping);
			Assert.Equal(new[] { "first", "second", "first", "second", "ping used", "ping used" }, log);
		}

		[Fact]
		public void L2_SignalsReachOnlyTheirListenersAndUndefinedOnesAreDropped()
		{
			List<string> warnings = new List<string>();
			Application.RegisterLogCallback((text, stack, type) => { if(type == LogType.Warning) warnings.Add(text); });
			// A hash that was never passed to SignalHash. Its listener stays silent, and the post
			// only logs one warning that contains the number.
			int undefined = Animator.StringToHash("MessengerTests.NeverDefined");
			// One handler on two signals hears each of them. Pong's second listener runs after it.
			Action<MessageSignal> both = s => log.Add("both " + Messenger.MessengerSignal.GetSignal(s.signal));
			Messenger.Listen(Ping, both);
			Messenger.Listen(Pong, both);
			Messenger.Listen(Pong, Note<MessageSignal>("pong only"));
			Messenger.Listen(undefined, Note<MessageSignal>("undefined"));
			Messenger.Post(Ping);
			Messenger.Post(Pong);
			Messenger.Post(undefined);
			Assert.Equal(new[] { "both MessengerTests.Ping", "both MessengerTests.Pong", "pong only" }, log);
			Assert.Single(warnings);
			Assert.Contains(undefined.ToString(), warnings[0]);
			Assert.Equal(Ping, Messenger.SignalHash("MessengerTests.Ping"));
		}

		[Fact]
		public void L2_ListenersChangedDuringDeliveryTakeEffectFromTheNextSend()
		{
			Action<MessageAnnouncement> removed = Note<MessageAnnouncement>("removed");
			Action<MessageAnnouncement> added = Note<MessageAnnouncement>("added");
			// The changer has the default order and runs before "removed" at order 1. On "one",
			// "removed" still hears the send and "added" does not. On "two" the change applies, so
			// the listener set is fixed when each send starts.
			Messenger.Listen<MessageAnnouncement>(m =>
			{
				log.Add("changer");
				Messenger.RemoveListener(removed);
				Messenger.Listen(added, 5);
			});
			Messenger.Listen(removed, 1);
			MessageAnnouncement.Send("one");
			MessageAnnouncement.Send("two");
			Assert.Equal(new[] { "changer", "removed", "changer", "added" }, log);
		}

		[Fact]
		public void L2_RegistrationRules()
		{
			List<string> errors = new List<string>();
			Application.RegisterLogCallback((text, stack, type) => { if(type == LogType.Error) errors.Add(text); });
			// A null handler logs one error and registers nothing.
			Messenger.Listen<MessageAnnouncement>(null);
			Assert.Single(errors);
			// A handler counts once however often it registers; a base-type listener hears no derived message.
			Action<MessageAnnouncement> twice = Note<MessageAnnouncement>("twice");
			Messenger.Listen(twice);
			// Registering the same handler a second time with order 3 still gives one delivery per
			// send.
			Messenger.Listen(twice, 3);
			// A listener on the base Message type hears no MessageAnnouncement.
			Messenger.Listen(Note<Message>("base"));
			MessageAnnouncement.Send("a");
			Assert.Equal(new[] { "twice" }, log);
			// RemoveListeners drops every handler of one object, typed and signal; ClearListeners one type.
			Board board = null;
			Engine.Build(() => { board = new GameObject("board").AddComponent<Board>(); board.log = log; });
			// Removes both of the board's handlers, typed and signal, so the Ping post and "b"
			// reach only the twice handler.
			Messenger.RemoveListeners(board);
			Messenger.Post(Ping);
			MessageAnnouncement.Send("b");
			Messenger.ClearListeners<MessageAnnouncement>();
			MessageAnnouncement.Send("c");
			Assert.Equal(new[] { "twice", "twice" }, log);
		}

		/// <summary>
		/// Static because static handlers cannot reach the instance log. It is cleared at the start
		/// of the test because it persists across tests.
		/// </summary>
		private static readonly List<string> heard = new List<string>();

		private static void Heard(MessageAnnouncement m) { heard.Add(m.message); }

		private static void Heard(MessageSignal s) { heard.Add(Messenger.MessengerSignal.GetSignal(s.signal)); }

		[Fact]
		public void L2_StaticMethodsHearMessagesAndSignals()
		{
			heard.Clear();
			Messenger.Listen<MessageAnnouncement>(Heard);
			// The Heard overload is picked by delegate type: MessageSignal here,
			// MessageAnnouncement above.
			Messenger.Listen(Ping, Heard);
			MessageAnnouncement.Send("FOUR!");
			Messenger.Post(Ping);
			MessageAnnouncement.Send("SIX!");
			Assert.Equal(new[] { "FOUR!", "MessengerTests.Ping", "SIX!" }, heard);
		}

		[Fact]
		public void L2_MetricChangeEncompassesThresholdsCrossedUpward()
		{
			MessageProfileMetricChanged changed = null;
			Messenger.Listen<MessageProfileMetricChanged>(m => changed = m);
			// Value 7 from 4 gives a difference of 7 - 4 = 3. Encompasses is true for 5 and 7 and
			// false for 4 and 8, so the spanned range excludes the old value, includes the new
			// one, and nothing above 7 counts.
			MessageProfileMetricChanged.Send("fours", 7f, 4f);
			Assert.Equal(3f, changed.metricValueDifference);
			Assert.True(changed.Encompasses(5f) && changed.Encompasses(7f));
			Assert.False(changed.Encompasses(4f) || changed.Encompasses(8f));
		}
	}
}
