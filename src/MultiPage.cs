/*
 * Lays out a row of UIWidget pages side by side and scrolls them sideways. They move by drag, by a
 * scripted swipe, or by calls that jump or animate to an index. Drag and animation shift every
 * page by the same delta, so the spacing set in Awake or SetPage is kept. The current page is the
 * one whose x is within half its width of the origin. Releasing a press picks a target (goTo) and
 * builds a two-key curve that Update follows until StopAnim clears goTo and raises OnMapChaged if
 * the index changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MultiPage : MonoBehaviour
{
	public bool hideInvisiblePages;

	public List<UIWidget> pages = new List<UIWidget>();

	public List<UIWidget> indicators = new List<UIWidget>();

	protected int goTo = -1;

	/// <summary>
	/// Duration in seconds of the running snap animation; the swipe coroutine also waits this long.
	/// </summary>
	private float animTime = 0.5f;

	/// <summary>
	/// Last accepted drag delta; its sign picks the snap target on release.
	/// </summary>
	private Vector2 lastDrag;

	private AnimationCurve animCurve;

	private float animElapsed;

	private bool _isSwipeMap;

	private BoxCollider _collider;

	/// <summary>
	/// Lets OnDrag_impl apply at most one delta per frame; Update resets it.
	/// </summary>
	private bool isDragged;

	/// <summary>
	/// Page index when the last move began; StopAnim compares against it to decide whether the page
	/// really changed.
	/// </summary>
	private int _prevIndex = -1;

	public float screenWidth
	{
		get
		{
			return GetComponent<UIWidget>().width;
		}
	}

	public float maxOffset
	{
		get
		{
			// Overscroll allowed past the first or last page, e.g. a 1000-wide widget gives 100.
			return screenWidth * 0.1f;
		}
	}

	public UIWidget currentPage
	{
		get
		{
			using (List<UIWidget>.Enumerator enumerator = pages.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					UIWidget current = enumerator.Current;
					// With width 1000, a page at x = -480 counts as current and one at -520 does
					// not; the first match in list order wins, null if none.
					if (Mathf.Abs(current.cachedTransform.localPosition.x) <= current.width / 2f)
					{
						return current;
					}
				}
			}
			return null;
		}
	}

	public int currentIdx
	{
		get
		{
			// Yields -1 when no page is near the origin.
			return pages.IndexOf(currentPage);
		}
		set
		{
			SetPage(value);
		}
	}

	public List<UIWidget> visiblePages
	{
		get
		{
			List<UIWidget> list = new List<UIWidget>();
			using (List<UIWidget>.Enumerator enumerator = pages.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					UIWidget current = enumerator.Current;
					// With page width 1000 and maxOffset 100, a page at x = 850 is visible (950 <
					// 1000) but one at 950 is not.
					if (Mathf.Abs(current.cachedTransform.localPosition.x) + maxOffset < (float)current.width)
					{
						list.Add(current);
					}
				}
			}
			return list;
		}
	}

	public virtual List<UIWidget> availablePages
	{
		get
		{
			return visiblePages;
		}
	}

	public bool isAnimated
	{
		get
		{
			return goTo != -1;
		}
	}

	public bool isEnabled
	{
		get
		{
			if (!_collider)
			{
				return true;
			}
			// Without a BoxCollider input is always accepted; otherwise ScreenInput decides for
			// that collider.
			return ScreenController.ScreenInput.GetColliderInput(_collider);
		}
	}

	public event Action<int> OnMapStartChange;

	public event Action OnMapChaged;

	protected virtual void Awake()
	{
		// NGUI sends events that hit no collider to this object, so drags anywhere reach OnDrag
		// and OnPress.
		UICamera.fallThrough = base.gameObject;
		for (int i = 0; i < pages.Count; i++)
		{
			// Page i starts at i * width, so page 0 is at the origin.
			float x = (float)i * pages[i].width;
			pages[i].cachedTransform.localPosition = new Vector3(x, 0f, 0f);
		}
		_collider = GetComponent<BoxCollider>();
	}

	protected virtual void OnEnable()
	{
		UICamera.fallThrough = base.gameObject;
		_prevIndex = currentIdx;
	}

	protected virtual void OnDisable()
	{
		_isSwipeMap = false;
	}

	public void OnDrag(Vector2 delta)
	{
		// Touch drags are ignored in the TV version; the swipe methods still move pages through
		// OnDrag_impl.
		if (!Settings.TvVersion)
		{
			// All pages are reactivated while moving so neighbours show during the drag.
			DisableUnvisiblePages(-1);
			OnDrag_impl(delta);
		}
	}

	private void OnDrag_impl(Vector2 delta)
	{
		if (isDragged)
		{
			return;
		}
		isDragged = true;
		if (isEnabled)
		{
			float num = delta.x;
			float x = currentPage.transform.localPosition.x;
			// At the first page the rightward move is capped so it stops at maxOffset: x = 60,
			// delta 70, maxOffset 100 gives 40.
			if (num > 0f && currentIdx == 0 && x >= 0f)
			{
				num = Mathf.Min(num, maxOffset - x);
			}
			else if (num < 0f && currentIdx == pages.Count - 1 && x <= 0f)
			{
				// Mirror of the first-page cap for dragging left past the last page.
				num = Mathf.Max(num, 0f - maxOffset - x);
			}
			using (List<UIWidget>.Enumerator enumerator = pages.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					UIWidget current = enumerator.Current;
					Vector3 localPosition = current.cachedTransform.localPosition;
					localPosition.x += num;
					current.cachedTransform.localPosition = localPosition;
				}
			}
			lastDrag = delta;
		}
	}

	public void OnPress(bool isDown)
	{
		if (isEnabled)
		{
			if (isDown)
			{
				StopAnim();
			}
			else
			{
				StartAnimMap();
			}
		}
	}

	private void StartAnimMap()
	{
		_prevIndex = currentIdx;
		if (availablePages.Count > 1)
		{
			// A rightward last drag snaps to the leftmost visible page (index 0), otherwise to the
			// second one.
			int index = ((!(lastDrag.x > 0f)) ? 1 : 0);
			goTo = pages.IndexOf(availablePages[index]);
		}
		else
		{
			if (availablePages.Count == 0)
			{
				// With no visible page nothing moves; StopAnim just ends the animation state.
				StopAnim();
				return;
			}
			goTo = pages.IndexOf(availablePages[0]);
		}
		animTime = 0.5f;
		StartAnim(pages[goTo].cachedTransform.localPosition.x, 0f, animTime);
	}

	public void GotoPage(int idx, float time = 1f)
	{
		if (currentIdx == idx)
		{
			DisableUnvisiblePages(idx);
			return;
		}
		_prevIndex = currentIdx;
		goTo = idx;
		animTime = time;
		StartAnim(pages[idx].cachedTransform.localPosition.x, 0f, animTime);
	}

	public void SetPage(int idx)
	{
		for (int i = 0; i < pages.Count; i++)
		{
			// Absolute relayout: page idx lands at 0 and the others at multiples of their width,
			// without animation or events.
			float x = (float)(i - idx) * pages[i].width;
			pages[i].cachedTransform.localPosition = new Vector3(x, 0f, 0f);
		}
		DisableUnvisiblePages(idx);
	}

	protected virtual void StartAnim(float xFrom, float xTo, float time)
	{
		DisableUnvisiblePages(-1);
		animCurve = new AnimationCurve();
		animCurve.AddKey(0f, xFrom);
		// A zero duration becomes one frame's deltaTime so the two keys differ; past the last key
		// Evaluate returns xTo.
		animCurve.AddKey((!(time != 0f)) ? Time.deltaTime : time, xTo);
		animElapsed = 0f;
		if (this.OnMapStartChange != null)
		{
			this.OnMapStartChange(goTo);
		}
	}

	private void StopAnim()
	{
		goTo = -1;
		if (_prevIndex != currentIdx)
		{
			DisableUnvisiblePages(currentIdx);
			if (this.OnMapChaged != null)
			{
				this.OnMapChaged();
			}
		}
	}

	private void DisableUnvisiblePages(int currentPage)
	{
		if (!hideInvisiblePages)
		{
			return;
		}
		for (int i = 0; i < pages.Count; i++)
		{
			pages[i].cachedGameObject.SetActive(currentPage == -1 || i == currentPage);
		}
	}

	protected virtual void Update()
	{
		isDragged = false;
		if (goTo >= 0)
		{
			animElapsed += Time.unscaledDeltaTime;
			Vector3 localPosition = pages[goTo].cachedTransform.localPosition;
			// The curve gives the absolute x wanted for the target page; the difference is added
			// to every page.
			float num = animCurve.Evaluate(animElapsed) - localPosition.x;
			using (List<UIWidget>.Enumerator enumerator = pages.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					UIWidget current = enumerator.Current;
					current.cachedTransform.localPosition += new Vector3(num, 0f, 0f);
				}
			}
			if (animElapsed >= animTime)
			{
				StopAnim();
			}
		}
		for (int i = 0; i < indicators.Count; i++)
		{
			// Indicator i is shown only for the current page; none when currentIdx is -1.
			indicators[i].cachedGameObject.SetActive(i == currentIdx);
		}
	}

	public virtual void SwipeLeft()
	{
		int num = currentIdx - 1;
		// At the first page the swipe is split into three smaller steps, which OnDrag_impl clamps
		// into an overscroll.
		int frames = ((num >= 0) ? 1 : 3);
		SwipeMap(frames, true);
	}

	public virtual void SwipeRight()
	{
		int num = currentIdx + 1;
		int frames = ((num >= pages.Count) ? 3 : 1);
		SwipeMap(frames, false);
	}

	public void SwipeMap(int frames, bool isLeft)
	{
		StartCoroutine(SwipeMap_couroutine(frames, isLeft));
	}

	private IEnumerator SwipeMap_couroutine(int frames, bool isLeft)
	{
		// One swipe at a time; OnDisable clears this flag.
		if (_isSwipeMap)
		{
			yield break;
		}
		_isSwipeMap = true;
		// 300 units spread over the frames: 1 frame moves 300, 3 frames move 100 each; a left
		// swipe is positive, moving pages right.
		int num = 300 / frames;
		if (!isLeft)
		{
			num *= -1;
		}
		for (int i = 0; i < frames; i++)
		{
			OnDrag_impl(new Vector2((float)num, 0f));
			// Yielding lets Update reset isDragged so the next step is not dropped.
			yield return null;
		}
		// Acts as a release, so StartAnimMap snaps using the sign of the last step.
		OnPress(false);
		yield return new WaitForSeconds(animTime);
		_isSwipeMap = false;
	}
}
