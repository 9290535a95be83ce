/*
 * Save access with no effect: GetSaves returns null, ResetSaves does nothing.
 */
using UnityEngine;

public class HMSavesCatcher
{
	public static string GetSaves() {
		return null;
	}

	public static void ResetSaves() {

	}
}
