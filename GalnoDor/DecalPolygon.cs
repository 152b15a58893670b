/*
 * Clips a polygon, held as a list of vertices, against a plane and keeps the part on the plane's
 * negative side.
 */
using UnityEngine;

using System.Collections.Generic;

public class DecalPolygon {

	public List<Vector3> vertices = new List<Vector3> (9);

	public DecalPolygon(params Vector3[] vts) {
		vertices.AddRange (vts);
	}

	/// <summary>
	/// Returns null when no vertex is kept and the same instance when all are kept. Otherwise it
	/// walks the edges in order, adding each kept vertex and the crossing point of every edge that
	/// crosses the plane. A triangle A, B, C with only A kept becomes A, the A-B crossing and the
	/// C-A crossing.
	/// </summary>
	public static DecalPolygon ClipPolygon(DecalPolygon polygon, Plane plane) {
		bool[] sides = new bool[9];
		int trues = 0;
		for (int i = 0; i < polygon.vertices.Count; i++) {
			sides[i] = !plane.GetSide (polygon.vertices [i]);
			if (sides[i]) {
				trues++;
			}
		}
		if (trues == 0) {
			return null;
		}
		if (trues == polygon.vertices.Count) {
			return polygon;
		}
		DecalPolygon outPolygon = new DecalPolygon ();
		for (int i = 0; i < polygon.vertices.Count; i++) {
			int nextIdx = i + 1;
			nextIdx %= polygon.vertices.Count;
			if (sides[i]) {
				outPolygon.vertices.Add (polygon.vertices[i]);
			}
			if (sides[i] != sides[nextIdx]) {
				Vector3 segA = polygon.vertices[nextIdx];
				Vector3 segB = polygon.vertices[i];
				Vector3 newVertex = LineCast(plane, segA, segB);
				outPolygon.vertices.Add (newVertex);
			}
		}
		return outPolygon;
	}

	/// <summary>
	/// Casts a ray from a toward b and returns the point where it meets the plane.
	/// </summary>
	static Vector3 LineCast(Plane plane, Vector3 a, Vector3 b) {
		float dist;
		Ray ray = new Ray (a, b - a);
		plane.Raycast (ray, out dist);
		return ray.GetPoint (dist);
    }
}
