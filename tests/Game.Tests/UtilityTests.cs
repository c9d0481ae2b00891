/*
 * Exercises array helpers, running-window sum and average helpers, and string splitting and
 * camel-casing through xUnit facts that assert exact outputs for ordinary, out-of-range, null and
 * empty input. Each fact builds its own local arrays and strings, so no state is shared and the
 * facts can run in any order. Several asserts also check whether a helper hands back its input
 * array itself or a new one.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>L21 Utilities: arrays, running averages, strings and camel case.</summary>
	public class UtilityTests
	{
		[Fact]
		public void L21_TargetListSmoothingAndNameSplittingAsTheirCallersUseThem()
		{
			// As WeightedFollowCamera keeps its targets and smooths its orbit point over three samples.
			string[] targets = null;
			// Appending to null yields a one-element array, so the result is kept by reassigning
			// targets.
			targets = bbArrayUtility<string>.Appended(targets, "bat");
			targets = bbArrayUtility<string>.Appended(targets, "ball");
			Assert.Equal(1, bbArrayUtility<string>.FindIndex(targets, t => t == "ball"));
			targets = bbArrayUtility<string>.RemovedAll(targets, t => t == "bat");
			Assert.Equal(new[] { "ball" }, targets);
			Vector3[] window = null;
			Vector3 mean = Vector3.zero;
			foreach(float x in new[] { 0f, 3f, 6f, 9f })
			{
				// With a window of three, after 0, 3, 6 and 9 the window holds 3, 6 and 9 once 0
				// slides out, giving a mean of 6 on x.
				window = bbStatsUtility.AppendedAverage(out mean, window, new Vector3(x, 0f, 0f), 3);
			}
			Assert.Equal(new Vector3(6f, 0f, 0f), mean);
			// As AudioManager splits "prefab:clip".
			string prefab;
			string clip;
			// Only the first separator splits, so "cheer:loud" stays whole in clip.
			Assert.True(bbStringUtility.Split(out prefab, out clip, "Crowd:cheer:loud", ':'));
			Assert.Equal(new[] { "Crowd", "cheer:loud" }, new[] { prefab, clip });
			// Words split on spaces, the first is lowercased and the rest capitalized, so "Big red
			// Box" becomes "bigRedBox".
			Assert.Equal("bigRedBox", "Big red Box".ToCamelCase());
		}

		[Fact]
		public void L21_InsertDeleteAndResizeClampTheirIndexAndLeaveTheInputAlone()
		{
			int[] five = { 1, 2, 3, 4, 5 };
			Assert.Equal(new[] { 1, 2, 9, 3, 4, 5 }, bbArrayUtility<int>.Inserted(five, 2, 9));
			// Index 99 clamps to the end here, and -3 clamps to the start on the next line.
			Assert.Equal(new[] { 1, 2, 3, 4, 5, 9 }, bbArrayUtility<int>.Inserted(five, 99, 9));
			Assert.Equal(new[] { 9, 1, 2, 3, 4, 5 }, bbArrayUtility<int>.Inserted(five, -3, 9));
			Assert.Equal(new[] { 1, 4, 5 }, bbArrayUtility<int>.Deleted(five, 1, 2));
			// A count running past the end only removes what remains, here 4 and 5.
			Assert.Equal(new[] { 1, 2, 3 }, bbArrayUtility<int>.Deleted(five, 3, 10));
			// A negative count returns the very same instance untouched.
			Assert.Same(five, bbArrayUtility<int>.Deleted(five, 1, -2));
			Assert.Equal(new[] { 1, 2 }, bbArrayUtility<int>.Resized(five, 2));
			// Growing pads with default(int), which is zero.
			Assert.Equal(new[] { 1, 2, 3, 4, 5, 0 }, bbArrayUtility<int>.Resized(five, 6));
			Assert.Empty(bbArrayUtility<int>.Resized(five, 0));
			Assert.Equal(new[] { 7 }, bbArrayUtility<int>.Inserted(null, 4, 7));
			// Confirms that none of the calls above changed five.
			Assert.Equal(new[] { 1, 2, 3, 4, 5 }, five);
		}

		[Fact]
		public void L21_MoveAndSwapWorkInPlaceAndRefuseBadIndices()
		{
			int[] a = { 1, 2, 3, 4 };
			// The element at 0 goes to 2 and the ones between shift left: {1,2,3,4} becomes
			// {2,3,1,4}.
			Assert.True(bbArrayUtility<int>.Move(a, 0, 2));
			Assert.Equal(new[] { 2, 3, 1, 4 }, a);
			// Target -5 clamps to 0, but an out-of-range source on the next call returns false.
			Assert.True(bbArrayUtility<int>.Move(a, 3, -5));
			Assert.Equal(new[] { 4, 2, 3, 1 }, a);
			Assert.False(bbArrayUtility<int>.Move(a, 4, 0));
			Assert.True(bbArrayUtility<int>.Swap(a, 0, 3));
			Assert.Equal(new[] { 1, 2, 3, 4 }, a);
			Assert.False(bbArrayUtility<int>.Swap(a, 0, -1));
			bbArrayUtility<int>.Fill(a, 7);
			Assert.Equal(new[] { 7, 7, 7, 7 }, a);
		}

		[Fact]
		public void L21_ReferencesAndValuesAreToldApart()
		{
			string ball = "ball";
			// A distinct object with equal text, so reference and value comparisons disagree.
			string sameText = new string("ball".ToCharArray());
			string[] one = { ball };
			Assert.Equal(2, bbArrayUtility<string>.AppendedUniqueReference(one, sameText).Length);
			Assert.Same(one, bbArrayUtility<string>.AppendedUniqueValue(one, sameText));
			string[] three = { ball, sameText, "bat" };
			Assert.Equal(1, bbArrayUtility<string>.CountReferences(three, ball));
			Assert.Equal(2, bbArrayUtility<string>.CountValues(three, ball));
			// Only the sameText object is dropped, and the equal "ball" instance stays.
			Assert.Equal(new[] { "ball", "bat" }, bbArrayUtility<string>.RemovedReferences(three, sameText));
			Assert.Equal(new[] { "bat" }, bbArrayUtility<string>.RemovedValues(three, ball));
			Assert.Same(three, bbArrayUtility<string>.RemovedValues(three, "stumps"));
			Assert.Empty(bbArrayUtility<string>.RemovedAll(three, s => true));
			Assert.Equal(new[] { "ball", "ball", "bat", "x" }, bbArrayUtility<string>.Joined(three, new[] { "x" }));
			Assert.Same(three, bbArrayUtility<string>.Joined(three, null));
			Assert.Equal("[3]: ball, ball, bat", bbArrayUtility<string>.StringDump(three));
			Assert.Equal("[null]", bbArrayUtility<string>.StringDump(null));
		}

		[Fact]
		public void L21_RunningWindowsGrowSlideAndShrink()
		{
			float result;
			float[] grown = bbStatsUtility.AppendedAverage(out result, new[] { 1f }, 2f, 3);
			Assert.Equal(new[] { 1f, 2f }, grown);
			Assert.Equal(1.5f, result);
			float[] full = { 1f, 2f, 3f };
			// A full window slides in place: 1 drops out, 4 goes in, and the sum is 2+3+4=9.
			Assert.Same(full, bbStatsUtility.AppendedSum(out result, full, 4f, 3));
			Assert.Equal(new[] { 2f, 3f, 4f }, full);
			Assert.Equal(9f, result);
			// Window 2 over four items keeps only 4 plus the new 5, averaging 4.5.
			Assert.Equal(new[] { 4f, 5f }, bbStatsUtility.AppendedAverage(out result, new[] { 1f, 2f, 3f, 4f }, 5f, 2));
			Assert.Equal(4.5f, result);
			// Size 0 returns empty, yet the result still equals the new value, 8.
			Assert.Empty(bbStatsUtility.AppendedSum(out result, full, 8f, 0));
			Assert.Equal(8f, result);
			Vector3 total;
			Vector3[] shrunk = bbStatsUtility.AppendedSum(out total, new[] { Vector3.one, Vector3.up, Vector3.right }, Vector3.forward, 2);
			Assert.Equal(new[] { Vector3.right, Vector3.forward }, shrunk);
			Assert.Equal(bbStatsUtility.Sum(shrunk), total);
		}

		[Fact]
		public void L21_StringSplitsAndCamelCase()
		{
			string lead;
			string trail;
			Assert.False(bbStringUtility.Split(out lead, out trail, "nocolon", ':'));
			// Concatenation is empty only if each out is null or empty, so neither carries text on
			// failure.
			Assert.Equal(string.Empty, lead + trail);
			Assert.Equal("cheer", bbStringUtility.Trailing("Sounds/Crowd/cheer", '/'));
			Assert.Equal(string.Empty, bbStringUtility.Trailing("cheer", '/'));
			// Without the separator, Trailing returns the given fallback, which is empty when none
			// is passed.
			Assert.Equal("none", bbStringUtility.Trailing("cheer", '/', "none"));
			// The double space yields no empty word.
			Assert.Equal("bigRed", "big  red".ToCamelCase());
			Assert.Equal("hello", "Hello".ToCamelCase());
		}
	}
}
