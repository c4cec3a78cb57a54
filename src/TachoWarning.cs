/*
 * Drives tachometer warning lights from the player car's shift grade each frame. Update asks the
 * car's rpm interpolator for a grade and maps it to a State. Setting the state immediately sets
 * the alpha of the light sprites: the yellow stages light the first one or two entries of lights,
 * and red lights come on only for a bad grade.
 */
using UnityEngine;
using System.Collections.Generic;

public class TachoWarning : MonoBehaviour
{
    private CarDragRace playerCar;
    public enum State
    {
        None,
        Yellow1,
        Yellow2,
        Green,
        Red
    }

    public List<GameObject> lights = new List<GameObject>();
    public List<GameObject> redLights = new List<GameObject>();

    public string playerName = "player";

    public GameObject warningMessage;

    private State _state;
    /// <summary>
    /// Every assignment reapplies the sprites, even when the state is unchanged.
    /// </summary>
    public State state
    {
        get { return _state; }
        set
        {
            _state = value;
            UpdateState();
        }
    }

    void OnEnable()
    {
        // The car is resolved by playerName on each enable, and the current state is applied right
        // away.
        playerCar = CarDragRace.holder.Resolve(playerName);
        UpdateState();
    }

    private void UpdateState()
    {
        switch (_state)
        {
            case State.None:
                SetLigths(lights, false);
                SetLigths(redLights, false);
                break;
            case State.Yellow1:
                // Yellow1 and Yellow2 address lights by index, so the list needs at least three
                // entries.
                lights[0].GetComponent<UISprite>().alpha = 1;
                lights[1].GetComponent<UISprite>().alpha = 0;
                lights[2].GetComponent<UISprite>().alpha = 0;
                SetLigths(redLights, false);
                break;
            case State.Yellow2:
                lights[0].GetComponent<UISprite>().alpha = 1;
                lights[1].GetComponent<UISprite>().alpha = 1;
                lights[2].GetComponent<UISprite>().alpha = 0;
                SetLigths(redLights, false);
                break;
            case State.Green:
                SetLigths(lights, true);
                SetLigths(redLights, false);
                break;
            case State.Red:
                SetLigths(lights, false);
                SetLigths(redLights, true);
                break;
        }
    }
    
    private void SetLigths(List<GameObject> ligthsLst, bool isLighting)
    {
        foreach (var light in ligthsLst)
        {
            light.GetComponent<UISprite>().alpha = isLighting ? 1 : 0;
        }
    }

    public void Update()
    {
        CarRpmInterpolator interpolator = playerCar.rpmInterpolator;

        Grade grade = interpolator.UpdateAndGetShiftGrade();
        switch (grade)
        {
            case Grade.PERFECT:
                state = State.Green;
                break;
            case Grade.BAD:
                state = State.Red;
                break;
            case Grade.GOOD:
                state = State.Yellow2;
                break;
            default:
                // Without a grade, Yellow1 lights ahead of the green zone by a share of maxRpm:
                // about 0.41 at the start line and 0.11 otherwise. With maxRpm 8000 and optimal
                // 6000, the thresholds are 2720 and 5120.
                float factor = (playerCar.onStart ? 1.41f : 1.11f) - 1.0f;
                float expandGreenZone = factor * interpolator.maxRpm;

                if (interpolator.rpm >= interpolator.optimal - expandGreenZone)
                {
                    state = State.Yellow1;
                }
                else
                {
                    state = State.None;
                }
                break;
        }
    }
}
