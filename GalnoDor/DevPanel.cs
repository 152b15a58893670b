/*
 * A developer tools panel whose handlers give currency, raise the rank, reload or reset data, and
 * tune the BuildingManager's section scaling speeds while showing the values in labels. Awake
 * schedules destruction of both the panel and its reveal button.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using GalnoDor;
using System;
using System.IO;
using UnityEngine.SceneManagement;

public class DevPanel : MonoBehaviour {

	[SerializeField] Animator anim;
	[SerializeField] Console console;
	[SerializeField] BuildingManager bManager;

	[SerializeField] Text initSpeedValue;
	[SerializeField] Text incrementSpeedValue;

	[SerializeField] GameObject showHiddenButton;

	int showCounter;

	private void Awake (){
		Destroy (showHiddenButton);
		Destroy (this.gameObject);
	}

	private void Start (){
		initSpeedValue.text = bManager.sectionScaleTime.ToString();
		incrementSpeedValue.text = bManager.scaleSpeedIncrement.ToString ();
	}

	/// <summary>
	/// Only every fifth call toggles the panel's active state, and then the counter starts again.
	/// </summary>
	public void SecretShow (){
		showCounter ++;
		if (showCounter == 5){
			gameObject.SetActive (!gameObject.activeInHierarchy);
			showCounter = 0;
		}
	}

	public void AddCredits (){
		CurrencyManager.get.AddCurrency ("SC", 50000);
	}

	public void AddDiamonds (){
		CurrencyManager.get.AddCurrency ("HC", 50000);
	}

	/// <summary>
	/// The state is saved and re-read so that DbManager's cached state matches the stored row.
	/// </summary>
	public void RankUp (){
		DbManager.get.currentState.currentRank++;
		DbManager.get.currentState.Save ();
		DbManager.get.RefreshCurrentState ();
	}

	public void ReloadLevel (){
		SceneManager.LoadScene (1);
	}

	public void Show (){
		anim.SetBool ("Show", !anim.GetBool ("Show"));
	}

	public void ShowConsole (){
		console.show = !console.show;
	}

	/// <summary>
	/// Overwrites the persistent database file with the project copy. Tables already cached in
	/// DbManager are not reloaded by this call.
	/// </summary>
	public void ResetDB (){
		File.Copy (DbManagerBase.projectDbPath, DbManagerBase.persistentDbPath, true);
	}

	public void SetInitSpeed (float speed){
		bManager.sectionScaleTime = speed;
		initSpeedValue.text = speed.ToString ();
	}

	public void SetIncSpeed (float speed){
		bManager.scaleSpeedIncrement = speed;
		incrementSpeedValue.text = speed.ToString ();
	}
}
