using UnityEngine;

/// <summary>
/// Drives a traffic car from waypoint to waypoint at speedLimit units a second, looping, unless
/// StopCollider has halted it.
/// </summary>
public class s_Waypoints : MonoBehaviour {

	public float speedLimit = 10f;
	public Transform[] waypoints;

	private bool isStopped;
	private int current;

	public void StopCollider(bool stop){
		isStopped = stop;
	}

	void Update () {
		if(isStopped || waypoints.Length == 0){
			return;
		}
		Vector3 target = waypoints[current].position;
		transform.position = Vector3.MoveTowards(transform.position, target, speedLimit * Time.deltaTime);
		if((transform.position - target).magnitude == 0){
			current = (current + 1) % waypoints.Length;
		}
	}
}
