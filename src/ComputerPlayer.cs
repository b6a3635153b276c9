/*
 * Simulates an opponent's progress through a round. EnterGame sets Score to 0 and precomputes one
 * finish time per letter by chaining FinishWordTime delays from the current clock. UpdateGame then
 * sets Score to how many of those times have passed. OnChangeScore fires only when Score actually
 * changes. FinishWordTime must be assigned before EnterGame, and Clone copies it along with Level.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ComputerPlayer
{
	public int Level;
	public int MinRang;
	public int MaxRang = 100;
	public string Name = string.Empty;

	public int SeatIndex;
	public int UserPhoto;

	private float score = -9999;

	public float Score
	{
		get
		{
			return score;
		}
		set
		{
			if (value != score)
			{
				score = value;

				OnChangeScore?.Invoke(value);
			}
		}
	}

	public Func<float> FinishWordTime;
	float currentWordTime;
	float currentDelta;

	public List<DateTime> FinishDateTimes = new List<DateTime>();

	public Action<float> OnChangeScore;

	public ComputerPlayer Clone()
	{
		var handle = new ComputerPlayer() { Level = Level, FinishWordTime = FinishWordTime };
		return handle;
	}

	public bool InRange(int v)
	{
		// MinRang is inclusive and MaxRang exclusive: with the defaults 0 and 100, 99 is in range
		// and 100 is not.
		if (v >= MinRang && v < MaxRang)
			return true;
		return false;
	}

	public void EnterGame(int totalLetterCount)
	{
		Score = 0;

		currentWordTime = FinishWordTime.Invoke();

		DateTime cur = DateTime.Now;

		for (int i = 0; i < totalLetterCount; i++)
		{
			float nextTime = FinishWordTime.Invoke();

			// Each time is the previous one plus a fresh delay, so delays 2 and 3 give now+2s and
			// now+5s.
			cur = cur.AddSeconds(nextTime);

			FinishDateTimes.Add(cur);
		}
	}

	public void UpdateGame()
	{
		DateTime now = DateTime.Now;

		int curentCount = 0;
		for (int i = 0; i < FinishDateTimes.Count; i++)
		{
			var item = FinishDateTimes[i];

			if (now >  item)
			{
				curentCount++;
			}
		}

		// Setting the count of elapsed times through the property notifies listeners only when the
		// count differs from last frame's.
		Score = curentCount;
	}
}
