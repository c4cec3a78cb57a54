/*
 * Records a car's track position, time and world position every physics step. Once its
 * TrackSteering controller reports finished, it serializes the path with Thrift and writes it to
 * fileName. When pursuitDriven is set and a QteManager sits on the same object, it also plays the
 * manager's current quick-time action by pressing that action's controls through the car's
 * EventsProxy. The press comes either at once or on the last step before the action window closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using Thrift.Transport;
public class PositionRecorder : MonoBehaviour
{
    public enum Reaction
    {
        SpeedyGonzalez,
        TrueEstonian
    }

    private CarDragRace car;
    public string carName = "player";
    public bool pursuitDriven;
    public string fileName;
    public PositionRecorder.Reaction reaction;
    public CollisionAvoid aiComp;
    private QteManager qte;
    private List<drive_stuff.CarPosition> way;
    private EventsProxy proxy;
    private float timer;
    private TrackSteering controller;

    private void Awake()
    {
        // Without a QteManager on this object, pursuit driving is switched off and the avoidance
        // component, if any, falls back to AI_REARRANGE mode, so FixedUpdate never touches qte.
        if (pursuitDriven)
        {
            qte = gameObject.GetComponent<QteManager>();
            if (qte == null)
            {
                if (aiComp != null)
                {
                    aiComp.mode = CollisionAvoid.Mode.AI_REARRANGE;
                }
                pursuitDriven = false;
            }
            else
            {
                proxy = EventsProxy.holder.Resolve(carName);
            }
        }
    }
    private void Start()
    {
        timer = 0f;
        car = CarDragRace.holder.Resolve(carName);
        way = new List<drive_stuff.CarPosition>();
    }

    private void DoAction()
    {
        if(proxy == null)
        {
            return;
        }
        // Every control of the current action is pressed with full pressure in each step this
        // runs.
        foreach(var cont in qte.Action.controls)
        {
            proxy.OnPress(Race.Control2Event(cont), true, 1f);
        }
    }

    private void FixedUpdate()
    {
        if (pursuitDriven && qte.InAction)
        {
            // TrueEstonian presses only when the window end falls within 1.1 steps of this
            // recorder's timer: with a 0.02 step, timer 3.00 and to 3.02, 3.02 < 3.022 fires.
            if (this.reaction == Reaction.SpeedyGonzalez)
            {
                this.DoAction();
            }
            else if(qte.Action.to < timer + Time.fixedDeltaTime*1.1f)
            {
                this.DoAction();
            }
        }
        // No sample is taken and the timer does not advance until the car has an obstacle.
        if(car.obstacle == null)
        {
            return;
        }
        if (!controller)
        {
            this.controller = this.car.GetController<TrackSteering>();
        }
        else if (controller.IsFinished())
        {
            OnDestroy();
            this.enabled = false;
            return;
        }
        timer += Time.fixedDeltaTime;
        Vector3 pos = this.car.transform.position;
        way.Add(new drive_stuff.CarPosition(this.car.obstacle.Position(), timer, this.car.obstacle.TrackId(), new drive_stuff.Position3d(pos.x, pos.y, pos.z)));
    }

    private void OnDestroy()
    {
        if (this.way != null && this.way.Count > 0)
        {
            byte[] obj = TMemoryBuffer.Serialize(new drive_stuff.CarWay(this.way));
            File.WriteAllBytes(this.fileName, obj);
        }
        // way is nulled after writing, so Unity's own OnDestroy call, after FixedUpdate already
        // called it, finds nothing and does not rewrite the file.
        this.way = null;
    }
}
