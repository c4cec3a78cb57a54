/*
 * Replaces the race-finish subscription with one that adds an event each time a tournament starts;
 * everything else comes from DailyQuestRace.
 */
using UnityEngine;

public class DailyQuestUndergroud : DailyQuestRace
{
	protected override void OnEnable()
	{
		EventsServer.onStartTournament += OnStartTournament;
	}

	protected override void OnDisable()
	{
		EventsServer.onStartTournament -= OnStartTournament;
	}

	void OnStartTournament()
	{
		AddNumberEvents(1);
	}
}
