using UnityEngine;

public class MenuHandlerGameplay : MonoBehaviour {

	public static MenuHandlerGameplay Instance;

	public AudioClip blastSFX;

	void Awake () {
		Instance = this;
	}
}
