/*
 * Draws a level progress bar by widening a UITexture to one texture width per completed level and
 * tiling the texture that many times. Setting either count repaints at once.
 */
using UnityEngine;

public class LevelsCounter : MonoBehaviour
{
    public UITexture texture;

    public int maxLevels
    {
        get
        {
            return _maxLevels;
        }
        set
        {
            _maxLevels = value;
            Repaint();
        }
    }
    public int completeLevels
    {
        get
        {
            return _completeLevels;
        }
        set
        {
            _completeLevels = value;
            Repaint();
        }
    }

    int _maxLevels = 0;
    int _completeLevels = 0;


    public float width
    {
    	get
    	{
    		return texture.mainTexture.width;
    	}
    }

    public float progress
    {
        get
        {
            return (float)_completeLevels / (float)_maxLevels;
        }
    }

	void Start()
	{
		Repaint();
	}

	void OnEnable()
	{
		Repaint();
	}

    public void Repaint()
    {
    	// progress × _maxLevels equals the completed count, so 3 of 10 levels with a 32-pixel
    	// texture gives a width of 96.
    	texture.width = Mathf.RoundToInt(progress * _maxLevels * texture.mainTexture.width);

    	// Tiles the texture horizontally once per completed level, so each level shows one full
    	// copy rather than a stretched image.
    	Vector2 scale = new Vector2( completeLevels, 1 );
        // The same scale goes to the draw call's dynamic material when one exists, as well as to
        // the widget's material.
        if (texture.drawCall != null && texture.drawCall.dynamicMaterial != null) {
            texture.drawCall.dynamicMaterial.mainTextureScale = scale;
        }

    	texture.material.mainTextureScale = scale;
    	texture.MarkAsChanged();
    }
}
