/*
 * Keeps the decal layers for one id, split into three per-view lists. An integer view index
 * selects the list: 0 is left, 1 is top and anything else is right. Add appends another set's
 * layers view by view, and SetLayersForView replaces a view's list by reference.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CarVisual
{
	using LayerArray = List<CarDecalDesc>;

	[Serializable]
	public class CarDecalLayers 
	{
		[SerializeField] private int _id;

        [SerializeField] private LayerArray viewLeft = new List<CarDecalDesc>();
        [SerializeField] private LayerArray viewTop = new List<CarDecalDesc>();
        [SerializeField] private LayerArray viewRight = new List<CarDecalDesc>();

        /// <summary>
        /// The constructor is private, so instances come from Create.
        /// </summary>
        private CarDecalLayers(int id)
        {
            _id = id;
        }

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public static CarDecalLayers Create(int id)
        {
            return new CarDecalLayers(id);
        }

        /// <summary>
        /// Returns the live list, so the caller's edits change this object; for example, index 2
        /// and index -1 both give viewRight.
        /// </summary>
        public List<CarDecalDesc> GetLayersForView(int viewIndex)
        {
            if (viewIndex == 0)
            {
                return viewLeft;
            }
            else if (viewIndex == 1)
            {
                return viewTop;
            }
            else
            {
                return viewRight;
            }
        }

        public void Add(CarDecalLayers layersToAdd)
        {
            if (layersToAdd == null)
                return;

            // A null or empty list is replaced by a new one before appending, while a non-empty
            // list grows in place.
            if (viewLeft == null || viewLeft.Count == 0)
                viewLeft = new List<CarDecalDesc>();

            // Descriptors are added by reference, so both sets then share the same CarDecalDesc
            // objects.
            viewLeft.AddRange(layersToAdd.viewLeft);

            if (viewRight == null || viewRight.Count == 0)
                viewRight = new List<CarDecalDesc>();

            viewRight.AddRange(layersToAdd.viewRight);

            if (viewTop == null || viewTop.Count == 0)
                viewTop = new List<CarDecalDesc>();

            viewTop.AddRange(layersToAdd.viewTop);
        }

        /// <summary>
        /// Stores the given list itself, so later edits to it show up here, and uses the same index
        /// rule as GetLayersForView.
        /// </summary>
        public void SetLayersForView(int viewIndex, List<CarDecalDesc> layerInfo)
        {
            if (viewIndex == 0)
            {
                viewLeft = layerInfo;
            }
            else if (viewIndex == 1)
            {
                viewTop = layerInfo;
            }
            else
            {
                viewRight = layerInfo;
            }
        }

        public void Clear()
        {
            viewLeft.Clear();
            viewTop.Clear();
            viewRight.Clear();
        }
	}
} // namespace CarVisual
