/*
 * Tests the game's NGUI widgets. Most tests build a small object tree by hand, change a value or
 * send OnClick as input would, and step frames where a widget reacts in Update or Start. The
 * ToggleSelector tests cover click selection, the restoring of a saved selection in a new selector
 * under the same menu, stepping over inactive toggles and the loop end events. The rest check that
 * centring, progress labels, button activation, widget hiding, level tiling and tacho marks show
 * the values set on them.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class NguiTests
{
    static UIToggle[] AddToggles(GameObject parent, int count)
    {
        var toggles = new UIToggle[count];
        for (int i = 0; i < count; i++)
        {
            var go = new GameObject("T" + i);
            go.transform.parent = parent.transform;
            // Each toggle gets a collider, so the test can see the selector enable and disable
            // input on it.
            go.AddComponent<BoxCollider>();
            toggles[i] = go.AddComponent<UIToggle>();
        }
        return toggles;
    }

    [Fact]
    public void ToggleSelectorFollowsThePressedToggleAndRestoresItInANewSelector()
    {
        var menu = new GameObject("NguiTestsMenu");
        var root = new GameObject("Selector");
        root.transform.parent = menu.transform;
        UIToggle[] toggles = AddToggles(root, 3);
        var selector = root.AddComponent<ToggleSelector>();
        selector.oneAlwaysSelected = true;
        int heard = 0;
        selector.AddListener(() => heard++);
        // Two frames, so Awake and Start have run on the toggles and the selector before any
        // click.
        Frames.Run(2);

        // The click arrives through SendMessage as NGUI input would deliver it. One frame later,
        // the selector has taken toggle 2, turned off toggle 0 and called its listener once.
        toggles[2].gameObject.SendMessage("OnClick");
        Frames.Step();
        Assert.Equal(2, selector.selected);
        Assert.Same(toggles[2], selector.current);
        Assert.False(toggles[0].value);
        Assert.Equal(1, heard);
        // The selected toggle's collider is disabled, so it cannot be pressed again while
        // selected, and the others stay pressable.
        Assert.False(toggles[2].GetComponent<BoxCollider>().enabled);
        Assert.True(toggles[0].GetComponent<BoxCollider>().enabled);

        toggles[0].gameObject.SendMessage("OnClick");
        Frames.Step();
        Assert.Equal(0, selector.selected);
        Assert.False(toggles[2].value);
        // Toggle 1 is the last choice, and the selectors built below restore it.
        toggles[1].gameObject.SendMessage("OnClick");
        Frames.Step();
        UnityEngine.Object.DestroyImmediate(root);

        var again = new GameObject("Selector");
        again.transform.parent = menu.transform;
        // Kept inactive until the toggles list is assigned, so the selector starts with that list.
        again.SetActive(false);
        UIToggle[] fresh = AddToggles(again, 3);
        var restored = again.AddComponent<ToggleSelector>();
        restored.toggles = new List<UIToggle>(fresh);
        again.SetActive(true);
        Assert.Equal(1, restored.selected);
        Assert.True(fresh[1].value);
        Assert.False(fresh[0].value);
        UnityEngine.Object.DestroyImmediate(again);

        // A selector given no toggles collects its children and still restores the saved selection.
        var collecting = new GameObject("Selector");
        collecting.transform.parent = menu.transform;
        UIToggle[] children = AddToggles(collecting, 3);
        var collected = collecting.AddComponent<ToggleSelector>();
        Frames.Run(2);
        Assert.Equal(1, collected.selected);
        Assert.True(children[1].value);
        Assert.False(children[0].value);

        UnityEngine.Object.DestroyImmediate(menu);
    }

    [Fact]
    public void ToggleSelectorStepsOverInactiveTogglesAndWrapsOnlyWhenLooping()
    {
        var menu = new GameObject("NguiTestsSteps");
        var root = new GameObject("Selector");
        root.transform.parent = menu.transform;
        // The root starts inactive so the list is set before the selector starts. Toggle 1 is
        // inactive and is stepped over.
        root.SetActive(false);
        UIToggle[] toggles = AddToggles(root, 3);
        toggles[1].gameObject.SetActive(false);
        var selector = root.AddComponent<ToggleSelector>();
        selector.toggles = new List<UIToggle>(toggles);
        root.SetActive(true);
        var ends = new List<ToggleSelector.Direction>();
        selector.OnEndOfToggleLoop += d => ends.Add(d);

        Assert.Equal(0, selector.selected);
        // From 0, next skips inactive toggle 1 and lands on 2, then wraps to 0 because looping is
        // on. No end event is raised while looping.
        selector.SelectNext();
        Assert.Equal(2, selector.selected);
        selector.SelectNext();
        Assert.Equal(0, selector.selected);
        Assert.Empty(ends);

        // With looping off, previous at 0 stays put and raises Left. Next from the last active
        // toggle, 2, stays put and raises Right.
        selector.isLoop = false;
        selector.SelectPrev();
        Assert.Equal(0, selector.selected);
        selector.SelectLastActive();
        selector.SelectNext();
        Assert.Equal(2, selector.selected);
        Assert.Equal(new[] { ToggleSelector.Direction.Left, ToggleSelector.Direction.Right }, ends);

        // With input off, a selection request is ignored.
        selector.enableInput = false;
        selector.SelectPrev();
        Assert.Equal(2, selector.selected);

        UnityEngine.Object.DestroyImmediate(menu);
    }

    [Fact]
    public void UICenterOnToggleCentresOnlyWhenTheToggleSwitchesOn()
    {
        var list = new GameObject("List");
        var center = list.AddComponent<UICenterOnChild>();
        var item = new GameObject("Item");
        item.transform.parent = list.transform;
        var other = new GameObject("Other");
        other.transform.parent = list.transform;
        item.AddComponent<UICenterOnToggle>();
        // The toggle is not added by the test; it is on the object after UICenterOnToggle is
        // added.
        var toggle = item.GetComponent<UIToggle>();

        toggle.value = true;
        Assert.Same(item, center.centeredObject);

        // Switching the toggle off does not move the centre back, so the centre stays on Other.
        center.CenterOn(other.transform);
        toggle.value = false;
        Assert.Same(other, center.centeredObject);

        UnityEngine.Object.DestroyImmediate(list);
    }

    [Fact]
    public void ProgressBarValueAndAnimatedFillShowTheirValue()
    {
        var go = new GameObject("Bar");
        var shown = go.AddComponent<ProgressBarValue>();
        shown.bar = go.AddComponent<UIProgressBar>();
        shown.label = go.AddComponent<UILabel>();
        shown.koef = 100;
        shown.format = "0";
        shown.bar.value = 0.5f;
        var fill = new GameObject("Fill").AddComponent<AnimatedFill>();
        fill.fillAmount = 0.3f;

        Frames.Step();
        // The bar value 0.5 times koef 100 gives 50, shown with the "0" format.
        Assert.Equal("50", shown.label.text);
        // AnimatedFill has a UISprite that shows its fillAmount after a frame.
        Assert.Equal(0.3f, fill.GetComponent<UISprite>().fillAmount);

        shown.bar.value = 0.25f;
        Frames.Step();
        Assert.Equal("25", shown.label.text);

        UnityEngine.Object.DestroyImmediate(go);
        UnityEngine.Object.DestroyImmediate(fill.gameObject);
    }

    [Fact]
    public void UIButtonActivateShowsOrHidesItsTargetOnAPress()
    {
        var target = new GameObject("Target");
        target.SetActive(false);
        var show = new GameObject("Show");
        int clicks = 0;
        show.AddComponent<UIButton>().onClick.Add(new EventDelegate(() => clicks++));
        show.AddComponent<UIButtonActivate>().target = target;
        var hide = new GameObject("Hide").AddComponent<UIButtonActivate>();
        hide.target = target;
        hide.state = false;

        // The Show button's activate has state true and turns the target on, and its onClick
        // delegate runs as well. The Hide button's state is false, so it turns the target off.
        show.SendMessage("OnClick");
        Assert.True(target.activeSelf);
        Assert.Equal(1, clicks);
        hide.gameObject.SendMessage("OnClick");
        Assert.False(target.activeSelf);

        UnityEngine.Object.DestroyImmediate(target);
        UnityEngine.Object.DestroyImmediate(show);
        UnityEngine.Object.DestroyImmediate(hide.gameObject);
    }

    [Fact]
    public void WidgetVisibilityHidesTheWidgetUnderAZeroScaledParent()
    {
        var panel = new GameObject("Panel");
        var go = new GameObject("Icon");
        go.transform.parent = panel.transform;
        go.transform.localScale = new Vector3(2, 2, 1);
        var widget = go.AddComponent<UIWidget>();
        var visibility = go.AddComponent<WidgetVisibility>();
        // Adding WidgetVisibility puts a new object between the icon and the panel, and the icon
        // keeps its own scale of (2, 2, 1).
        Transform hidder = go.transform.parent;
        Assert.NotSame(panel.transform, hidder);
        Assert.Same(panel.transform, hidder.parent);
        Assert.Equal(new Vector3(2, 2, 1), go.transform.localScale);

        Frames.Step();
        Assert.Equal(1f, widget.alpha);
        Assert.Equal(Vector3.one, hidder.localScale);

        visibility.visible = false;
        // Once hidden, the widget's alpha drops to 0 and the inserted parent is scaled to zero.
        Frames.Step();
        Assert.Equal(0f, widget.alpha);
        Assert.Equal(Vector3.zero, hidder.localScale);

        UnityEngine.Object.DestroyImmediate(panel);
    }

    [Fact]
    public void LevelsCounterTilesTheTextureOncePerCompleteLevel()
    {
        var go = new GameObject("Levels");
        go.SetActive(false);
        var counter = go.AddComponent<LevelsCounter>();
        counter.texture = go.AddComponent<UITexture>();
        counter.texture.mainTexture = new Texture2D(32, 32);
        counter.texture.material = new Material(Shader.Find("Unlit/Transparent"));
        // Activated only after the texture and material are set, so the counter starts with them.
        go.SetActive(true);

        counter.maxLevels = 10;
        counter.completeLevels = 3;
        // Three complete levels tile the 32-pixel texture three times: 3 × 32 = 96 wide, with a
        // material scale of (3, 1). maxLevels does not enter into either value here.
        Assert.Equal(96, counter.texture.width);
        Assert.Equal(new Vector2(3, 1), counter.texture.material.mainTextureScale);

        UnityEngine.Object.DestroyImmediate(go);
    }

    [Fact]
    public void TachoMarkingShowsTheMarkOfTheMaxRpmAndTintsTheRedZoneNumbers()
    {
        var go = new GameObject("Tacho");
        go.SetActive(false);
        var tacho = go.AddComponent<TachoMarking>();
        tacho.redZone = go.AddComponent<UISprite>();
        tacho.numbersColor = Color.white;
        tacho.overRevNumbersColor = Color.red;
        tacho.marks = new List<TachoMarking.TachoMark>();
        for (int i = 0; i < 3; i++)
        {
            var mark = new TachoMarking.TachoMark { obj = new GameObject("Mark" + i), numbers = new List<UILabel>() };
            mark.obj.transform.parent = go.transform;
            mark.redZone = mark.obj.AddComponent<UISprite>();
            for (int n = 0; n < 3; n++)
            {
                var number = new GameObject("N" + n);
                number.transform.parent = mark.obj.transform;
                mark.numbers.Add(number.AddComponent<UILabel>());
            }
            tacho.marks.Add(mark);
        }
        // All marks start shown.
        go.SetActive(true);
        Assert.True(tacho.marks[0].obj.activeSelf);

        // At a maxRpm of 1600, only the third mark is shown. The fill is 1 − 0.4 = 0.6 on both the
        // main and the mark red zones, and the mark's last two of three numbers take the over-rev
        // colour.
        tacho.redZoneFill = 0.4f;
        tacho.maxRpm = 1600;
        Assert.False(tacho.marks[0].obj.activeSelf);
        Assert.False(tacho.marks[1].obj.activeSelf);
        Assert.True(tacho.marks[2].obj.activeSelf);
        Assert.Equal(0.6f, tacho.redZone.fillAmount, 4);
        Assert.Equal(0.6f, tacho.marks[2].redZone.fillAmount, 4);
        Assert.Equal(new[] { Color.white, Color.red, Color.red }, tacho.marks[2].numbers.ConvertAll(l => l.color));

        // Lowering maxRpm to 1400 shows the second mark instead and hides the third.
        tacho.maxRpm = 1400;
        Assert.True(tacho.marks[1].obj.activeSelf);
        Assert.False(tacho.marks[2].obj.activeSelf);

        UnityEngine.Object.DestroyImmediate(go);
    }
}
