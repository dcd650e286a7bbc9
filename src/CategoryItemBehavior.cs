/*
 * Turns taps on a category row into a choice in whichever puzzle menu is open, hard or normal. The
 * press position and time are recorded on down. A click counts only if the pointer barely moved,
 * and a release within 0.5 seconds stands in for a click that was not reported.
 */
using UnityEngine;

public class CategoryItemBehavior : NorvitiaMonoBehaviour {

	public const float MOVE_LENGTH = 10f;

	public tk2dSlicedSprite imageBackground;
	public tk2dTextMesh textItem;
	public tk2dTextMesh textCompletion;
	public tk2dUIItem uiItem;

	public GameObject goLittleStar;

	[HideInInspector]
	public int index = -1;

	private float downTime;
	private Vector3 downPosition = Vector3.zero;
	private bool didClickThisFrame;

	void OnEnable() {
		uiItem.OnDownUIItem += OnDown;
		uiItem.OnReleaseUIItem += OnRelease;
		uiItem.OnClickUIItem += OnClick;
	}

	void OnDisable() {
		uiItem.OnDownUIItem -= OnDown;
		uiItem.OnReleaseUIItem -= OnRelease;
		uiItem.OnClickUIItem -= OnClick;
	}

	private void OnDown( tk2dUIItem theUIItem ) {
		didClickThisFrame = false;
		downPosition = Globals.GetMousePosition( 0f );
		downTime = Time.time;
	}

	private void OnRelease( tk2dUIItem theUIItem ) {
		if( !didClickThisFrame && Time.time - downTime < 0.5f ) {
			OnClick( theUIItem ); // for when an extra frame happens.
		}
	}

	private void OnClick( tk2dUIItem theUIItem ) {
		// MOVE_LENGTH is in tk2d units and is turned into pixels by the camera ratio. A 1080-pixel
		// camera over a 540-unit extent gives a ratio of 2, so the pointer must move less than 20
		// pixels on each axis.
		Vector3 distToCover = Globals.GetMousePosition( 0f ) - downPosition;
		float ratioUnityToTk2d = Globals.adminBehavior.gameCamera.pixelHeight /
			Globals.adminBehavior.tkCamera.ScreenExtents.height;
		if( Mathf.Abs( distToCover.x ) < MOVE_LENGTH * ratioUnityToTk2d && Mathf.Abs( distToCover.y ) < MOVE_LENGTH * ratioUnityToTk2d ) {
			if( Globals.menuAdminBehavior.currentMenu == MenuAdminBehavior.MenuType.HardPuzzles ) {
				Globals.menuHardPuzzles.OnClickedCategoryButton( index );
			} else {
				Globals.menuPuzzles.OnClickedCategoryButton( index );
			}
		}
		didClickThisFrame = true;
	}
}
