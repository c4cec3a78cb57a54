/*
 * Holds split-screen series data across scene loads: both players' car textures and names, the car
 * class, the win target, the AI opponent count and each side's win tally. GetInstance lazily
 * creates it on a persistent object. On non-TV builds it forces landscape right while it exists
 * and restores the previous orientation on destroy.
 */
using UnityEngine;

public class SplitCarsTexturesHolder : MonoBehaviour
{
    public Texture carTextureLeft;
    public Texture carTextureRight;
    public string carNameLeft;
    public string carNameRight;
    public InfoCarData.CarClass carClass;
    public int wins;
    public int aiOpponents;
    public int winsLeft;
    public int winsRight;
    private ScreenOrientation prevOrientation;

    public Texture carTextureWinner
    {
        get
        {
            if (isCompleted)
            {
                return isLeftWinner ? carTextureLeft : carTextureRight;
            }

            return null;
        }
    }

    public string carNameWinner
    {
        get
        {
            if (isCompleted)
            {
                return isLeftWinner ? carNameLeft : carNameRight;
            }

            return string.Empty;
        }
    }

    public bool isFirstRace => winsLeft == 0 && winsRight == 0;
    /// <summary>
    /// A side wins on reaching the target: with wins 3, tallies of 3 and 2 complete the series for
    /// the left. Left is checked first in the winner properties, so it takes precedence if both
    /// sides reach the target.
    /// </summary>
    public bool isLeftWinner => winsLeft >= wins;
    public bool isRightWinner => winsRight >= wins;
    public bool isCompleted => isLeftWinner || isRightWinner;

    /// <summary>
    /// Set only by GetInstance and cleared on destroy; Awake does not register the component.
    /// </summary>
    public static SplitCarsTexturesHolder Instance { get; private set; }

    public static SplitCarsTexturesHolder GetInstance()
    {
        if (Instance == null)
        {
            Instance = new GameObject("_SplitCarsTexturesHolder").AddComponent<SplitCarsTexturesHolder>();
            DontDestroyOnLoad(Instance.gameObject);
        }

        return Instance;
    }

    private void Awake()
    {
        if (!Settings.TvVersion)
        {
            prevOrientation = Screen.orientation;
            Screen.orientation = ScreenOrientation.LandscapeRight;
        }
    }

    private void OnDestroy()
    {
        if (!Settings.TvVersion)
        {
            Screen.orientation = prevOrientation;
        }

        Instance = null;
    }

    public void Destroy()
    {
        Destroy(gameObject);
        // Cleared at once because Unity's Destroy takes effect later in the frame, so a
        // GetInstance call right after this builds a new holder.
        Instance = null;
    }
}
