/*
 * Provides a singleton base that finds or creates its instance on first use, and a component that
 * captures the screen into a texture and passes it to a callback.
 */
using UnityEngine;
using System.Collections;

using System;

public abstract class SAC_Singleton<T> : UnionAssets.FLE.EventDispatcher where T : MonoBehaviour  {
	
	private static T _instance;
	
	
	public static T instance {
		get {
			
			if( _instance == null) {
				// Reuses an instance already in the scene if there is one; otherwise creates a
				// GameObject named after the type.
				_instance = GameObject.FindObjectOfType( typeof(T) ) as T;

				if( _instance == null)  {
					_instance = new GameObject().AddComponent<T>();
					_instance.gameObject.name = _instance.GetType().Name;
				}
			} 		
			return _instance;
		}
	}

	public static bool IsDestroyed {
		get {
			if( _instance == null) {
				return true;
			} else {
				return false;
			}
		}
	}

	static SAC_Singleton () {}
	protected SAC_Singleton () {}

}

public class SA_ScreenShotMaker : SAC_Singleton<SA_ScreenShotMaker> {


	public Action<Texture2D> OnScreenshotReady;


	public void GetScreenshot() {
		StartCoroutine (SaveScreenshot());
	}
	
	
	private IEnumerator SaveScreenshot() {
		
		// ReadPixels needs the finished frame, so the capture waits for the end of the frame.
		yield return new WaitForEndOfFrame();

		int width =  Screen.width;
		int height = Screen.height;
		// RGB24 keeps no alpha channel.
		Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);       
		tex.Apply();

		if(OnScreenshotReady != null) {
			OnScreenshotReady(tex);
		}
	}
	

}
