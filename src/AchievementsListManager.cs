/*
 * Opens and closes the achievements panel over the main menu with tweens, re-rendering the current
 * achievement page on each open and putting hide on the back stack so the back action closes the
 * panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AUDIO;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;

public class AchievementsListManager : MonoBehaviour {

	public UpDownManager manager;
	public MainMenuManager mainMenu;
	public GameObject content;
	public AchievementHandler achievements;
	
	public bool visible = false;
	
	public void show() {
		NoodleBackHandler.instance.PushToBackStack(hide);
		// Back stays disabled until playDealAfterDelay re-enables it after 0.5 seconds, when the
		// entry tweens begin.
		NoodleBackHandler.instance.backEnabled = false;
		
		visible = true;
		mainMenu.hideMenu(0f);
		content.SetActive(true);

		achievements.renderPage();

		content.transform.localPosition = content.transform.localPosition.MoveYTo(-1 * (32 + iPhoneXAdjust.optionsHideY));
		content.transform.localScale = new Vector3(2f, 2f, 2f);
		
		LeanTween.moveLocalY(content, 1f, 0.5f).setDelay(0.5f).setEase(LeanTweenType.easeOutExpo);
		LeanTween.scale(content, new Vector3(1f, 1f, 1f), 0.5f).setDelay(0.5f).setEase(LeanTweenType.easeOutExpo);

		StartCoroutine(playDealAfterDelay(0.5f));
	}
	
	public void hide() {
		NoodleBackHandler.instance.PopStack();
		// Back is disabled here, and nothing in this file turns it back on.
		NoodleBackHandler.instance.backEnabled = false;

		LeanTween.moveLocalY(content, -18, 0.3f).setOnStart(()=>{
			AudioManager.PlayDrop();
		}).setOnComplete(()=>{
			content.SetActive(false);
			// visible becomes false only after the drop tween completes.
			visible = false;
		}).setEase(LeanTweenType.easeInExpo);
		
		mainMenu.showMenu(0.4f, false);
	}
	
	private IEnumerator playDealAfterDelay(float delay) {
		yield return new WaitForSeconds(delay);
		AudioManager.PlayDeal();
		NoodleBackHandler.instance.backEnabled = true;
	}
}
