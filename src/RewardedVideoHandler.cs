/*
 * Offers a rewarded video ad once per cooldown and pays a fixed coin reward for a finished view.
 * Start compares the current time with a timestamp saved in PlayerPrefs to show or hide the offer
 * labels. ShowAd plays the ad and AdCallbackhandler handles the result; a finished view runs
 * RewardPlayer, which saves a new timestamp that restarts the cooldown. The remaining methods
 * remember the last open main menu so BackToLastActiveMenu can return to it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Advertisements;

public class RewardedVideoHandler : MonoBehaviour {
	
	public GameObject getCashMenu;
	public GameObject[] getCashLabels;
	public GameObject okPage;
	public GameObject nokPage;
	
	public string appId;
	public string zoneId;
	
	public AudioClip coinsSFX;

	/// <summary>
	/// Cooldown in seconds as measured by CalcTimeDiff; 21600 is six hours. rewardAmount is added
	/// to the saved coin total for each finished ad.
	/// </summary>
	public int differenceInSeconds = 21600;
	public int rewardAmount = 10000;

	public GameObject lastActiveMenu;
	public string lastActiveMenuToggle;
	
	void Start () {
		// Check last play and enable/disable labels
		Advertisement.Initialize(appId);

		System.DateTime lastDT = GetPrefString();
		System.DateTime timeNow = System.DateTime.Now;

		int difInSeconds = CalcTimeDiff(timeNow,lastDT);

		Debug.Log ("Diff in seconds between: " + timeNow + " and " + lastDT + " === " + difInSeconds + " seconds.");
		// Labels show only when strictly more than differenceInSeconds have passed. Example: saved
		// 4:00:00 and now 10:30:00 on the same day gives 6*3600 + 30*60 = 23400, which exceeds
		// 21600, so they are enabled.
		if(difInSeconds > differenceInSeconds){
			foreach (GameObject g in getCashLabels) {
				g.SetActive(true);
			}
		} else {
			foreach (GameObject g in getCashLabels) {
				g.SetActive(false);
			}
		}
	}


	/// <summary>
	/// Formats the time as day.month.year.hour.minute.second without zero padding. GetPrefString
	/// splits on the dots and reads the parts back in this order.
	/// </summary>
	public string SetPrefString(System.DateTime t){

		int currentYear = t.Year;
		int currentMonth = t.Month;
		int currentDay = t.Day;

		int currentHour = t.Hour;
		int currentMinute = t.Minute;
		int currentSecond = t.Second;

		return currentDay + "." + currentMonth + "." + currentYear + "." + currentHour + "." + currentMinute + "." + currentSecond;
	}

	public void writePrefString(string s){
		PlayerPrefs.SetString(VehicleList.Instance.getPrefsPrefix() + "RewardVideoTime",s);
	}

	public System.DateTime GetPrefString(){

		if(PlayerPrefs.HasKey(VehicleList.Instance.getPrefsPrefix() + "RewardVideoTime")){

			string s = PlayerPrefs.GetString(VehicleList.Instance.getPrefsPrefix() + "RewardVideoTime");
			string[] components = s.Split(new char[] { '.' });

			int currentYear = int.Parse(components[2]);
			int currentMonth = int.Parse(components[1]);
			int currentDay = int.Parse(components[0]);

			int currentHour = int.Parse(components[3]);
			int currentMinute = int.Parse(components[4]);
			int currentSecond = int.Parse(components[5]);

			return new System.DateTime(currentYear,currentMonth,currentDay,currentHour,currentMinute,currentSecond);

		} else {
			// With no saved timestamp a fixed past date is returned, so a first run normally sees
			// far more than the cooldown elapsed and shows the labels.
			return new System.DateTime(2016,1,1,0,0,0);
		}
	}

	/// <summary>
	/// Sums per-field differences instead of subtracting the dates, counting a year as 365 days and
	/// a month as 30. Negative fields offset larger ones: the 28th of one month to the 1st of the
	/// next gives 30 - 27 = 3 days, and the time of day is added the same way.
	/// </summary>
	public int CalcTimeDiff(System.DateTime now, System.DateTime before){

		int yearsToSecond = ((now.Year - before.Year)*60) * 60*24*365;
		int monthsToSecond = ((now.Month - before.Month)*60) * 60*24*30;
		int daysToSecond = ((now.Day - before.Day)*60) * 60*24;
		int hourToSecond = ((now.Hour - before.Hour)*60) * 60;
		int minToSecond = ((now.Minute - before.Minute)*60);
		int secs = now.Second - before.Second;

		return yearsToSecond + monthsToSecond + daysToSecond + hourToSecond + minToSecond + secs;
	}

	/// <summary>
	/// Only a finished view pays out and swaps the cash menu for the OK page. Skipped or failed
	/// views only log and leave the menu open.
	/// </summary>
	void AdCallbackhandler(ShowResult result){

		if (result == ShowResult.Finished)
		{
			Debug.Log("Ad Finished. Rewarding player...");
			okPage.SetActive(true);
			getCashMenu.SetActive(false);
			RewardPlayer();
		}
		else if (result == ShowResult.Skipped)
		{
			Debug.Log("Ad Skipped");
		}
		else if (result == ShowResult.Failed)
		{
			Debug.Log("Ad failed");
		}
	}

	/// <summary>
	/// The callback is attached through ShowOptions. If the zone is not ready, nothing is shown and
	/// the callback never fires.
	/// </summary>
	public void ShowAd(){
		var options = new ShowOptions();
		options.resultCallback = AdCallbackhandler;
		if (Advertisement.isReady(zoneId))
		{
			Advertisement.Show(zoneId,options);
		}
	}

	/// <summary>
	/// Adds rewardAmount to the saved coin total and writes it back, then copies the same sum into
	/// the main menu's playerCoins so the shown value matches the saved one.
	/// </summary>
	private void RewardPlayer(){
		// Get players sum
		int pc = PlayerPrefs.GetInt(VehicleList.Instance.getPrefsPrefix() + "PlayerCoins");
		int sum = pc + rewardAmount;
		// Set players sum in prefs and local value
		PlayerPrefs.SetInt(VehicleList.Instance.getPrefsPrefix() + "PlayerCoins",sum);
		MenuHandlerMainMenu.Instance.playerCoins = sum;
		// Play confirmation sound
		StartCoroutine(DelayedCoinSound());
	}

	/// <summary>
	/// Hiding the labels and saving the current time here starts a new cooldown, so the next Start
	/// keeps the offer hidden until differenceInSeconds has passed again.
	/// </summary>
	private IEnumerator DelayedCoinSound(){
		// Disable labels
		foreach (GameObject g in getCashLabels) {
			g.SetActive(false);
		}
		// Get current time to variable
		string timeNow = SetPrefString(System.DateTime.Now);
		// Write time to pref
		writePrefString(timeNow);
		// Wait 1sec for CashAd page to dissappear
		yield return new WaitForSeconds(1);
		// Then play sound for reward
		SoundEffects(coinsSFX);
	}
	
	/// <summary>
	/// Plays the clip on a temporary child with a 2D AudioSource (spatialBlend 0) and destroys that
	/// child once the clip length has elapsed.
	/// </summary>
	private void SoundEffects(AudioClip sfxClip){	
		GameObject sfxObject = new GameObject(sfxClip.name);
		sfxObject.AddComponent<AudioSource>();
		sfxObject.transform.parent = this.transform;
		sfxObject.transform.localPosition = Vector3.zero;
		sfxObject.GetComponent<AudioSource>().spatialBlend = 0;
		sfxObject.GetComponent<AudioSource>().volume = 0.8f;
		sfxObject.GetComponent<AudioSource>().clip = sfxClip;
		sfxObject.GetComponent<AudioSource>().Play();
		
		Destroy(sfxObject,sfxClip.length);
	}

	public void SetMenuToggleFor(string what){
		lastActiveMenuToggle = what;
	}

	public void SetLastActiveMenu(GameObject g){
		lastActiveMenu = g;
	}

	/// <summary>
	/// Re-enables the stored menu, then calls the sub-menu method that matches the stored toggle
	/// string. Any other value, including null, only enables the menu.
	/// </summary>
	public void EnableLastActiveMenu(){
		MenuHandlerMainMenu.Instance.EnableMenu(lastActiveMenu);
		if(lastActiveMenuToggle == "Showroom"){
			MenuHandlerMainMenu.Instance.ShowroomMenu();
		}
		if(lastActiveMenuToggle == "Upgrade"){
			MenuHandlerMainMenu.Instance.UpgradeMenu();
		}
		if(lastActiveMenuToggle == "Customize"){
			MenuHandlerMainMenu.Instance.CustomizeMenu();
		}
		if(lastActiveMenuToggle == "Tuning"){
			MenuHandlerMainMenu.Instance.TuningMenu();
		}
		if(lastActiveMenuToggle == "Tank"){
			MenuHandlerMainMenu.Instance.TankMenu();
		}
	}

	public void BackToLastActiveMenu(){
		EnableLastActiveMenu();
		getCashMenu.SetActive(false);
		okPage.SetActive(false);
		nokPage.SetActive(false);
	}
}
