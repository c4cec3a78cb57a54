/*
 * Runs a relay race as a sequence of phases, each started when the controlled car enters that
 * phase's start volume, or, for the first phase, at race start. Only one phase is current at a
 * time: starting a new one deactivates the previous one, and Update forwards to the current
 * phase's OnUpdate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RelayRaceController : CarController
{
    #region Fields

    public List<Phase> phases = new List<Phase>();

    #endregion

    #region Properties
	
    public RelayRacePhaseDrag currentPhase { get; protected set; }

    #endregion

    #region Methods

    private void OnEnable()
    {
        for (int i = 0; i < phases.Count; i++)
        {
            if (phases[i].startVolume != null)
            {
                // A per-iteration copy, so each delegate keeps its own phase index instead of
                // sharing the loop variable.
                int innerPhaseIdx = i;
                // Kept in act so OnDisable can unregister the same delegate instance.
                phases[i].act = delegate(Collider obj) { CheckAndStartPhase(obj, innerPhaseIdx); };
                phases[i].startVolume.SetupTriggerReaction(phases[i].act);
            }
        }
    }

    private void OnDisable()
    {
        for (int i = 0; i < phases.Count; i++)
            if (phases[i].startVolume != null)
                phases[i].startVolume.UnsetupTriggerReaction(phases[i].act);
        if (currentPhase != null)
            currentPhase.Deactivate();
    }

    private void CheckAndStartPhase(Collider obj, int phaseIdx)
    {
        // Other cars entering the volume are ignored; only this controller's car starts a phase.
        if (obj.GetComponent<CarDragRace>() == car)
        {
            var phase = phases[phaseIdx];
            StartPhase(phase);
        }
    }

    private void StartPhase(Phase phase)
    {
        if (currentPhase != null)
            currentPhase.Deactivate();

        currentPhase = phase.phase;
        currentPhase.Activate(car, phase);
    }

    #region Overrides

    public override void Awake()
    {
        base.Awake();
        // These statics are shared by every phase instance, so they are set and the stage counters
        // zeroed here, before any phase activates.
        RelayRacePhaseDrag.NoCollisionLayer = LayerMask.NameToLayer("CarNoTrafficCollision");
        RelayRacePhaseDrag.WithCollisionLayer = LayerMask.NameToLayer("Cars");
        RelayRacePhaseDrag.playerStages = 0;
        RelayRacePhaseDrag.opponentStages = 0;
    }

    public override void OnRaceStart()
    {
        base.OnRaceStart();
        // Needs at least one phase in the list; the first phase starts without a trigger.
        StartPhase(phases[0]);
    }

    public virtual void Update()
    {
        if (currentPhase != null)
            currentPhase.OnUpdate();
    }

    #endregion

    #endregion

    #region Nested

    public enum DashboardAction
    {
        None, Enable, Disable
    }

    [Serializable]
    public class Phase
    {
        public BoxCollider startVolume;
        public RelayRacePhaseDrag phase;
        public RelayRacePhaseDrag.ImpostorAction impostorsAction;
        public float applyCenterMass;
        public DashboardAction dashAction;
        internal Action<Collider> act;
    }

    #endregion
}
