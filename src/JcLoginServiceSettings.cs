/*
 * Exposes login-server connection settings (develop and production URL, port and client version)
 * as static read-only properties backed by a single ScriptableObject. The instance is loaded
 * lazily from a Resources asset named by AssetName on first access. If no such asset exists, a
 * fresh in-memory instance is created whose fields hold default values: null URLs and zero ports
 * and versions.
 */
using UnityEngine;

public class JcLoginServiceSettings : ScriptableObject
{
    const string AssetName = "JcLoginServiceSettings";

    const string soomSettingsPath = "Resources";
    const string soomSettingsAssetExtension = ".asset";

    static JcLoginServiceSettings _instance;

    private static JcLoginServiceSettings Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Resources.Load(AssetName) as JcLoginServiceSettings;

                // Creating a fallback lets every property getter return defaults instead of
                // failing on a null instance.
                if (_instance == null)//still null
                {
                    _instance = CreateInstance<JcLoginServiceSettings>();
                }
            }

            return _instance;
        }
    }

    [SerializeField]
    [Header("develop")]
    string developServerUrl;
    public static string DevelopServerUrl { get { return Instance.developServerUrl; } }

    [SerializeField]
    int developServerPort;
    public static int DevelopServerPort { get { return Instance.developServerPort; } }

    [SerializeField]
    int developClientVersion;
    public static long DevelopClientVersion { get { return Instance.developClientVersion; } }

    [SerializeField]
    [Header("production")]
    string productionServerUrl;
    public static string ProductionServerUrl { get { return Instance.productionServerUrl; } }

    [SerializeField]
    int productionServerPort;
    public static int ProductionServerPort { get { return Instance.productionServerPort; } }

    [SerializeField]
    int productionClientVersion;
    public static int ProductionClientVersion { get { return Instance.productionClientVersion; } }
}
