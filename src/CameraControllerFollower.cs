/*
 * Points a drag race camera controller at two cars looked up by name, with an optional override
 * for the second car. It also links a close-up trigger to the spline-driven camera controller so
 * that a close-up request hides the listed objects. Reset runs in Start and can be called again
 * later.
 */
using UnityEngine;
using dependency;
using System.Collections.Generic;

public class CameraControllerFollower : FollowerBase
{
    public DragRaceCameraController controller;
	public bool deactivateController = false;
    public string car1Name = "player";
    public string car2Name = "opponent1";
    public List<Transform> deactivateOnCloseUp = new List<Transform>();

    void Start()
    {
        Reset();
    }

    public void Reset(CarDragRace forcedSecondCar = null)
    {
        CarDragRace car1 = CarDragRace.holder.Resolve(car1Name);
        // A forced car replaces the name lookup for the second tracked car.
        CarDragRace car2 = forcedSecondCar ? forcedSecondCar : CarDragRace.holder.Resolve(car2Name);
        controller.SetTrackPoints(car1, car2);

        CloseUpCameraTrigger closeUpCameraTrigger = DependencyInjectionExt.ResolveType<CloseUpCameraTrigger>(this);

        SplineDrivenCameraController cameraController = DependencyInjectionExt.ResolveType<SplineDrivenCameraController>(this);

        // The close-up link is made only when both components resolve; otherwise close-ups are
        // left unhandled here.
        if(closeUpCameraTrigger != null && cameraController != null)
        {
            closeUpCameraTrigger.Init((TrackControl trackControl) => {
                cameraController.NotifyCloseUpCameraRequested(trackControl);
                foreach(Transform transform in deactivateOnCloseUp)
                {
                    transform.gameObject.SetActive(false);
                }
            }, car1, car2);
        }
    }

    void OnDisable()
	{
		// The controller is disabled along with this follower only when deactivateController is
		// set.
		if(deactivateController)
		{
			controller.enabled = false;
		}
	}

    public override Camera SubstituteCamera(Camera cam)
    {
        return controller.SubstituteCamera(cam);
    }
}
