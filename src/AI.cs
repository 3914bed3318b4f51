using UnityEngine;

/// <summary>
/// The brain of an InputControl (every input has one). It sets the button values that an AI
/// input reads (InputControl.aiVals), and holds the racing part of every racer, players
/// included, whose progress it counts.
/// </summary>
public class AI
{
	internal InputControl input;
	AI_Racing racing;
	internal AI_Traffic traffic;

	internal AI(InputControl setInput)
	{
		input = setInput;
	}

	internal bool isAiRacing()
	{
		return racing != null;
	}

	internal AI_Racing GetAiRacing()
	{
		return racing;
	}

	// гонщик на трассе trassa (для игрока только счёт пройденного)
	internal void InitAiRacing(AI_Trassa trassa)
	{
		Clear();
		racing = new AI_Racing(this, trassa);
	}

	// машина трафика едет по маршруту
	internal void InitAiCarTraffic()
	{
		Clear();
		traffic = new AI_Traffic(this, true);
	}

	// пешеход идёт по маршруту
	internal void InitAiHumanTraffic()
	{
		Clear();
		traffic = new AI_Traffic(this, false);
	}

	// снова без мозга (гонка кончилась)
	internal void StopAi()
	{
		Clear();
	}

	void Clear()
	{
		racing = null;
		traffic = null;
		System.Array.Clear(input.aiVals, 0, input.aiVals.Length);
	}

	/// <summary>
	/// Once a frame, from its InputControl: a racer counts its progress (and an AI one drives);
	/// traffic follows its route.
	/// </summary>
	internal void Update()
	{
		if (racing != null)
		{
			racing.Update();
		}
		else if (traffic != null)
		{
			traffic.Update();
		}
	}

	internal static void DebugDrawLine(Vector2 a, Vector2 b, Color color)
	{
		Debug.DrawLine(new Vector3(a.x, 0, a.y), new Vector3(b.x, 0, b.y), color);
	}
}
