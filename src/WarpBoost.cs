/*
 * Holds references to a warp particle object and a camera; Start and Update contain no code.
 */
using UnityEngine;

public class WarpBoost : MonoBehaviour {

	public GameObject warpParticle;
	public Camera mainCam;

	void Start () {
	
	}
	
	void Update () {
	
	}
}
