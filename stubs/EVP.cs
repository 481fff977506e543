// Stand-in for the EVP vehicle physics: the two tuning values that the game's upgrades set.
using UnityEngine;

namespace EVP {
	public class VehicleController : MonoBehaviour {
		public float maxSpeedForward;
		public float maxDriveForce;
	}
}
