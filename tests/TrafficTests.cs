/*
 * Tests the waypoint traffic cars by sending trigger messages to each car's Stopper child, using
 * colliders from the traffic scene. Each test then advances simulated time and checks whether the
 * car's z position changed. The field initializer builds a new scene for every test instance.
 */
using UnityEngine;
using Xunit;

public class TrafficTests {

	s_Waypoints[] cars = Scenes.Traffic();

	static bool Moves(s_Waypoints car, float seconds){
		// Only z is compared, so motion along x alone would count as standing still.
		float z = car.transform.position.z;
		Engine.Run(seconds);
		return car.transform.position.z != z;
	}

	static void Touch(s_Waypoints car, string message, Collider other){
		// SendMessage calls the handler by name on the Stopper, which imitates a physics trigger
		// without real contact.
		car.transform.FindChild("Stopper").SendMessage(message, other);
	}

	[Fact]
	public void CarBehindStopsAndFiveSecondsLaterFollowsAtTheSpeedLimitOfTheCarAhead(){
		Engine.Step();
		Touch(cars[1], "OnTriggerStay", cars[0].GetComponent<Collider>());
		float z = cars[1].transform.position.z;
		Assert.True(Moves(cars[0], 4.9f));
		// Car 1 stays put for 4.9 s, moves again by 5.1 s and takes speed limit 8 from the car
		// ahead.
		Assert.Equal(z, cars[1].transform.position.z);
		Assert.True(Moves(cars[1], 0.2f));
		Assert.Equal(8, cars[1].speedLimit);
	}

	[Fact]
	public void MarkersAreIgnoredAndAChassisBeepsAndStopsTheCarForThreeSeconds(){
		Engine.Step();
		foreach(string marker in new[] { "Waypoint", "Turns", "WrongDirection", "SpeedLimiter" }){
			Touch(cars[0], "OnTriggerStay", Scenes.Touching(marker));
		}
		Assert.True(Moves(cars[0], 0.02f));
		Collider chassis = Scenes.Touching("Chasis");
		Touch(cars[0], "OnTriggerEnter", chassis);
		Assert.True(cars[0].transform.FindChild("BeepBeepSound").GetComponent<AudioSource>().isPlaying);
		Touch(cars[0], "OnTriggerStay", chassis);
		// The car is still after 2.9 s and moving within the next 0.2 s, which puts the stop at
		// about three seconds.
		Assert.False(Moves(cars[0], 2.9f));
		Assert.True(Moves(cars[0], 0.2f));
	}

	[Fact]
	public void StopLightHaltsUnlessWithinSixSecondsOfACrossroadsAndGoReleases(){
		Engine.Step();
		Touch(cars[0], "OnTriggerEnter", Scenes.Touching("CrossRoadTrigger"));
		Touch(cars[0], "OnTriggerStay", Scenes.Touching("SemaphoreColliderSTOP"));
		// After entering a crossroads, STOP is ignored for six seconds: the car keeps moving at
		// 5.9 s, halts after 6.1 s and moves again on GO.
		Assert.True(Moves(cars[0], 5.9f));
		Engine.Run(0.2f);
		Touch(cars[0], "OnTriggerStay", Scenes.Touching("SemaphoreColliderSTOP"));
		Assert.False(Moves(cars[0], 1));
		Touch(cars[0], "OnTriggerStay", Scenes.Touching("SemaphoreColliderGO"));
		Assert.True(Moves(cars[0], 0.02f));
	}
}
