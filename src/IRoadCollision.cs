/*
 * Road surface queries: height and normal under a point, raycasts, an optional fixed zero level,
 * per-wheel deformation, and a switch for collision caching.
 */
using UnityEngine;

public interface IRoadCollision
{
    float GetHeight(Vector3 positionm, out Vector3 normal, float offset = 20f);
    bool Raycast(Ray ray, out RaycastHit hitInfo, float distance);
    bool FixedHeight(out float zeroLevel);
    IRoadCollision Instance();
    float PossibleWheelDeformation(CarX.WheelIndex wheel);
    void SetCollisionCacheState(bool state);
}
