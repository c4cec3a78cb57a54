/*
 * Holds back an enable action until start. ProcessEnable returns true only after ProcessStart has
 * run; before that it marks the enable as pending, and ProcessStart then runs the action once.
 */
using System;

public class DelayedEnable
{
    enum State
    {
        NotStarted,
        DelayedEnable,
        Started
    }

    State state = State.NotStarted;

    public bool ProcessEnable()
    {
        if (state == State.Started)
            return true;

        state = State.DelayedEnable;
        return false;
    }

    public void ProcessStart(Action act)
    {
        bool doAct = state == State.DelayedEnable;
        state = State.Started;
        if (doAct)
            act();
    }   
}
