/*
 * Describes a plane by an origin and two unnormalised axes, with coordinates expressed as
 * fractions of each axis. It turns rays into plane coordinates and builds matrices that map world
 * points into a decal's box on the plane.
 */
using UnityEngine;

public class ProjectionPlane
{
	private Vector3 _origin;
	private Vector3 _axisX;
	private Vector3 _axisY;
	private Vector3 _normal;

	public ProjectionPlane(Vector3 origin, Vector3 axisX, Vector3 axisY)
	{
		_origin = origin;
		_axisX = axisX;
		_axisY = axisY;
		_normal = Vector3.Cross(_axisX, _axisY).normalized;
	}

	public Vector2 intersectRay(Ray ray)
	{
		// A ray parallel to the plane makes the denominator zero, so the result is not finite.
		float distance = Vector3.Dot(_origin - ray.origin, _normal) / Vector3.Dot(ray.direction, _normal);
		Vector3 hitPoint = ray.origin + distance * ray.direction;
		Vector3 local = hitPoint - _origin;
		// Dividing by the squared length gives the fraction of the axis, for example 1.0 at the
		// axis tip.
		float x = Vector3.Dot(local, _axisX) / Vector3.Dot(_axisX, _axisX);
		float y = Vector3.Dot(local, _axisY) / Vector3.Dot(_axisY, _axisY);
		return new Vector2(x, y);
	}

	public Matrix4x4 worldToDecal(Vector2 centerInPlane, Vector2 sizeInMeters, float angle)
	{
		Quaternion rotation = Quaternion.AngleAxis(angle, _normal);
		Vector3 center = _origin + _axisX * centerInPlane.x + _axisY * centerInPlane.y;
		Vector3 u = rotation * (0.5f * _axisX.normalized / sizeInMeters.x);
		Vector3 v = rotation * (0.5f * _axisY.normalized / sizeInMeters.y);
		Vector3 n = _normal;

		var matrix = new Matrix4x4();
		// A point d along the rotated axis maps to 0.5 + 0.5 * d / size, so 0 to 1 covers -size to
		// +size around the centre. Row 2 gives the signed distance along the normal.
		matrix.SetRow(0, new Vector4(u.x, u.y, u.z, 0.5f - Vector3.Dot(u, center)));
		matrix.SetRow(1, new Vector4(v.x, v.y, v.z, 0.5f - Vector3.Dot(v, center)));
		matrix.SetRow(2, new Vector4(n.x, n.y, n.z, -Vector3.Dot(n, center)));
		matrix.SetRow(3, new Vector4(0f, 0f, 0f, 1f));
		return matrix;
	}
}
