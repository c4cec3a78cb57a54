using UnityEngine;

/// <summary>
/// First race stage: the cars wait on the line until the player presses gas, when gas is among the
/// stage's controls, or until the time given to ExternRedy has passed; then the next stage (the
/// countdown) starts.
/// </summary>
public class Welcome : StageBase
{
	bool ready;
	/// <summary>
	/// Negative while no outside start is asked for. It is kept across activation, since the race
	/// may ask before a cut scene activates the stage.
	/// </summary>
	float readyTimeout = -1f;
	EventsProxy proxy;

	public void ExternRedy(float timeout)
	{
		readyTimeout = timeout;
	}

	protected override void InitStage()
	{
		ready = false;
		base.InitStage();

		proxy = EventsProxy.holder.Resolve("player");
		if (proxy)
			proxy.Add(EventIds.GAS, OnGas);
	}

	void OnGas(EventIds id, bool isDown, float pressure)
	{
		if (isDown && controls.Contains(Race.Controls.GAS))
			ready = true;
	}

	protected override StageBase.UpdateStageState UpdateStage()
	{
		if (readyTimeout >= 0f)
		{
			readyTimeout -= Time.deltaTime;
			if (readyTimeout <= 0f)
				ready = true;
		}
		return ready ? UpdateStageState.NextStage : UpdateStageState.Wait;
	}

	protected override void DeactivateStage()
	{
		if (proxy)
			proxy.Remove(EventIds.GAS, OnGas);
		base.DeactivateStage();
	}
}
