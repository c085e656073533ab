/*
 * Loads in-game promotions from a spreadsheet. First it shows the JSON cached in PlayerPrefs, or a
 * bundled resource if nothing is cached. Then it fetches the sheet over the network and replaces
 * the list only when the sheet's version cell differs from the stored one. promoList and
 * promoVersion are static, so they outlive scene changes. A later scene's Start reuses the list
 * instead of fetching again. GamePromoUI receives each new list.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GamePromotion : MonoBehaviour
{
	public static GamePromotion Instance;
	
    private static string CATEGORY_END   = "####";
	public  string GSHEET_BASE_URL        = "https://spreadsheets.google.com/tq?key="; // Where the sheet is fetched from
	public  string GSHEET_FILE_KEY        = "ENTER_FILE_KEY"; // Key of your Google spreadsheet document

	private const string KEY_PROMO_VERSION = "KEY_PROMO_VERSION";
	private const string KEY_PROMO_JSON    = "KEY_PROMO_JSON";

    private static string promoVersion= "-1";

    public bool showAdOnStart;

	private static List<MyPromo> promoList;

	void Awake()
	{
		// Only the first instance survives scene loads; later copies destroy themselves before
		// touching state.
		if(Instance) {
			DestroyImmediate(gameObject);
			return;
		}

		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void Start ()
	{
		if (promoList == null)
			StartCoroutine(Init());
		else {
		  if (GamePromoUI.Instance != null)
				GamePromoUI.Instance.UpdateGamePromoList (promoList, showAdOnStart);
		}
	}

	public List<MyPromo> getPromoList()
	{
		return promoList;
	}



	IEnumerator Init()
	{
		// The default "-1" means any version from the network counts as new.
		promoVersion = PlayerPrefs.GetString (KEY_PROMO_VERSION, "-1");
		// A failed local parse is only logged, so the network check below still runs.
		try
		{		
			string prefJsonData = PlayerPrefs.GetString (KEY_PROMO_JSON, string.Empty);
			if (prefJsonData == null || prefJsonData.Length == 0) {				
				prefJsonData = Resources.Load<TextAsset> ("GamePromo").text;
			}
			UpdateJsonAndGameUI (prefJsonData, false);
		} 
		catch(Exception ex)
		{
			Logger.Log ("Parsing Exception <-- Error :: " + ex.ToString ());
		}

		yield return StartCoroutine(CheckForGamePromotions());
	}


	void UpdateJsonAndGameUI(String prefJsonData, bool updateData)
	{				
		if (prefJsonData == null || prefJsonData.Length == 0) {
			return;
		}
		List<MyPromo> myPromoList = parseForAppPromotion (prefJsonData, updateData);
		if (myPromoList != null) {
			promoList = myPromoList;
			if (GamePromoUI.Instance != null) {	
				// Cached or bundled data passes true as the UI flag, and network data passes
				// false.
				GamePromoUI.Instance.UpdateGamePromoList (promoList, !updateData);
			}
		} else
			Logger.Log ("promoList is NULL");
	}
	




	IEnumerator CheckForGamePromotions ()
	{		
		
		string url = GSHEET_BASE_URL + WWW.EscapeURL (GSHEET_FILE_KEY);
		WWW www = new WWW (url);
		yield return www;

		Logger.Log (www.text);

		if (!string.IsNullOrEmpty (www.error))
			Logger.Log ("CheckForGamePromotions <-- Error :: " + www.error);
		else {			
			UpdateJsonAndGameUI (www.text, true);
		}
					
		yield return null;
	}
	
	public static List<MyPromo> parseForAppPromotion(String prefJsonData, bool updateData)
	{
		// An unusable sheet yields an empty list, not null. A null result means only "same
		// version, keep the current list".
		GSheet gSheet = getGSheetFromJson (prefJsonData);
		List<MyPromo> promoList = new List<MyPromo>();
		if (gSheet == null || gSheet.getTable() == null || gSheet.getTable().getRows() == null) {
			return promoList;
		}

		int startIndex = getStartIndex (gSheet);
		// Rows are read from after the first "####" marker up to the next one. For rows 0 "####",
		// 1 data, 2 data, 3 "####", only rows 1 and 2 are read.
		for (int i = startIndex; i < gSheet.getTable().getRows().Length; i++) {
			Rows rows = gSheet.getTable().getRows () [i];
			if (rows.getC () [0] == null && rows.getC () [1] == null && rows.getC () [2] == null)
				continue;

			string title = getValue (rows.getC () [0]);
			if (title != null && title.Contains (CATEGORY_END))
				break;
			else {
				// On network data, each non-empty column-0 cell is treated as a version. A match
				// aborts the parse. A new value is saved together with the whole raw response,
				// which becomes the next launch's cache.
				if (updateData && !string.IsNullOrEmpty(title)) {
					if (promoVersion.Equals(title)) {
						Logger.Log ("GamePromotion -- returns as version is same :: " + title + " & updateData :: " + updateData);
						return null;
					}
					Logger.Log ("GamePromotion -- Promo version is :: " + title);

					promoVersion = title;
					PlayerPrefs.SetString (KEY_PROMO_VERSION, promoVersion);
					PlayerPrefs.SetString (KEY_PROMO_JSON, prefJsonData);
					PlayerPrefs.Save ();
				}

				MyPromo promo = new MyPromo (getValue(rows.getC()[1]), getValue(rows.getC()[2]), getValue(rows.getC()[3]), getValue(rows.getC()[4]), getValue(rows.getC()[5]), getValue(rows.getC()[6])); 
				// Column 7 is read only when the sheet declares more than seven columns.
				if (promo != null && gSheet.getTable().getCols().Length > 7)
					promo.setFullPromo (getValue (rows.getC () [7]));
				
				if (promo != null) {									
					// Promotions for this app's own bundle id are left out. Without AppInfo,
					// nothing is filtered.
					if (AppInfo.Instance != null && !promo.getPackageName().Equals(AppInfo.Instance.BUNDLE_ID)) {
						promoList.Add (promo);
					} else if (AppInfo.Instance == null) {
						promoList.Add (promo);
					}
				}
			}

		}

		return promoList;
	}

	public static GSheet getGSheetFromJson(string jsonData) 
	{
		GSheet gSheet = null;

		// "abc({...});" becomes "{...}". A "(" at index 0 is left in place, because the check is
		// start > 0.
		int start = jsonData.IndexOf("(");
		if(start > 0)
			jsonData = jsonData.Substring(start + 1);

		int end = jsonData.IndexOf(");");
		if(end > 0)
			jsonData = jsonData.Substring(0, end);

		Logger.Log ("Final jsonData : " + jsonData );

		gSheet = JsonUtility.FromJson<GSheet>(jsonData.Trim());		

		Logger.Log ("gSheet : " + gSheet.ToString());

		return gSheet;
	}

	public static int getStartIndex(GSheet gSheet)
	{
		int index = 0;
		for (int i = 0; i < gSheet.getTable().getRows().Length; i++) {
			Rows rows = gSheet.getTable().getRows () [i];
			string title = getValue (rows.getC () [0]);
			// Returns 0 when no marker exists, so parsing then starts at the first row.
			if (title != null && title.Contains (CATEGORY_END)) {
				index = i + 1;
				break;
			}
		}

		return index;
	}

	public static string getValue(C c)
	{
		if (c == null)
			return string.Empty;
		return c.getV ();
	}

	public static string getNumber(C c)
	{
		if (c == null)
			return "0";
		return c.getV ();
	}
}
