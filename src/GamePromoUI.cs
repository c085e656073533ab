/*
 * Fills and shows cross-promotion dialogs: a split dialog with two promo slots and a full dialog
 * with one. Start finds the child widgets by name and then loads any promo list that GamePromotion
 * already holds. UpdateGamePromoList restarts a coroutine chain that downloads promo images into
 * the slots until two downloads succeed, marks the promo ready, and then downloads app icons.
 * showGamePromoUI shows a dialog only when the game is not being played, the promo is ready and a
 * shared request counter allows it. Click handlers open store URLs and log analytics, and
 * IsAppInstalled asks the Android package manager so promos for installed apps are skipped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;


using AOT;


public class GamePromoUI : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so the most recently awakened instance is the one other code reaches.
	/// </summary>
	public static GamePromoUI Instance = null;

	public GameObject spiltPromoDialog;
	public GameObject fullPromoDialog;

	private RawImage spilt_promoImage_1;
	private RawImage spilt_promoImage_2;
	private RawImage full_promoImage;

	private RawImage spilt_appIcon_1;
	private RawImage spilt_appIcon_2;
	private RawImage full_appIcon;

	private Text spilt_title_1;
	private Text spilt_title_2;
	private Text full_title;

	private Text spilt_desc_1;
	private Text spilt_desc_2;
	private Text full_desc;

	//INIT
	private bool dontConsiderAppInstall = false;
	/// <summary>
	/// Counts images placed during the current loading pass; reaching two makes the promo ready.
	/// </summary>
	private int gamePromoAddedCount = 0;
	private bool gamePromoIsReady = false;
	/// <summary>
	/// Holds the promo in the full dialog or in split slot one; showGamePromoUI and loadAppIcon
	/// read it to pick the full or split layout.
	/// </summary>
	private MyPromo gamePromo_1 = null;
	private MyPromo gamePromo_2 = null;
	private const string DEFAULT_DEV_URL = "market://search?q=pub:Sample Studio";

	[TooltipAttribute("Show Promo Ad on First Game Launch")]
	private bool showAdOnStart = false;

	private GameState gameState;
	/// <summary>
	/// Static, so the throttling count is shared by every instance and survives scene reloads.
	/// </summary>
	private static int requestCount = 0;
	private int showPromoOnEvery = 4; //show this promo every "showPromoOnEvery" time


	void Awake()
	{
		Instance = this;
	}
	// Use this for initialization
	void Start () {
		InitObjects ();
		if (GamePromotion.Instance.getPromoList() != null) {
			UpdateGamePromoList(GamePromotion.Instance.getPromoList(), showAdOnStart);
		}
		// With ads removed, the promo appears on every sixth request instead of every fourth.
		if (AdManager.Instance.IsAdRemoved ())
			showPromoOnEvery = 6;
	}

	void OnEnable()
	{
		GameManager.GameStateChanged += OnGameStateChanged;
	}

	void OnDisable()
	{
		GameManager.GameStateChanged -= OnGameStateChanged;
	}

	private void OnGameStateChanged(GameState newState, GameState oldState)
	{
		Debug.Log("GameState::" + newState + " ::oldState::" + oldState);
		gameState = newState;
	}

	private void InitObjects()
	{
		GameObject obj = null;
		if(spiltPromoDialog != null)
		{
			obj = getChildGameObject(spiltPromoDialog, "PromoImage_1");
			if(obj != null)
			{
				spilt_promoImage_1 = obj.GetComponent<RawImage>();
			}

			obj = getChildGameObject(spiltPromoDialog, "PromoImage_2");
			if(obj != null)
			{
				spilt_promoImage_2 = obj.GetComponent<RawImage>();
			}

			obj = getChildGameObject(spiltPromoDialog, "AppIcon_1");
			if(obj != null)
			{
				spilt_appIcon_1 = obj.GetComponent<RawImage>();
			}

			obj = getChildGameObject(spiltPromoDialog, "AppIcon_2");
			if(obj != null)
			{
				spilt_appIcon_2 = obj.GetComponent<RawImage>();
			}

			obj = getChildGameObject(spiltPromoDialog, "Title_1");
			if(obj != null)
			{
				spilt_title_1 = obj.GetComponent<Text>();
			}

			obj = getChildGameObject(spiltPromoDialog, "Title_2");
			if(obj != null)
			{
				spilt_title_2 = obj.GetComponent<Text>();
			}

			obj = getChildGameObject(spiltPromoDialog, "Desc_1");
			if(obj != null)
			{
				spilt_desc_1 = obj.GetComponent<Text>();
			}
			
			obj = getChildGameObject(spiltPromoDialog, "Desc_2");
			if(obj != null)
			{
				spilt_desc_2 = obj.GetComponent<Text>();
			}
		}

		if(fullPromoDialog != null)
		{
			obj = getChildGameObject(fullPromoDialog, "PromoImage_full");
			if(obj != null)
			{
				full_promoImage = obj.GetComponent<RawImage>();
			}

			obj = getChildGameObject(fullPromoDialog, "AppIcon_full");
			if(obj != null)
			{
				full_appIcon = obj.GetComponent<RawImage>();
			}

			obj = getChildGameObject(fullPromoDialog, "Title_full");
			if(obj != null)
			{
				full_title = obj.GetComponent<Text>();
			}

			obj = getChildGameObject(fullPromoDialog, "Desc_full");
			if(obj != null)
			{
				full_desc = obj.GetComponent<Text>();
			}
		}
	}

	private GameObject getChildGameObject(GameObject fromGameObject, string withName) 
	{
		// Passing true includes inactive children; the search also covers the root, and the first
		// name match in hierarchy order wins.
		Transform[] ts = fromGameObject.transform.GetComponentsInChildren<Transform>(true);
		foreach (Transform t in ts) 
		{
			if (t.gameObject.name == withName) 
				return t.gameObject;
		}
		return null;
	}

	/// <summary>
	/// Returns true when an open dialog was closed, so the caller can treat the back press as
	/// handled.
	/// </summary>
	public bool HandleBackPress()
	{
		if(fullPromoDialog.activeSelf)
		{
			fullPromoDialog.SetActive(false);
			spiltPromoDialog.SetActive(false);
			FBWrapper.Instance.FBAnalyticLog("GAME_FULL_PROMO_BACK_PRESS",null);
			return true;
		}
		else if(spiltPromoDialog.activeSelf)
		{
			fullPromoDialog.SetActive(false);
			spiltPromoDialog.SetActive(false);
			FBWrapper.Instance.FBAnalyticLog("GAME_SPLIT_PROMO_BACK_PRESS",null);
			return true;
		}
		return false;
	}

	public bool isPromoReady()
	{
		return gamePromoIsReady;
	}

	public void showGamePromoUI()
	{
		Logger.Log ("GamePromotion:: showGamePromoUI");
		if (GameManager.Instance.GameState == GameState.Playing)
		{
			Logger.Log ("GamePromotion:: return GameState.Playing");
			return;
		}
		if (!gamePromoIsReady) 
		{
			Logger.Log ("GamePromotion:: return gamePromoIsReady is FALSE");
			return;
		}

		// The counter is read before it is incremented. With showPromoOnEvery at 4, requests that
		// read 0, 4 and 8 show a dialog, while those that read 1, 2 and 3 return here.
		if (requestCount++ % showPromoOnEvery != 0) 
		{
			Logger.Log ("GamePromotion:: return showPromoOnEvery - " + showPromoOnEvery + " requestCount - " + requestCount);
			return;
		}

		// The full dialog is used only when slot one holds a full promo; otherwise the split
		// dialog is shown.
		if (gamePromo_1 != null && gamePromo_1.isPromoFull())
		{
			Logger.Log ("GamePromotion:: show Full GamePromoUI");
			fullPromoDialog.SetActive(true);
			spiltPromoDialog.SetActive(false);
			FBWrapper.Instance.FBAnalyticLog("GAME_FULL_PROMO_SHOWN",null);
		}
		else
		{
			Logger.Log ("GamePromotion:: show Split GamePromoUI");
			spiltPromoDialog.SetActive(true);
			fullPromoDialog.SetActive(false);
			FBWrapper.Instance.FBAnalyticLog("GAME_SPLIT_PROMO_SHOWN",null);
		}
	}

	public void UpdateGamePromoList(List<MyPromo> promoList, bool showPromo)
	{
		if (promoList == null || promoList.Count == 0) 
		{
			return;
		}

		Logger.Log ("GamePromotion:: UpdateGamePromoList count :: " + promoList.Count);
		// Cancels any image or icon loads still running from an earlier list before the counters
		// are reset, so the old loads cannot write into the slots.
		StopAllCoroutines ();
		gamePromoAddedCount = 0;
		dontConsiderAppInstall = false;
		StartCoroutine (updateGameUI (promoList, showPromo));
	}

	private IEnumerator updateGameUI(List<MyPromo> promoList, bool showPromo)
	{
		if (promoList == null || promoList.Count == 0) 
		{
			yield return null;
		}
		yield return loadPromoImages (promoList, showPromo);
		// Fallback pass: when fewer than two images loaded, installed apps are no longer excluded
		// and shown counts are reset. The whole list is then retried, starting again from slot
		// one.
		if (gamePromoAddedCount < 2) {
			gamePromoAddedCount = 0;
			dontConsiderAppInstall = true;
			for(var i = 0; i < promoList.Count; i++)
			{
				promoList[i].resetPromoShownCount();
			}
			yield return loadPromoImages (promoList, showPromo);
		}
		yield return null;
	}

	
	private IEnumerator loadPromoImages(List<MyPromo> promoList, bool showPromo)
	{
		gamePromoIsReady = false;
		for(var i = 0; i < promoList.Count; i++)
		{
			// The count is checked at the top of the next iteration. If the second image comes
			// from the last item, the loop ends without reaching this point, and the check after
			// the loop makes the promo ready instead.
			if (gamePromoAddedCount >= 2)
			{
				Logger.Log ("GamePromotion:: loadPromoImages :: break :: gamePromoAddedCount >= 2");
				gamePromoIsReady = true;
				StartCoroutine(loadAppIcon());
				if (showPromo)
					showGamePromoUI();
				break;
			}

			MyPromo promo = promoList[i];
			// Skips promos whose app is installed and promos already counted three or more times.
			if (!IsAppInstalled(promo.getPackageName()) && promo.getPromoShownCount() < 3)
			{
				Logger.Log ("GamePromotion:: loadPromoImages :: " + promo.getImageLink());
				WWW www = new WWW(promo.getImageLink());

				//wait for download to complete
				yield return www;
				Logger.Log ("GamePromotion:: loadPromoImages :: download Complete");
				if (www.error == null) 
				{
					// Placement order: a full promo goes to the full dialog, the first other
					// success goes to split slot one, and any later success goes to slot two. A
					// full promo also counts toward the two needed.
					if(full_promoImage != null && promo.isPromoFull())
					{
						full_promoImage.texture = www.texture;
						full_title.text = promo.getTitle();
						if(null != full_desc)
						{
							full_desc.text = promo.getDescription();
						}
						gamePromo_1 = promo;
					}
					else if(spilt_promoImage_1 != null && gamePromoAddedCount==0)
					{
						spilt_promoImage_1.texture = www.texture;
						spilt_title_1.text = promo.getTitle();
						if(null != spilt_desc_1)
						{
							spilt_desc_1.text = promo.getDescription();
						}
						gamePromo_1 = promo;
					}
					else if(spilt_promoImage_2 != null)
					{
						spilt_promoImage_2.texture = www.texture;
						spilt_title_2.text = promo.getTitle();
						if(null != spilt_desc_2)
						{
							spilt_desc_2.text = promo.getDescription();
						}
						gamePromo_2 = promo;
					}
					gamePromoAddedCount++;
					// The shown count rises when an image loads, whether or not a dialog is
					// displayed afterwards.
					promo.increamentPromoShownCount();
				} 
				else 
				{
					Logger.Log ("GamePromotion:: loadPromoImages :: www.error :: " + www.error);
				}
			}
		}

		// The readiness check stops the icon load and display from running twice when the loop
		// already did both before breaking.
		if (gamePromoAddedCount >= 2 && !gamePromoIsReady)
		{
			gamePromoIsReady = true;
			StartCoroutine(loadAppIcon());
			if (showPromo)
				showGamePromoUI();
		}
	}

	private IEnumerator loadAppIcon()
	{
		// The full dialog's icon is loaded first; the split icons are then also loaded from the
		// same promos.
		if(gamePromo_1 != null && gamePromo_1.isPromoFull())
		{
			WWW www = new WWW(gamePromo_1.getAppIconLink());
			yield return www;
			if (www.error == null) 
			{
				full_appIcon.texture = www.texture;
				full_appIcon.gameObject.SetActive(true);
			}
			yield return null;
		}

		if(spilt_appIcon_1 != null && gamePromo_1 != null && gamePromo_1.getAppIconLink() != null)
		{
			WWW www = new WWW(gamePromo_1.getAppIconLink());
			yield return www;
			if (www.error == null) 
			{
				spilt_appIcon_1.texture = www.texture;
				spilt_appIcon_1.gameObject.SetActive(true);
			} 
		}

		if(spilt_appIcon_2 != null && gamePromo_2 != null && gamePromo_2.getAppIconLink() != null)
		{
			WWW www = new WWW(gamePromo_2.getAppIconLink());
			yield return www;
			if (www.error == null) 
			{
				spilt_appIcon_2.texture = www.texture;
				spilt_appIcon_2.gameObject.SetActive(true);
			} 
		}
		yield return null;
	}
	//CLOSE BUTTON
	public void OnClickCloseButton()
	{
		// The close button behaves like the back button: it closes both dialogs and logs which
		// dialog was open.
		HandleBackPress();
	}

	public void OnClickMoreGames()
	{
		Application.OpenURL (DEFAULT_DEV_URL);
		FBWrapper.Instance.FBAnalyticLog("GAME_PROMO_MORE",null);
	}

	public void OnClickGamePromo_1()
	{
		// Without a click URL, the click falls back to a store search for the publisher.
		if (gamePromo_1 != null && !string.IsNullOrEmpty(gamePromo_1.getClickUrl()))
		{
			Application.OpenURL (gamePromo_1.getClickUrl());
		}
		else 
		{
			Application.OpenURL (DEFAULT_DEV_URL);
		}

		FBWrapper.Instance.FBAnalyticLog("GAME_PROMO_CLICK_1",null);
	}

	public void OnClickGamePromo_2()
	{
		if (gamePromo_2 != null && !string.IsNullOrEmpty(gamePromo_2.getClickUrl()))
		{
			Application.OpenURL (gamePromo_2.getClickUrl());
		} 
		else 
		{
			Application.OpenURL (DEFAULT_DEV_URL);
		}

		FBWrapper.Instance.FBAnalyticLog("GAME_PROMO_CLICK_2",null);
	}

	/// <summary>
	/// Reports an app as installed when the package manager returns a launch intent for it. A null
	/// intent or a caught exception counts as not installed, and dontConsiderAppInstall makes every
	/// app count as not installed.
	/// </summary>
	private bool IsAppInstalled(string bundleID)
	{
		if(dontConsiderAppInstall)
		{
			return false;
		}
		AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject packageManager = ca.Call<AndroidJavaObject>("getPackageManager");
		
		Logger.Log("GamePromotion:: ********LaunchOtherApp ");
		AndroidJavaObject launchIntent = null;
		try{
			launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage",bundleID);
		}
		catch (Exception ex) {
			Logger.Log("exception" +ex.Message);
		}
		// Releases the Java references created above; the launch intent is released below only
		// when one was returned.
		up.Dispose();
		ca.Dispose();
		packageManager.Dispose();
		
		if(launchIntent == null)
			return false;
		else 
		{
			launchIntent.Dispose();
			return true;
		}

	}

}
