/*
 * Declares the ball kinds and the three outcomes of a star rating.
 */
using UnityEngine;
using bbExtensionMethods;
using PelviVio;

public enum BallType
{
	Standard,
	Bomb,
	Pie,
	Tomato,
}

public enum StarRating
{
	NewRating,
	Unchanged,
	NewBest,
}
