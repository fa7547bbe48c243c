/*
 * Fades this object's color alpha with iTween.ColorTo and runs an optional callback when the tween
 * completes. iTween calls the private completion methods by name, so the names must match the
 * "oncomplete" strings.
 */
using UnityEngine;
using System;

public class FadeColor : MonoBehaviour {
	private Action CompleteFadeInCallBack;
	private Action CompleteFadeOutCallBack;
	public void StartFadeIn( float time , float alpha = 0.0f, Action callback = null ){
		iTween.ColorTo(gameObject, iTween.Hash("a", alpha, "time", time, "oncomplete", "OnCompleteFadeIn"));
		// Stored after the tween starts; a second call before completion replaces the pending
		// callback.
		CompleteFadeInCallBack = callback;
	}

	private void OnCompleteFadeIn() {
		if( CompleteFadeInCallBack != null ) {
			CompleteFadeInCallBack();
		}
		// Cleared after running, so each callback fires at most once.
		CompleteFadeInCallBack = null;
	}

	public void StartFadeOut( float time, float alpha = 1.0f, Action callback = null  ){
		iTween.ColorTo(gameObject, iTween.Hash("a", alpha, "time", time, "oncomplete", "OnCompleteFadeOut"));
		CompleteFadeOutCallBack = callback;
	}

	private void OnCompleteFadeOut(){
		if( CompleteFadeOutCallBack != null ) {
			CompleteFadeOutCallBack();
		}
		CompleteFadeOutCallBack = null;
	}
}
