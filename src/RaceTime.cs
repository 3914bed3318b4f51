/// <summary>
/// A race kept inactive under a TimeRaces container and found there by name; activating it
/// starts the race, deactivating it (or its end) stops it.
/// </summary>
public class RaceTime : Race
{
	void OnEnable()
	{
		StartRace();
	}

	void OnDisable()
	{
		EndRace();
	}
}
