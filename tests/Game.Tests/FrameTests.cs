/*
 * Tests two frame-timing helpers: ActivateOnEndOfFrame switches its target on after the first
 * frame and then disables itself, and DelayedEnable defers an enable until ProcessStart runs its
 * action.
 */
using UnityEngine;
using Xunit;

public class FrameTests
{
    [Fact]
    public void ActivateOnEndOfFrameActivatesAtTheEndOfItsFirstFrame()
    {
        var target = new GameObject("target");
        target.SetActive(false);
        var activator = new GameObject("activator").AddComponent<ActivateOnEndOfFrame>();
        activator.toActivate = target;

        Assert.False(target.activeSelf);
        Frames.Step();
        Assert.True(target.activeSelf);
        Assert.False(activator.enabled);

        Object.DestroyImmediate(activator.gameObject);
        Object.DestroyImmediate(target);
    }

    [Fact]
    public void DelayedEnableActsOnceAtStartOnlyAfterAnEnable()
    {
        int acts = 0;
        var delayed = new DelayedEnable();
        // Before start, enabling is put off and reports false, even when asked twice.
        Assert.False(delayed.ProcessEnable());
        Assert.False(delayed.ProcessEnable());
        // At start, the put-off enable runs its action once. Later enables go through directly and
        // report true.
        delayed.ProcessStart(() => acts++);
        Assert.Equal(1, acts);
        Assert.True(delayed.ProcessEnable());

        var notEnabled = new DelayedEnable();
        // Without an earlier enable, start runs nothing, so the count stays at 1.
        notEnabled.ProcessStart(() => acts++);
        Assert.Equal(1, acts);
    }
}
