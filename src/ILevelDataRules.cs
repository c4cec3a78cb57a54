/*
 * LevelData adds OpponentsTimeModificator's result to opponent times; this base returns zero.
 */
using UnityEngine;

public class ILevelDataRules : MonoBehaviour
{
    public virtual float OpponentsTimeModificator()
    {
        return 0f;
    }
}
