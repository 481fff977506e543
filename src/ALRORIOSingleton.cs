using UnityEngine;

/// <summary>
/// Gives the scene's one instance of T as I, set in Awake.
/// </summary>
public class ALRORIOSingleton<T> : MonoBehaviour where T : MonoBehaviour {

	public static T I;

	void Awake () {
		I = this as T;
	}
}
