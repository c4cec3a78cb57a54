/*
 * Copies fillAmount into the sprite every frame, also in edit mode, so animating the field drives
 * the sprite's fill.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof (UISprite))]
public class AnimatedFill : MonoBehaviour
{
	private UISprite sprite;
	[Range(0f, 1f)]
	public float fillAmount = 1f;

	void Awake()
	{
		sprite = GetComponent<UISprite>();
	}

	void Update()
	{
		sprite.fillAmount = fillAmount;
	}
}
