/*
 * Checks the example host end to end: most facts write a promo sheet and pictures into the test's
 * own folder, start Example.dll there as a new dotnet process, type commands into it and match the
 * lines it prints. PlayerPrefs.json is saved into that folder when a process ends, so several Run
 * calls in one fact act as successive launches.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Each test has its own folder: the example runs there as a new process (a fresh launch), with the
// sheet at file://<folder>/ENTER_FILE_KEY and the promo pictures beside it.
public class GameTests
{
	/// <summary>
	/// xUnit builds a new GameTests for every fact, so every fact gets its own empty folder and
	/// PlayerPrefs.json.
	/// </summary>
	readonly string dir = Directory.CreateTempSubdirectory().FullName;

	string Url(string file) { return "file://" + dir + "/" + file; }

	// A promo row: the version, then title, description, package, image, icon, click URL and full.
	// Its pictures are written too.
	string Row(string version, string title, string click = "", string full = "FALSE")
	{
		// The WWW stub ignores the bytes and names the texture by its URL, which RunFrames prints
		// for each shown picture.
		File.WriteAllText(Path.Combine(dir, title + ".png"), "png");
		File.WriteAllText(Path.Combine(dir, title + "_icon.png"), "png");
		string[] cells = { version, title, "about " + title, "p." + title, Url(title + ".png"), Url(title + "_icon.png"), click, full };
		// Gives {"c":[{"v":"2"},{"v":"A"},...]}, columns 0 to 7; values go in unescaped, so none
		// may hold a double quote.
		return "{\"c\":[" + string.Join(",", cells.Select(v => v == null ? "null" : "{\"v\":\"" + v + "\"}")) + "]}";
	}

	static string Sheet(int cols, params string[] rows)
	{
		// Sheet(2, r) gives cb({"table":{"cols":[{},{}],"rows":[r]}}); the column list only sets
		// the count, which decides whether column 7 is read.
		return "cb({\"table\":{\"cols\":[" + string.Join(",", Enumerable.Repeat("{}", cols)) + "],\"rows\":[" + string.Join(",", rows) + "]}});";
	}

	void Fetched(params string[] rows)
	{
		// The "####" Head row opens the promo block and no closing marker follows, so the block
		// runs to the last row; the first given row carries the version in column 0.
		File.WriteAllText(Path.Combine(dir, "ENTER_FILE_KEY"), Sheet(8, new[] { Row("####", "Head") }.Concat(rows).ToArray()));
	}

	string Run(string input, params string[] installed)
	{
		// Working in the test folder puts PlayerPrefs.json there; names after --sheet reach
		// Engine.installedPackages, which marks those games as installed.
		ProcessStartInfo start = new ProcessStartInfo("dotnet") { WorkingDirectory = dir, RedirectStandardInput = true, RedirectStandardOutput = true };
		foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "Example.dll"), "--sheet", Url("") }.Concat(installed))
			start.ArgumentList.Add(arg);
		using Process game = Process.Start(start);
		game.StandardInput.Write(input);
		// Closing standard input makes ReadLine return null, so Main leaves its loop and saves
		// PlayerPrefs instead of waiting for more commands.
		game.StandardInput.Close();
		string output = game.StandardOutput.ReadToEnd();
		game.WaitForExit();
		return output;
	}

	static string[] Lines(string output, string part)
	{
		return output.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Contains(part)).ToArray();
	}

	// What the player sees after the start and after each command: the open dialog, or none.
	static string[] Dialogs(string output)
	{
		// RunFrames prints one bracketed line after startup and after each command; "[no promo
		// dialog open]" gives "no", "[fullPromoDialog open] ..." gives "fullPromoDialog".
		return Lines(output, " open]").Select(l => l.Substring(1, l.IndexOf(' ') - 1)).ToArray();
	}

	[Fact]
	public void ParsingReadsTheBlockBetweenMarkersSkipsBlankRowsAndReadsColumn7OnlyWhenThere()
	{
		// Only A and B lie between the two markers; the all-null row is skipped, and A's lowercase
		// "true" still makes it full.
		string[] rows = { Row("", "Before"), Row("####", "Head"), Row("2", "A", "", "true"), "{\"c\":[null,null,null,null,null,null,null,null]}", Row("", "B"), Row("####", "End"), Row("", "After") };
		List<MyPromo> promos = GamePromotion.parseForAppPromotion(Sheet(8, rows), false);
		Assert.Equal(new[] { "A", "B" }, promos.Select(p => p.getTitle()));
		Assert.Equal(new[] { true, false }, promos.Select(p => p.isPromoFull()));
		Assert.False(GamePromotion.parseForAppPromotion(Sheet(7, rows), false)[0].isPromoFull());
	}

	[Fact]
	public void PlayerDataIsKeptAndEachStartCountsALaunch()
	{
		Run("PlayerPrefManager.SetBestScore 7\nPlayerPrefManager.SetPlayerToUnLock 2\nPlayerPrefManager.IncreamentGamePlayCount\n");
		// The second launch reads what the first saved: two launches, best score 7, players 0 and
		// 2 unlocked but not 3, while the play count reads 0 although the first launch raised it.
		string output = Run("PlayerPrefManager.GetGameLaunches\nPlayerPrefManager.GetBestScore\nPlayerPrefManager.GetGamePlayCount\n"
			+ "PlayerPrefManager.IsPlayerUnLocked 0\nPlayerPrefManager.IsPlayerUnLocked 2\nPlayerPrefManager.IsPlayerUnLocked 3\n");
		Assert.Equal(new[] { "GetGameLaunches -> 2", "GetBestScore -> 7", "GetGamePlayCount -> 0", "IsPlayerUnLocked -> True", "IsPlayerUnLocked -> True", "IsPlayerUnLocked -> False" },
			Lines(output, " -> ").Select(l => l.Substring(l.IndexOf('.') + 1)));
	}

	[Fact]
	public void FacebookStartInitsThenLogsTheLaunch()
	{
		string[] fb = Lines(Run(""), "FB.");
		Assert.Equal("FB.Init", fb[0]);
		Assert.Contains("FB.ActivateApp", fb);
		Assert.Contains("FB.LogAppEvent fb_mobile_tutorial_completion fb_content_id=GAME_LAUNCH, fb_success=1", fb);
	}

	[Fact]
	public void AnalyticsEventCarriesTheActionTypeWhenGiven()
	{
		// A missing argument reaches the method as null, so the MENU event carries only its
		// content id, while LEVEL_DONE 3 adds fb_success=3.
		string output = Run("FBWrapper.FBAnalyticLog LEVEL_DONE 3\nFBWrapper.FBAnalyticLog MENU\n");
		Assert.Contains("FB.LogAppEvent fb_mobile_tutorial_completion fb_content_id=LEVEL_DONE, fb_success=3", Lines(output, "LEVEL_DONE"));
		Assert.Contains("FB.LogAppEvent fb_mobile_tutorial_completion fb_content_id=MENU", Lines(output, "MENU"));
	}

	[Fact]
	public void SharingTheGameLogsInFirstThenPosts()
	{
		string output = Run("FBWrapper.CallFeedShare\nFBWrapper.CallFeedShare\n");
		Assert.True(output.IndexOf("logged in, granted: public_profile,email,user_friends") < output.IndexOf("posted:"));
		Assert.Single(Lines(output, "posted: https://play.google.com/store/apps/details?id=com.fennenia.runmaster | Run Master | Play and Get into Madness of Running |"));
	}

	[Fact]
	public void ScoreShareCarriesTheScore()
	{
		string output = Run("FBWrapper.CallShare_GameScore 42\nFBWrapper.CallShare_GameScore 42\n");
		Assert.Single(Lines(output, "| Run Master | My Runner Score : 42 |"));
	}

	[Fact]
	public void FetchedSheetReplacesTheListAndIsCachedUntilANewerVersion()
	{
		Fetched(Row("2", "A"), Row("", "B"));
		Assert.Contains("[spiltPromoDialog open] PromoImage_1: " + Url("A.png") + " | PromoImage_2: " + Url("B.png"), Run("GamePromoUI.showGamePromoUI\n"));
		// A newer sheet, whose second row has a blank column 0.
		Fetched(Row("3", "C"), Row("", "D"));
		string shown = Lines(Run("GamePromoUI.showGamePromoUI\n"), "Dialog open]").Single();
		Assert.Contains("PromoImage_1: " + Url("C.png") + " | PromoImage_2: " + Url("D.png"), shown);
		Assert.DoesNotContain("A.png", shown);
		// The cached sheet opens at start, and the same version is kept.
		string output = Run("");
		Assert.Contains("GamePromotion -- returns as version is same :: 3", output);
		Assert.Contains("Title_1: C | Title_2: D", Lines(output, "Dialog open]").Single());
	}

	[Fact]
	public void DialogOpensOnEveryFourthRequestNeverWhilePlayingAndFullForAFullPromo()
	{
		Fetched(Row("2", "F", "", "TRUE"), Row("", "A"));
		string output = Run("GameManager.GameState Playing\nGamePromoUI.showGamePromoUI\nGameManager.GameState GameOver\nGamePromoUI.showGamePromoUI\nGamePromoUI.HandleBackPress\n"
			+ "GamePromoUI.showGamePromoUI\nGamePromoUI.showGamePromoUI\nGamePromoUI.showGamePromoUI\nGamePromoUI.showGamePromoUI\n");
		// Entries are startup plus nine commands; the show made while Playing opens nothing, and
		// of the later five shows the first and the fifth open the full dialog.
		Assert.Equal(new[] { "no", "no", "no", "no", "fullPromoDialog", "no", "no", "no", "no", "fullPromoDialog" }, Dialogs(output));
		Assert.Contains("PromoImage_full: " + Url("F.png") + " | AppIcon_full: " + Url("F_icon.png") + " | Title_full: F", output);
		Assert.Contains("GamePromoUI.HandleBackPress -> True", output);
	}

	[Fact]
	public void WithAdsRemovedEverySixthRequestOpensAndNoneBeforeThePromosAreReady()
	{
		// IsAdRemoved reads this "1" as above zero, so ads count as removed from launch.
		File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), "{\"Key_Ad_Removed\":\"1\"}");
		Fetched(Row("2", "A"), Row("", "B"));
		string show = "GamePromoUI.showGamePromoUI\n";
		// Startup, the first show, which opens, the back press, then six shows of which only the
		// sixth opens.
		Assert.Equal(new[] { "no", "spiltPromoDialog", "no", "no", "no", "no", "no", "no", "spiltPromoDialog" },
			Dialogs(Run(show + "GamePromoUI.HandleBackPress\n" + string.Concat(Enumerable.Repeat(show, 6)))));
		Fetched(Row("3", "A"), Row("", "B"));
		// B's picture now fails to load, so the newer list is never ready.
		File.Delete(Path.Combine(dir, "B.png"));
		string output = Run("GamePromoUI.isPromoReady\n" + show);
		Assert.Contains("GamePromoUI.isPromoReady -> False", output);
		Assert.All(Dialogs(output), d => Assert.Equal("no", d));
	}

	[Fact]
	public void InstalledGamesAreSkippedAndTheRetryPassFillsTheSecondSlot()
	{
		Fetched(Row("2", "A"), Row("", "B"));
		string output = Run("GamePromoUI.showGamePromoUI\n", "p.B");
		// The letter after the last '/' names the promo of each load line, so A.png and A_icon.png
		// both give A; B's load comes last, yet B fills the second slot.
		Assert.Equal(new[] { "A", "A", "B" }, Lines(output, "loadPromoImages :: " + Url("")).Select(l => l.Substring(l.LastIndexOf('/') + 1, 1)));
		Assert.Contains("Title_1: A | Title_2: B", output);
	}

	[Fact]
	public void PromosLoadedThreeTimesAreSkipped()
	{
		Fetched(Row("2", "A"), Row("", "B"), Row("", "C"), Row("", "D"));
		// Main runs in this process, so the folder must be current for PlayerPrefs.json, and empty
		// input ends its loop after startup, leaving its components reachable through Instance.
		Directory.SetCurrentDirectory(dir);
		Console.SetIn(new StringReader(""));
		Program.Main(new[] { "--sheet", Url("") });
		// Each later load of the list, as a scene that starts GamePromoUI again does.
		for (int load = 2; load <= 4; load++) {
			GamePromoUI.Instance.UpdateGamePromoList(GamePromotion.Instance.getPromoList(), false);
			do
				Engine.Frame();
			while (Engine.Busy);
		}
		RawImage[] images = GamePromoUI.Instance.spiltPromoDialog.transform.GetComponentsInChildren<RawImage>(true);
		Assert.Equal(new[] { Url("C.png"), Url("D.png") }, images.Take(2).Select(i => i.texture.name));
	}

	[Fact]
	public void PromoButtonsOpenTheirPagesAndClose()
	{
		Fetched(Row("2", "A", "url.A"), Row("", "B"));
		string output = Run("GamePromoUI.showGamePromoUI\nGamePromoUI.OnClickGamePromo_1\nGamePromoUI.OnClickGamePromo_2\nGamePromoUI.OnClickMoreGames\n"
			+ "GamePromoUI.OnClickCloseButton\nGamePromoUI.HandleBackPress\n");
		string dev = "Application.OpenURL: market://search?q=pub:Sample Studio";
		Assert.Equal(new[] { "Application.OpenURL: url.A", dev, dev }, Lines(output, "Application.OpenURL"));
		// Skip(1) drops the launch event; the text after '=' is the content id.
		Assert.Equal(new[] { "GAME_SPLIT_PROMO_SHOWN", "GAME_PROMO_CLICK_1", "GAME_PROMO_CLICK_2", "GAME_PROMO_MORE", "GAME_SPLIT_PROMO_BACK_PRESS" },
			Lines(output, "FB.LogAppEvent").Skip(1).Select(l => l.Substring(l.IndexOf('=') + 1)));
		Assert.Equal("no", Dialogs(output)[5]);
		Assert.Contains("GamePromoUI.HandleBackPress -> False", output);
	}

	[Fact]
	public void PromoUIFollowsTheGameStateWhileEnabled()
	{
		// Setting enabled to false sends OnDisable in the stub, and the GameOver change after it
		// prints no GameState line.
		string output = Run("GameManager.GameState Playing\nGamePromoUI.enabled false\nGameManager.GameState GameOver\n");
		Assert.Equal(new[] { "GameState::Playing ::oldState::Prepare" }, Lines(output, "GameState::"));
	}

	[Fact]
	public void BannersAreShownAndHiddenOnCall()
	{
		string output = Run("GoogleMobileAdsWrapper.showTopBannerAd\nGoogleMobileAdsWrapper.showTopBannerAd\nGoogleMobileAdsWrapper.hideTopBannerAd\nGoogleMobileAdsWrapper.hideBottomBannerAd\n");
		Assert.Equal(new[] { "Banner shown at the Bottom", "Banner shown at the Top", "Banner hidden at the Top", "Banner hidden at the Bottom" },
			Lines(output, "Banner ").Select(l => l.Substring(0, l.IndexOf(':'))));
	}

	[Fact]
	public void ShownInterstitialIsClosedAndTheNextRequestsANewOne()
	{
		string output = Run("GoogleMobileAdsWrapper.ShowInterstitial\nGoogleMobileAdsWrapper.ShowInterstitial\nGoogleMobileAdsWrapper.isInterstialAdReady\nGoogleMobileAdsWrapper.ShowInterstitial\n");
		// A show right after a successful one returns False; the readiness check then returns True
		// and the third show succeeds.
		Assert.Equal(new[] { "ShowInterstitial -> True", "ShowInterstitial -> False", "isInterstialAdReady -> True", "ShowInterstitial -> True" },
			Lines(output, " -> ").Select(l => l.Substring(l.IndexOf('.') + 1)));
		Assert.Equal(2, Lines(output, "HandleInterstitialClosed").Length);
		Assert.Equal(2, Lines(output, "Ad destroyed: [ANDROID_INTERSTIATIAL_AD]").Length);
	}

	[Fact]
	public void LogSwitchDropsMessages()
	{
		// Switching Logger off drops bye and the open-handler line, while the stub's own
		// "Interstitial shown" line, written with Console, remains.
		string output = Run("Logger.Log hello\nLogger.enableLog false\nLogger.Log bye\nGoogleMobileAdsWrapper.ShowInterstitial\n");
		Assert.Single(Lines(output, "hello"));
		Assert.Empty(Lines(output, "bye"));
		Assert.Single(Lines(output, "Interstitial shown"));
		Assert.Empty(Lines(output, "HandleInterstitialOpened"));
	}
}
