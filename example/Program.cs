// The start: does Unity's part for the game's scripts. It builds the scenes as Unity would load
// them, runs frames of the stand-in engine, delivers the physics contacts and presses the UI
// buttons, and prints what a player would see next to the game's own log lines.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PicaVoxel;

/// <summary>
/// The scenes, built as the editor would lay them out. The tests build theirs here too.
/// </summary>
public static class Scenes {

	public const string prefix = "Arena_";
	public static GameObject garage;
	public static SloMoCamUI slowMo;

	public static GameObject Obj(string name, Transform parent = null, bool active = true){
		var g = new GameObject(name);
		g.transform.parent = parent;
		g.SetActive(active);
		return g;
	}

	static Text Label(string name, Transform parent, bool active = true){
		return Obj(name, parent, active).AddComponent<Text>();
	}

	public static RewardedVideoHandler MainMenu(){
		Engine.Reset();
		Obj("VehicleList").AddComponent<VehicleList>().prefsPrefix = prefix;
		var menu = Obj("MainMenu").AddComponent<MenuHandlerMainMenu>();
		menu.showroomPanel = Obj("ShowroomPanel", menu.transform);
		menu.upgradePanel = Obj("UpgradePanel", menu.transform, false);
		menu.customizePanel = Obj("CustomizePanel", menu.transform, false);
		menu.tuningPanel = Obj("TuningPanel", menu.transform, false);
		menu.tankPanel = Obj("TankPanel", menu.transform, false);
		garage = Obj("GaragePanel", null, false);
		var ads = Obj("RewardedVideo").AddComponent<RewardedVideoHandler>();
		ads.getCashMenu = Obj("GetCashMenu", ads.transform);
		ads.getCashLabels = new[] { Obj("GetCashLabel", menu.transform, false), Obj("GetCashBadge", menu.transform, false) };
		ads.okPage = Obj("OkPage", ads.transform, false);
		ads.nokPage = Obj("NokPage", ads.transform, false);
		ads.appId = "1000001";
		ads.zoneId = "rewardedVideo";
		ads.coinsSFX = new AudioClip { name = "coins", length = 1.2f };
		return ads;
	}

	/// <summary>
	/// A car prefab: what VoxelDamageManager, VoxelArenaManager and the stand-ins need.
	/// </summary>
	public static GameObject Car(string name, bool player){
		var car = Engine.Prefab(name);
		car.tag = player ? "Player" : "AI";
		var vdm = car.AddComponent<VoxelDamageManager>();
		vdm.isPlayer = player;
		vdm.activeChunks = 600;
		Obj("Exploder", car.transform).AddComponent<Exploder>();
		vdm.voxelVolume = car.AddComponent<Volume>();
		vdm.smokeParticle = Obj("Smoke", car.transform);
		vdm.fireParticle = Obj("Fire", car.transform);
		vdm.explosionParticle = Obj("Explosion", car.transform);
		vdm.hpCanvas = Obj("HpCanvas", car.transform);
		car.AddComponent<Rigidbody>();
		if(player){
			car.AddComponent<PlayerHandler>().boostParticles = Obj("BoostParticles", car.transform, false);
			var evp = car.AddComponent<EVP.VehicleController>();
			evp.maxSpeedForward = 30;
			evp.maxDriveForce = 2000;
		} else {
			car.AddComponent<SAICSmartAICar>();
		}
		return car;
	}

	public static VoxelArenaManager Arena(){
		Engine.Reset();
		var gm = Obj("GameManager");
		gm.AddComponent<GameManager>();
		var list = gm.AddComponent<VehicleList>();
		list.prefsPrefix = prefix;
		list.playerCars = new[] { Car("PlayerCar", true) };
		list.opponentCars = new[] { Car("Truck", false), Car("Van", false), Car("Buggy", false) };
		gm.AddComponent<MenuHandlerGameplay>().blastSFX = new AudioClip { name = "blast", length = 2 };
		var sim = Obj("Simulator");
		sim.AddComponent<SimulatorManager>();
		var arena = sim.AddComponent<VoxelArenaManager>();
		var ui = Obj("Canvas").transform;
		arena.playerSlider = Obj("HealthSlider", ui).AddComponent<Slider>();
		arena.oppCounterLabel = Label("OppCounter", ui);
		arena.dmgCounterLabel = Label("DmgCounter", ui);
		arena.scoreLabel = Label("Score", ui);
		arena.redTextLabel = Label("RedText", ui, false).gameObject;
		arena.greenTextLabel = Label("GreenText", ui, false).gameObject;
		arena.spawnPositionsParent = Obj("SpawnPoints").transform;
		for(int i = 0; i < 3; i++){
			Obj("Spawn" + i, arena.spawnPositionsParent).transform.position = new Vector3(i * 40 - 40, 1, 60);
		}
		arena.inactivePosition = Obj("InactivePosition").transform;
		arena.inactivePosition.position = new Vector3(0, -100, 0);
		var cam = Obj("MainCamera");
		var warp = cam.AddComponent<WarpBoost>();
		warp.mainCam = cam.AddComponent<Camera>();
		warp.warpParticle = Obj("WarpParticle", cam.transform, false);
		slowMo = Obj("SloMoUI", ui, false).AddComponent<SloMoCamUI>();
		slowMo.bgImg = Obj("SloMoBg", ui, false);
		slowMo.textLabel = Obj("SloMoText", ui, false);
		slowMo.enabled = false;
		slowMo.gameObject.SetActive(true);
		return arena;
	}

	static s_Waypoints TrafficCar(string name, Vector3 at, float speedLimit, Transform[] waypoints){
		var car = Obj(name);
		car.tag = "WaypointCar";
		car.transform.position = at;
		car.AddComponent<Collider>();
		var wp = car.AddComponent<s_Waypoints>();
		wp.speedLimit = speedLimit;
		wp.waypoints = waypoints;
		Obj("BeepBeepSound", car.transform).AddComponent<AudioSource>().clip = new AudioClip { name = "beep", length = 0.5f };
		Obj("Stopper", car.transform).AddComponent<S_WaypointStopper>();
		return wp;
	}

	public static s_Waypoints[] Traffic(){
		Engine.Reset();
		var road = new[] { Obj("Waypoint0").transform, Obj("Waypoint1").transform };
		road[0].position = new Vector3(0, 0, 200);
		foreach(Transform t in road){
			t.gameObject.tag = "Waypoint";
		}
		return new[] { TrafficCar("CarAhead", new Vector3(0, 0, 20), 8, road), TrafficCar("CarBehind", new Vector3(0, 0, 12), 14, road) };
	}

	/// <summary>
	/// Physics' part: an object with a collider that touches another's trigger.
	/// </summary>
	public static Collider Touching(string tag){
		var g = Obj(tag);
		g.tag = tag;
		return g.AddComponent<Collider>();
	}

	public static Collision Crash(Vector3 a, Vector3 b){
		return new Collision { contacts = new[] { new ContactPoint { point = a }, new ContactPoint { point = b } } };
	}
}

public static class Program {

	static string Shown(GameObject g){
		return g.activeSelf ? "shown" : "hidden";
	}

	static void Main(){
		Console.WriteLine("== Main menu ==");
		var ads = Scenes.MainMenu();
		var menu = MenuHandlerMainMenu.Instance;
		Engine.Step();
		Console.WriteLine("get cash labels: " + Shown(ads.getCashLabels[0]) + ", coins: " + menu.playerCoins);
		ads.ShowAd();
		Console.WriteLine("OK page: " + Shown(ads.okPage) + ", get cash menu: " + Shown(ads.getCashMenu) + ", coins: " + menu.playerCoins + " (saved " + PlayerPrefs.GetInt(Scenes.prefix + "PlayerCoins") + ")");
		Engine.Run(1.1f);
		ads.SetLastActiveMenu(Scenes.garage);
		ads.SetMenuToggleFor("Upgrade");
		ads.BackToLastActiveMenu();
		Console.WriteLine("garage: " + Shown(Scenes.garage) + ", upgrade tab: " + Shown(menu.upgradePanel) + ", showroom tab: " + Shown(menu.showroomPanel) + ", OK page: " + Shown(ads.okPage));
		var again = Scenes.MainMenu();
		Engine.Step();
		Console.WriteLine("next visit, get cash labels: " + Shown(again.getCashLabels[0]));

		Console.WriteLine("== Arena ==");
		var arena = Scenes.Arena();
		var seen = new System.Collections.Generic.HashSet<Transform>();
		for(int frame = 0; frame < 1500; frame++){
			Engine.Step();
			foreach(Transform t in arena.allAiTransforms.Where(t => t.position.y > -100 && seen.Add(t))){
				Console.WriteLine(Time.time.ToString("F1") + " s: " + arena.greenTextLabel.GetComponent<Text>().text + " " + t.gameObject.name + " at " + t.position);
			}
		}
		Console.WriteLine("health slider: " + arena.playerSlider.value + " of " + arena.playerSlider.maxValue + ", opponents out: " + arena.currentOpponentCount);
		GameObject player = GameManager.I.playerObject;
		GameObject opponent = arena.activeAiTransforms[0].gameObject;
		player.SendMessage("OnCollisionEnter", Scenes.Crash(player.transform.position, player.transform.position + new Vector3(2, 0, 4)));
		opponent.SendMessage("OnCollisionEnter", Scenes.Crash(opponent.transform.position, opponent.transform.position + new Vector3(0, 2, 0)));
		Console.WriteLine("player's exploder at " + player.GetComponent<VoxelDamageManager>().exploder.transform.position + ", " + opponent.name + "'s at " + opponent.GetComponent<VoxelDamageManager>().exploder.transform.position);

		Console.WriteLine("== Traffic ==");
		s_Waypoints[] cars = Scenes.Traffic();
		Engine.Step();
		cars[1].transform.FindChild("Stopper").SendMessage("OnTriggerStay", cars[0].GetComponent<Collider>());
		Engine.Run(2);
		Console.WriteLine("2 s: ahead at " + cars[0].transform.position + ", behind at " + cars[1].transform.position);
		Engine.Run(4);
		Console.WriteLine("6 s: ahead at " + cars[0].transform.position + ", behind at " + cars[1].transform.position + ", speed limit " + cars[1].speedLimit);
	}
}
