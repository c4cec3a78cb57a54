/*
 * Supplies save-service settings through static accessors over a single ScriptableObject: the
 * Base64 certificate used by JcSaveServiceManager and the develop and production server URL and
 * port. The object is loaded lazily from a Resources asset, with a new in-memory instance holding
 * default values used when the asset is absent.
 */
using UnityEngine;

public class JcSaveServiceSettings : ScriptableObject
{
    const string AssetName = "JcSaveServiceSettings";

    const string soomSettingsPath = "Resources";
    const string soomSettingsAssetExtension = ".asset";

    static JcSaveServiceSettings _instance;

    private static JcSaveServiceSettings Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Resources.Load(AssetName) as JcSaveServiceSettings;

                if (_instance == null)//still null
                {
                    _instance = CreateInstance<JcSaveServiceSettings>();
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// Unity serializes this public field, so the value stored on the asset overrides this
    /// initializer; the manager decodes it with Convert.FromBase64String, so it must be valid
    /// Base64.
    /// </summary>
    public string RSAB64PublicKey = "PUT_SERVICE_BASE64_PUBLIC_KEY";
    public static string GetRSAB64PublicKey()
    {
        return Instance.RSAB64PublicKey;
    }

    [SerializeField]
    [Header("develop")]
    string developServerUrl;
    public static string DevelopServerUrl { get { return Instance.developServerUrl; } }

    [SerializeField]
    int developServerPort;
    public static int DevelopServerPort { get { return Instance.developServerPort; } }

    [SerializeField]
    [Header("production")]
    string productionServerUrl;
    public static string ProductionServerUrl { get { return Instance.productionServerUrl; } }

    [SerializeField]
    int productionServerPort;
    public static int ProductionServerPort { get { return Instance.productionServerPort; } }
}
