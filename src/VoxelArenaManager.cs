/*
 * Runs an arena mode in which pooled AI opponent cars spawn over time and the player's voxel car
 * is worn down by hits. Start gathers spawn points, reads saved overrides, builds the pool and
 * schedules ActivateOpponents, which moves a random parked car to a random spawn point.
 * VoxelDamageManager reports kills, damage and score back here, and RecycleOpponent returns a dead
 * car to the pool. The player's health slider is derived every frame from the player's chunk
 * counts.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class VoxelArenaManager : MonoBehaviour {
	
	public VoxelDamageManager vdmPlayer;
	public Slider playerSlider;

	[Header("Leaderboards")]
	public string leaderboardID;
	
	[Header("UI Variables")]	
	public Text oppCounterLabel;
	public Text dmgCounterLabel;
	public GameObject redTextLabel;
	public GameObject greenTextLabel;
	private Text redText;
	private Text greenText;
	public Text scoreLabel;
	
	[Header("Transforms")]
	public Transform spawnPositionsParent;
	public Transform inactivePosition;
	public Transform[] spawnPositions;
	public Transform[] allAiTransforms;
	public Transform[] activeAiTransforms;
	public Transform[] inactiveAiTransforms;
	
	[Header("Opponent Debug")]
	public int deadOpponentCount;
	public int currentOpponentCount;
	public int totalDamage;
	
	[Header("Wave Config")]
	public int totalWaves = 3;
	public int currentWave = 1;
	public int maxOpponents = 3;
	public int maxPoolSize = 15;
	public float spawnDelay = 10f;

	void Start () {
		// spawnPositions follows the child order of spawnPositionsParent, and ActivateNewOpponent
		// relies on both having the same count.
		spawnPositions = new Transform[spawnPositionsParent.childCount];		
		// Fill array with only child transforms
		int i = 0;
		foreach (Transform child in spawnPositionsParent) {
			spawnPositions[i] = child;	
			i++;
		}
				
		// Get player values
		StartCoroutine(PreparePlayerValues());

		// Saved values replace the defaults only when positive, so a missing key, read as 0, keeps
		// the inspector values.
		int savedMaxOpponents = PlayerPrefs.GetInt(VehicleList.Instance.getPrefsPrefix() + "_maxOpponentsCar");
		if(savedMaxOpponents > 0){
			maxOpponents = savedMaxOpponents;
		}

		int savedSpawnDelay = PlayerPrefs.GetInt(VehicleList.Instance.getPrefsPrefix() + "_spawnDelayCar");
		if(savedSpawnDelay > 0){
			spawnDelay = savedSpawnDelay;
		}
						
		// Build object pools for performance
		PoolAllCars();

		// Set current wave for victory and defeat conditions
		currentWave = 1;
		
		// Reset debug values
		currentOpponentCount = 0;		
		deadOpponentCount = 0;
		totalDamage = 0;
		UpdateScore(totalDamage);
		UpdateOppCounter(deadOpponentCount);
		
		redText = redTextLabel.GetComponentInChildren<Text>();
		greenText = greenTextLabel.GetComponentInChildren<Text>();
	}

	void PoolAllCars(){
		// Setup list of all available transforms
		allAiTransforms = new Transform[maxPoolSize];
		inactiveAiTransforms = new Transform[maxPoolSize];
		
		// Cars already unlocked
		int carIndex = PlayerPrefs.GetInt(VehicleList.Instance.getPrefsPrefix() + "CarIndex");
		// The opponent range is the car index plus four, used as an exclusive upper bound.
		// Example: car index 2 gives prefabs 0 to 5. With 7 opponent cars, 6 reaches Length-1, so
		// all 7 are allowed.
		int unlockDif = carIndex + 4;
		
		if(unlockDif >= VehicleList.Instance.opponentCars.Length-1){
			unlockDif = VehicleList.Instance.opponentCars.Length;
		}
		
		// Then populate all of the lists with the same transforms
		for(int i = 0; i < maxPoolSize; i++){		
			
			int r = Random.Range(0,unlockDif);

			GameObject p = (GameObject)Instantiate(VehicleList.Instance.opponentCars[r],inactivePosition.position,inactivePosition.rotation);
			
			allAiTransforms[i] = p.transform;
			p.GetComponent<VoxelDamageManager>().poolCarIndex = i;
			p.GetComponent<VoxelDamageManager>().isActive = false;
			p.SetActive(false);
			inactiveAiTransforms[i] = p.transform;
		}
		
		// The repeat rate is read here, so spawnDelay must be set before PoolAllCars runs.
		InvokeRepeating("ActivateOpponents",5.0f,spawnDelay);
	}
	
	/// <summary>
	/// The active and inactive arrays are rebuilt from isActive flags after each activation. This
	/// keeps the next random pick among parked cars: a dead car waits for its recycle.
	/// </summary>
	void ActivateOpponents(){
		
		// The cap counts cars activated and not yet recycled, because only RecycleOpponent
		// decrements it.
		if(currentOpponentCount >= maxOpponents || !GameManager.I.inGame) {
			return;
		}
		
		int random = Random.Range(0, inactiveAiTransforms.Length);
		
		GameObject t = inactiveAiTransforms[random].gameObject;
		
		t.GetComponent<VoxelDamageManager>().isActive = true;
		currentOpponentCount++;

		int activeCount = 0;
		int inactiveCount = 0;
		
		// Cars that are dead but not yet recycled are counted in neither array.
		foreach(Transform v in allAiTransforms){
			if(v.gameObject.GetComponent<VoxelDamageManager>().isActive){
				activeCount++;
			}
			if(!v.gameObject.GetComponent<VoxelDamageManager>().isActive && !v.gameObject.GetComponent<VoxelDamageManager>().isDead){
				inactiveCount++;
			}
		}
		
		activeAiTransforms = new Transform[activeCount];
		inactiveAiTransforms = new Transform[inactiveCount];
		
		int activeIndex = 0;
		int inactiveIndex = 0;
		
		foreach(Transform tr in allAiTransforms){
			
			if(tr.GetComponent<VoxelDamageManager>().isActive){
				activeAiTransforms[activeIndex] = tr;
				activeIndex++;
			}			
			if(!tr.GetComponent<VoxelDamageManager>().isActive && !tr.GetComponent<VoxelDamageManager>().isDead){
				inactiveAiTransforms[inactiveIndex] = tr;
				inactiveIndex++;			
			}
			
		}
							
		ActivateNewOpponent(t);
	}
	
	void ActivateNewOpponent(GameObject g){
		
		int random = Random.Range(0, spawnPositionsParent.childCount);
		
		g.transform.position = spawnPositions[random].position;
		g.transform.rotation = spawnPositions[random].rotation;

		// A dead car was made kinematic by DisableAI, so physics is switched back on before the
		// car is shown.
		g.GetComponent<Rigidbody>().isKinematic = false;
		g.SetActive(true);
		
		StartCoroutine(ShowGreenLabel("Opponent ready!"));		
	}	
	
	IEnumerator PreparePlayerValues(){
		yield return new WaitForSeconds(0.5f);
		// The later subtraction uses maxOffset after the player's ApplyUpgradeValues has lowered
		// it, so more resistance leaves more health. Example: 1000 chunks with maxOffset 79 gives
		// a slider maximum of 921.
		vdmPlayer = GameManager.I.playerObject.GetComponent<VoxelDamageManager>();
		
		// Treat the dummy blocks as indestructible so they don't influence the sliders
		vdmPlayer.activeChunks -= vdmPlayer.maxOffset;

		// Configure slider
		playerSlider.maxValue = vdmPlayer.activeChunks;
		playerSlider.value = vdmPlayer.activeChunks;
	}
	
	void Update () {
		// The one-second guard keeps this from reading vdmPlayer before PreparePlayerValues
		// assigns it at 0.5 seconds. The slider shows the remaining chunks, clamped at zero.
		if(GameManager.I.inGame && Time.timeSinceLevelLoad > 1.0f){
			playerSlider.value = (vdmPlayer.activeChunks - vdmPlayer.destroyedChunks);			
			if(playerSlider.value <= 0){
				playerSlider.value = 0;
			}								
		}
	}
	
	public void RecycleOpponent(int opponentIndex){
		
		GameObject loserObject = null;
		
		// Find proper pool item
		foreach(Transform t in allAiTransforms){
			// The last non-player car with a matching poolCarIndex wins. With no match the call is
			// ignored and the opponent count is left unchanged.
			if(t.gameObject.GetComponent<VoxelDamageManager>().poolCarIndex == opponentIndex && !t.gameObject.GetComponent<VoxelDamageManager>().isPlayer){
				loserObject = t.gameObject;
			}
		}
		
		// No matching pool item
		if(loserObject == null){
			return;
		}
		
		// Disable vehicle
		loserObject.GetComponent<VoxelDamageManager>().voxelVolume.Rebuild();
		loserObject.GetComponent<VoxelDamageManager>().destroyedChunks = 0;		
		loserObject.GetComponent<VoxelDamageManager>().explosionParticle.SetActive(false);
		loserObject.GetComponent<VoxelDamageManager>().fireParticle.SetActive(false);
		loserObject.GetComponent<VoxelDamageManager>().smokeParticle.SetActive(false);
		loserObject.GetComponent<VoxelDamageManager>().hpCanvas.SetActive(true);
		loserObject.transform.position = inactivePosition.position;
		loserObject.transform.rotation = inactivePosition.rotation;
		// Clearing both flags is what lets the next rebuild in ActivateOpponents list this car as
		// inactive again.
		loserObject.GetComponent<VoxelDamageManager>().isDead = false;
		loserObject.GetComponent<VoxelDamageManager>().isActive = false;
		
		// Reset Navigator and enable it for the next spawn
		loserObject.GetComponent<SAICSmartAICar>().navigator.Resume();
		loserObject.GetComponent<SAICSmartAICar>().enabled = true;
		
		// Freeing the slot lets ActivateOpponents spawn another car on its next repeat.
		currentOpponentCount--;
	}
	
	public void ShowRed(string text){
		StartCoroutine(ShowRedLabel(text));
	}

	public void ShowRedLoop(string text){
		StartCoroutine(ShowRedLabelLoop(text));
	}

	/// <summary>
	/// Unlike ShowRedLabel, this never hides the label, so the text stays on screen.
	/// GameOverByPlayerDeath uses it for the final message.
	/// </summary>
	IEnumerator ShowRedLabelLoop(string text){
		redText.text = text;
		redTextLabel.SetActive(true);
		yield return new WaitForSeconds(0.1f);
	}
	
	IEnumerator ShowRedLabel(string text){
		redText.text = text;
		redTextLabel.SetActive(true);
		yield return new WaitForSeconds(1);
		redTextLabel.SetActive(false);
	}
	
	IEnumerator ShowGreenLabel(string text){
		greenText.text = text;
		greenTextLabel.SetActive(true);
		yield return new WaitForSeconds(1);
		greenTextLabel.SetActive(false);
	}
	
	public void UpdateScore(int amount){
		// Half the damage, rounded up. For example, 7 adds 4.
		totalDamage += Mathf.CeilToInt(amount / 2f);
		scoreLabel.text = "Total Damage: $" + totalDamage;
	}

	public void UpdateOppCounter(int amount){
		deadOpponentCount += amount;
		oppCounterLabel.text = "Opponents crushed: " + deadOpponentCount;
	}

	public void UpdatePlayerBoost(){

		StartCoroutine(ActivateBoostParticles());

		PlayerHandler ph = vdmPlayer.gameObject.GetComponent<PlayerHandler>();

		// Adds a flat 50 to the player's current boost, with no upper limit applied here.
		ph.currentBoost += 50;

		StartCoroutine(ShowGreenLabel("Boost added!!!"));
	}

	public void UpdatePlayerHealth(){

		StartCoroutine(ActivateBoostParticles());

		// Zeroing destroyedChunks and rebuilding the volume returns the slider to full on the next
		// Update.
		vdmPlayer.destroyedChunks = 0;
		vdmPlayer.voxelVolume.Rebuild();
		StartCoroutine(ShowGreenLabel("Repair done!!!"));
	}

	IEnumerator ActivateBoostParticles(){
		PlayerHandler ph = vdmPlayer.gameObject.GetComponent<PlayerHandler>();
		ph.boostParticles.SetActive(true);
		yield return new WaitForSeconds(1);
		ph.boostParticles.SetActive(false);
	}

	/// <summary>
	/// Reached through SendMessage from an AI car's UpdateChunks when the player rams it. Update
	/// turns the added chunks into a lower slider value.
	/// </summary>
	public void UpdatePlayerHealthByAiHit(int amount){
		vdmPlayer.destroyedChunks += amount;
	}
}
