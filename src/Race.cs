using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A race on trassa_select: the users' cars and AI cars stand on its startRacePoses, every racer
/// counts its progress through its AI_Racing, and the race ends when every user has finished.
/// </summary>
public class Race : MonoBehaviour
{
	internal static Race me;                               // гонка, что идёт сейчас
	internal static bool isFinalLap;                       // игрок на последнем круге
	internal static float complite_player;                 // пройдено игроком, круги включая
	internal static float complite_player_CurLap;          // пройдено игроком на текущем круге

	public AI_Trassa trassa_select;
	internal List<InputControl> racers = new List<InputControl>();
	List<InputControl> aiRacers = new List<InputControl>();

	/// <summary>
	/// Users come first on the start poses (one on foot gets a car of the pool) and get the race
	/// HUD; AI cars from the car pool take the poses left, each driven by an AI input of its own.
	/// </summary>
	internal void StartRace()
	{
		me = this;
		isFinalLap = false;
		complite_player = complite_player_CurLap = 0;
		RaceFireZone.isOpened = false;
		// its pickups start shut again and its bonus boxes lie again
		foreach (Bonus bonus in Bonus.bonuses)
		{
			if (bonus)
			{
				bonus.ShutForNewRace();
			}
		}
		foreach (CachItem item in CachItem.cach)
		{
			if (item)
			{
				item.gameObject.SetActive(true);
			}
		}
		CachItem.cach.Clear();
		trassa_select.Init();
		racers.Clear();
		aiRacers.Clear();

		Transform[] poses = trassa_select.startRacePoses;
		ControlArray cars = ControlArray.byType(ControlArray.Type.Car);
		int iPos = 0;
		for (int i = 0; i < InputControl.inputs.Count && iPos < poses.Length; i++)
		{
			InputControl input = InputControl.inputs[i];
			if (!input.isUser())
			{
				continue;
			}
			CarControl car = input.current as CarControl;
			PlayerControl person = input.current as PlayerControl;
			if (!car && person && cars)
			{
				// a user on foot races in a car of the pool, seated as EnterToVehice does
				TrafficItem item = cars.GetOrCreate();
				if (!item)
				{
					break;
				}
				item.EnalbeCar(null, poses[iPos].position, poses[iPos].rotation);
				car = (CarControl)item.control;
				person.SetParentControl(car);
				input.SetCurrent(car);
			}
			if (!car)
			{
				continue;
			}
			car.Align(poses[iPos].position, poses[iPos].rotation);
			nHelp.ResetForces(car.body);
			iPos++;
			AddRacer(input);
			if (!input.ui.race)
			{
				input.ui.race = new GameObject("RaceUI").AddComponent<InputControl.RaceUI>();
				input.ui.race.transform.SetParent(input.rectUI);
			}
			input.ui.race.UpShowGui();
		}

		for (; cars && iPos < poses.Length; iPos++)
		{
			TrafficItem item = cars.GetOrCreate();
			if (!item)
			{
				break;
			}
			item.EnalbeCar(null, poses[iPos].position, poses[iPos].rotation);
			item.control.UpBodyInfo();   // its progress counts from the start pose at once
			InputControl input = new GameObject("AI Racer [" + (iPos + 1) + "]").AddComponent<InputControl>();
			input.type = InputControl.Type.Ai;
			input.SetCurrent(item.control);
			aiRacers.Add(input);
			AddRacer(input);
		}
	}

	/// <summary>
	/// A racer counts its progress and races armed: its car's weapons (WeaponeSetup) are made and
	/// filled, and CarToFire picks its targets.
	/// </summary>
	void AddRacer(InputControl input)
	{
		racers.Add(input);
		input.ai.InitAiRacing(trassa_select);
		Control car = input.current;
		if (!car.GetComponent<CarToFire>())
		{
			car.gameObject.AddComponent<CarToFire>();
		}
		WeaponeSetup[] setups = car.GetComponentsInChildren<WeaponeSetup>();
		for (int i = 0; i < setups.Length; i++)
		{
			if (!setups[i].created)
			{
				setups[i].Create();
			}
		}
		for (int i = 0; i < car.weapones.Count; i++)
		{
			car.weapones[i].RaceFill();
		}
	}

	// оружие гонки уходит с машины (нитро остаётся)
	static void DisarmAfterRace(Control car)
	{
		for (int i = car.weapones.Count - 1; i >= 0; i--)
		{
			car.weapones[i].DestroyAfterRace();
		}
	}

	void Update()
	{
		if (me != this)
		{
			return;
		}
		int users = 0;
		bool allFinish = true;
		InputControl first = InputControl.GetFirstUser();
		for (int i = 0; i < racers.Count; i++)
		{
			InputControl input = racers[i];
			if (!input || !input.isUser() || !input.ai.isAiRacing())
			{
				continue;
			}
			AI_Racing racing = input.ai.GetAiRacing();
			users++;
			allFinish &= racing.is_finish;
			if (input == first)
			{
				complite_player = racing.complite;
				complite_player_CurLap = racing.complite - racing.lap_complite * trassa_select.all_dist;
				isFinalLap = racing.lap_complite >= trassa_select.lap_count - 1;
			}
		}
		if (users > 0 && allFinish)
		{
			EndRace();
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Users keep their cars; AI cars go back to the pool and their inputs are destroyed.
	/// </summary>
	internal void EndRace()
	{
		if (me != this)
		{
			return;
		}
		me = null;
		isFinalLap = false;
		for (int i = 0; i < racers.Count; i++)
		{
			if (racers[i] && racers[i].current)
			{
				DisarmAfterRace(racers[i].current);
			}
			if (racers[i] && racers[i].isUser())
			{
				racers[i].ai.StopAi();
				if (racers[i].ui.race)
				{
					Destroy(racers[i].ui.race.gameObject);
				}
			}
		}
		for (int i = 0; i < aiRacers.Count; i++)
		{
			InputControl input = aiRacers[i];
			if (!input)
			{
				continue;
			}
			TrafficItem item = input.current ? input.current.GetComponent<TrafficItem>() : null;
			Destroy(input.gameObject);
			if (item)
			{
				// not TrafficItem.Disable: the traffic spawner never counted race cars
				item.gameObject.SetActive(false);
				ControlArray.byType(ControlArray.Type.Car).ToFreeArr(item);
			}
		}
		racers.Clear();
		aiRacers.Clear();
	}
}
