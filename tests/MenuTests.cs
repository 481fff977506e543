/*
 * Tests the main menu's rewarded-video handler by running a scene in a simulated engine and
 * checking what it writes to PlayerPrefs and which objects are active. The constructor wipes
 * prefs, makes the next ad report Finished and builds the menu scene. Tests then advance frames
 * with Engine.Step or Engine.Run, call handler methods and read coins and the reward time back
 * from keys under Scenes.prefix.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class MenuTests {

	RewardedVideoHandler ads;
	MenuHandlerMainMenu menu;

	/// <summary>
	/// xUnit creates a new instance for every test, so each test starts with no stored reward time
	/// and a Finished ad unless it changes that.
	/// </summary>
	public MenuTests(){
		PlayerPrefs.DeleteAll();
		Advertisement.result = ShowResult.Finished;
		ads = Scenes.MainMenu();
		menu = MenuHandlerMainMenu.Instance;
	}

	bool LabelsShown(){
		// All is true only when every label is active, so the negative check further down uses Any
		// to prove that each label is hidden.
		return ads.getCashLabels.All(g => g.activeSelf);
	}

	[Fact]
	public void GetCashLabelsShowWithNoRewardOrOneOverSixHoursOldAndHideAfterARecentOne(){
		Engine.Step();
		Assert.True(LabelsShown());
		// The scene is rebuilt after each write so that the handler reads the stored time again on
		// its first step.
		ads.writePrefString(ads.SetPrefString(DateTime.Now));
		ads = Scenes.MainMenu();
		Engine.Step();
		Assert.False(ads.getCashLabels.Any(g => g.activeSelf));
		ads.writePrefString(ads.SetPrefString(DateTime.Now.AddYears(-1)));
		ads = Scenes.MainMenu();
		Engine.Step();
		Assert.True(LabelsShown());
	}

	[Fact]
	public void FinishedAdPaysShowsOkHidesTheOfferAndPlaysTheCoinSoundASecondLater(){
		// Starting at 500, a finished ad should leave 10500, so the payout is 10000, seen both in
		// prefs and in the menu's field.
		PlayerPrefs.SetInt(Scenes.prefix + "PlayerCoins", 500);
		Engine.Step();
		ads.ShowAd();
		Assert.Equal(10500, PlayerPrefs.GetInt(Scenes.prefix + "PlayerCoins"));
		Assert.Equal(10500, menu.playerCoins);
		Assert.True(ads.okPage.activeSelf);
		Assert.False(ads.getCashMenu.activeSelf || ads.getCashLabels.Any(g => g.activeSelf));
		Assert.True(PlayerPrefs.HasKey(Scenes.prefix + "RewardVideoTime"));
		// The coin sound object does not exist at payout and only appears, playing, after one
		// simulated second.
		Assert.Null(ads.transform.FindChild("coins"));
		Engine.Run(1);
		Assert.True(ads.transform.FindChild("coins").GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void SkippedOrFailedAdsPayNothingAndNoAdShowsWithoutAnAppId(){
		Engine.Step();
		foreach(ShowResult result in new[] { ShowResult.Skipped, ShowResult.Failed }){
			Advertisement.result = result;
			ads.ShowAd();
		}
		Assert.False(ads.okPage.activeSelf);
		Advertisement.result = ShowResult.Finished;
		ads = Scenes.MainMenu();
		// An empty app id should block the ad outright: no OK page, coins stay at 0 and no reward
		// time is stored.
		ads.appId = "";
		Engine.Step();
		ads.ShowAd();
		Assert.False(ads.okPage.activeSelf);
		Assert.Equal(0, PlayerPrefs.GetInt(Scenes.prefix + "PlayerCoins"));
		Assert.False(PlayerPrefs.HasKey(Scenes.prefix + "RewardVideoTime"));
	}

	[Fact]
	public void BackReturnsToTheLastMenuAndItsTabAndClosesTheCashPages(){
		Engine.Step();
		ads.ShowAd();
		ads.SetLastActiveMenu(Scenes.garage);
		ads.SetMenuToggleFor("Upgrade");
		ads.BackToLastActiveMenu();
		Assert.True(Scenes.garage.activeSelf && menu.upgradePanel.activeSelf);
		Assert.False(menu.showroomPanel.activeSelf || ads.okPage.activeSelf || ads.nokPage.activeSelf || ads.getCashMenu.activeSelf);
	}

	[Fact]
	public void EachToggleNameShowsItsTabAndAnUnknownNameOnlyTheMenu(){
		GameObject[] tabs = { menu.showroomPanel, menu.upgradePanel, menu.customizePanel, menu.tuningPanel, menu.tankPanel };
		// There are six names but five tabs, and Math.Min maps "Garage" to tabs[4], so an unknown
		// name leaves the Tank tab from the previous round as the only active one.
		string[] names = { "Showroom", "Upgrade", "Customize", "Tuning", "Tank", "Garage" };
		ads.SetLastActiveMenu(Scenes.garage);
		for(int i = 0; i < names.Length; i++){
			// Hiding the garage each round proves that EnableLastActiveMenu turns it back on.
			Scenes.garage.SetActive(false);
			ads.SetMenuToggleFor(names[i]);
			ads.EnableLastActiveMenu();
			Assert.True(Scenes.garage.activeSelf);
			Assert.Equal(tabs[Math.Min(i, 4)], tabs.Single(t => t.activeSelf));
		}
	}

	[Fact]
	public void RewardTimeIsSavedAsDayMonthYearTimeAndReadBack(){
		var t = new DateTime(2026, 3, 9, 14, 5, 7);
		// The parts are dot-separated, day first, with no zero padding, so month 3 and minute 5
		// come out as one digit.
		Assert.Equal("9.3.2026.14.5.7", ads.SetPrefString(t));
		// Before anything is written, GetPrefString returns a fixed fallback instead of failing.
		Assert.Equal(new DateTime(2016, 1, 1), ads.GetPrefString());
		ads.writePrefString(ads.SetPrefString(t));
		Assert.Equal(t, ads.GetPrefString());
		// The difference is in seconds: 6 hours × 3600 = 21600, the six-hour window used in the
		// first test.
		Assert.Equal(21600, ads.CalcTimeDiff(t.AddHours(6), t));
	}
}
