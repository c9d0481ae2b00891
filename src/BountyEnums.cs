/*
 * Declares bounty requirement and reward kinds; CardRandom shares Card's value 0.
 */
using UnityEngine;

public enum BountyRequirement
{
	Runs,
	Boundaries,
	Singles,
	Stumped,
	Bails,
	Survive,
}

public enum BountyReward
{
	Card,
	Equipment,
	Bails,
	Achievement,
	Machine,
	ZacCard,
	CardRandom = Card,
}
