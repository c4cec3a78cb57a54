/*
 * A serializable prefab reference that is loaded through ResourcesLoader by its Path.
 */
using System;
using Object = UnityEngine.Object;

[Serializable]
public class StuffingPrefab
{   
    public string Guid
    {
	    get { return  guid; }
    }

	[UnityEngine.SerializeField]
	string path1;
    [UnityEngine.SerializeField]
	string path2;
	[UnityEngine.SerializeField]
    string guid = string.Empty;

    public Object Load()
    {
        return ResourcesLoader.Load(Path);
    }

    public string Path
    {
		// Drops path2's first character and converts backslashes, so "/A\B" becomes "A/B"; the
		// setter ignores its value.
		get { return path2.Substring(1).Replace('\\', '/'); }
        set { }
    }
}
