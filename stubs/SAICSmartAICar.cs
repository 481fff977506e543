// Stand-in for the SAIC smart AI car: no driving, only the navigator agent that the game stops and
// resumes.
using UnityEngine;

public class SAICSmartAICar : MonoBehaviour {
	public SAICNavigator navigator;

	void Awake() {
		navigator = new SAICNavigator();
	}
}

public class SAICNavigator {
	public bool isStopped;

	public void Stop() {
		isStopped = true;
	}

	public void Resume() {
		isStopped = false;
	}
}
