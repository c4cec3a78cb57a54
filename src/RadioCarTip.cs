/*
 * Keeps a UI tip positioned over a world point, such as a car. It registers itself at Awake and
 * stays hidden until Init gives it a point and finds the UI camera.
 */
using UnityEngine;

using dependency;

public class RadioCarTip : MonoBehaviour {

    private Transform poi;
    public Vector3 offset = new Vector3(0f, 2f, 0f);
    private Camera uiCamera;
    private float z;
    
	private void Awake () {
        // Registers under an empty key and hides, so LateUpdate does not run before poi is set.
        this.RegisterDependency(string.Empty);
        gameObject.SetActive(false);
    }

    private void OnDestroy() {
        this.UnregisterDependency(string.Empty);
    }

    public void Init( Transform poi ) {
        this.poi = poi;
        int uiLayer = LayerMask.NameToLayer("NGUI");
        foreach( var cam in Camera.allCameras) {
            if (cam.gameObject.layer == uiLayer) {
                uiCamera = cam;
                break;
            }
        }
        z = transform.position.z;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Projects poi plus offset to the screen with the main camera, then into the UI camera's
    /// space, keeping the z captured in Init.
    /// </summary>
    private void LateUpdate() {
        Vector3 screenPoint = Camera.main.WorldToScreenPoint(poi.position+offset);
        Vector3 uiPoint = uiCamera.ScreenToWorldPoint(screenPoint);
        uiPoint.z = z;
        transform.position = uiPoint;
    }
}
