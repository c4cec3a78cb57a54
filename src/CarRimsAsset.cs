/*
 * Stores a rim mesh in compact form with its material settings and exposes both as CarRimsData
 * once enabled. For race rims, Init removes the texture from the settings and records a Resources
 * path built from its name. OnEnable then loads the texture from that path.
 */
using UnityEngine;

using CarVisual;

public class CarRimsAsset : ScriptableObject
{
    public void Init(MaterialSetuperAsset materialSetuperAsset, CarCompactMesh compactMesh, bool isRace)
    {
        _materialSetuperAsset = materialSetuperAsset;
        _compactMesh = compactMesh;

        if (isRace && _materialSetuperAsset != null && _materialSetuperAsset.texture != null)
        {
            _externalTexturePath = "Rims/Texture/" + _materialSetuperAsset.texture.name;
            _materialSetuperAsset.texture = null;
        }
    }

    public CarRimsData rimsData
    {
        get
        {
            return _carRimsData;
        }
    }

    private void OnEnable()
    {
        if (_compactMesh == null)
            return;

        // This must come before the mesh access below, which is what decodes the mesh.
        _compactMesh.PreserveMeshDataForRead();

        _carRimsData = new CarRimsData();
        _carRimsData.mesh = _compactMesh.mesh;
        _carRimsData.materialSettingsAsset = _materialSetuperAsset;

        // This covers the case where Init removed the texture; the path stored there is used to
        // load it.
        if (_carRimsData.materialSettingsAsset.texture == null)
        {
            _carRimsData.materialSettingsAsset.texture = ResourcesLoader.Load<Texture>(_externalTexturePath);
        }
    }

    private void OnDisable()
    {
    }
 
    [SerializeField]
    private MaterialSetuperAsset _materialSetuperAsset;

    [SerializeField]
    private CarCompactMesh _compactMesh;

    [SerializeField]
    private string _externalTexturePath = null;

    private CarRimsData _carRimsData = null;
}
