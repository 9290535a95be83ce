using UnityEngine;

public class HMSavesCatcher
{
	/// <summary>
	/// Always returns null.
	/// </summary>
	public static string GetSaves() {
		string res = null;
		return res;
	}

	public static void ResetSaves() {

	}
}
