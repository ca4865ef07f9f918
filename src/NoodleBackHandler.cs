using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Maps the Android back key to the callback on top of a stack; screens push a callback when they
/// open and pop it when they close.
/// </summary>
public class NoodleBackHandler : MonoBehaviour
{
	//delegate - must match parameters of callback functions
	public delegate void BackDelegate();

	//stack of callbacks
	private Stack<BackDelegate> backStack;

	//singleton instance
	public static NoodleBackHandler instance;

	public bool backEnabled = true;

	// Use this for initialization
	void InitBackHandler ()
	{
		instance = this;
		backStack = new Stack<BackDelegate> ();
	}

	//push to the stack
	public void PushToBackStack (BackDelegate newDelegate)
	{
		backStack.Push (newDelegate);

		Debug.Log ("PUSH back stack: " + backStack.Count);
	}

	//return the top callback without removing it
	public BackDelegate PeekBackStack ()
	{
		if (backStack.Count > 0) {
			return backStack.Peek ();
		}
		else {
			return null;
		}
	}

	//run the top callback without removing it
	private void BackPressed ()
	{
		Debug.Log ("BackPressed: " + backStack.Count);
		if (backStack.Count > 0) {
			BackDelegate callback = backStack.Peek ();
			//execute callback
			if (callback != null) {
				// The callback stays on the stack; the screen it belongs to must call PopStack
				// itself when it closes.
				callback ();
			}
		}
	}

	//remove all callbacks, use carefully 
	public void ClearStack ()
	{
		backStack.Clear ();
	}

	//remove top callback
	public void PopStack ()
	{
		if (backStack.Count > 0) {
			backStack.Pop ();
		}
		Debug.Log ("POP back stack: " + backStack.Count);
	}

	void Awake ()
	{
		DontDestroyOnLoad (this.gameObject);

		//create singleton instance
		if (instance == null) {
			InitBackHandler ();
		} else {
			// A second copy created by reloading a scene destroys itself, so the first instance
			// and its stack are kept.
			Destroy (this.gameObject);
		}
	}

	//mimic back button behavior
	void Update ()
	{
		if (Input.GetKeyUp (KeyCode.Escape) && backEnabled) {
			//send app to background if no stuff on screen
			if (backStack.Count == 0) {
				using (AndroidJavaClass player = new AndroidJavaClass ("com.unity3d.player.UnityPlayer"))
				using (AndroidJavaObject activity = player.GetStatic<AndroidJavaObject> ("currentActivity")) {
					activity.Call<bool> ("moveTaskToBack", true);
				}
			}
			else {
				BackPressed ();
			}
		}
	}
}
