/*
 * Draws the twelve edges of a box of the given size, turned about its center by the rotation, as
 * gizmo lines.
 */
using UnityEngine;

public static class GizmosUtils {

	public static void DrawRotatedWireCube(Vector3 center, Vector3 size, Quaternion rotation) {
		Vector3 a = center, b = center;
		// a and b are opposite corners of the box. For example, with an identity rotation, center
		// at zero and size (2,2,2), a is (-1,-1,-1) and b is (1,1,1).
		a -= (rotation * size) * .5f;
		b += (rotation * size) * .5f;

		var dx = rotation * new Vector3( size.x, 0		, 0		);
		var dy = rotation * new Vector3( 0		, size.y, 0		);
		var dz = rotation * new Vector3( 0		, 0		, size.z);

		var lbb = a;
		var rbb = a + dx;
		var rfb = a + dx + dy;
		var lfb = a + dy;

		// b equals a + dx + dy + dz, so these four back-from-b corners are the a-side corners
		// shifted by dz.
		var lbf = b - dx - dy;
		var rbf = b - dy;
		var rff = b;
		var lff = b - dx;

		Gizmos.DrawLine(lbf, rbf);
		Gizmos.DrawLine(rbf, rff);
		Gizmos.DrawLine(rff, lff);
		Gizmos.DrawLine(lff, lbf);

		Gizmos.DrawLine(lbb, lbf);
		Gizmos.DrawLine(rbb, rbf);
		Gizmos.DrawLine(rfb, rff);
		Gizmos.DrawLine(lfb, lff);

		Gizmos.DrawLine(lbb, rbb);
		Gizmos.DrawLine(rbb, rfb);
		Gizmos.DrawLine(rfb, lfb);
		Gizmos.DrawLine(lfb, lbb);
	}
}
