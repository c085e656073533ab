using UnityEngine;

public class AdManager : MonoBehaviour {

	public static AdManager Instance = null;

	// Stored by the remove-ads purchase, which is not in this code.
	private const string Key_Ad_Removed = "Key_Ad_Removed";

	void Awake()
	{
		Instance = this;
	}

	public bool IsAdRemoved()
	{
		return PlayerPrefs.GetInt (Key_Ad_Removed, 0) > 0;
	}
}
