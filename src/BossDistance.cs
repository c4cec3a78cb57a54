/*
 * Places a distance label over a target object and keeps its text and scale current each frame.
 * Update measures the world distance from source to target and formats it in metres or feet
 * through a cached format string. It projects a point one unit above the target from the main
 * camera into the NGUI camera's space, then scales the label by a curve of that distance.
 */
using UnityEngine;

public class BossDistance : MonoBehaviour {

	public UILabel text;
	public Camera nguiCamera;
	
	[HideInInspector]
	public GameObject source;
	[HideInInspector]
	public GameObject target;

	public AnimationCurve scaleByDistance = new AnimationCurve();

	const float meterToFoot = 3.28084f;
	string textLabel = null;
	bool isMetric = false;
	/// <summary>
	/// Stays at float.MaxValue until source and target are both set, so anything polling Distance
	/// sees the target as far away until then.
	/// </summary>
	float distance = float.MaxValue;
	
    public float Distance 
	{
        get { return distance; }
    }

	void UpdateText(bool force)
	{
		// The format is rebuilt only when forced, when it is not yet built, or when the metric
		// setting has changed since the last build.
		if (!force && textLabel != null && Settings.Instance.metric == isMetric)
			return;
		isMetric = Settings.Instance.metric;

		string modifier = isMetric ? "{0}m" : "{0}ft";
		textLabel = LocaleContainer.Process(modifier);
	}

	// Use this for initialization
	void Start () {
		UpdateText(true);
	}

	void OnDestroy()
	{
	}

	// Update is called once per frame
	void Update () {
		if (source!= null && target != null)
		{
			distance = Vector3.Distance(source.transform.position, target.transform.position);
			UpdateText(false);
			if (Settings.Instance != null && Settings.Instance.metric)
				text.text = string.Format(textLabel,Mathf.FloorToInt(distance));
			else
				text.text = string.Format(textLabel,Mathf.FloorToInt(distance*meterToFoot));

						
			Vector3 screenPoint = Camera.main.WorldToScreenPoint(target.transform.position+Vector3.up);
			Vector3 worldPoint = nguiCamera.ScreenToWorldPoint(screenPoint);
			worldPoint.z = nguiCamera.transform.position.z;
			transform.position = worldPoint;

			var dt = this.scaleByDistance.Evaluate(distance);
			this.transform.localScale = new Vector3(dt, dt, 1);
		}
	}
}
