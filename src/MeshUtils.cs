/*
 * Static helpers that check, strip, merge, split, transform and deduplicate the per-vertex
 * attribute arrays of Unity meshes (position, normal, tangent, 32-bit color, two UV sets) together
 * with their triangle indices. Most operations treat an attribute as missing when its array is
 * null or empty, and then give null for that attribute in the result rather than a partial array.
 * Splitting and deduplication build an old-to-new vertex index table, scatter every attribute
 * through CopyVertexAttributeUsingRemap with it, and rewrite the triangle indices with the same
 * table. Two serializable containers store a single-submesh mesh in fields and rebuild it lazily
 * on first access; the compact one packs normals and indices as 16-bit halves of ints.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class MeshUtils
{
    /// <summary>
    /// Bit masks combined with OR into the uint flag arguments below; e.g. Position | Normal |
    /// Texcoord0 = 1 + 2 + 16 = 19.
    /// </summary>
    public static class VertexAttributeFlag
    {
        public const int Position = 1 << 0;
        public const int Normal = 1 << 1;
        public const int Tangent = 1 << 2;
        public const int Color = 1 << 3;
        public const int Texcoord0 = 1 << 4;
        public const int Texcoord1 = 1 << 5;
    }

    /// <summary>
    /// Returns true when every attribute whose bit is set is present as a non-null, non-empty
    /// array. Attributes whose bit is clear are not examined, so flags 0 return true for any mesh.
    /// The Color bit is checked through colors32.
    /// </summary>
    public static bool CheckVertexAttributes(Mesh mesh, uint vertexAttributeFlags)
    {
        if ((vertexAttributeFlags & (uint)VertexAttributeFlag.Position) != 0)
        {
            if (!IsVertexAttributeExists(mesh.vertices))
            {
                return false;
            }
        }

        if ((vertexAttributeFlags & (uint)VertexAttributeFlag.Normal) != 0)
        {
            if (!IsVertexAttributeExists(mesh.normals))
            {
                return false;
            }
        }

        if ((vertexAttributeFlags & (uint)VertexAttributeFlag.Tangent) != 0)
        {
            if (!IsVertexAttributeExists(mesh.tangents))
            {
                return false;
            }
        }

        if ((vertexAttributeFlags & (uint)VertexAttributeFlag.Color) != 0)
        {
            if (!IsVertexAttributeExists(mesh.colors32))
            {
                return false;
            }
        }

        if ((vertexAttributeFlags & (uint)VertexAttributeFlag.Texcoord0) != 0)
        {
            if (!IsVertexAttributeExists(mesh.uv))
            {
                return false;
            }
        }

        if ((vertexAttributeFlags & (uint)VertexAttributeFlag.Texcoord1) != 0)
        {
            if (!IsVertexAttributeExists(mesh.uv2))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Clears each attribute whose bit is not set, so only the requested attributes remain; e.g.
    /// flags 1 | 2 keep positions and normals and clear tangents, colors and both UV sets. The
    /// Color bit is applied through the colors property.
    /// </summary>
    public static void FilterVertexAttributes(Mesh mesh, uint vertexAttributeFlags)
    {
        if ((vertexAttributeFlags & (uint)VertexAttributeFlag.Position) == 0)
        {
            mesh.vertices = null;
        }
        if ((vertexAttributeFlags & (uint)VertexAttributeFlag.Normal) == 0)
        {
            mesh.normals = null;
        }
        if ((vertexAttributeFlags & (uint)VertexAttributeFlag.Tangent) == 0)
        {
            mesh.tangents = null;
        }
        if ((vertexAttributeFlags & (uint)VertexAttributeFlag.Color) == 0)
        {
            mesh.colors = null;
        }
        if ((vertexAttributeFlags & (uint)VertexAttributeFlag.Texcoord0) == 0)
        {
            mesh.uv = null;
        }
        if ((vertexAttributeFlags & (uint)VertexAttributeFlag.Texcoord1) == 0)
        {
            mesh.uv2 = null;
        }
    }

    /// <summary>
    /// Concatenates the attributes of all meshes in array order and puts mesh i in submesh i, with
    /// its indices shifted by the total vertex count of the meshes before it. Example: with meshes
    /// of 4 and 6 vertices, index 0 of mesh 1 becomes 4. An attribute missing in any input mesh is
    /// null in the result. With asSubmeshes false the submeshes are flattened into one afterwards.
    /// </summary>
    public static Mesh CombineMeshes(Mesh[] meshArray, bool asSubmeshes = false)
    {
        Mesh combine = new Mesh();
        combine.vertices = MergeVertexAttribute(meshArray, (mesh) => mesh.vertices);
        combine.normals = MergeVertexAttribute(meshArray, (mesh) => mesh.normals);
        combine.tangents = MergeVertexAttribute(meshArray, (mesh) => mesh.tangents);
        combine.colors32 = MergeVertexAttribute(meshArray, (mesh) => mesh.colors32);
        combine.uv = MergeVertexAttribute(meshArray, (mesh) => mesh.uv);
        combine.uv2 = MergeVertexAttribute(meshArray, (mesh) => mesh.uv2);

        int startVertex = 0;

        // Set before the loop so that every submesh index passed to SetTriangles exists.
        combine.subMeshCount = meshArray.Length;

        for (int i = 0; i < meshArray.Length; i++)
        {
            int[] triangles = meshArray[i].triangles;

            for (int j = 0; j < triangles.Length; j++)
            {
                // Moves the mesh's local indices into its block of the merged vertex arrays.
                triangles[j] += startVertex;
            }

            combine.SetTriangles(triangles, i);

            // Advances by vertexCount, the same amount MergeVertexAttribute reserves for each
            // mesh, so offsets and vertex blocks stay aligned.
            startVertex += meshArray[i].vertexCount;
        }

        if (!asSubmeshes)
        {
           CombineSubmeshes(combine);
        }

        return combine;
    }

    /// <summary>
    /// The triangles property yields the indices of all submeshes together; they are written into
    /// submesh 0 while the other submeshes still exist, and only then is the count cut to 1, which
    /// drops the rest.
    /// </summary>
    public static void CombineSubmeshes(Mesh mesh)
    {
        mesh.SetTriangles(mesh.triangles, 0);

        mesh.subMeshCount = 1;
    }

    /// <summary>
    /// Builds one standalone mesh per submesh holding only the vertices its indices use, renumbered
    /// in order of first use. Example: submesh indices 7,3,7,9 become 0,1,0,2 and the new mesh
    /// holds old vertices 7, 3 and 9 in that order.
    /// </summary>
    public static Mesh[] SplitSubmeshesToMeshes(Mesh mesh)
    {
        Mesh[] splittedMeshes = new Mesh[mesh.subMeshCount];

        for (int s = 0; s < mesh.subMeshCount; s++)
        {
            splittedMeshes[s] = new Mesh();

            // Old vertex indices already given a new index; its Count just before an Add is the
            // next free new index.
            HashSet<int> oldVertexUnique = new HashSet<int>();
            // Old-to-new table for this submesh; -1 marks vertices the submesh does not use, which
            // CopyVertexAttributeUsingRemap skips.
            int[] oldVertexToNewVertexMap = new int[mesh.vertexCount];

            for (int i = 0; i < oldVertexToNewVertexMap.Length; i++)
            {
                oldVertexToNewVertexMap[i] = -1;
            }

            int[] triangles = mesh.GetTriangles(s);

            int[] newTriangles = new int[triangles.Length];
            
            for(int i=0; i<triangles.Length; i++)
            {
                int oldVertex = triangles[i];

                if (!oldVertexUnique.Contains(oldVertex))
                {
                    oldVertexToNewVertexMap[oldVertex] = oldVertexUnique.Count;

                    oldVertexUnique.Add(oldVertex);
                }

                newTriangles[i] = oldVertexToNewVertexMap[oldVertex];
            }

            // Attributes are filled before the indices are assigned, so every new index already
            // refers to an existing vertex when triangles is set.
            splittedMeshes[s].vertices = CopyVertexAttributeUsingRemap(oldVertexToNewVertexMap, mesh.vertices, oldVertexUnique.Count);
            splittedMeshes[s].normals = CopyVertexAttributeUsingRemap(oldVertexToNewVertexMap, mesh.normals, oldVertexUnique.Count);
            splittedMeshes[s].tangents = CopyVertexAttributeUsingRemap(oldVertexToNewVertexMap, mesh.tangents, oldVertexUnique.Count);
            splittedMeshes[s].colors32 = CopyVertexAttributeUsingRemap(oldVertexToNewVertexMap, mesh.colors32, oldVertexUnique.Count);
            splittedMeshes[s].uv = CopyVertexAttributeUsingRemap(oldVertexToNewVertexMap, mesh.uv, oldVertexUnique.Count);
            splittedMeshes[s].uv2 = CopyVertexAttributeUsingRemap(oldVertexToNewVertexMap, mesh.uv2, oldVertexUnique.Count);
            
            splittedMeshes[s].triangles = newTriangles;
        }

        return splittedMeshes;
    }

    /// <summary>
    /// Bakes the matrix into the mesh. Normals use the inverse transpose so they stay
    /// perpendicular under non-uniform scale; tangents use the matrix itself.
    /// </summary>
    public static void PretransformVertices(Mesh mesh, Matrix4x4 matrix)
    {
        Matrix4x4 normalMatrix = matrix.inverse.transpose;

        mesh.vertices = TransformInplace(mesh.vertices, matrix,
            (vertex, mat) => mat.MultiplyPoint(vertex));

        mesh.normals = TransformInplace(mesh.normals, normalMatrix,
            (normal, mat) => mat.MultiplyVector(normal).normalized);

        mesh.tangents = TransformInplace(mesh.tangents, matrix,
            (tangent, mat) =>
            {
                Vector3 transformed = mat.MultiplyVector(tangent).normalized;
                // Only xyz is transformed and renormalized; w is carried over unchanged.
                return new Vector4(transformed.x, transformed.y, transformed.z, tangent.w);
            });
    }

    /// <summary>
    /// Merges vertices whose packed attribute bits are identical and rewrites every submesh's
    /// indices to the surviving copies. Sorting puts equal vertices next to each other, and a
    /// single walk gives each run of equal entries one new index. Example: sorted keys A,A,B,C,C
    /// get new indices 0,0,1,2,2 and uniqueVertexCount 3. Equality is bitwise, so floats differing
    /// in any bit, such as 0.0 and -0.0, stay separate vertices.
    /// </summary>
    public static void RebuildIndices(Mesh mesh)
    {
        // remove duplicate vertices and save indexes "oldVertexToUnique"
        BinaryVertex[] binaryVertices = BinaryVertex.CreateFromMesh(mesh);
        Array.Sort(binaryVertices);

        int[] oldVertexToUnique = new int[binaryVertices.Length];
        int newUniqueVertexIndex = 0;

        // Starting prev at the first element makes the first comparison equal, so numbering starts
        // at 0.
        BinaryVertex prev = binaryVertices[0];

        for (int i=0; i < binaryVertices.Length; i++)
        {
            if(prev.CompareTo(binaryVertices[i]) != 0)
            {
                newUniqueVertexIndex++;
            }

            // Written at the vertex's original index, not its sorted slot, so the table maps mesh
            // vertex index to unique index.
            oldVertexToUnique[binaryVertices[i].index] = newUniqueVertexIndex;
            prev = binaryVertices[i];
        }

        // The last index handed out plus one equals the number of runs of equal vertices.
        int uniqueVertexCount = newUniqueVertexIndex + 1;

        // nothing to remove, fast exit
        if (uniqueVertexCount == binaryVertices.Length)
            return;

        // The copy keeps the original attributes and triangles readable while mesh is cleared and
        // refilled.
        Mesh initialMesh = UnityEngine.Object.Instantiate(mesh);

        mesh.Clear();

        // The submesh count is restored from the copy before the per-submesh indices are written
        // back.
        mesh.subMeshCount = initialMesh.subMeshCount;

        // Several old vertices can map to one unique slot; they share identical packed bits for
        // every present attribute, so whichever is copied last writes the same value.
        mesh.vertices = CopyVertexAttributeUsingRemap(oldVertexToUnique, initialMesh.vertices, uniqueVertexCount);
        mesh.normals = CopyVertexAttributeUsingRemap(oldVertexToUnique, initialMesh.normals, uniqueVertexCount);
        mesh.tangents = CopyVertexAttributeUsingRemap(oldVertexToUnique, initialMesh.tangents, uniqueVertexCount);
        mesh.colors32 = CopyVertexAttributeUsingRemap(oldVertexToUnique, initialMesh.colors32, uniqueVertexCount);
        mesh.uv = CopyVertexAttributeUsingRemap(oldVertexToUnique, initialMesh.uv, uniqueVertexCount);
        mesh.uv2 = CopyVertexAttributeUsingRemap(oldVertexToUnique, initialMesh.uv2, uniqueVertexCount);

        for (int j = 0; j < mesh.subMeshCount; j++)
        {
            int[] initialTriangles = initialMesh.GetTriangles(j);
            int[] newTriangles = new int[initialTriangles.Length];

            for (int i = 0; i < initialTriangles.Length; i++)
            {
                newTriangles[i] = oldVertexToUnique[initialTriangles[i]];
            }

            mesh.SetTriangles(newTriangles, j);
        }
    }

    /// <summary>
    /// Merges submeshes that use the same material and returns the materials in the order of the
    /// new submeshes. Submesh i is paired with materials[i]; null entries are skipped, so their
    /// triangles are dropped. Example: materials A,B,A give two submeshes, one holding the indices
    /// of old submeshes 0 and 2. The result is ordered by instance id through MaterialComparer, not
    /// by first appearance.
    /// </summary>
    public static List<Material> CombineSubmeshesByMaterial(Mesh mesh, List<Material> materials)
    {
        if (materials.Count != mesh.subMeshCount)
        {
            throw new ArgumentException("Submeshes count must be equal to materials count");
        }

        // Keys are ordered by MaterialComparer; each list collects the concatenated triangle
        // indices of the submeshes that use that material.
        SortedList<Material, List<int>> materialToVerticesMap = new SortedList<Material, List<int>>(new MaterialComparer());

        for (int i = 0; i < materials.Count; i++)
        {
            if (materials[i] == null) continue;

            List<int> vertices = null;

            if (!materialToVerticesMap.TryGetValue(materials[i], out vertices))
            {
                vertices = new List<int>();
                materialToVerticesMap.Add(materials[i], vertices);
            }

            vertices.AddRange(mesh.GetTriangles(i));
        }

        // The count is changed only after every GetTriangles read, because those reads use the old
        // submesh layout.
        mesh.subMeshCount = materialToVerticesMap.Count;

        for (int i = 0; i < materialToVerticesMap.Count; i++)
        {
            mesh.SetTriangles(materialToVerticesMap.Values[i].ToArray(), i);
        }

        return new List<Material>(materialToVerticesMap.Keys);
    }

    /// <summary>
    /// Scatters oldAttributes[i] to newAttributes[remap[i]], skipping -1 entries, and returns null
    /// for a missing attribute so the caller clears it. remap needs at least oldAttributes.Length
    /// entries, and every non -1 value must be below newAttributesCount.
    /// </summary>
    private static T[] CopyVertexAttributeUsingRemap<T>(int[] remap, T[] oldAttributes, int newAttributesCount)
    {
        if (!IsVertexAttributeExists(oldAttributes))
        {
            return null;
        }

        T[] newAttributes = new T[newAttributesCount];

        for (int i = 0; i < oldAttributes.Length; i++)
        {
            if (remap[i] != -1)
            {
                newAttributes[remap[i]] = oldAttributes[i];
            }
        }

        return newAttributes;
    }

    /// <summary>
    /// An empty array counts as missing, the same as null; the other helpers rely on this single
    /// test.
    /// </summary>
    private static bool IsVertexAttributeExists<T>(T[] array)
    {
        return array != null && array.Length > 0;
    }

    /// <summary>
    /// Applies expression to each element of the array it was given and returns that same array;
    /// missing data is returned as passed in.
    /// </summary>
    private static T[] TransformInplace<T>(T[] data, Matrix4x4 matrix, Func<T, Matrix4x4, T> expression)
    {
        if (!IsVertexAttributeExists(data))
        {
            return data;
        }

        for (int i = 0; i < data.Length; i++)
        {
            data[i] = expression(data[i], matrix);
        }

        return data;
    }

    /// <summary>
    /// Concatenates one attribute from every mesh. If any mesh lacks it, the size is reset to 0 and
    /// null is returned, so a merged attribute is all or nothing. Each mesh contributes exactly
    /// vertexCount elements at a running offset; e.g. meshes of 4 and 6 vertices fill slots 0-3 and
    /// 4-9.
    /// </summary>
    private static T[] MergeVertexAttribute<T>(Mesh[] meshArray, Func<Mesh, T[]> attributeAccessor)
    {
        int newAttributeSize = 0;

        foreach (var mesh in meshArray)
        {
            T[] attributeValue = attributeAccessor(mesh);

            if (IsVertexAttributeExists(attributeValue))
            {
                newAttributeSize += attributeValue.Length;
            }
            else {
                newAttributeSize = 0;
                break;
            }
        }

        if (newAttributeSize == 0)
        {
            return null;
        }

        T[] mergedAttributes = new T[newAttributeSize];

        int offset = 0;

        foreach (var mesh in meshArray)
        {
            Array.Copy(attributeAccessor(mesh), 0, mergedAttributes, offset, mesh.vertexCount);
            offset += mesh.vertexCount;
        }

        return mergedAttributes;
    }

    /// <summary>
    /// One vertex's attributes packed into a uint array, plus its original index, ordered so that
    /// bitwise-equal vertices sort next to each other.
    /// </summary>
    class BinaryVertex : IComparable<BinaryVertex>
    {
        uint[] _data;
        int _index;

        public int index
        {
            get
            {
                return _index;
            }
        }

        public BinaryVertex()
        {
        }

        /// <summary>
        /// Compares the raw uints in lexicographic order; all instances built from one mesh have
        /// the same length. Float bits compared as unsigned numbers do not follow numeric order for
        /// negative values, but identical vertices still compare equal, which is the only thing
        /// RebuildIndices depends on.
        /// </summary>
        public int CompareTo(BinaryVertex rhs)
        {
            if (this._data[0] < rhs._data[0]) return -1;
            if (this._data[0] > rhs._data[0]) return +1;

            for (int i = 1; i < this._data.Length; i++)
            {
                if (this._data[i] < rhs._data[i]) return -1;
                if (this._data[i] > rhs._data[i]) return +1;
            }

            return 0;
        }
        
        // re-pack mesh attributes (position, normal, tangent, uv, uv2, color) to BinaryVertex array
        public static BinaryVertex[] CreateFromMesh(Mesh mesh)
        {
            // Every vertex gets the same layout size, taken from which attributes exist in the
            // mesh.
            int vertexSize = GetVertexSizeInUint32(mesh);
            BinaryVertex[] binaryVertices = new BinaryVertex[mesh.vertexCount];

            for (int i=0; i < binaryVertices.Length; i++)
            {
                binaryVertices[i] = new BinaryVertex();
                binaryVertices[i]._data = new uint[vertexSize];
                binaryVertices[i]._index = i;
            }

            // Running offset in uints; each present attribute is appended after the previous ones,
            // e.g. positions at 0-2, normals at 3-5, tangents at 6-9. Colors are appended last
            // here, while GetVertexSizeInUint32 counts them before the UVs; only the total has to
            // match.
            int insertIndex = 0;

            InsertBinaryDataIfExists(binaryVertices, mesh.vertices, 3, ref insertIndex, vertex => new float[] { vertex.x, vertex.y, vertex.z });
            InsertBinaryDataIfExists(binaryVertices, mesh.normals, 3, ref insertIndex, normal => new float[] { normal.x, normal.y, normal.z });
            InsertBinaryDataIfExists(binaryVertices, mesh.tangents, 4, ref insertIndex, tangent => new float[] { tangent.x, tangent.y, tangent.z, tangent.w });
            InsertBinaryDataIfExists(binaryVertices, mesh.uv, 2, ref insertIndex, uv => new float[] { uv.x, uv.y });
            InsertBinaryDataIfExists(binaryVertices, mesh.uv2, 2, ref insertIndex, uv => new float[] { uv.x, uv.y });
            // The four color bytes become one uint with r in the lowest byte and a in the highest.
            InsertBinaryDataIfExists(binaryVertices, mesh.colors32, 1, ref insertIndex, color => new uint[] {
                color.r | (uint)color.g << 8 | (uint)color.b << 16 | (uint)color.a << 24 });

            return binaryVertices;
        }

        /// <summary>
        /// Writes srcDataSize 4-byte values per vertex at insertIndex and advances insertIndex only
        /// when the attribute exists, so missing attributes take no space.
        /// </summary>
        private static void InsertBinaryDataIfExists<T>(BinaryVertex[] binaryVertices, T[] attributes, int srcDataSize, ref int insertIndex, Func<T, Array> func)
        {
            if (IsVertexAttributeExists(attributes))
            {
                for (int i=0; i < binaryVertices.Length; i++)
                {
                    InsertArray(binaryVertices[i], func(attributes[i]), srcDataSize, insertIndex);
                }

                insertIndex += srcDataSize;
            }
        }

        /// <summary>
        /// BlockCopy works in byte offsets and lengths, so insertIndex and srcDataSize are scaled
        /// by 4.
        /// </summary>
        private static void InsertArray(BinaryVertex binaryVertex, Array srcData, int srcDataSize, int insertIndex)
        {
            // resulting target size is uint[], source size is float[] or uint[], both has 4 bytes per data element
            Buffer.BlockCopy(srcData, 0, binaryVertex._data, insertIndex * 4, srcDataSize * 4);
        }

        private static int GetVertexSizeInUint32(Mesh mesh)
        {
            int size = 0;

            size += SizeIfExist(mesh.vertices, 3);
            size += SizeIfExist(mesh.normals, 3);
            size += SizeIfExist(mesh.tangents, 4);
            size += SizeIfExist(mesh.colors32, 1);
            size += SizeIfExist(mesh.uv, 2);
            size += SizeIfExist(mesh.uv2, 2);

            return size;
        }

        private static int SizeIfExist<T>(T[] array, int size)
        {
            return IsVertexAttributeExists(array) ? size : 0;
        }
    }

    /// <summary>
    /// Orders materials by instance id, with null counted as id 0; the same reference compares
    /// equal. A tie between two different objects returns 1, so they are never merged into one key.
    /// </summary>
    class MaterialComparer : IComparer<Material>
    {
        public int Compare(Material x, Material y)
        {
            if (x == y)
            {
                return 0;
            }

            int compareResult = (x != null ? x.GetInstanceID() : 0).CompareTo((y != null ? y.GetInstanceID() : 0));

            return compareResult == 0 ? 1 : compareResult;
        }
    }

    /// <summary>
    /// Stores positions, first UVs, normals and the indices of submesh 0 in serialized fields and
    /// builds a Mesh from them on first access to mesh; no other attributes or submeshes are kept.
    /// </summary>
    [Serializable]
    public class SerializableMeshContainer
    {
        [SerializeField]
        Vector3[] vertices;
        [SerializeField]
        Vector2[] uvs;
        [SerializeField]
        Vector3[] normals;
        [SerializeField]
        int[] triangles;

        Mesh _mesh;

        public SerializableMeshContainer(Mesh mesh)
        {
            vertices = mesh.vertices;
            uvs = mesh.uv;
            normals = mesh.normals;
            triangles = mesh.GetTriangles(0);
        }

        /// <summary>
        /// Builds the mesh at most once and nulls each field after handing it over. With no indices
        /// it returns without creating a mesh, so mesh then returns null.
        /// </summary>
        public void deserialize()
        {
            if (_mesh == null)
            {
                if (triangles.Length == 0) return;

                _mesh = new Mesh();

                _mesh.vertices = vertices;
                vertices = null;

                _mesh.uv = uvs;
                uvs = null;

                _mesh.normals = normals;
                normals = null;

                _mesh.SetTriangles(triangles, 0);
                triangles = null;
                
            } // else we already did it once
        }

        public Mesh mesh
        {
            get
            {
                deserialize();
                return _mesh;
            }
        }
    }

    /// <summary>
    /// The same lazy container with smaller storage: normal components quantized to 16 bits, and
    /// indices stored as 16-bit values, two per int.
    /// </summary>
    [Serializable]
    public class SerializableCompactMeshContainer {

        /// <summary>
        /// Normal components in this range are mapped onto 0..65535.
        /// </summary>
        const float normalMin = -1.0f;
        const float normalMax = +1.0f;

        [SerializeField]
        int vtxCount;
        [SerializeField]
        int idxCount;
        [SerializeField]
        Vector3[] vertices;
        [SerializeField]
        Vector2[] uvs;
        [SerializeField]
        int[] normals;
        [SerializeField]
        int[] triangles;

        Mesh _mesh;

        /// <summary>
        /// With no vertices only vtxCount is stored, and deserialize later builds nothing. A normal
        /// component c is stored as (c + 1) / 2 * 65535 truncated, so 0 becomes 32767 and 1 becomes
        /// 65535. Indices are cast to ushort and keep their value only below 65536.
        /// </summary>
        public SerializableCompactMeshContainer(Mesh mesh, bool serializeNormals)
        {
            Vector3[] msvrt = mesh.vertices;
            vtxCount = msvrt.Length;
            if (vtxCount == 0) return;
            vertices = msvrt;

            uvs = mesh.uv;

            if (serializeNormals)
            {
                Vector3[] msnrm = mesh.normals;
                ushort[] nrm = new ushort[msnrm.Length * 3];
                for (int i = 0; i < msnrm.Length; ++i)
                {
                    nrm[i * 3] = (ushort)((msnrm[i].x - normalMin) / (normalMax - normalMin) * (float)ushort.MaxValue);
                    nrm[i * 3 + 1] = (ushort)((msnrm[i].y - normalMin) / (normalMax - normalMin) * (float)ushort.MaxValue);
                    nrm[i * 3 + 2] = (ushort)((msnrm[i].z - normalMin) / (normalMax - normalMin) * (float)ushort.MaxValue);
                }
                normals = packUshortArray(nrm);
            }

            int[] mtris = mesh.GetTriangles(0);
            // The unpacked length is stored because packing rounds an odd count up to a whole int.
            idxCount = mtris.Length;
            ushort[] tris = new ushort[mtris.Length];
            for (int i = 0; i < mtris.Length; ++i)
            {
                tris[i] = (ushort)mtris[i];
            }
            triangles = packUshortArray(tris);
        }

        /// <summary>
        /// Rebuilds at most once. A stored component q becomes q * 2 / 65535 - 1, so 32767 gives
        /// about -0.000015; normals are not renormalized. Unpacked indices are widened back to int
        /// before SetTriangles.
        /// </summary>
        public void deserialize()
        {
            if (_mesh == null)
            {
                if (vtxCount == 0) return;
                _mesh = new Mesh();

                _mesh.vertices = vertices;
                vertices = null;

                _mesh.uv = uvs;
                uvs = null;

                if (normals != null && normals.Length > 0)
                {
                    // Normals exist only when they were requested at construction, so their
                    // presence is read from the packed array, which is unpacked as three values
                    // per vertex.
                    ushort[] nrmpck = unpackUshortArray(normals, vtxCount * 3);
                    Vector3[] nrm = new Vector3[vtxCount];
                    const float MOD = (float)(normalMax - normalMin) / ushort.MaxValue;
                    for (int i = 0; i < vtxCount; ++i)
                    {
                        float x = MOD * nrmpck[i * 3] + normalMin;
                        float y = MOD * nrmpck[i * 3 + 1] + normalMin;
                        float z = MOD * nrmpck[i * 3 + 2] + normalMin;
                        nrm[i] = new Vector3(x, y, z);
                    }
                    _mesh.normals = nrm;
                    nrm = null;
                    normals = null;
                    nrmpck = null;
                }

                ushort[] mtris = unpackUshortArray(triangles, idxCount);
                int[] tris = new int[idxCount];
                for (int i = 0; i < idxCount; ++i)
                {
                    tris[i] = mtris[i];
                }
                _mesh.SetTriangles(tris, 0);
                tris = null;
                triangles = null;
                mtris = null;

            } // else we already did it once
        }

        public Mesh mesh
        {
            get
            {
                deserialize();
                return _mesh;
            }
        }

        /// <summary>
        /// Packs pairs: element 2i goes into the low 16 bits and element 2i+1 into the high 16 bits
        /// of int i, and an odd last element fills a final int alone. Example: {1, 2, 3} gives
        /// {0x00020001, 3}.
        /// </summary>
        int[] packUshortArray(ushort[] srcArray)
        {
            int arraySize = (srcArray.Length / 2) + (srcArray.Length % 2);
            int[] resArray = new int[arraySize];
            for (int i = 0; i < (srcArray.Length / 2); ++i)
            {
                resArray[i] = (srcArray[i * 2 + 1] << 16) | (srcArray[i * 2]);
            }
            if (srcArray.Length % 2 == 1)
            {
                resArray[resArray.Length - 1] = (srcArray[srcArray.Length - 1]);
            }

            return resArray;
        }

        /// <summary>
        /// Reverses packUshortArray; size must be the original element count, because an odd last
        /// element is read from the low bits of the final int.
        /// </summary>
        ushort[] unpackUshortArray(int[] srcArray, int size)
        {
            ushort[] resArray = new ushort[size];
            for (int i = 0; i < (size / 2); ++i)
            {
                resArray[i * 2] = (ushort)(srcArray[i] & 0xffff);
                resArray[i * 2 + 1] = (ushort)((srcArray[i] & 0xffff0000) >> 16);
            }
            if (size % 2 == 1)
            {
                resArray[size - 1] = (ushort)srcArray[srcArray.Length - 1];
            }

            return resArray;
        }
    }
}
