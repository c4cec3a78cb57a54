/*
 * Enables or locks a shift-up button from the player car's gear, and its subclass does the same
 * for shift-down. Each gear change predicts the lock state at once and re-checks it one second
 * later. Update pushes the gear back into 1..numGears.
 */
using UnityEngine;
using System.Collections;

public class GearButton : MonoBehaviour {

    protected CarDragRace playerCar;

    public AnimatorState animatorState;

    public string playerName = "player";

    void OnEnable() {
        playerCar = CarDragRace.holder.Resolve(playerName);
        if (playerCar) {
            // Subscribed here and removed in OnDisable, so the handler is attached only while the
            // button is enabled.
            playerCar.carX.onGearChange += OnGearChange;
            GetComponent<Collider>().enabled = !IsLocked();
            animatorState.locked = IsLocked();
			UIKeyBinding[] keyBinders = GetComponents<UIKeyBinding> ();
			foreach (UIKeyBinding binder in keyBinders) {
				binder.enabled = !IsLocked ();
			}
        } else {
            GetComponent<Collider>().enabled = true;
        }
    }

    void OnDisable() {
        if (playerCar)
            playerCar.carX.onGearChange -= OnGearChange;
    }

    /// <summary>
    /// Predicts the lock by adding the argument to the current gear. Example: with 5 gears at gear
    /// 4 and an argument of 1, 4 + 1 is not below 5, so the up button locks.
    /// </summary>
    void OnGearChange(int i) {
        bool locked = WillBeLocked(i);
		UIKeyBinding[] keyBinders = GetComponents<UIKeyBinding>();
        foreach (UIKeyBinding binder in keyBinders) {
            binder.enabled = !locked;
        }
        animatorState.locked = locked;
        if( GetComponent<Collider>())
            GetComponent<Collider>().enabled = !locked;
        StartCoroutine(CheckState());
    }

    /// <summary>
    /// Re-evaluates the lock from the actual gear after one second.
    /// </summary>
    IEnumerator CheckState() {
        yield return new WaitForSeconds(1f);
        bool locked = IsLocked();
		UIKeyBinding[] keyBinders = GetComponents<UIKeyBinding>();
        foreach (UIKeyBinding binder in keyBinders) {
            binder.enabled = !locked;
        }
        animatorState.locked = locked;
        if (GetComponent<Collider>())
            GetComponent<Collider>().enabled = !locked;
    }

    void Update() {
        if (!playerCar)
            return;
        // A gear at 0 or below is shifted up, and one above numGears is shifted down.
        if( playerCar.carX.gear <=0) {
            playerCar.carX.GearUp();
            StartCoroutine(CheckState());
        }
        if (playerCar.carX.gear > playerCar.carX.numGears) {
            playerCar.carX.GearDown();
            StartCoroutine(CheckState());
        }
    }

    public virtual bool IsLocked() {
        return !playerCar || !(playerCar.carX.gear < playerCar.carX.numGears);
    }

    public virtual bool WillBeLocked( int i ) {
        return !playerCar || !(playerCar.carX.gear + i < playerCar.carX.numGears);
    }
}

/// <summary>
/// Down-button variant: locked at gear 1 or below.
/// </summary>
public class GearButtonDown : GearButton {
    public override bool IsLocked() {
        return !playerCar || !(playerCar.carX.gear > 1 );
    }

    public override bool WillBeLocked( int i ) {
        return !playerCar || !(playerCar.carX.gear + i > 1 );
    }
}
