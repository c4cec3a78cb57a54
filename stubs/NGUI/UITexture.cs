// Stand-in for NGUI's UITexture: keeps the texture and material the game gives it.
using UnityEngine;

public class UITexture : UIWidget
{
    Texture texture;
    Material textureMaterial;

    public Texture mainTexture
    {
        get { return texture != null ? texture : textureMaterial != null ? textureMaterial.mainTexture : null; }
        set { texture = value; }
    }

    public Material material
    {
        get { return textureMaterial; }
        set { textureMaterial = value; }
    }

    // Asks for a redraw after the material changed; nothing is drawn here.
    public void MarkAsChanged()
    {
    }
}
