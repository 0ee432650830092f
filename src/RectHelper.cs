/*
 * Offers one static helper that returns a rectangle shifted by a vector, keeping its size.
 */
using UnityEngine;

public class RectHelper : MonoBehaviour {

	public static Rect AddToRect(Rect rect, Vector2 vec) {
		return( new Rect(rect.x + vec.x, rect.y + vec.y, rect.width, rect.height) );
	}
}
