/*
 * On Start, disables the current ImpostorManager, which also deactivates its GameObject.
 */
using UnityEngine;

public class ImpostorManagerActivator : MonoBehaviour {
    void Start() {
		ImpostorManager.Instance.Disable();
    }
}
