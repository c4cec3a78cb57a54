/*
 * Accumulates call counts, time and memory per class-and-method signature reported through
 * EntryPoint, while on-screen buttons log the totals sorted by memory or CPU time, or clear them.
 * The first call finds or creates one persistent instance whose dictionary all later calls share.
 * Log output goes through JNI to the Android log.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class LoadingProfiler : MonoBehaviour
{

	// Call this function from constructors, Start and Update functions
	public static void EntryPoint(object obj, string method, float totalTime, int totalMemory)
	{
		if (_instance == null)
		{
			// An instance already in the scene is reused but its collected data is cleared;
			// otherwise a new one is created and kept across scene loads.
			_instance = FindObjectOfType(typeof(LoadingProfiler)) as LoadingProfiler;
			if (_instance == null)
			{
				GameObject go = new GameObject("_LoadingProfiler");
				_instance = go.AddComponent<LoadingProfiler>();
				DontDestroyOnLoad(go);
			}
			else
			{
				_instance._database.Clear();
			}
		}

		var uobj = obj as UnityEngine.Object;
		// Null and objects that are not Unity objects are ignored, so plain C# classes are never
		// recorded.
		if (uobj == null)
			return;

		EntryInfo ei = null;
		// Only the short type name is used, so same-named classes in different namespaces share
		// one entry.
		string signature = uobj.GetType().Name + "." + method;

		// Search in database
		if(!_instance._database.TryGetValue(signature, out ei))
		{
			ei = new EntryInfo();
			ei.signature = signature;
			_instance._database.Add(signature, ei);
		}

		++ei.callCount;
		ei.totalTime += totalTime;
		// Negative memory values add nothing.
		ei.totalMemory += Mathf.Max(totalMemory, 0);
	}

	public void OnGUI()
	{
		if (GUI.Button(new Rect(0, 128, 256, 128), "memory"))
		{
			ReportStatistics(CompareMode.Memory);
		}
		
		if (GUI.Button(new Rect(256, 128, 256, 128), "cpu time"))
		{
			ReportStatistics(CompareMode.CpuTime);
		}

		if (GUI.Button(new Rect(512, 128, 256, 128), "clear"))
		{
			_database.Clear();
		}
	}

	private class EntryInfo : System.IComparable<EntryInfo>
	{
		public string			signature		= string.Empty;
		public int				callCount		= 0;
		public float			totalTime		= 0f;
		public int				totalMemory		= 0;

		// for sorting
		public static CompareMode	compareMode;

		public int CompareTo(EntryInfo rhs)
		{
			// Orders descending by the selected field; equal values compare as 0, and List.Sort
			// does not keep their input order.
			if (compareMode == CompareMode.CpuTime)
			{
				if (totalTime > rhs.totalTime)
					return -1;
				else if (totalTime < rhs.totalTime)
					return  1;
			}
			else if (compareMode == CompareMode.Memory)
			{
				if (totalMemory > rhs.totalMemory)
					return -1;
				else if (totalMemory < rhs.totalMemory)
					return  1;
			}

			return 0;
		}
	}

	private enum CompareMode
	{
		Memory,
		CpuTime,
	}


	// VARIABLES

	private Dictionary<string, EntryInfo>		_database	= new Dictionary<string, EntryInfo>();

	private static LoadingProfiler				_instance	= null;

	// for logging

	static IntPtr									j_androidLog;
	static IntPtr									j_debug;
	static UnityEngine.jvalue[]						j_args2;

	private static void Log(string message)
	{
		// The JNI class and method handles are looked up on the first call and reused afterwards.
		if (j_args2 == null)
		{
			j_androidLog	= AndroidJNI.FindClass("android/util/Log");
			j_debug			= AndroidJNI.GetStaticMethodID(j_androidLog, "d", "(Ljava/lang/String;Ljava/lang/String;)I");
			j_args2			= new UnityEngine.jvalue[2];
		}

		j_args2[0].l = AndroidJNI.NewStringUTF("NNS");
		j_args2[1].l = AndroidJNI.NewStringUTF(message);

		AndroidJNI.CallStaticVoidMethod(j_androidLog, j_debug, j_args2);
	}

	private static void ReportStatistics(CompareMode compareMode)
	{
		EntryInfo.compareMode = compareMode;

		var rec = new List<EntryInfo>();
		foreach(var kv in _instance._database)
			rec.Add(kv.Value);

		rec.Sort();

		Log("****************************************************************************************");
		Log("*               Method name                            * Cpu time (s) *     Memory (Kb)*");
		Log("****************************************************************************************");

		foreach(var v in rec)
		{
			// Columns line up with the header; memory is shown in kilobytes, so 2048 bytes prints
			// as 2.000.
			string report = string.Format(
				"*{0, -54}*{1, 14:N3}*{2, 16:N3}*", v.signature, v.totalTime, v.totalMemory / 1024f
				);

			Log(report);
		}
	}
}
