/*
 * Asks the player how to resolve a save conflict between the device save and a save dated
 * lastTimeStamp. Three StateGroups each stay visible only while their state matches the current
 * state. The Question state leads to ConfirmationRestore or ConfirmationOverwrite. Confirming pops
 * the screen and passes true for restore or false for overwrite to resultHandle. Show pushes the
 * screen and then sets the timestamp and handler, and OnEnable always restarts at Question.
 */
using System;
using UnityEngine;

public class SaveDataConflictScreen : IScreen
{
    private State _state;

    public StateGroup saveConflictQuestion;
    public StateGroup saveFromCloud;
    public StateGroup saveFromDevice;

    public UILabel deviceSaveDate;
    public UILabel iCloudSaveDate;

    public Action<bool> resultHandle;

    private DateTime _lastTimeStamp;

    public event Action OnStateChanged;

    /// <summary>
    /// Each assignment repaints and raises OnStateChanged, even when the value is unchanged.
    /// </summary>
    public State state
    {
        get
        {
            return _state;
        }
        set
        {
            _state = value;
            Repaint();
            if (OnStateChanged != null)
                OnStateChanged();
        }
    }

    public DateTime lastTimeStamp
    {
        get
        {
            return _lastTimeStamp;
        }
        set
        {
            _lastTimeStamp = value;
            Repaint();
        }
    }

    void Awake()
    {
        // In the question group, yes leads to restore confirmation and no leads to overwrite
        // confirmation. Both confirmation groups return to the question on no.
        saveConflictQuestion.yes.onClick.Add(new EventDelegate(() => state = State.ConfirmationRestore));
        saveConflictQuestion.no.onClick.Add(new EventDelegate(() => state = State.ConfirmationOverwrite));
        
        saveFromCloud.yes.onClick.Add(new EventDelegate(Continue));
        saveFromCloud.no.onClick.Add(new EventDelegate(() => state = State.Question));

        saveFromDevice.yes.onClick.Add(new EventDelegate(Continue));
        saveFromDevice.no.onClick.Add(new EventDelegate(() => state = State.Question));
    }

    void OnEnable()
    {
        state = State.Question;
    }

    void Repaint()
    {
        var dtf = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat;
        deviceSaveDate.text = Settings.Instance.GetTimeStamp().ToLocalTime().ToString(dtf);
        // Both dates are converted to local time and formatted with the current culture's date
        // format.
        iCloudSaveDate.text = lastTimeStamp.ToLocalTime().ToString(dtf);

        foreach (var s in new [] {saveConflictQuestion, saveFromCloud, saveFromDevice})
        {
            s.group.SetActive(s.state == state);
        }
    }

    void Continue()
    {
        // Continue does nothing in the Question state. The result is decided by which confirmation
        // state is active.
        if (this._state != State.Question)
        {
            if(ScreenController.instance != null )
                ScreenController.instance.PopScreen(1);
            this.resultHandle(_state == State.ConfirmationRestore);
            // The handler is cleared after one call, so a given handler runs once per Show.
            this.resultHandle = null;
        }
    }

    void Back()
    {
        state = State.Question;
        Repaint();
    }

    public static void Show(DateTime lastTimeStamp, Action<bool> resultHandle)
    {
        var screen = ScreenController.instance.PushScreen<SaveDataConflictScreen>(true, true);
        // Set after the push. Its setter repaints so the second date reflects the value passed to
        // Show.
        screen.lastTimeStamp = lastTimeStamp;
        screen.resultHandle = resultHandle;
    }

    
    [Serializable]
    public class StateGroup
    {
        public State state;
        public GameObject group;
        public UIButton yes;
        public UIButton no;
    }

    public enum State
    {
        Question, ConfirmationRestore, ConfirmationOverwrite
    }
}
