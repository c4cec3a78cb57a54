using UnityEngine;

public class MapPinTournamentLocked : MapPin
{
    [Space(10)]
    [SerializeField]
    private MapPinTournament tournamentPin;


    [SerializeField]
    private GameObject root;

    public override bool isAvailable
    {
        get
        {
            return !tournamentPin.isAvailable;
        }
    }

    public override bool isCompleted
    {
        get
        {
            return false;
        }
    }

    protected override void Awake()
    {
        // Set before base.Awake so that anchoring and unanchoring act on root's widget rather than
        // this object's.
        cachedWidget = root.GetComponent<UIWidget>();
        UIEventListener.Get(root).onClick += onClickPin;
        base.Awake();
    }

    private void onClickPin(GameObject go)
    {

    }

    protected override void OnEnable()
    {
        base.OnEnable();
        root.SetActive(isAvailable);
    }

    void LateUpdate()
    {
        root.SetActive(isAvailable);
    }
}
