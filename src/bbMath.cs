using UnityEngine;

public class bbMath
{
	/// <summary>
	/// Picks index i with probability weights[i] / sum of weights; -1 for no weights or a sum of 0 or
	/// less.
	/// </summary>
	public static int WeightedRandomNumber(float[] weights)
	{
		float total = 0f;
		
		foreach (float weight in weights)
		{
			total += weight;
		}
		
		if (weights.Length == 0 || total <= 0f)
		{
			return -1;
		}
		
		float pick = Random.value * total;
		int last = -1;
		
		for (int i = 0; i < weights.Length; i++)
		{
			if (weights[i] <= 0f)
			{
				continue;
			}
			
			last = i;
			pick -= weights[i];
			
			if (pick < 0f)
			{
				return i;
			}
		}
		
		return last;
	}
}
