using UnityEngine;

/// <summary>
/// Spawns the player's car and holds whether the round is on.
/// </summary>
public class GameManager : ALRORIOSingleton<GameManager> {

	public bool inGame;
	public GameObject playerObject;

	void Start () {
		int idx = PlayerPrefs.GetInt(VehicleList.Instance.getPrefsPrefix() + "CarIndex");
		playerObject = (GameObject)Instantiate(VehicleList.Instance.playerCars[idx], transform.position, transform.rotation);
		inGame = true;
	}

	public void EndGame(string result){
		inGame = false;
		Debug.Log("Game over: " + result);
	}
}
