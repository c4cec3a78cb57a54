/*
 * Pools Unity meshes for UI quads in fixed vertex-count size classes. A lazily created singleton
 * builds five classes (16 to 256 vertices), each a contiguous run in one flat list described by a
 * table entry. Allocate pops the last free entry of the first class large enough, and Deallocate
 * pushes it back onto its class. Each entry holds three meshes and writes to the next one on every
 * Set. Requests above every class get an unpooled entry that is destroyed on return.
 */
using UnityEngine;

public class UIMeshPool
{
	/// <summary>
	/// One size class: free entries occupy pool slots startIndex through startIndex + count - 1.
	/// </summary>
	public class TableEntry
	{
		public int vertexCount;

		public int startIndex;

		public int count;
	}

	public class Entry
	{
		private Mesh _currentMesh;

		private int _meshIndex;

		private Vector3[] _vertices;

		private Vector2[] _texcoord;

		private Color32[] _colors;

		private Mesh[] _meshBuffer = new Mesh[3];

		private int _activeVertexCount;

		private int _vertexCount;

		private int _poolIndex = -1;

		public int poolIndex
		{
			get
			{
				return _poolIndex;
			}
		}

		public Mesh currentMesh
		{
			get
			{
				return _currentMesh;
			}
		}

		public int capacity
		{
			get
			{
				return _vertexCount;
			}
		}

		public Entry(int poolIndex, int vertexCount)
		{

			_poolIndex = poolIndex;
			_vertexCount = vertexCount;
			_texcoord = new Vector2[vertexCount];
			_colors = new Color32[vertexCount];
			_vertices = new Vector3[vertexCount];
			for (int i = 0; i < vertexCount; i++)
			{
				_vertices[i] = Vector3.zero;
			}
			// Two triangles (six indices) per four-vertex quad; 16 vertices give 8 * 3 = 24
			// indices, i.e. four quads.
			int[] indices = new int[(vertexCount >> 1) * 3];
			int num = 0;
			for (int j = 0; j < indices.Length; j += 6)
			{
				indices[j] = num;
				indices[j + 1] = num + 1;
				indices[j + 2] = num + 2;
				indices[j + 3] = num + 2;
				indices[j + 4] = num + 3;
				indices[j + 5] = num;
				num += 4;
			}
			_activeVertexCount = 0;
			for (int k = 0; k < 3; k++)
			{
				Mesh mesh = new Mesh();
				mesh.name = "UIMeshPool.Mesh_" + vertexCount + "_" + k;
				mesh.vertices = _vertices;
				mesh.uv = _texcoord;
				mesh.colors32 = _colors;
				mesh.triangles = indices;
				mesh.UploadMeshData(false);
				_meshBuffer[k] = mesh;
			}
			_currentMesh = _meshBuffer[0];
		}

		public void Set(BetterList<Vector3> vertices, BetterList<Vector2> texcoord, BetterList<Color32> colors, bool recalculateBounds)
		{
			// Cycles 0, 1, 2, 0, so the mesh written now differs from the ones written by the
			// previous two calls.
			_meshIndex++;
			if (_meshIndex == _meshBuffer.Length)
			{
				_meshIndex = 0;
			}
			_currentMesh = _meshBuffer[_meshIndex];
			Vector3[] buffer = vertices.buffer;
			Vector2[] texcoordBuffer = texcoord.buffer;
			Color32[] colorBuffer = colors.buffer;
			if (recalculateBounds)
			{
				// Bounds are seeded from the first vertex, so the list must hold at least one
				// vertex and no more than capacity.
				float minX = buffer[0].x;
				float maxX = minX;
				float minY = buffer[0].y;
				float maxY = minY;
				for (int i = 0; i < vertices.size; i++)
				{
					Vector3 vector = buffer[i];
					_vertices[i] = vector;
					_texcoord[i] = texcoordBuffer[i];
					_colors[i] = colorBuffer[i];
					// Else-if is enough: a value below the running minimum cannot also exceed the
					// maximum.
					if (vector.x < minX)
					{
						minX = vector.x;
					}
					else if (vector.x > maxX)
					{
						maxX = vector.x;
					}
					if (vector.y < minY)
					{
						minY = vector.y;
					}
					else if (vector.y > maxY)
					{
						maxY = vector.y;
					}
				}
				Bounds bounds = default(Bounds);
				bounds.SetMinMax(new Vector3(minX, minY, 0f), new Vector3(maxX, maxY, 0f));
				_currentMesh.bounds = bounds;
			}
			else
			{
				for (int j = 0; j < vertices.size; j++)
				{
					_vertices[j] = buffer[j];
					_texcoord[j] = texcoordBuffer[j];
					_colors[j] = colorBuffer[j];
				}
			}
			// Vertices left over from a larger earlier fill collapse onto vertex 0, making their
			// quads degenerate; after 12 then 8 vertices, slots 8 to 11 become vertex 0.
			Vector3 vector2 = _vertices[0];
			for (int k = vertices.size; k < _activeVertexCount; k++)
			{
				_vertices[k] = vector2;
			}
			_activeVertexCount = vertices.size;
			_currentMesh.vertices = _vertices;
			_currentMesh.uv = _texcoord;
			_currentMesh.colors32 = _colors;
		}

		public void Destroy()
		{
			for (int i = 0; i < _meshBuffer.Length; i++)
			{
				Object.DestroyImmediate(_meshBuffer[i]);
			}
		}
	}

	private static UIMeshPool _instance;

	private int _minBufferSize = 2048;

	private BetterList<Entry> _pool = new BetterList<Entry>(128);

	private BetterList<TableEntry> _poolTable = new BetterList<TableEntry>(8);

	public int minBufferSize
	{
		get
		{
			return _minBufferSize;
		}
	}

	private UIMeshPool()
	{

		AddMeshesToPool(32, 16);
		AddMeshesToPool(16, 32);
		AddMeshesToPool(16, 64);
		AddMeshesToPool(8, 128);
		AddMeshesToPool(8, 256);
	}

	public Entry Allocate(int vertexCount)
	{
		for (int i = 0; i < _poolTable.size; i++)
		{
			TableEntry tableEntry = _poolTable[i];
			if (tableEntry.vertexCount >= vertexCount && tableEntry.count > 0)
			{
				// Takes the free entry at the end of the class's run and clears its slot.
				Entry result = _pool[tableEntry.startIndex + tableEntry.count - 1];
				_pool[tableEntry.startIndex + tableEntry.count - 1] = null;
				tableEntry.count--;
				return result;
			}
		}
		// No class fits or all are empty: a new entry with 32 spare vertices, marked -1 so
		// Deallocate destroys it.
		return new Entry(-1, vertexCount + 32);
	}

	public void Deallocate(ref Entry entry)
	{
		if (entry.poolIndex < 0)
		{
			entry.Destroy();
		}
		else
		{
			TableEntry tableEntry = _poolTable[entry.poolIndex];
			// Refills the slot just past the free run; each entry must be returned once, or the
			// push runs into the next class's slots.
			_pool[tableEntry.startIndex + tableEntry.count] = entry;
			tableEntry.count++;
		}
		// Nulls the caller's reference so the returned entry is not used again.
		entry = null;
	}

	public static UIMeshPool instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new UIMeshPool();
			}
			return _instance;
		}
	}

	private void AddMeshesToPool(int meshCount, int vertexCount)
	{
		// Starts at 2048 and ends at 16, the smallest class added by the constructor.
		_minBufferSize = Mathf.Min(_minBufferSize, vertexCount);
		BetterList<TableEntry> poolTable = _poolTable;
		TableEntry entry = new TableEntry();
		entry.vertexCount = vertexCount;
		entry.startIndex = _pool.size;
		entry.count = meshCount;
		poolTable.Add(entry);
		for (int i = 0; i < meshCount; i++)
		{
			// The class index is the table position just appended.
			_pool.Add(new Entry(_poolTable.size - 1, vertexCount));
		}
	}
}
