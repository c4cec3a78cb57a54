/*
 * Holds a label's style as an asset; the material pool copies its font atlas, outline and blur
 * fields into shader properties, and labels sharing a preset share a material.
 */
using TMPro;
using UnityEngine;
    public class UILabelSettings : ScriptableObject
    {
        public TextMeshProFont sdfFont;
        public int fontSize = 20;
        public int spacingX;
        public int spacingY;
        public Color outlineColor = new Color(0, 0, 0, 0);
        public float outlineBegin = 0.5f;
        public float outlineEnd = 0.5f;
        public bool customGlyphGradientEnabled;
        public Gradient customGlyphGradient;

        /// <summary>
        /// Multiplied by its own alpha before being sent to the shader.
        /// </summary>
        public Color blurColor = new Color(0, 0, 0, 0);
        public bool blurAdditive = false;
        public float blurBegin = 0;
        public float blurEnd = 1;
        public float blurStrength = 1;
        public float blurOffsetX = 0;
        public float blurOffsetY = 0;

    }
