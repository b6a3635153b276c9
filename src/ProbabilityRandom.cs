/*
 * Picks an index at random with chance in proportion to its weight. The constructors copy the
 * weights and sum them. NextRandom draws in 0..TotalCount-1 and walks the running ranges until one
 * holds the draw.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ProbabilityRandom
{
	public List<int> Probability = new List<int>();

	public int TotalCount;

	public ProbabilityRandom(params int[] probabilityArray)
	{
		for (int i = 0; i < probabilityArray.Length; i++)
		{
			Probability.Add(probabilityArray[i]);
			TotalCount += probabilityArray[i];
		}
	}

	public ProbabilityRandom(List<int> probabilityArray)
	{
		for (int i = 0; i < probabilityArray.Count; i++)
		{
			Probability.Add(probabilityArray[i]);
			TotalCount += probabilityArray[i];
		}
	}

	public int NextRandom()
	{
		int begin = 0;
		int end = 0;

		int randomNum = UnityEngine.Random.Range(0, TotalCount);

		for (int i = 0; i < Probability.Count; i++)
		{
			// Example: weights 1 and 3 give ranges 0 and 1..3, so a draw of 2 returns 1.
			if (randomNum >= begin && randomNum < begin + Probability[i])
			{
				return i;
			}

			begin += Probability[i];
		}

		// Reached only when no range holds the draw, for example when all weights are zero and the
		// draw is 0.
		return -1;
	}
}
