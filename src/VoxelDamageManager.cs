/*
 * Tracks voxel damage for one car, player or AI, as destroyedChunks against activeChunks, and
 * drives its smoke, fire and explosion effects. Collisions blow voxels off through a child
 * Exploder. UpdateChunks adds destroyed chunks, forwards damage and score to the arena manager,
 * and starts the player's game over or the smoke. AIisDead runs a timed teardown that ends with
 * VoxelArenaManager.RecycleOpponent returning the car to the pool.
 */
using UnityEngine;
using System.Collections;
using PicaVoxel;

public class VoxelDamageManager : MonoBehaviour {

	[Header("References")]
	public Exploder exploder;
	public Volume voxelVolume;
	public GameObject hpCanvas;
	public int poolCarIndex;

	[Header("Player or AI?")]
	public bool isPlayer;

	[Header("Damage Variables")]
	public int activeChunks;
	public int destroyedChunks;
	public bool isDead;
	public int maxOffset = 100;
	public int smokeDamageAmount = 500;
	public bool isActive = true;

	[Header("Particle Effects")]	
	public GameObject smokeParticle;
	public GameObject fireParticle;
	public GameObject explosionParticle;
	
	/// <summary>
	/// Requires a child named Exploder, which OnCollisionEnter and DummyFirstExplosion both use.
	/// </summary>
	void Start () {
		// Get exploder component
		exploder = transform.FindChild("Exploder").GetComponent<Exploder>();
		
		// Fix activeChunks value for player
		if(voxelVolume != null){
			// Fix number of voxelparts on the players vehicle (kinda hacky way because the blocks are still destroyable)
			StartCoroutine(DummyFirstExplosion());
		}

		// Check for upgrade values and apply
		ApplyUpgradeValues();
		
		// Disable all particle effects
		smokeParticle.SetActive(false);
		fireParticle.SetActive(false);
		explosionParticle.SetActive(false);
	}

	/// <summary>
	/// Only the player car reads upgrades, keyed by the saved car index, or 0 when none is saved.
	/// Speed and force are applied together, and only when both are non-zero. Resist, rounded up,
	/// lowers maxOffset: a resist of 20.3 turns 100 into 79.
	/// </summary>
	void ApplyUpgradeValues(){
		if(isPlayer){
			int idx = 0;
			var speedDefault = 0.0f;
			var forceDefault = 0.0f;
			var resistDefault = 0.0f;

			if(PlayerPrefs.HasKey(VehicleList.Instance.getPrefsPrefix() + "CarIndex")){
				idx = PlayerPrefs.GetInt(VehicleList.Instance.getPrefsPrefix() + "CarIndex");
			}

			if(PlayerPrefs.HasKey(VehicleList.Instance.getPrefsPrefix() + "SpeedValue_" + idx.ToString())){
				speedDefault = PlayerPrefs.GetFloat(VehicleList.Instance.getPrefsPrefix() + "SpeedValue_" + idx.ToString());
			}

			if(PlayerPrefs.HasKey(VehicleList.Instance.getPrefsPrefix() + "ForceValue_" + idx.ToString())){
				forceDefault = PlayerPrefs.GetFloat(VehicleList.Instance.getPrefsPrefix() + "ForceValue_" + idx.ToString());
			}

			if(PlayerPrefs.HasKey(VehicleList.Instance.getPrefsPrefix() + "ResistValue_" + idx.ToString())){
				resistDefault = PlayerPrefs.GetFloat(VehicleList.Instance.getPrefsPrefix() + "ResistValue_" + idx.ToString());
			}			

			if(forceDefault != 0 && speedDefault != 0){
				gameObject.GetComponent<EVP.VehicleController>().maxSpeedForward = speedDefault;				
				gameObject.GetComponent<EVP.VehicleController>().maxDriveForce = forceDefault;
			}

			Debug.Log("Deducting maxOffset: " + maxOffset + ", - " + Mathf.CeilToInt(resistDefault));
			maxOffset -= Mathf.CeilToInt(resistDefault);
		}
	}
	
	void OnCollisionEnter(Collision col){
		
		// Averages the contact points. With one contact the sum is that point; with none it stays
		// at the origin.
		Vector3 hit = Vector3.zero;

		foreach(ContactPoint c in col.contacts){
			hit += c.point;
		}

		if(col.contacts.Length > 1){
			hit /= col.contacts.Length;
		}

		// Overkill explosion force
		exploder.transform.position = hit;
		exploder.transform.position += new Vector3(0,0.25f,0);
		exploder.Explode(new Vector3(0,5,0));
	}

	/// <summary>
	/// Player cars explode after 0.1 seconds and AI cars after 0.5. Half a second later the volume
	/// is rebuilt so the car looks whole again.
	/// </summary>
	IEnumerator DummyFirstExplosion(){
		if(isPlayer){
			yield return new WaitForSeconds(0.1f);
		} else {
			yield return new WaitForSeconds(0.5f);
		}
		exploder.Explode(Vector3.zero);
		yield return new WaitForSeconds(0.5f);
		voxelVolume.Rebuild();
	}
	
	/// <summary>
	/// With isDead true and isActive false, the car stays out of both pool arrays in
	/// VoxelArenaManager until it is recycled.
	/// </summary>
	public void AIisDead(){
		isDead = true;
		isActive = false;
		explosionParticle.SetActive(true);
		fireParticle.SetActive(true);
		
		SoundEffects(MenuHandlerGameplay.Instance.blastSFX);
		
		StartCoroutine(DisableAI());
	}

	public void ShowSmoke(){
		smokeParticle.SetActive(true);
	}

	/// <summary>
	/// Timeline from death: explosion hidden at 1.5 seconds, body made kinematic at 11.5, AI
	/// disabled and the car recycled at 16.5.
	/// </summary>
	IEnumerator DisableAI(){
		ALRORIOSingleton<SimulatorManager>.I.GetComponent<VoxelArenaManager>().ShowRed("Opponent crushed!");
		ALRORIOSingleton<SimulatorManager>.I.GetComponent<VoxelArenaManager>().UpdateOppCounter(1);
		
		GetComponent<SAICSmartAICar>().navigator.Stop();
		
		yield return new WaitForSeconds(1.5f);		
		explosionParticle.SetActive(false);
		
		yield return new WaitForSeconds(10f);
		GetComponent<Rigidbody>().isKinematic = true;
		yield return new WaitForSeconds(5f);
		
		// Disable obstacle avoidance to prevent weird movements
		GetComponent<SAICSmartAICar>().enabled = false;

		ALRORIOSingleton<SimulatorManager>.I.GetComponent<VoxelArenaManager>().RecycleOpponent(poolCarIndex);
	}
	
	void SoundEffects(AudioClip sfxClip){	
		
		GameObject sfxObject = new GameObject(sfxClip.name);
		sfxObject.AddComponent<AudioSource>();
		// The object has no parent, but spatialBlend 0 plays the clip in 2D, so its position does
		// not matter.
		sfxObject.transform.localPosition = Vector3.zero;
		sfxObject.GetComponent<AudioSource>().spatialBlend = 0;
		sfxObject.GetComponent<AudioSource>().volume = 1;
		sfxObject.GetComponent<AudioSource>().clip = sfxClip;
		sfxObject.GetComponent<AudioSource>().Play();
		
		Destroy(sfxObject,sfxClip.length);
	}
	
	/// <summary>
	/// The parent tag of the hitting part picks the case. An AI hit by the player also damages the
	/// player, a player hitting another player car damages both, and any other hit damages only
	/// this car.
	/// </summary>
	public void UpdateChunks(int amount, GameObject g){		
		
		// If player hits AI decrease players chunks (they're kamikaze think like that)
		if(g.transform.parent.gameObject.tag == "Player"  && !isPlayer){
			ALRORIOSingleton<SimulatorManager>.I.SendMessage("UpdatePlayerHealthByAiHit",amount, SendMessageOptions.DontRequireReceiver);
			destroyedChunks += amount;
		} 
		
		else if(g.transform.parent.gameObject.tag == "OtherPlayerCar" && isPlayer){
			VoxelDamageManager vdm = g.transform.parent.gameObject.GetComponent<VoxelDamageManager>();
			vdm.destroyedChunks += amount;
			destroyedChunks += amount;
		}
		
		else {
			destroyedChunks += amount;
		}
		
		// Score counts only damage to AI cars, and UpdateScore halves it.
		if(!isPlayer){
			ALRORIOSingleton<SimulatorManager>.I.GetComponent<VoxelArenaManager>().UpdateScore(amount);
		}
		
		// isDead marks that the game over has started, so later hits don't start it again.
		if(destroyedChunks > activeChunks && isPlayer && !isDead){
			isDead = true;
			StartCoroutine(GameOverByPlayerDeath());
		}

		// Smoke starts past half the chunk pool, using integer division: 901 chunks smoke above
		// 450.
		if(destroyedChunks > activeChunks / 2){
			smokeParticle.SetActive(true);
		}
	}
	
	/// <summary>
	/// The red label from ShowRedLoop stays up through the three-second wait before the game ends
	/// with "Fail".
	/// </summary>
	IEnumerator GameOverByPlayerDeath(){
		ALRORIOSingleton<SimulatorManager>.I.GetComponent<VoxelArenaManager>().ShowRedLoop("Player crushed!");
		yield return new WaitForSeconds(3);
		GameManager.I.inGame = false;
		GameManager.I.EndGame("Fail");
	}
}
