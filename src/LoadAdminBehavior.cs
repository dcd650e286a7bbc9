/*
 * Runs once at startup outside the main scene: keeps the screen awake, turns off full screen,
 * picks the 1x or 2x tk2d asset set, marks init done and loads the main scene after a short delay.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadAdminBehavior : MonoBehaviour {

	public	Camera	CameraGame;
	public	tk2dCamera	tk2dCameraGame;

	void	Awake() {
		if ( Globals.HasRunInit == true || ( SceneManager.GetActiveScene().name.Equals(Globals.SCENE_MAIN)) ){
			return;
		}
		Globals.loadAdminBehavior	= this;

		Screen.sleepTimeout	= SleepTimeout.NeverSleep;

		Screen.fullScreen	= false;

		// tk2d graphics size selection  
		string suffix	= Globals.TK2DSYSTEM_1X;

		try {
			// 2x needs the smaller screen side at 720 px or more and 4096 textures; any failure
			// keeps 1x.
			if (Mathf.Min(CameraGame.pixelWidth, CameraGame.pixelHeight) >= 720) {
				if (SystemInfo.maxTextureSize >= 4096) {
					suffix	= Globals.TK2DSYSTEM_2X;
				}
			}
		}
		catch (System.Exception) {}

		tk2dSystem.CurrentPlatform	= suffix;

		MainInit();

		if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Web) {
			Invoke("LoadLevel", 0.5f);
		}
		else {
			Invoke("LoadLevel", 0.1f);
		}
	}

	private	void	LoadLevel() {
		SceneManager.LoadSceneAsync(Globals.SCENE_MAIN);
	}

	public	void	MainInit() {
		if (Globals.HasRunInit == true) {
			return;
		}
		Globals.HasRunInit	= true;
	}

	public static	void	SetWindowResolution() {
	}
}
