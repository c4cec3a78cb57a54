/*
 * Extension helpers for Unity hierarchies, collections, animations, vectors, UI buttons and
 * byte/string conversion, sharing no state beyond the fixed codeArray alphabet. The hierarchy
 * searches recurse depth-first through transforms: the GetAllChildren family gathers matches from
 * every level, while the GetFirst methods return the first match in pre-order. DeepDestroy builds
 * on GetAllChildren. CodeToHex and EncodeFromHex are inverses that write each nibble as one of
 * codeArray's sixteen letters instead of a hex digit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;

public static class ObjectExtensions
{
	/// <summary>
	/// Index equals nibble value, so 0 is 'a' and 15 is 'p'; EncodeFromHex relies on this by
	/// subtracting 97, the code of 'a'.
	/// </summary>
	static readonly char[] codeArray = "abcdefghijklmnop".ToCharArray();

	public static string Reverse(this string s)
	{
		var charArray = s.ToCharArray();
		Array.Reverse(charArray);
		return new string(charArray);
	}

	public static void Rename(this GameObject obj, string newName)
	{
		obj.name = newName;
	}

	/// <summary>
	/// Array.Resize allocates a new array when the length changes, so callers must keep the
	/// returned array; the reference they passed in still points at the old one.
	/// </summary>
	public static T[] Resize<T>(this T[] arr, int length)
	{
		Array.Resize(ref arr, length);
		return arr;
	}

	public static T[] Populate<T>(this T[] arr, T val)
	{
		for (int i = 0; i < arr.Length; i++)
			arr[i] = val;
		return arr;
	}

	/// <summary>
	/// Out-of-range indices leave the list untouched instead of throwing; the same list is returned
	/// for chaining.
	/// </summary>
	public static List<T> Swap<T>(this List<T> lst, int first, int second)
	{
		if (first >= 0 && first < lst.Count && second >= 0 && second < lst.Count)
		{
			var tmp = lst[first];
			lst[first] = lst[second];
			lst[second] = tmp;
		}

		return lst;
	}

	public static T Random<T>(this List<T> lst)
	{
		// The int overload of Range excludes its upper bound, so indices run 0 to Count-1; an
		// empty list yields default(T).
		return lst.Count == 0 ? default(T) : lst[UnityEngine.Random.Range(0, lst.Count)];
	}

	public static List<T> Shuffle<T>(this List<T> lst)
	{
		return MicroLinq.Shuffle(lst);
	}

	/// <summary>
	/// Pre-order: each child is listed before its descendants. The recursive call passes true so
	/// every descendant is added, while the starting object is included only when includeThis is
	/// set.
	/// </summary>
	public static List<GameObject> GetAllChildren(this GameObject obj, bool includeThis = false)
	{
		var lst = new List<GameObject>();

		if (includeThis)
			lst.Add(obj);

		foreach (Transform t in obj.transform)
		{
			List<GameObject> t_all_child = t.gameObject.GetAllChildren(true);
			lst.AddRange(t_all_child);
		}

		return lst;
	}

	public static void RemoveComponent<T>(this Component b) where T : Component
	{
		if (b != null)
		{
			T c = b.gameObject.GetComponent<T>();
			if (c != null)
				UnityEngine.Object.Destroy(c);
		}
	}

	public static T GetOrCreate<T>(this Component c) where T : Component
	{
		if (c != null)
		{
			T t = c.gameObject.GetComponent<T>();
			if (t == null)
				t = c.gameObject.AddComponent<T>();
			return t;
		}

		return null;
	}

	public static T GetOrCreate<T>(this GameObject c) where T : Component
	{
		if (c != null)
		{
			T t = c.GetComponent<T>();
			if (t == null)
				t = c.AddComponent<T>();
			return t;
		}

		return null;
	}

	public static GameObject CreateChild(this GameObject parent, string name)
	{
		var child = new GameObject(name);
		child.transform.parent = parent.transform;
		child.transform.localScale = Vector3.one;
		child.transform.localRotation = Quaternion.identity;
		child.transform.localPosition = Vector3.zero;
		return child;
	}

	public static T GetInterface<T>(this GameObject obj) where T : class
	{
		MonoBehaviour[] mbs = obj.GetComponents<MonoBehaviour>();
		foreach (MonoBehaviour mb in mbs)
		{
			if (mb as T != null)
			{
				return mb as T;
			}
		}
		return null;
	}

	/// <summary>
	/// Only descendants are tested; the starting object is never added, even if its name matches.
	/// </summary>
	public static List<GameObject> GetAllChildrenByName(this GameObject obj, string name)
	{
		var lst = new List<GameObject>();

		foreach (Transform t in obj.transform)
		{
			if (t.name == name)
				lst.Add(t.gameObject);

			List<GameObject> t_all_child = t.gameObject.GetAllChildrenByName(name);
			lst.AddRange(t_all_child);
		}

		return lst;
	}
	public static List<T> GetAllChildrenByType<T>(this GameObject obj) where T : Component
	{
		var lst = new List<T>();

		foreach (Transform t in obj.transform)
		{
			var targ = t.GetComponent<T>();
			if (targ != null)
				lst.Add(targ);

			List<T> t_all_child = t.gameObject.GetAllChildrenByType<T>();
			lst.AddRange(t_all_child);
		}

		return lst;
	}

	public static List<GameObject> GetAllChildrenByNamePart(this GameObject obj, string name, bool ignoreCase = false)
	{
		var lst = new List<GameObject>();

		foreach (Transform t in obj.transform)
		{
			if (t.name.IndexOf(name, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) >= 0)
				lst.Add(t.gameObject);

			List<GameObject> t_all_child = t.gameObject.GetAllChildrenByNamePart(name, ignoreCase);
			lst.AddRange(t_all_child);
		}

		return lst;
	}

	/// <summary>
	/// A child whose name contains the fragment is skipped together with its whole subtree, because
	/// recursion happens only inside the non-matching branch. Example: excluding "LOD" drops "LOD0"
	/// and all of its children, whatever their names.
	/// </summary>
	public static List<GameObject> GetAllChildrenExceptChildWithNamePart(this GameObject obj, string name, bool ignoreCase = false)
	{
		var lst = new List<GameObject>();

		foreach (Transform t in obj.transform)
		{
			if (t.name.IndexOf(name, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) == -1)
			{
				lst.Add(t.gameObject);
				List<GameObject> t_all_child = t.gameObject.GetAllChildrenExceptChildWithNamePart(name, ignoreCase);
				lst.AddRange(t_all_child);
			}
		}

		return lst;
	}

	public static GameObject GetFirstChildByName(this GameObject obj, string name, bool ignoreCase = false)
	{
		foreach (Transform t in obj.transform)
		{
			// Pre-order search, so a match nested inside an earlier sibling wins over a direct
			// child that comes later.
			if (t.gameObject.name == name)
				return t.gameObject;

			var temp_obj = t.gameObject.GetFirstChildByName(name);
			if (temp_obj != null)
				return temp_obj;
		}

		return null;
	}

	public static Transform GetFirstChildByName(this Transform obj, string name, bool ignoreCase = false)
	{
		foreach (Transform child in obj)
		{
			if (child.gameObject.name == name)
				return child;

			var tmpTransform = child.GetFirstChildByName(name);
			if (tmpTransform != null)
				return tmpTransform;
		}

		return null;
	}

	public static GameObject GetFirstChildByNamePart(this GameObject obj, string name)
	{
		foreach (Transform t in obj.transform)
		{
			if (t.name.Contains(name))
				return t.gameObject;

			GameObject temp_obj = t.gameObject.GetFirstChildByNamePart(name);
			if (temp_obj != null)
				return temp_obj;
		}

		return null;
	}
	/// <summary>
	/// Not an extension method. Copying the prefab's name keeps the "(Clone)" suffix Unity appends
	/// off the new object.
	/// </summary>
	public static GameObject Instantiate(GameObject prefab, Transform parent)
	{
		GameObject obj = (GameObject)UnityEngine.Object.Instantiate(prefab);
		obj.name = prefab.name;
		return obj.ResetTransform(parent);
	}

	public static GameObject ResetTransform(this GameObject go, Transform parent)
	{
		// Assigning transform.parent keeps the world pose, so the local values are overwritten
		// afterwards to put the object at the parent's origin with unit scale and no rotation.
		go.transform.parent = parent;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;

		return go;
	}

	public static void Traverse(this GameObject parent, Action<GameObject> action)
	{
		action(parent);
		foreach (Transform child in parent.transform)
		{
			Traverse(child.gameObject, action);
		}
	}

	/// <summary>
	/// A node's children are visited only when action returns true for it, so returning false
	/// prunes that whole subtree.
	/// </summary>
	public static void TraverseWithCondition(this GameObject parent, Func<GameObject, bool> action)
	{
		if (action(parent))
			foreach (Transform child in parent.transform)
			{
				TraverseWithCondition(child.gameObject, action);
			}
	}

	/// <summary>
	/// Subscribers are called one by one. A handler with no Target, such as a static method, always
	/// runs; one whose Target prints as "null", as destroyed Unity objects do, is skipped.
	/// </summary>
	public static void FireEvent(this Action ev)
	{
		if (ev != null)
			foreach (Delegate d in ev.GetInvocationList())
			{
				Action a = (Action)d;
				if (a.Target == null || a.Target.ToString() != "null")
				{
					a();
				}
			}
	}

	public static GameObject GetRoot(this GameObject obj)
	{
		if (obj.transform.parent != null)
		{
			return obj.transform.parent.gameObject.GetRoot();
		}
		else
		{
			return obj;
		}
	}

	public static Matrix4x4 GetLocalToParent(this Transform transform)
	{
		return Matrix4x4.TRS(transform.localPosition, transform.localRotation, transform.localScale);
	}

	/// <summary>
	/// Y component of the cross product b × a, restricted to the XZ plane; it is zero for parallel
	/// vectors. For example, a=(1,0,0) and b=(0,0,1) give 1, and swapping them gives -1.
	/// </summary>
	public static float PseudoScalarXZ(this Vector3 a, Vector3 b)
	{
		return a.x * b.z - a.z * b.x;
	}

	/// <summary>
	/// Normalizing first makes the result the sine of the angle between the vectors, which lies in
	/// [-1, 1].
	/// </summary>
	public static float PseudoScalarXZNorm(this Vector3 a, Vector3 b)
	{
		a = a.normalized;
		b = b.normalized;
		return a.x * b.z - a.z * b.x;
	}

	/// <summary>
	/// Squared distance without a square root, so compare it against squared thresholds.
	/// </summary>
	public static float Distance2(this Vector3 a, Vector3 b)
	{
		float dx = a.x - b.x;
		float dy = a.y - b.y;
		float dz = a.z - b.z;
		return dx * dx + dy * dy + dz * dz;
	}

	public static float Magnitude2(this Vector3 a)
	{
		return a.x * a.x + a.y * a.y + a.z * a.z;
	}

	public static float Distance2XZ(this Vector3 a, Vector3 b)
	{
		float dx = a.x - b.x;
		float dz = a.z - b.z;
		return dx * dx + dz * dz;
	}

	/// <summary>
	/// The search begins at the parent, so a component on obj itself is never returned; null if no
	/// ancestor has one.
	/// </summary>
	public static Comp GetComponentInParent<Comp>(this GameObject obj) where Comp : Component
	{
		Transform t = obj.transform;
		while (t.parent != null)
		{
			t = t.parent;
			Comp c = t.GetComponent<Comp>();
			if (c != null)
				return c;
		}
		return null;
	}

	/// <summary>
	/// Shallow copy through reflection: each instance field reported for the runtime type is
	/// assigned as is, so reference-type fields end up shared with the original. Properties are not
	/// copied.
	/// </summary>
	public static T CopyComponent<T>(this GameObject destination, T original) where T : Component
	{
		Type type = original.GetType();
		Component copy = destination.AddComponent(type);
		FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		foreach (FieldInfo field in fields)
		{
			field.SetValue(copy, field.GetValue(original));
		}
		return copy as T;
	}

	public static void EndCurrentAnimations(this Animation animation)
	{
		foreach (AnimationState ainm in animation)
		{
			if (animation.IsPlaying(ainm.name))
				ainm.time = ainm.length;
		}
	}

	/// <summary>
	/// index counts states in the Animation's enumeration order; an index past the end plays
	/// nothing.
	/// </summary>
	public static void PlayAnimation(this Animation animation, int index)
	{
		int i = 0;
		foreach (AnimationState ainm in animation)
		{
			if (i++ == index)
			{
				animation.Play(ainm.clip.name);
				break;
			}
		}
	}

	public static void PlayExt(this Animation animObj, bool reverse)
	{
		PlayExt(animObj, animObj.clip, reverse);
	}

	public static void PlayExt(this Animation animObj, AnimationClip anim, bool reverse)
	{
		if (anim == null)
			return;

		PlayExt(animObj, anim.name, reverse);
	}

	/// <summary>
	/// An animName the Animation doesn't know gives a null state, and the SetupAnimDirection call
	/// then throws.
	/// </summary>
	public static void PlayExt(this Animation animObj, string animName, bool reverse, PlayMode mode = PlayMode.StopAll)
	{
		if (animObj == null || animName == string.Empty)
			return;

		animObj[animName].SetupAnimDirection(reverse);
		animObj.Play(animName, mode);
	}

	public static void SetupAnimDirection(this AnimationState anim, bool reverse)
	{
		// Reverse starts at the clip's end with negative speed so it plays backwards, keeping the
		// current magnitude. For example, speed 2 reversed becomes -2 with time set to the length.
		anim.time = !reverse ? 0 : anim.length;
		anim.speed = !reverse ? Math.Abs(anim.speed) : -Math.Abs(anim.speed);
	}

	public static void Set<TKey, TVal>(this Dictionary<TKey, TVal> dict, TKey key, TVal val)
	{
		if (dict.ContainsKey(key))
			dict[key] = val;
		else
			dict.Add(key, val);
	}

	public static T GetComponentOnParent<T>(this GameObject gameObject) where T : Component
	{
		T result = null;
		for (Transform t = gameObject.transform.parent; t != null; t = t.parent)
		{
			result = t.GetComponent<T>();
			if (result != null)
			{
				return result;
			}
		}
		return result;
	}

	/// <summary>
	/// Only the keyframes are copied into a new curve.
	/// </summary>
	public static AnimationCurve Duplicate(this AnimationCurve src)
	{
		var dst = new AnimationCurve();

		foreach (Keyframe key in src.keys)
		{
			dst.AddKey(key);
		}

		return dst;
	}

	/// <summary>
	/// Time of the last key, not the span: keys at 0.5 and 2 give 2. An empty curve gives 0.
	/// </summary>
	public static float Duration(this AnimationCurve curve)
	{
		return curve.keys.Length > 0 ? curve.keys[curve.keys.Length - 1].time : 0.0f;
	}

	/// <summary>
	/// The values are swapped through ref parameters, so the caller's variables change.
	/// </summary>
	public static void Swap<T>(this object obj, ref T curr, ref T next)
	{
		T temp = curr;
		curr = next;
		next = temp;
	}

	/// <summary>
	/// Walks up to the root and prepends each name, so Root &gt; Car &gt; Wheel yields
	/// "Root.Car.Wheel".
	/// </summary>
	public static string PathName(this Transform obj)
	{
		var res = obj.name;
		while (obj.parent != null)
		{
			obj = obj.parent;
			res = obj.name + "." + res;
		}

		return res;
	}

	public static void DeepDestroy(this GameObject obj, bool destroyRoot = true)
	{
		// The full list is gathered before anything is destroyed, with parents ahead of their
		// children.
		var list = obj.GetAllChildren(destroyRoot);
		foreach (var child in list)
			UnityEngine.Object.DestroyImmediate(child);
	}

	public static void DeepDestroy(this Component obj, bool destroyRoot = true)
	{
		obj.gameObject.DeepDestroy(destroyRoot);
	}

	/// <summary>
	/// Only the identical EventDelegate instance counts as already added, and then false is
	/// returned.
	/// </summary>
	public static bool AddOnClick(this UIButton btn, EventDelegate handler)
	{
		for (int i = btn.onClick.Count - 1; i >= 0; i--)
		{
			if (ReferenceEquals(btn.onClick[i], handler))
				return false;
		}

		btn.onClick.Add(handler);
		return true;
	}

	public static void SafetyInvoke<T>(this Action<T> action, T arg)
	{
		if (action != null)
			action(arg);
	}

	public static bool AddOnClick(this UIButton btn, EventDelegate.Callback handler)
	{
		return btn.AddOnClick(new EventDelegate(handler));
	}

	public static void RemoveOnClick(this UIButton btn, EventDelegate handler)
	{
		btn.onClick.Remove(handler);
	}

	/// <summary>
	/// Any coroutine held in saved is stopped before the new one is stored, so one slot drives at
	/// most one running coroutine. saved is updated even when the component is inactive and nothing
	/// starts.
	/// </summary>
	public static void StartCoroutine(this MonoBehaviour comp, IEnumerator coroutine, ref IEnumerator saved)
	{
		if (saved != null)
			comp.StopCoroutine(saved);

		saved = coroutine;
		if (comp.isActiveAndEnabled)
			comp.StartCoroutine(saved);
		else
			Debug.LogWarning(string.Format("Coroutine couldn't be started because the the game object '{0}' is inactive!", comp.name));
	}

	/// <summary>
	/// Stack-style removal from the end; an empty list returns default(T) instead of throwing.
	/// </summary>
	public static T Pop<T>(this List<T> list)
	{
		var cnt = list.Count;
		if (cnt == 0)
			return default(T);

		var ret = list[cnt - 1];
		list.RemoveAt(cnt - 1);
		return ret;
	}

	/// <summary>
	/// Logs an error with obj as the context object instead of throwing, so execution continues.
	/// </summary>
	public static void MustBeNotNull<T>(this T obj, string msg = "") where T : UnityEngine.Object
	{
		if (obj == null)
		{
			Debug.LogError(string.Format("{0} is null! {1}", typeof(T).Name, msg), obj);
		}
	}

	/// <summary>
	/// Copies the raw UTF-16 code units, two bytes per char in the machine's byte order, without
	/// any text encoding; GetString reverses this.
	/// </summary>
	public static byte[] GetBytes(this string str)
	{
		byte[] bytes = new byte[str.Length * sizeof(char)];
		Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
		return bytes;
	}

	public static string GetString(this byte[] bytes)
	{
		char[] chars = new char[bytes.Length / sizeof(char)];
		Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
		return new string(chars);
	}

	public static void SetActiveSafe(this GameObject go, bool state)
	{
		// Unity's bool conversion is false for both null and destroyed objects.
		if (go)
			go.SetActive(state);
	}

	public static void SetActiveSafe(this MonoBehaviour mb, bool state)
	{
		if (mb)
			mb.gameObject.SetActive(state);
	}

	/// <summary>
	/// Each byte becomes two letters, high nibble first: 0x3C gives 'd' (3) followed by 'm' (12),
	/// so "dm".
	/// </summary>
	public static string CodeToHex(this byte[] bytes)
	{
		var chars = new char[bytes.Length * 2];
		for (int i = 0; i < bytes.Length; i++)
		{
			int b = bytes[i] & 0xFF;
			chars[i * 2] = codeArray[(b >> 4) & 0xF];
			chars[i * 2 + 1] = codeArray[b & 0xF];
		}

		string hexed = new string(chars);

		return hexed;
	}

	/// <summary>
	/// Inverse of CodeToHex: "dm" gives (3 &lt;&lt; 4) + 12 = 60 = 0x3C. An odd final character is
	/// ignored because len rounds down.
	/// </summary>
	public static byte[] EncodeFromHex(this string s)
	{
		const int a = 97;

		char[] c = s.ToCharArray();
		int len = c.Length / 2;
		byte[] decoded = new byte[len];

		for (int i = 0; i < len; i++)
		{
			decoded[i] = (byte)((((c[i * 2] - a) << 4) & 0xF0) + ((c[i * 2 + 1] - a) & 0xF));
		}

		return decoded;
	}
}
