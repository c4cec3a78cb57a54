/*
 * Holds a slider value registered in the dependency container under sliderName. When bar is set,
 * Update copies its value every frame, so SetValue writes to both to keep them matching.
 */
using UnityEngine;
using dependency;

public class SliderProxy : MonoBehaviour {
	public string sliderName;

	public UIScrollBar bar; // for sync
	public float value = 1f;

    public void OnChange(float newValue) {
        value = newValue;
    }

	void Awake() {
		this.RegisterDependency (sliderName);
	}

	void OnDestroy() {
		this.UnregisterDependency (sliderName);
	}

    void Update()
    {
        if (bar)
            value = bar.value;
    }

    public void SetValue(float val)
    {
        value = val;
        bar.value = val;
    }
}
