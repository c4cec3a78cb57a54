/*
 * Base for drag race camera controllers: subclasses must implement SubstituteCamera, while the
 * race notifications default to doing nothing.
 */
using UnityEngine;

public abstract class DragRaceCameraController : MonoBehaviour
{
    public abstract Camera SubstituteCamera(Camera cam);
    public virtual void SetTrackPoints(CarDragRace car1, CarDragRace car2) {}
    public virtual void reportFinishCamera(Vector3 center){}
    public virtual void onPlayerFinish(){}
    public virtual void ShowCrash(){}
    public virtual void NotifyCloseUpCameraRequested(TrackControl trackControl){}
}
