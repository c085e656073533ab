using UnityEngine;

public class AppInfo : MonoBehaviour {

	public static AppInfo Instance = null;

	// This game's package, set in the scene.
	public string BUNDLE_ID;

	void Awake()
	{
		Instance = this;
	}
}
