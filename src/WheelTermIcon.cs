/*
 * Shows an indicator for the car's FakeCarPhysic wheelTerm value while that feature is enabled. It
 * plays an effect animation the first time the clamped value reaches 1.
 */
using UnityEngine;

public class WheelTermIcon : MonoBehaviour
{
    public string playerName = "player";
    private CarDragRace playerCar;
    private FakeCarPhysic fakePhysic;
    public UITexture indicator;
    public AnimationClip defaultAnim;
    public AnimationClip fxAnim;
    private bool fxShowed;

    void Start()
    {
        playerCar = CarDragRace.holder.Resolve(playerName);
        if (playerCar)
        {
            fakePhysic = playerCar.GetComponent<FakeCarPhysic>();
        }

        GetComponent<Animation>().Play(defaultAnim.name);

        // Calling Update here sets the indicator's visibility before the first frame.
        Update();
    }

    void Update()
    {
        if (fakePhysic)
        {
            if (fakePhysic.wheelTermEnabled)
            {
                indicator.UpdateVisibility(true);

                float val = Mathf.Clamp01(fakePhysic.wheelTerm);
                if(indicator.drawCall != null)
                {
                    // The alpha texture offset is 0.5 minus the clamped value: 0 gives 0.5, 0.25
                    // gives 0.25, and 1 gives -0.5. Both the base and dynamic materials get the
                    // same offset.
                    indicator.drawCall.baseMaterial.SetTextureOffset("_AlphaTex", new Vector2(0, 0.5f - val));
                    indicator.drawCall.dynamicMaterial.SetTextureOffset("_AlphaTex", new Vector2(0, 0.5f - val));
                }

                bool showFx = val >= 1;
                // fxShowed is never cleared, so the effect plays at most once per component.
                if (!fxShowed)
                {
                    if (showFx)
                    {
                        GetComponent<Animation>().Play(fxAnim.name);
                        fxShowed = true;
                    }
                }
            }
            else
            {
                indicator.UpdateVisibility(false);
            }
        }
    }
}
