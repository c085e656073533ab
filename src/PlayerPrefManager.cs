/*
 * Stores player progress, such as best score, gems, unlocked players and rating state, as
 * PlayerPrefs values. It also counts game launches. The first instance keeps itself across scenes
 * and adds one to the stored launch count. The static IsGameLaunched flag keeps a recreated
 * instance from counting the same run twice. The play count is held only in memory and restarts at
 * zero every run.
 */
using UnityEngine;

public class PlayerPrefManager: MonoBehaviour {

	public static PlayerPrefManager Instance = null;

	//Keys for accessing Player Pref Data
	private const string Key_Game_Launches = "Key_Game_Launches";
	private const string Key_Best_Score = "Key_Best_Score";
	private const string Key_Total_Jems = "Key_Total_Jems";

	private const string Key_Player_LockedORUnLockedState = "Key_Player_LockedORUnLockedState";

	private const string Key_User_Rated_Game = "Key_User_Rated_Game";

	private static bool IsGameLaunched = false;
	private static int gamePlayCount=0;

	void Awake()
	{
		if(Instance) {
			DestroyImmediate(gameObject);
			return;
		}

		if (Instance == null 
			&& !IsGameLaunched)
		{
			// From 4 stored launches, this stores 5.
			int c = GetGameLaunches() + 1;
			SetGameLaunches(c);
			IsGameLaunched = true;
		}			

		Instance = this;
		DontDestroyOnLoad (this);
	}

	// Use this for initialization
	void Start () {		
	}

	public int GetGamePlayCount()
	{
		return gamePlayCount;
	}
	public void IncreamentGamePlayCount()
	{
		gamePlayCount = gamePlayCount +1;
	}

	void SetGameLaunches (int gameLauches)
	{
		PlayerPrefs.SetInt (Key_Game_Launches, gameLauches);
	}

	public int GetGameLaunches ()
	{
		return PlayerPrefs.GetInt (Key_Game_Launches, 0);
	}

	public int GetBestScore ()
	{
		return PlayerPrefs.GetInt (Key_Best_Score, 0);
	}

	public void SetBestScore (int score)
	{
		PlayerPrefs.SetInt (Key_Best_Score, score);
	}

	public int GetTotalJems()
	{
		return PlayerPrefs.GetInt (Key_Total_Jems, 0);
	}
	public void SetTotalJems(int jems)
	{
		PlayerPrefs.SetInt (Key_Total_Jems, jems);
	}

	public bool IsPlayerUnLocked (int playerIndex)
	{
		// Player 0 is always unlocked. Any other player needs its own key, such as
		// "Key_Player_LockedORUnLockedState_3", to hold a value above 0; a missing key reads as 0,
		// which means locked.
		if (playerIndex == 0)
			return true;
		if (PlayerPrefs.GetInt (Key_Player_LockedORUnLockedState + "_" + playerIndex) > 0) {			
			return true;
		}
		return false;
	}

	public void SetPlayerToUnLock(int playerIndex)
	{
		PlayerPrefs.SetInt (Key_Player_LockedORUnLockedState + "_" + playerIndex, 1);
	}

	public int GetUserRatedStatus()
	{
		// Returns 0 until SetUserRatedStatusToClicked stores 1.
		return PlayerPrefs.GetInt (Key_User_Rated_Game, 0);
	}
	public void SetUserRatedStatusToClicked()
	{
		PlayerPrefs.SetInt (Key_User_Rated_Game, 1);
	}
}
