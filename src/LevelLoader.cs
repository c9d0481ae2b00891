using System.Collections;
using UnityEngine;

/// <summary>
/// Runs in the "LevelLoader" scene: fades in, streams and loads the target level behind a progress
/// bar, then fades out before activating it.
/// </summary>
public class LevelLoader : MonoBehaviour
{
	private static string _levelName;
	
	public UISprite loadingBar;
	public Camera uiCamera;
	
	/// <summary>
	/// Stores the target and switches to the loader scene, whose Start reads it back.
	/// </summary>
	public static void LoadLevel(string levelName)
	{
		_levelName = levelName;
		
		Application.LoadLevel("LevelLoader");
	}
	
	private static string LevelName
	{
		get
		{
			// Falls back to "MainMenu" when nothing was requested, so opening the loader scene
			// directly still goes somewhere.
			return string.IsNullOrEmpty(_levelName) ? "MainMenu" : _levelName;
		}
	}
	private IEnumerator Start()
	{
		// Reset in case the previous scene left the game paused, since the fades and bar advance
		// with Time.deltaTime.
		Time.timeScale = 1f;
		
		CameraFade.BlockCamera(uiCamera, Color.black);
		
		loadingBar.fillAmount = 0f;
		
		// fade in the camera
		yield return CameraFade.FadeCameraIn(uiCamera, Color.black);
		
		float phase = 0f;
		
		// On streamed builds the level data must arrive first; the bar moves at most 1 per second
		// toward the stream progress.
		if(!Application.CanStreamedLevelBeLoaded(LevelName))
		{
			while(phase < 1)
			{
				yield return null;
			
				phase = Mathf.MoveTowards(phase, Application.GetStreamProgressForLevel(LevelName), Time.deltaTime);
				loadingBar.fillAmount = phase;
			}
			
			loadingBar.fillAmount = 0f;
		}
		
		AsyncOperation aSync = Application.LoadLevelAsync(LevelName);
		
		// Cleared so a later direct load of the loader scene uses the default level.
		_levelName = string.Empty;
		
		// Dont show the new level yet
		aSync.allowSceneActivation = false;
		
		phase = 0f;
		
		// With activation held back, async progress stops at 0.9, so waiting for 1 here would
		// never end.
		while(phase < 0.9f)
		{
			// wait until the next frame.
			yield return null;
		
			// fill up to 90%...
			phase = Mathf.MoveTowards(phase, aSync.progress, Time.deltaTime);
			loadingBar.fillAmount = phase;
		}
		
		while(phase < 1f)
		{
			// wait until the next frame.
			yield return null;
		
			// fill up the rest...
			phase = Mathf.MoveTowards(phase, 1f, Time.deltaTime);
			loadingBar.fillAmount = phase;
		}
		
		// fade out the camera so the user doesnt see the new scene
		yield return CameraFade.FadeCameraOut(uiCamera, Color.black);
		
		aSync.allowSceneActivation = true;
	}
}
