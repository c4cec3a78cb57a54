/*
 * Drives one level button on a level map. On enable it decides whether the level is hidden, open
 * or complete and styles the button, label and icon to match. A click stores the level in
 * settings.
 */
using UnityEngine;

public class LevelMapPoint : MonoBehaviour
{
    public LevelData levelData;
    public UIImageButton button;
    public State state = State.Hide;
    public Color enabledColor = Color.yellow;
    public Color completedColor = Color.green;
    
    void OnEnable()
    {
        UpdateState();
        var icon = button.GetComponentInChildren<UISprite>();
        var text = button.GetComponentInChildren<UILabel>();

        bool isHide = state == State.Hide;
        bool isComplete = state == State.Complete;

        button.enabled = !isHide;
        text.text = levelData.name;
        text.enabled = !isHide;
        icon.enabled = !isHide;
        icon.color = enabledColor;
        
        if (isComplete)
            icon.color = completedColor;
        
        button.GetComponent<ActionButton>().actionArgument = levelData.sceneName;
    }

    void UpdateState()
    {
        // Without a settings instance every level counts as open. With one, a completed level is
        // marked complete before availability is checked.
        if (Settings.Instance)
            if (LevelsSequence.LevelIsComplete(levelData.name))
                state = State.Complete;
            else
                state = CheckAvailable() ? State.Open : State.Hide;
        else
            state = State.Open;

        // The cheat flag only lifts hidden levels to open, and completed levels stay complete.
        if (CheatMenu.unlockAll && state == State.Hide)
            state = State.Open;
    }

    bool CheckAvailable()
    {
        var sequence = levelData.gameObject.GetComponentInParent<LevelsSequence>();
        // Levels listed as opened by default skip the sequence check.
        if (sequence.defaultOpened.IndexOf(levelData) >= 0)
            return true;
        
        bool isAvailable = true;
        // A level opens only when every earlier level in the sequence is complete. For example, a
        // level at index 2 needs both index 1 and index 0 complete. The first level, or one
        // missing from the sequence, has nothing to check and is open.
        var i = sequence.levelsSequence.IndexOf(levelData);
        for (int j = i - 1; j >= 0; j--)
        {
            if (!LevelsSequence.LevelIsComplete(sequence.levelsSequence[j].name))
            {
                isAvailable = false;
                break;
            }
        }
        return isAvailable;
    }

    void OnClick()
    {
        Settings.Instance.levelData = levelData;
    }

    public enum State
    {
        Hide,
        Open,
        Complete
    }
}
