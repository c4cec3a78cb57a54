/*
 * CarPaintDesc maps each paint detail to a palette entry through detailIndexToColorIndex, so
 * several details can share one color. The helpers find paints or presets in a list by id and
 * cache the detail count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CarVisual
{
    [Serializable]
    public class CarPaintDesc
    {
        public Color this[CarPaintDetail detail]
        {
            get
            {
                // Example: with indices {0,0,1} and palette {white, red}, details 0 and 1 are
                // white and detail 2 is red; an index past the palette throws.
                return palette[detailIndexToColorIndex[(int)detail]];
            }
        }

        public Texture2D staticDecalMap;

		public ClearCoatType clearCoatType;
        
        /// <summary>
        /// Sized to DetailCount with all entries 0, so every detail starts on the first palette
        /// color.
        /// </summary>
        public int[] detailIndexToColorIndex = new int[CarPaintDetailHelper.DetailCount];
        
        public Color[] palette = { Color.white };
        public Color staticDecalColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

        [SerializeField]
        private int _id;

        private CarPaintDesc(int id)
        {
            _id = id;
        }

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }
        
        public static CarPaintDesc Create(int id)
        {
            return new CarPaintDesc(id);
        } 
    }

    public static class CarPaintDescHelper
    {
        public static CarPaintDesc Get(this List<CarPaintDesc> paints, int id)
        {
            // Find returns null when no id matches, and the first match when ids repeat.
            return paints.Find(delegate(CarPaintDesc a) { return a.Id == id; });
        }

        public static CarVisualPreset Get(this List<CarVisualPreset> paints, int id)
        {
            return paints.Find(delegate(CarVisualPreset a) { return a.Id == id; });
        }
    }

    public static class CarPaintDetailHelper
    {
        static private int _detailCount;
        /// <summary>
        /// Static constructor initializes all static fields before any 
        /// static member is used. It's called once for a static class.
        /// </summary>
        static CarPaintDetailHelper()
        {
            // The count is one less than the number of CarPaintDetail values, so one value is not
            // counted as a detail.
            _detailCount = Enum.GetValues(typeof(CarPaintDetail)).Length-1;
        }

        static public int DetailCount
        {
            get
            {
                return _detailCount;
            }
        }
    }
} // namespace CarVisual
