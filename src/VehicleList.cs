using UnityEngine;

/// <summary>
/// The car prefabs and the PlayerPrefs key prefix.
/// </summary>
public class VehicleList : MonoBehaviour {

	public static VehicleList Instance;

	public string prefsPrefix;
	public GameObject[] opponentCars;
	public GameObject[] playerCars;

	void Awake () {
		Instance = this;
	}

	public string getPrefsPrefix(){
		return prefsPrefix;
	}
}
