/*
 * Returns a point offset perpendicular to a 2D line, for drawing normals.
 */
using UnityEngine;

public class GeometryUtils {
	public static Vector3 BuildNormalFromLine(float x1, float y1, float x2, float y2, float x3, float y3, float length) {
		float dirX = x2 - x1;

		float dirY = y2 - y1;

		float dirL = Mathf.Sqrt(dirX * dirX + dirY * dirY);

		dirX /= dirL;

		dirY /= dirL;

		float tmp = dirX;

		// This turns the unit direction 90 degrees counterclockwise. For a line from (0,0) to
		// (2,0), a point (1,0) and length 3, the direction (1,0) becomes (0,1) and the result is
		// (1,3,0).
		dirX = -dirY;

		dirY = tmp;

		Vector3 normalStart = new Vector3();

		normalStart.x = x3 + length * dirX;

		normalStart.y = y3 + length * dirY;

		normalStart.z = 0;
		
		return normalStart;
	}
	
	public static Vector3 BuildNormalFromLineCenter(float x1, float y1, float x2, float y2, float length) {
		return BuildNormalFromLine(x1, y1, x2, y2, (x2 + x1) / 2, (y2 + y1) / 2, length);
	}
}
