// Stand-in for Unity's Mesh: vertex attribute arrays and sub-mesh triangle lists, copied in and out, with real bounds.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] vertexArray = new Vector3[0];
        Vector3[] normalArray = new Vector3[0];
        Vector4[] tangentArray = new Vector4[0];
        Vector2[] uvArray = new Vector2[0];
        Vector2[] uv2Array = new Vector2[0];
        Color[] colorArray = new Color[0];
        List<int[]> subMeshes = new List<int[]> { new int[0] };

        public Mesh()
        {
        }

        internal override Object CloneObject(Transform parent)
        {
            Mesh copy = (Mesh)base.CloneObject(parent);
            copy.subMeshes = new List<int[]>(subMeshes);
            return copy;
        }

        // The arrays are never changed in place, so copies going in and out keep each mesh its own.
        static T[] Copy<T>(T[] source)
        {
            return source == null ? new T[0] : (T[])source.Clone();
        }

        public Vector3[] vertices
        {
            get { return Copy(vertexArray); }
            set { vertexArray = Copy(value); }
        }

        public Vector3[] normals
        {
            get { return Copy(normalArray); }
            set { normalArray = Copy(value); }
        }

        public Vector4[] tangents
        {
            get { return Copy(tangentArray); }
            set { tangentArray = Copy(value); }
        }

        public Vector2[] uv
        {
            get { return Copy(uvArray); }
            set { uvArray = Copy(value); }
        }

        public Vector2[] uv2
        {
            get { return Copy(uv2Array); }
            set { uv2Array = Copy(value); }
        }

        public Color[] colors
        {
            get { return Copy(colorArray); }
            set { colorArray = Copy(value); }
        }

        public Color32[] colors32
        {
            get { return colorArray.Select(c => (Color32)c).ToArray(); }
            set { colorArray = value == null ? new Color[0] : value.Select(c => (Color)c).ToArray(); }
        }

        public int vertexCount => vertexArray.Length;

        public Bounds bounds { get; set; }

        // All sub-meshes' triangles in order; setting them makes one sub-mesh.
        public int[] triangles
        {
            get { return subMeshes.SelectMany(t => t).ToArray(); }
            set
            {
                subMeshes = new List<int[]> { Copy(value) };
                RecalculateBounds();
            }
        }

        public int subMeshCount
        {
            get { return subMeshes.Count; }
            set
            {
                while (subMeshes.Count > value && subMeshes.Count > 0)
                    subMeshes.RemoveAt(subMeshes.Count - 1);
                while (subMeshes.Count < value)
                    subMeshes.Add(new int[0]);
            }
        }

        public int[] GetTriangles(int submesh)
        {
            if (submesh < 0 || submesh >= subMeshes.Count)
            {
                Debug.LogError("Mesh.GetTriangles: sub-mesh index " + submesh + " is out of bounds.");
                return new int[0];
            }
            return Copy(subMeshes[submesh]);
        }

        public void SetTriangles(int[] triangles, int submesh)
        {
            if (submesh < 0 || submesh >= subMeshes.Count)
            {
                Debug.LogError("Mesh.SetTriangles: sub-mesh index " + submesh + " is out of bounds.");
                return;
            }
            subMeshes[submesh] = Copy(triangles);
            RecalculateBounds();
        }

        public void RecalculateBounds()
        {
            if (vertexArray.Length == 0)
            {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Vector3 min = vertexArray[0];
            Vector3 max = vertexArray[0];
            foreach (Vector3 v in vertexArray)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            Bounds b = new Bounds();
            b.SetMinMax(min, max);
            bounds = b;
        }

        public void Clear()
        {
            vertexArray = new Vector3[0];
            normalArray = new Vector3[0];
            tangentArray = new Vector4[0];
            uvArray = new Vector2[0];
            uv2Array = new Vector2[0];
            colorArray = new Color[0];
            subMeshes = new List<int[]> { new int[0] };
            bounds = new Bounds();
        }

        // Hints for the GPU copy, which does not exist here.
        public void MarkDynamic()
        {
        }

        /// <summary>
        /// Unity reorders the vertices and triangles for the GPU; here both keep their order.
        /// </summary>
        public void Optimize()
        {
        }

        /// <summary>
        /// The argument is ignored: the data stays readable here, while in Unity passing true frees
        /// the CPU copy and later reads of the vertices or triangles are not allowed.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable)
        {
        }
    }
}
