/*
 * Buckets road triangles into a uniform grid over the XZ plane so shadow code can fetch only the
 * triangles under a car. Insert runs over an indexed vertex list: for each triangle it finds
 * candidate cells from its XZ bounds, keeps only the cells it truly overlaps using a
 * separating-axis test in CarShadowUtils, and adds to each the same UniqueTriangle object.
 * GetTrianglesList then returns the buckets of at most four cells covering a query rectangle. The
 * stamp on UniqueTriangle lets a caller visit each shared triangle once per pass.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spatial dictionary, that keep list of unique triangles in each cell.
/// </summary>
[System.Serializable]
public class CarShadowTriangleMap
{
	Vector2 _leftBottom;
	Vector2 _rightTop;
	Vector2 _subdivision;
	Vector2 _cell;
	Dictionary<int, Triangles> _triangles;
	Dictionary<int, UniqueTriangle> _uniqueTrianglesMap;

	/// <summary>
	/// Cap on cells returned per query, and the size of the shared result array.
	/// </summary>
	const int MaxCellsCount = 4;

	public CarShadowTriangleMap(Vector2 leftBottom, Vector2 rightTop, Vector2 cell)
	{
		_leftBottom = leftBottom;
		_rightTop = rightTop;
		_cell = cell;
		// Columns and rows are rounded up: an extent of 95 with cells of 10 gives 10 columns, the
		// last one partly outside the bounds.
		_subdivision.x = Mathf.CeilToInt((_rightTop.x - _leftBottom.x) / _cell.x);
		_subdivision.y = Mathf.CeilToInt((_rightTop.y - _leftBottom.y) / _cell.y);

		_triangles = new Dictionary<int, Triangles>();
		_uniqueTrianglesMap = new Dictionary<int, UniqueTriangle>();
	}

	/// <summary>
	/// Static, so every map instance shares it, and each GetTrianglesList call overwrites the
	/// previous result.
	/// </summary>
	static Triangles[] _trianglesList = new Triangles[MaxCellsCount];

	public Vector2 Cell
	{
		get { return _cell; }
		set { _cell = value; }
	}

	public Dictionary<int, Triangles> Triangles
	{
		get { return _triangles; }
		set { _triangles = value; }
	}

	// helper
	void GetCell(ref Vector3 position, out int cellX, out int cellY)
	{
		// Positions outside the grid clamp to the edge cells: with left bottom (0, 0) and 10-unit
		// cells, x 25 and z -3 give cell (2, 0).
		Vector2 cell = new Vector2((position.x - _leftBottom.x) / _cell.x, (position.z - _leftBottom.y) / _cell.y);
		cellX = Mathf.FloorToInt(cell.x);
		cellY = Mathf.FloorToInt(cell.y);
		cellX = (int)Mathf.Clamp(cellX, 0, _subdivision.x - 1);
		cellY = (int)Mathf.Clamp(cellY, 0, _subdivision.y - 1);
	}

	int GetCellHash(int cellX, int cellY)
	{
		// Row-major index: with 8 columns, cell (2, 3) hashes to 26.
		return cellX + cellY * (int)_subdivision.x;
	}

	void GetCellBounds(ref Vector3 lb, ref Vector3 rt, out int cellLbX, out int cellLbY, out int cellRtX, out int cellRtY)
	{
		GetCell(ref lb, out cellLbX, out cellLbY);
		GetCell(ref rt, out cellRtX, out cellRtY);
	}

	/// <summary>
	/// Collects triangle lists of the cells covered by the given bounds, up to 4 cells.
	/// </summary>
	/// <param name="lb">mapped to the terrain bounds local space extremes</param>
	/// <param name="count">number of valid entries in the returned array</param>
	public Triangles[] GetTrianglesList(Vector3 lb, Vector3 rt, out int count)
	{
		int cellLbX, cellLbY;
		GetCell(ref lb, out cellLbX, out cellLbY);
		int cellRtX, cellRtY;
		GetCell(ref rt, out cellRtX, out cellRtY);

		// Walks columns then rows and stops once four non-empty cells are found; empty cells do
		// not count toward the limit.
		int cKey = 0;
		for (int cx = cellLbX; cx <= cellRtX; cx++)
		{
			if (cKey >= MaxCellsCount) break;

			for (int cy = cellLbY; cy <= cellRtY; cy++)
			{
				if (cKey >= MaxCellsCount) break;

				int key = GetCellHash(cx, cy);
				Triangles triangles;
				if (_triangles.TryGetValue(key, out triangles))
				{
					_trianglesList[cKey++] = triangles;
				}
			}
		}
		count = cKey;

		return _trianglesList;
	}

	/// <summary>
	/// Indices are reduced to unique triangles. Each triangle will be projected only once.
	/// </summary>
	public void Insert(List<int> indices, CarShadowBuffer<Vector3> vertices)
	{
		for (int i = 0; i < indices.Count; i += 3)
		{
			int i0 = indices[i];
			int i1 = indices[i + 1];
			int i2 = indices[i + 2];

			
			Vector3 t0 = vertices.Data[i0];
			Vector3 t1 = vertices.Data[i1];
			Vector3 t2 = vertices.Data[i2];

			Vector3 qlb, qrt;
			// Only x and z bound the triangle; y is zeroed because the grid is flat.
			CarShadowUtils.GetTriangleBoundsZeroY(ref t0, ref t1, ref t2, out qlb, out qrt);

			int cellLbX, cellLbY;
			int cellRtX, cellRtY;
			GetCellBounds(ref qlb, ref qrt, out cellLbX, out cellLbY, out cellRtX, out cellRtY);

			for (int cellX = cellLbX; cellX <= cellRtX; cellX++)
			{
				for (int cellY = cellLbY; cellY <= cellRtY; cellY++)
				{
					// World-space rectangle of this cell on the y = 0 plane, used for the exact
					// overlap test.
					Vector3 lb = new Vector3(_leftBottom.x + _cell.x * cellX, 0, _leftBottom.y + _cell.y * cellY);
					Vector3 rt = lb + new Vector3(_cell.x, 0, _cell.y);

					bool intersect = CarShadowUtils.IntersectTriangleAABBQuadZeroY(ref t0, ref t1, ref t2, ref lb, ref rt);
					if (intersect)
					{
						int key = GetCellHash(cellX, cellY);
						Triangles triangle = null;
						if (!_triangles.TryGetValue(key, out triangle))
						{
							triangle = new Triangles();
							_triangles.Add(key, triangle);
						}

						// With indices 1, 2, 3 the key is (31 + 2) * 31 + 3 = 1026. Large indices
						// wrap silently in unchecked arithmetic; the key is only a starting point
						// for the equality probe below.
						int triangleKey = (i0 * 31 + i1) * 31 + i2;

						UniqueTriangle uniqueTriangle = null;
						// Different triples can give the same key; step to the next key until the
						// stored triangle has these vertices or the key is free.
						while (_uniqueTrianglesMap.TryGetValue(triangleKey, out uniqueTriangle) &&
							!(uniqueTriangle.v0.Equals(t0) && uniqueTriangle.v1.Equals(t1) && uniqueTriangle.v2.Equals(t2)))
						{
							triangleKey++;
						}
						// The loop stopped either on a stored triangle with these exact vertices
						// or on a free key; only the free key creates a new entry.
						if (!_uniqueTrianglesMap.TryGetValue(triangleKey, out uniqueTriangle))
						{
							// Vertex order counts: the same three positions in a rotated order are
							// stored as a separate entry.
							uniqueTriangle = new UniqueTriangle(vertices.Data[i0], vertices.Data[i1], vertices.Data[i2]);
							_uniqueTrianglesMap.Add(triangleKey, uniqueTriangle);
						}

						// Every overlapped cell gets a reference to the same object, which is what
						// makes the caller's stamp check work.
						triangle.UniqueTriangles.Add(uniqueTriangle);
					}
				}
			}
		}
	}
}

public class UniqueTriangle
{
	public Vector3 v0;
	public Vector3 v1;
	public Vector3 v2;
	/// <summary>
	/// Starts at 0; the caller increments its counter before the first comparison, so a new
	/// triangle never matches on its first visit.
	/// </summary>
	public int stamp;

	public UniqueTriangle(Vector3 v0, Vector3 v1, Vector3 v2)
	{
		this.v0 = v0;
		this.v1 = v1;
		this.v2 = v2;
	}
}

public class Triangles
{
	CarShadowBuffer<UniqueTriangle> _uniqueTriangles = new CarShadowBuffer<UniqueTriangle>(8, 0);

	public Triangles()
	{
	}

	public CarShadowBuffer<UniqueTriangle> UniqueTriangles
	{
		get { return _uniqueTriangles; }
		set { _uniqueTriangles = value; }
	}
}

public class CarShadowUtils
{
	/// <summary>
	/// Projects points onto a 2D axis in the XZ plane and returns the interval; the fourth point is
	/// included only when quad is true.
	/// </summary>
	static void CalculateProjectInterval(ref Vector2 axis, ref Vector3 t0, ref Vector3 t1, ref Vector3 t2, ref Vector3 t3, out float min, out float max, bool quad = false)
	{
		float dot =  Vec2Vec3Dot(ref axis, ref t0);
		min = dot;
		max = dot;
		dot = Vec2Vec3Dot(ref axis, ref t0);

		if (dot < min)
		{
			min = dot;
		}
		else if (dot > max)
		{
			max = dot;
		}

		dot = Vec2Vec3Dot(ref axis, ref t1);

		if (dot < min)
		{
			min = dot;
		}
		else if (dot > max)
		{
			max = dot;
		}

		dot = Vec2Vec3Dot(ref axis, ref t2);

		if (dot < min)
		{
			min = dot;
		}
		else if (dot > max)
		{
			max = dot;
		}

		if (quad)
		{
			dot = Vec2Vec3Dot(ref axis, ref t3);

			if (dot < min)
			{
				min = dot;
			}
			else if (dot > max)
			{
				max = dot;
			}
		}
	}

	static bool AxisSeparate(ref Vector2 axis, ref Vector3 t0, ref Vector3 t1, ref Vector3 t2, ref Vector3 q0, ref Vector3 q1, ref Vector3 q2, ref Vector3 q3)
	{
		float tMin, tMax;
		CalculateProjectInterval(ref axis, ref t0, ref t1, ref t2, ref t2, out tMin, out tMax);

		float qMin, qMax;
		CalculateProjectInterval(ref axis, ref q0, ref q1, ref q2, ref q3, out qMin, out qMax, true);

		// Comparisons are strict, so intervals that only touch still count as overlapping on this
		// axis.
		if (tMin > qMax || qMin > tMax)
		{
			return true;
		}

		return false;
	}

	public static bool IntersectTriangleAABBQuadZeroY(ref Vector3 t0, ref Vector3 t1, ref Vector3 t2, ref Vector3 qlb, ref Vector3 qrt)
	{
		// The box's own axes are tested first with <= and >=, so a triangle that only touches a
		// cell border is not added to that cell.
		if ( (qrt.x <= t0.x) && (qrt.x <= t1.x) && (qrt.x <= t2.x))
		{
			return false;
		}

		if ((qrt.z <= t0.z) && (qrt.z <= t1.z) && (qrt.z <= t2.z))
		{
			return false;
		}

		if ((qlb.x >= t0.x) && (qlb.x >= t1.x) && (qlb.x >= t2.x))
		{
			return false;
		}

		if ((qlb.z >= t0.z) && (qlb.z >= t1.z) && (qlb.z >= t2.z))
		{
			return false;
		}

		// The remaining two corners of the cell, completing the quad for projection.
		Vector3 q0 = new Vector3(qlb.x, 0, qrt.z);
		Vector3 q1 = new Vector3(qrt.x, 0, qlb.z);

		Vector3 v = t1 - t0;
		// Each edge normal in XZ is (-dz, dx): an edge along +x gives axis (0, 1), the z
		// direction.
		Vector2 axis = new Vector2(-v.z, v.x);

		if (AxisSeparate(ref axis, ref t0, ref t1, ref t2, ref qlb, ref qrt, ref q0, ref q1))
		{
			return false;
		}

		v = t2 - t1;
		axis = new Vector2(-v.z, v.x);

		if (AxisSeparate(ref axis, ref t0, ref t1, ref t2, ref qlb, ref qrt, ref q0, ref q1))
		{
			return false;
		}

		v = t0 - t2;
		axis = new Vector2(-v.z, v.x);

		if (AxisSeparate(ref axis, ref t0, ref t1, ref t2, ref qlb, ref qrt, ref q0, ref q1))
		{
			return false;
		}

		return true;
	}

	public static void GetTriangleBoundsZeroY(ref Vector3 t0, ref Vector3 t1, ref Vector3 t2, out Vector3 qlb, out Vector3 qrt)
	{
		qlb.x = MathUtils.Min(t0.x, t1.x, t2.x);
		qlb.z = MathUtils.Min(t0.z, t1.z, t2.z);
		qlb.y = 0;

		qrt.x = MathUtils.Max(t0.x, t1.x, t2.x);
		qrt.z = MathUtils.Max(t0.z, t1.z, t2.z);
		qrt.y = 0;
	}

	public static float Vec2Vec3Dot(ref Vector2 v0, ref Vector3 v1)
	{
		// Ignores the Vector3's y; the Vector2's y pairs with z.
		return v0.x * v1.x + v0.y * v1.z;
	}

	public static float Vec4Vec3Dot(ref Vector4 v0, ref Vector3 v1)
	{
		return v0.x * v1.x + v0.y * v1.y + v0.z * v1.z + v0.w;
	}

	public static void ProjectVectorToYPlane(ref Vector3  vec, ref Vector3 position)
	{
		// Places vec at height position.y along the horizontal direction of vec - position, at
		// horizontal distance |pv| divided by the cosine of its angle to the horizontal: pv (3, 4,
		// 0) gives m 5, cosine 0.6 and k about 8.33.
		Vector3 pv = vec - position;
		float m = pv.magnitude;
		Vector3 p0 = new Vector3(pv.x, 0, pv.z);
		p0.Normalize();
		pv.Normalize();
		float p = pv.x * p0.x + pv.z * p0.z;
		float k = m / p;
		vec.x = p0.x * k + position.x;
		vec.y = position.y;
		vec.z = p0.z * k + position.z;
	}

	public static Vector3 Vect3Lerp(ref Vector3 v0, ref Vector3 v1, float t)
	{
		// t is not clamped, so values outside 0 to 1 extrapolate past the endpoints.
		return v0 + (v1 - v0) * t;
	}
}
