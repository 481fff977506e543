/*
 * Sensor trigger on a child of a waypoint-driven car that halts and releases the parent's
 * s_Waypoints through StopCollider. Other cars and chassis stop it for a fixed time, and semaphore
 * colliders stop or release it. Passing a crossroads trigger makes it ignore stop lights for six
 * seconds, so a car already in the crossing keeps going.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class S_WaypointStopper : MonoBehaviour 
{	
	private bool isColliding = false;
	s_Waypoints wp;
	
	public bool inCrossRoads;
	
	void Start () 
	{	
		// Requires the parent object to carry s_Waypoints.
		wp = transform.parent.gameObject.GetComponent<s_Waypoints>();
	}

	void OnTriggerEnter(Collider col) 
	{
		if(col.gameObject.tag == "CrossRoadTrigger")
		{
			StartCoroutine(WaitAndDisable());	
		}
		if(col.gameObject.tag == "Chasis")
		{
			foreach(Transform child in wp.gameObject.transform)
			{
				if(child.gameObject.name == "BeepBeepSound")
				{
					AudioSource beepSource = child.gameObject.GetComponent<AudioSource>();
					beepSource.Play();
				}
			}
		}
	}
	
	void OnTriggerExit()
	{
	}
		
	void OnTriggerStay (Collider col) 
	{
		// Route-marker tags return early and never stop the car.
		if(col.gameObject.tag == "Waypoint" || 
		   col.gameObject.tag == "Turns" || 
		   col.gameObject.tag == "WrongDirection" ||
		   col.gameObject.tag == "SpeedLimiter")
		{
			return;
		}
		else
		{
			isColliding = true;
		}
		
		// OnTriggerStay runs on every physics step while contact lasts, so a new timed release
		// starts each step and the car is stopped again until the contact ends.
		if(col.gameObject.tag == "WaypointCar")
		{	
			isColliding = true;
			wp.StopCollider(true);
			StartCoroutine( WaitAndEvenSpeed( col.gameObject ) );
		}
		if(col.gameObject.tag == "Chasis")
		{	
			isColliding = true;
			wp.StopCollider(true);
			StartCoroutine( Wait() );
		}
		if(col.gameObject.tag == "SemaphoreColliderSTOP" && !inCrossRoads)
		{
			isColliding = true;
			wp.StopCollider(true);
		}
		else if(col.gameObject.tag == "SemaphoreColliderGO")
		{
			isColliding = false;
			wp.StopCollider(false);
		}
	}

	IEnumerator WaitAndEvenSpeed(GameObject other) 
	{
		yield return new WaitForSeconds(5f);
		if(other != null)
		{
			// The car takes on the other car's speedLimit if that car still exists, so it follows
			// at the same pace.
			wp.speedLimit = other.GetComponent<s_Waypoints>().speedLimit;
		}
		wp.StopCollider(false);
	}
	
	IEnumerator Wait() 
	{
		yield return new WaitForSeconds(3f);
		wp.StopCollider(false);
	}

	IEnumerator WaitAndDisable() 
	{
		inCrossRoads = true;
		yield return new WaitForSeconds(6f);
		inCrossRoads = false;
	}
}
