/*
 * Holds the serialized setup of one route rearrangement: the route change, a camera sequence with
 * per-camera durations, and a time scale, plus a runtime activated flag. The static accessors let
 * callers pass these fields as delegates, as QteManager does for CheckRearrange. PursuitCamHolder
 * plays the camera list in order, each camera for its duration, aimed at the midpoint of two
 * transforms.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RearrangeInfo
{
    [Serializable]
    public class RearrangeCamera
    {
        public Camera cam;

        public float duration;
    }
    public RouteChange rearrange;

    public List<RearrangeCamera> cams;

    public float timeScale = 1f;

    /// <summary>
    /// Set by QteManager.ActivateRearrange; Unity does not serialize it because it is internal.
    /// </summary>
    internal bool activated;

    public static float RI2TimeScale(RearrangeInfo r)
    {
        return r.timeScale;
    }

    public static RouteChange RI2Route(RearrangeInfo r)
    {
        return r.rearrange;
    }

    public static bool RI2State(RearrangeInfo r)
    {
        return r.activated;
    }

    internal class PursuitCamHolder : RearrangeController.CameraHolder
    {
        private Transform t1;

        private Transform t2;

        private List<RearrangeCamera> cams;

        private float duration;

        public PursuitCamHolder(Transform t1, Transform t2)
        {
            this.t1 = t1;
            this.t2 = t2;
        }

        private void setNextCam(bool activate)
        {
            if (this.cams.Count < 1)
            {
                return;
            }
            RearrangeInfo.RearrangeCamera rearrangeCamera = this.cams[this.cams.Count - 1];
            if (this.camera != null)
            {
                CamerasStack.Pop(this.camera, 0);
                this.camState = null;
            }
            this.camera = rearrangeCamera.cam;
            if (activate)
            {
                this.camState = CamerasStack.Push(this.camera, 0, null, null, false);
            }
            this.duration = rearrangeCamera.duration;
            this.cams.RemoveAt(this.cams.Count - 1);

        }

        internal void Setup(List<RearrangeInfo.RearrangeCamera> cams)
        {
            this.cams = new List<RearrangeCamera>(cams);
            // Reversed so that setNextCam takes the first configured camera from the end; Setup
            // selects it without pushing it on CamerasStack.
            this.cams.Reverse();
            setNextCam(false);
        }

        public override void Update(float dt)
        {
            // A non-positive duration never triggers a switch, so an unset or zero duration keeps
            // the current camera.
            if (this.duration > 0f)
            {
                this.duration -= dt;
                if (this.duration <= 0f)
                {
                    setNextCam(true);
                }
            }
            base.Update(dt);
        }

        public override Vector3 Poi()
        {
            return (this.t1.position + this.t2.position) * 0.5f;
        }
    }
}
