/*
 * Blinks a background image and a text label every 0.3 seconds while enabled, and hides both when
 * disabled.
 */
using UnityEngine;
using System.Collections;

public class SloMoCamUI : MonoBehaviour {

	public GameObject bgImg;
	public GameObject textLabel;

	private Coroutine blinkRoutine;

	void OnEnable(){

		bgImg.SetActive(true);
		textLabel.SetActive(true);

		blinkRoutine = StartCoroutine(Blink());
	}

	void OnDisable(){

		if(blinkRoutine != null){
			// Stopping the stored routine keeps a later OnEnable from running two blink loops at
			// once.
			StopCoroutine(blinkRoutine);
			blinkRoutine = null;
		}

		bgImg.SetActive(false);
		textLabel.SetActive(false);
	}

	IEnumerator Blink(){
		while(true){
			yield return new WaitForSeconds(0.3f);
			bgImg.SetActive(false);
			textLabel.SetActive(false);
			yield return new WaitForSeconds(0.3f);
			bgImg.SetActive(true);
			textLabel.SetActive(true);
		}
	}
	
	void Update () {
	
	}
}
