using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PicaVoxel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ArenaTests {

	VoxelArenaManager arena;
	GameObject player;
	VoxelDamageManager vdm;

	public ArenaTests(){
		PlayerPrefs.DeleteAll();
		UnityEngine.Random.InitState(7);
	}

	void Play(float seconds){
		arena = Scenes.Arena();
		Engine.Run(seconds);
		player = GameManager.I.playerObject;
		vdm = player.GetComponent<VoxelDamageManager>();
	}

	static string Text(GameObject label){
		return label.GetComponent<Text>().text;
	}

	static string Log(Action run){
		TextWriter console = Console.Out;
		var log = new StringWriter();
		Console.SetOut(log);
		try { run(); } finally { Console.SetOut(console); }
		return log.ToString();
	}

	[Fact]
	public void SlowMotionLabelBlinksWhileEnabledAndHidesWhenDisabled(){
		Play(0.02f);
		SloMoCamUI ui = Scenes.slowMo;
		Assert.False(ui.bgImg.activeSelf);
		ui.enabled = true;
		Assert.True(ui.bgImg.activeSelf && ui.textLabel.activeSelf);
		Engine.Run(0.32f);
		Assert.False(ui.bgImg.activeSelf || ui.textLabel.activeSelf);
		Engine.Run(0.3f);
		Assert.True(ui.bgImg.activeSelf && ui.textLabel.activeSelf);
		ui.enabled = false;
		Engine.Run(0.6f);
		Assert.False(ui.bgImg.activeSelf || ui.textLabel.activeSelf);
	}

	[Fact]
	public void ArenaStartPoolsParkedOpponentsResetsLabelsAndSetsTheSliderLater(){
		PlayerPrefs.SetInt(Scenes.prefix + "_maxOpponentsCar", 5);
		Play(0.4f);
		Assert.Equal(15, arena.allAiTransforms.Length);
		Assert.All(arena.allAiTransforms, t => Assert.False(t.gameObject.activeSelf || t.position.y != -100));
		Assert.Equal(3, arena.spawnPositions.Length);
		Assert.Equal(5, arena.maxOpponents);
		Assert.Equal("Total Damage: $0", arena.scoreLabel.text);
		Assert.Equal("Opponents crushed: 0", arena.oppCounterLabel.text);
		Assert.Equal(0, arena.playerSlider.maxValue);
		Engine.Run(0.2f);
		Assert.Equal(500, arena.playerSlider.maxValue);
		Assert.Equal(500, arena.playerSlider.value);
	}

	[Fact]
	public void OpponentPrefabsComeFromTheFirstCarIndexPlusFourOrTheWholeListNearItsEnd(){
		foreach(int carIndex in new[] { 0, 3 }){
			PlayerPrefs.SetInt(Scenes.prefix + "CarIndex", carIndex);
			arena = Scenes.Arena();
			VehicleList.Instance.opponentCars = Enumerable.Range(0, 8).Select(i => Scenes.Car("Op" + i, false)).ToArray();
			VehicleList.Instance.playerCars = Enumerable.Repeat(VehicleList.Instance.playerCars[0], 4).ToArray();
			Engine.Step();
			Assert.Equal(carIndex == 0 ? '3' : '7', arena.allAiTransforms.Max(t => t.gameObject.name[2]));
		}
	}

	[Fact]
	public void OpponentsSpawnFromFiveSecondsEverySpawnDelay(){
		Play(4.9f);
		Assert.Equal(0, arena.currentOpponentCount);
		Engine.Run(0.2f);
		Transform car = arena.activeAiTransforms.Single();
		Assert.True(car.gameObject.activeSelf);
		Assert.Contains(arena.spawnPositions, s => (s.position - car.position).magnitude == 0);
		Assert.True(arena.greenTextLabel.activeSelf);
		Assert.Equal("Opponent ready!", Text(arena.greenTextLabel));
		Engine.Run(1);
		Assert.False(arena.greenTextLabel.activeSelf);
		Engine.Run(9);
		Assert.Equal(2, arena.currentOpponentCount);
	}

	[Fact]
	public void SpawningStopsAtMaxOpponentsAndWhileTheGameIsOff(){
		Play(0.1f);
		GameManager.I.inGame = false;
		Engine.Run(20);
		Assert.Equal(0, arena.currentOpponentCount);
		GameManager.I.inGame = true;
		Engine.Run(40);
		Assert.Equal(3, arena.currentOpponentCount);
	}

	[Fact]
	public void SavedSpawnDelaySetsTheSpawnRate(){
		PlayerPrefs.SetInt(Scenes.prefix + "_spawnDelayCar", 4);
		Play(9.1f);
		Assert.Equal(2, arena.currentOpponentCount);
	}

	[Fact]
	public void EverySpawnPointIsUsed(){
		PlayerPrefs.SetInt(Scenes.prefix + "_maxOpponentsCar", 15);
		PlayerPrefs.SetInt(Scenes.prefix + "_spawnDelayCar", 1);
		Play(20);
		Assert.All(arena.spawnPositions, s => Assert.Contains(arena.activeAiTransforms, t => (t.position - s.position).magnitude == 0));
	}

	[Fact]
	public void HealthSliderFollowsThePlayersChunksAndStopsAtZero(){
		Play(1.1f);
		vdm.destroyedChunks = 120;
		Engine.Step();
		Assert.Equal(380, arena.playerSlider.value);
		vdm.destroyedChunks = 900;
		Engine.Step();
		Assert.Equal(0, arena.playerSlider.value);
	}

	[Fact]
	public void ScoreAddsHalfTheDamageRoundedUpAndTheCounterCounts(){
		Play(0.1f);
		arena.UpdateScore(7);
		Assert.Equal("Total Damage: $4", arena.scoreLabel.text);
		arena.UpdateOppCounter(1);
		Assert.Equal("Opponents crushed: 1", arena.oppCounterLabel.text);
	}

	[Fact]
	public void PickupsBoostAndRepairThePlayer(){
		Play(0.7f);
		PlayerHandler ph = player.GetComponent<PlayerHandler>();
		arena.UpdatePlayerBoost();
		Assert.Equal(50, ph.currentBoost);
		Assert.True(ph.boostParticles.activeSelf);
		Assert.Equal("Boost added!!!", Text(arena.greenTextLabel));
		Engine.Run(1.1f);
		Assert.False(ph.boostParticles.activeSelf);
		vdm.destroyedChunks = 300;
		arena.UpdatePlayerHealth();
		Assert.Equal(0, vdm.destroyedChunks);
		Assert.Equal(2, vdm.voxelVolume.rebuilds);
		Assert.Equal("Repair done!!!", Text(arena.greenTextLabel));
	}

	[Fact]
	public void RedMessagesShowForASecondOrStay(){
		Play(0.1f);
		arena.ShowRed("Watch out!");
		Assert.True(arena.redTextLabel.activeSelf);
		Assert.Equal("Watch out!", Text(arena.redTextLabel));
		Engine.Run(1.1f);
		Assert.False(arena.redTextLabel.activeSelf);
		arena.ShowRedLoop("Last lap");
		Engine.Run(5);
		Assert.True(arena.redTextLabel.activeSelf);
		Assert.Equal("Last lap", Text(arena.redTextLabel));
	}

	[Fact]
	public void RecyclingParksAnOpponentAndFreesItsSlotAndAnUnknownIndexDoesNothing(){
		Play(5.1f);
		VoxelDamageManager car = arena.activeAiTransforms[0].GetComponent<VoxelDamageManager>();
		car.destroyedChunks = 700;
		car.isDead = true;
		car.fireParticle.SetActive(true);
		car.GetComponent<SAICSmartAICar>().navigator.Stop();
		arena.RecycleOpponent(99);
		Assert.Equal(1, arena.currentOpponentCount);
		arena.RecycleOpponent(car.poolCarIndex);
		Assert.Equal(0, arena.currentOpponentCount);
		Assert.Equal(0, car.destroyedChunks);
		Assert.False(car.isDead || car.isActive || car.fireParticle.activeSelf || car.GetComponent<SAICSmartAICar>().navigator.isStopped);
		Assert.Equal(-100, car.transform.position.y);
	}

	[Fact]
	public void PlayerCarSetUpExplodesRebuildsTurnsEffectsOffAndAppliesUpgrades(){
		PlayerPrefs.SetFloat(Scenes.prefix + "SpeedValue_0", 45);
		PlayerPrefs.SetFloat(Scenes.prefix + "ForceValue_0", 3000);
		PlayerPrefs.SetFloat(Scenes.prefix + "ResistValue_0", 30.4f);
		Play(0.7f);
		Assert.Same(player.transform.FindChild("Exploder").GetComponent<Exploder>(), vdm.exploder);
		Assert.Equal(1, vdm.exploder.explosions);
		Assert.Equal(1, vdm.voxelVolume.rebuilds);
		Assert.False(vdm.smokeParticle.activeSelf || vdm.fireParticle.activeSelf || vdm.explosionParticle.activeSelf);
		EVP.VehicleController evp = player.GetComponent<EVP.VehicleController>();
		Assert.Equal((45f, 3000f), (evp.maxSpeedForward, evp.maxDriveForce));
		Assert.Equal(69, vdm.maxOffset);
		Assert.Equal(531, arena.playerSlider.maxValue);
	}

	[Fact]
	public void SpeedAndForceApplyOnlyAsAPair(){
		PlayerPrefs.SetFloat(Scenes.prefix + "SpeedValue_0", 45);
		Play(0.1f);
		Assert.Equal(30, player.GetComponent<EVP.VehicleController>().maxSpeedForward);
		Assert.Equal(100, vdm.maxOffset);
	}

	[Fact]
	public void CrashExplodesAtTheMeanContactPointAQuarterUp(){
		Play(0.7f);
		player.SendMessage("OnCollisionEnter", Scenes.Crash(new Vector3(1, 0, 2), new Vector3(3, 1, 6)));
		Vector3 p = vdm.exploder.transform.position;
		Assert.Equal((2f, 0.75f, 4f), (p.x, p.y, p.z));
		Assert.Equal(2, vdm.exploder.explosions);
	}

	[Fact]
	public void PlayerDeathShowsCrushedAndEndsTheRoundOnceThreeSecondsLater(){
		Play(0.6f);
		GameObject opponentPart = arena.allAiTransforms[0].FindChild("Exploder").gameObject;
		string log = Log(() => {
			vdm.UpdateChunks(600, opponentPart);
			vdm.UpdateChunks(10, opponentPart);
			Assert.Equal("Player crushed!", Text(arena.redTextLabel));
			Engine.Run(2.9f);
			Assert.True(GameManager.I.inGame);
			Engine.Run(0.2f);
		});
		Assert.False(GameManager.I.inGame);
		Assert.True(arena.redTextLabel.activeSelf);
		Assert.Single(log.Split('\n'), l => l.Contains("Game over: Fail"));
	}

	[Fact]
	public void DamageGoesToWhoTakesItOnlyDamageToAiScoresAndSmokeComesPastHalf(){
		Play(5.1f);
		VoxelDamageManager ai = arena.activeAiTransforms[0].GetComponent<VoxelDamageManager>();
		GameObject playerPart = player.transform.FindChild("Exploder").gameObject;
		GameObject aiPart = ai.transform.FindChild("Exploder").gameObject;
		ai.UpdateChunks(100, playerPart);
		vdm.UpdateChunks(40, aiPart);
		Assert.Equal((100, 140), (ai.destroyedChunks, vdm.destroyedChunks));
		ai.gameObject.tag = "OtherPlayerCar";
		vdm.UpdateChunks(30, aiPart);
		Assert.Equal((130, 170), (ai.destroyedChunks, vdm.destroyedChunks));
		Assert.Equal("Total Damage: $50", arena.scoreLabel.text);
		Assert.False(ai.smokeParticle.activeSelf);
		ai.UpdateChunks(171, aiPart);
		Assert.True(ai.smokeParticle.activeSelf);
	}

	[Fact]
	public void DeadOpponentBlowsUpIsCountedAndIsRecycledAfterSixteenAndAHalfSeconds(){
		PlayerPrefs.SetInt(Scenes.prefix + "_maxOpponentsCar", 15);
		PlayerPrefs.SetInt(Scenes.prefix + "_spawnDelayCar", 1);
		Play(5.1f);
		VoxelDamageManager ai = arena.activeAiTransforms[0].GetComponent<VoxelDamageManager>();
		Assert.Contains("[sound] blast", Log(ai.AIisDead));
		ai.ShowSmoke();
		Assert.True(ai.explosionParticle.activeSelf && ai.fireParticle.activeSelf && ai.smokeParticle.activeSelf);
		Assert.Equal("Opponent crushed!", Text(arena.redTextLabel));
		Assert.Equal("Opponents crushed: 1", arena.oppCounterLabel.text);
		Assert.True(ai.GetComponent<SAICSmartAICar>().navigator.isStopped);
		Engine.Run(16.4f);
		Assert.True(ai.isDead && !ai.isActive);
		Engine.Run(0.2f);
		Assert.False(ai.isDead || ai.smokeParticle.activeSelf);
		Assert.Equal(-100, ai.transform.position.y);
	}
}
