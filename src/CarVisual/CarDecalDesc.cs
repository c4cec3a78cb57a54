/*
 * Serializable settings for one decal placement: pack and decal ids, tint, rotation, scale,
 * position and mirroring.
 */
using System;
using UnityEngine;

namespace CarVisual
{
	[Serializable] 
    public class CarDecalDesc
	{
        /// <summary>
        /// Only the identifiers are set; placement and color keep their defaults.
        /// </summary>
        public void Init(string packId, string decalId)
        {
            this.packId = packId;
            this.decalId = decalId;
        }

        /// <summary>
        /// Copies every field, including the identifiers that Init sets.
        /// </summary>
        public void CopyFrom(CarDecalDesc srcDesc)
        {
            color = srcDesc.color;
            angle = srcDesc.angle;
            scale = srcDesc.scale;
            x = srcDesc.x;
            y = srcDesc.y;
            flipped = srcDesc.flipped;
            packId = srcDesc.packId;
            decalId = srcDesc.decalId;
        }

        public Color32 color = Color.white;
        public float angle = 90;
        public float scale = 1.0f;
        public float x = 0.7f;
        public float y = 0.5f;
        public bool flipped = false;

        public string packId = null;
        public string decalId = null;
    }
} // namespace CarVisual
