using UnityEngine;

/// <summary>
/// The main menu: the player's coins and the five garage tabs, one shown at a time.
/// </summary>
public class MenuHandlerMainMenu : MonoBehaviour {

	public static MenuHandlerMainMenu Instance;

	public int playerCoins;

	public GameObject showroomPanel;
	public GameObject upgradePanel;
	public GameObject customizePanel;
	public GameObject tuningPanel;
	public GameObject tankPanel;

	void Awake () {
		Instance = this;
	}

	void Start () {
		playerCoins = PlayerPrefs.GetInt(VehicleList.Instance.getPrefsPrefix() + "PlayerCoins");
	}

	public void EnableMenu(GameObject menu){
		menu.SetActive(true);
	}

	public void ShowroomMenu(){
		ShowPanel(showroomPanel);
	}

	public void UpgradeMenu(){
		ShowPanel(upgradePanel);
	}

	public void CustomizeMenu(){
		ShowPanel(customizePanel);
	}

	public void TuningMenu(){
		ShowPanel(tuningPanel);
	}

	public void TankMenu(){
		ShowPanel(tankPanel);
	}

	void ShowPanel(GameObject panel){
		foreach(GameObject p in new GameObject[] { showroomPanel, upgradePanel, customizePanel, tuningPanel, tankPanel }){
			p.SetActive(p == panel);
		}
	}
}
