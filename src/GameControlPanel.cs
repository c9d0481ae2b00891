using System.Collections.Generic;

/// <summary>
/// The game's tuning values by name. Integer settings are stored as whole floats.
/// </summary>
public static class GameControlPanel
{
	public static Dictionary<string, float> values = new Dictionary<string, float>
	{
		// 0 gives the slowest ball (maxTravelTime), 1 the fastest (minTravelTime).
		{ "difficulty", 0.5f },
		{ "overBountyChance", 0.25f },
		// Full power (1) makes the next over a shotgun over.
		{ "powerLevelGainFour", 0.125f },
		{ "powerLevelGainSix", 0.25f },
		{ "ballIndicatorOffset", 0f },
		{ "wickets", 3f },
		{ "overs", 5f },
		// Seconds from the machine to the bat.
		{ "maxTravelTime", 1.4f },
		{ "minTravelTime", 1f },
		// Fractions of the reaction time at which a swing or a shot is ideal.
		{ "idealInputTime", 0.7f },
		{ "idealShotgunTime", 0.7f },
		// Seconds the swing leads the ball's arrival at the bat.
		{ "strikeAnticipationTime", 0.2f },
	};

	public static float GetFloat(string key)
	{
		return values[key];
	}

	public static int GetInt(string key)
	{
		return (int)values[key];
	}
}
