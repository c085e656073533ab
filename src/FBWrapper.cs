/*
 * Starts the Facebook SDK when the scene starts, marks the app as active and logs a launch event
 * carrying the stored launch count. It also offers feed-share calls that need a logged-in user.
 * Initialization, login and share calls are asynchronous: each share call that finds no login
 * starts a login and returns, so sharing needs a second call after login succeeds. Login and share
 * responses both go to HandleResult, which only logs them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Facebook.Unity;

public class FBWrapper : MonoBehaviour {	


	/// <summary>
	/// Set in Awake with no duplicate check, so it points at whichever instance woke last.
	/// </summary>
	public static FBWrapper Instance;

	void Awake()
	{
		Instance = this;
	}


	// Use this for initialization
	void Start () {		
		CallFBInit();
	}

	private void CallFBInit()
	{
		// If Init has not yet run, the launch event is logged later, from OnInitComplete.
		if (!FB.IsInitialized) {
			FB.Init(OnInitComplete, OnHideUnity);
		} else {
			FB.ActivateApp();
			// The launch count is passed as a string. PlayerPrefManager.Instance must already be
			// set here.
			FBAnalyticLog("GAME_LAUNCH", "" + PlayerPrefManager.Instance.GetGameLaunches());
		}
	}

	private void OnInitComplete()
	{
		Debug.Log("FB.Init completed: Is user logged : " + FB.IsLoggedIn);
		FB.ActivateApp();
		FBAnalyticLog("GAME_LAUNCH", "" + PlayerPrefManager.Instance.GetGameLaunches());
	}

	/// <summary>
	/// Every event goes out under one event name; userAction becomes the content id. The success
	/// field is added only when actionType is not null.
	/// </summary>
	public void FBAnalyticLog (string userAction, string actionType)
	{
		var dict = new Dictionary<string, object>();
		dict["fb_content_id"] = userAction;
		if(actionType != null)
			dict["fb_success"] = actionType;
		FB.LogAppEvent("fb_mobile_tutorial_completion", null, dict);
	}

	private void OnHideUnity(bool isGameShown)
	{
	}

	public void ActivateApp() 
	{
		// Going through CallFBInit makes the init callback do the activation and also log a launch
		// event.
		if (!FB.IsInitialized) {
			CallFBInit();
		} else {
			FB.ActivateApp();
		}
	}

	public string FeedToId = string.Empty;
	public string FeedLink = "https://play.google.com/store/apps/details?id=com.fennenia.runmaster";
	public string FeedTitle = "Run Master";
	public string FeedCaption = "Play and Get into Madness of Running";
	public string FeedDescription = "Download new trendy game on android. Game is very addictive and fun. Keep Running until you die.";
	public string FeedPicture = "https://lh3.googleusercontent.com/V4ubLn7mQr7xazpScitdYerHP4AaAhazqXcFV2fSlb3XyP-sStpTZq0IrfJJpIOgQ2Hc=w300-rw";
	private Dictionary<string, string[]> FeedProperties = new Dictionary<string, string[]>();

	public void CallFeedShare()
	{
		// No share happens on this call; the caller must call again once login completes.
		if (!FB.IsLoggedIn) {
			FBLogin();
			return;
		}
		FB.FeedShare (string.Empty, new Uri (FeedLink), FeedTitle, FeedCaption, FeedDescription, new Uri (FeedPicture), string.Empty, HandleResult);
	}

	public void CallShare_GameScore(int score)
	{
		if (!FB.IsLoggedIn) {
			FBLogin();
			return;
		}

		// Score 120 gives the title "My Runner Score : 120", which is passed in the caption slot.
		// The two fixed texts are joined as the description.
		string caption = FeedDescription + "\n" + FeedCaption;
		string title = "My Runner Score : " + score;

		FB.FeedShare (string.Empty, new Uri (FeedLink), FeedTitle, title, caption, new Uri (FeedPicture), string.Empty, HandleResult);
	}


	private void FBLogin()
	{
		var permissions = new List<string>();
		permissions.Add("public_profile");
		permissions.Add("email");
		permissions.Add("user_friends");
		FB.LogInWithReadPermissions(permissions, HandleResult);
	}

	private string LastResponse = string.Empty;

	/// <summary>
	/// Checks run in order: null, error, cancelled, non-empty raw result, then empty. Only the
	/// first match is recorded in LastResponse.
	/// </summary>
	protected void HandleResult(IResult result) {
		if (result == null) {
			LastResponse = "Null Response\n";
			Debug.Log(LastResponse);			
			return;
		}

		// Some platforms return the empty string instead of null.
		if (!string.IsNullOrEmpty(result.Error)) {
			LastResponse = "Error Response:\n" + result.Error;
			Debug.Log(result.Error);
		} else if (result.Cancelled) {
			LastResponse = "Cancelled Response:\n" + result.RawResult;
			Debug.Log(result.RawResult);
		} else if (!string.IsNullOrEmpty(result.RawResult)) {
			LastResponse = "Success Response:\n" + result.RawResult;
			Debug.Log(result.RawResult); 

		} else {
			LastResponse = "Empty Response\n";
		 	Debug.Log(LastResponse);

		}
	}
}
