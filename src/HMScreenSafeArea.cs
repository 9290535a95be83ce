/*
 * Returns a fixed safe-area rect at the origin with width and height 1.
 */
using UnityEngine;

public class HMScreenSafeArea
{
	public static Rect GetScreenSafeRect () {
		return new Rect (0, 0, 1, 1);
	}
}
