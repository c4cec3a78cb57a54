/*
 * Runs named sequences of Animator commands, filtered by a numeric layer mask. Play gathers every
 * timeline of every Animation with the given name and starts one coroutine per timeline. Each
 * coroutine steps through its elements, skips those failing the layer check, applies the command
 * and waits duration seconds. An optional onComplete is stored under a per-call uid with the
 * timeline count and fires when the last coroutine ends. The copy constructors rebuild the nested
 * lists element by element.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Programator : MonoBehaviour
{
	public enum Layer
	{
		All,
		Layer1,
		Layer2,
		Layer3,
		Layer4,
		Layer5,
		Layer6,
		Layer7,
		Layer8,
		Layer9,
		Layer10,
		Last = 32, // последний (самый "глобальный") слой
	}

	public enum LayerCheck
	{
		LessOrEq,
		Equal
	}

	public enum AnimType
	{
		Delay, On, Off,
		SetTrigger, SetBool, SetInt, SetFloat, Marker
	}

    [System.Serializable]
	public class AnimElem
	{
		public AnimType type = AnimType.SetTrigger;
		public Layer layer = Layer.All;
		public LayerCheck lcheck = LayerCheck.LessOrEq;
		public Animator animator = null;
		public string paramName = "";
		public float fvalue = 0, duration = 0;
		public int ivalue = 0;
		public bool bvalue = false;

        public AnimElem() { }

        /// <summary>
        /// Copies every field; the Animator reference is shared rather than duplicated.
        /// </summary>
        public AnimElem(AnimElem src)
        {
            type = src.type;
            layer = src.layer;
            lcheck = src.lcheck;
            animator = src.animator;
            paramName = src.paramName;
            fvalue = src.fvalue;
            ivalue = src.ivalue;
            bvalue = src.bvalue;
            duration = src.duration;
        }
	}

	[System.Serializable]
	public class TimeLine
	{
		public List<AnimElem> timeline = new List<AnimElem>();

		public TimeLine() { }

        public TimeLine(TimeLine src)
        {
            foreach (var elem in src.timeline)
                timeline.Add(new AnimElem(elem));
        }
	}

	[System.Serializable]
	public class Animation
	{
		public List<TimeLine> timeLines = new List<TimeLine>();
		public string name = string.Empty;

		public Animation() { }

        public Animation(Animation src)
        {
            foreach (var tl in src.timeLines)
                timeLines.Add(new TimeLine(tl));
            name = src.name;
        }
	}

	private int animUid = 0;

	public List<Animation> animations = new List<Animation>();

    private Dictionary<int, Tuple<int, System.Action>> onCompleteDict = new Dictionary<int, Tuple<int, System.Action>>();

	/// <summary>
	/// With the default mask of 32, every LessOrEq element runs, since each layer value is at most
	/// 32, while Equal elements run only on layer Last.
	/// </summary>
	public void Play(string animation, int mask = (int)Programator.Layer.Last, string marker = "", System.Action onComplete = null)
	{
		int count = 0;
		List<TimeLine> toStart = new List<TimeLine>();
		// сначало нам нужно найти необходимую анимацию
		foreach (Animation anim in animations)
		{
			if (anim.name == animation)
			{
				foreach (TimeLine tline in anim.timeLines)
				{
					toStart.Add(tline);
					count += 1;
				}
			}
		}

		if (onComplete != null)
		{
			// With no matching timelines, the callback runs immediately and nothing is stored.
			if (count > 0)
				onCompleteDict[animUid] = Tuple.Create(count, onComplete);
			else
				onComplete();
		}

		foreach (TimeLine tline in toStart)
			StartCoroutine(ProgramatorAction(tline, mask, marker, animUid));

		// The uid advances on every call, even without a callback, so concurrent plays keep
		// separate counters.
		animUid += 1;
	}

	IEnumerator ProgramatorAction(TimeLine anim, int mask, string marker, int uid)
	{
		int idx = 0;
        // A marker resumes just after the first Marker element with that paramName; an unknown
        // marker runs from the start.
        if (marker.Length > 0)
        {
            int i = anim.timeline.FindIndex(elem => elem.type == AnimType.Marker && elem.paramName == marker);
            if (i >= 0)
                idx = i + 1;
        }
		for (; idx < anim.timeline.Count; ++idx)
		{
			AnimElem elem = anim.timeline[idx];
			
			switch (elem.lcheck)
			{
				case LayerCheck.LessOrEq:
					// With mask 3, LessOrEq runs All and Layer1 to Layer3, while Equal runs only
					// Layer3.
					if ( (int)elem.layer > mask) continue;
					break;
				case LayerCheck.Equal:
					if ((int)elem.layer != mask) continue;
					break;
			}
			
			// Delay, Marker and animator-less elements issue no command but still honour their
			// duration below.
			if (elem.animator)
			{
				switch (elem.type)
				{
				case AnimType.Off:
					elem.animator.enabled = false;
					break;
				case AnimType.On:
					elem.animator.enabled = true;
					break;
				case AnimType.SetTrigger:
					elem.animator.SetTrigger(elem.paramName);
					break;
				case AnimType.SetBool:
					elem.animator.SetBool(elem.paramName, elem.bvalue);
					break;
				case AnimType.SetInt:
					elem.animator.SetInteger(elem.paramName, elem.ivalue);
					break;
				case AnimType.SetFloat:
					elem.animator.SetFloat(elem.paramName, elem.fvalue);
					break;
				}
			}
			
			if (elem.duration > Mathf.Epsilon)
				yield return new WaitForSeconds(elem.duration);
		}

		Tuple<int, System.Action> act;
		if (onCompleteDict.TryGetValue(uid, out act))
        {
            // Each finished timeline decrements the remaining count; the last one invokes the
            // callback and removes the entry.
            act._1 -= 1;
			if (act._1 <= 0)
			{
				act._2();
				onCompleteDict.Remove(uid);
			}
        }
	}
}
