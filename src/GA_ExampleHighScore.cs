using UnityEngine;

/// <summary>
/// The example scene's score: targets add to it and the floor ends the game, each sending a GA
/// design event at the ball's position. The best score is kept over games.
/// </summary>
public static class GA_ExampleHighScore
{
	public static int Score;
	public static int HighScore;

	public static void AddScore(int score, string targetName, Vector3 position)
	{
		Score += score;
		GA.API.Design.NewEvent("Score:" + targetName, score, position);
	}

	public static void GameOver(Vector3 position)
	{
		HighScore = Mathf.Max(HighScore, Score);
		GA.API.Design.NewEvent("GameOver", Score, position);
		Score = 0;
	}
}
