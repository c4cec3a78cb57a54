/*
 * Holds shared material settings; OnEnable fills null settings with new defaults, and color starts
 * white, which MaterialSetuper treats as unset.
 */
using UnityEngine;

public class MaterialSetuperAsset : ScriptableObject
{
    public ReflectionSettings reflectionSettings;
    public SpecularSettings specularSettings;
    public Texture texture;
    public Color color = Color.white;

    void OnEnable()
    {
        if (reflectionSettings == null) reflectionSettings = new ReflectionSettings();
        if (specularSettings == null) specularSettings = new SpecularSettings();
    }
}
