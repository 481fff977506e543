using UnityEngine;

/// <summary>
/// Sits on the player's car: its boost and the particles shown when a pickup lands.
/// </summary>
public class PlayerHandler : MonoBehaviour {

	public float currentBoost;
	public GameObject boostParticles;
}
