using UnityEngine;

/// <summary>
/// Loads bundles from the persistent data folder on the device.
/// </summary>
public class BundleManager
{
	public static readonly string Path = Application.persistentDataPath + "/Bundles";

	public void LoadBundle (string name, System.Action<AssetBundle> callback)
	{
		// WWW is read with no yield, so the load is waited on here until it is done before error is
		// checked.
		WWW www = new WWW ("file:///" + Path + "/" + name);
		while (!www.isDone) {
			System.Threading.Thread.Sleep (1);
		}
		if (www.error != null) {
			throw new System.Exception (name + " bundle load failed, try rebuilding the bundle from Editor menu > Tools > Bundles. " + www.error);
		} else {
			AssetBundle bundle = www.assetBundle;
			// The bundle is taken before Dispose, so the bundle outlives the request.
			www.Dispose ();
			callback (bundle);
		}
	}
}
