/*
 * Replaces a material's specular cubemap with one from the generator's cache built from these
 * settings, taking the new reference before releasing the texture that was assigned before.
 */
using UnityEngine;

[System.Serializable]
public class SpecularSettings
{
    public Color specularColor = Color.white;
    public float specularPower = 10;

    public void SetSpecularCubemap(Material material, int propertyID) {
        Cubemap oldCubemap = material.GetTexture(propertyID) as Cubemap;
        Cubemap cubemap = SpecularCubemapGenerator.GenerateWithCache(specularColor, specularPower, Color.black, 1.0f, false);
        material.SetTexture(propertyID, cubemap);
        SpecularCubemapGenerator.RemoveFromCache(oldCubemap);
    }
}
