/*
 * Turns a press and release on one level-list row into a level pick. The press records position
 * and time; then a click, or a release under 0.5 s when no click came, selects the row if the
 * pointer moved little. The pick goes to the hard-category or the normal-category menu, chosen by
 * the current menu, and carries this row's index.
 */
using UnityEngine;

public class LevelItemBehavior : NorvitiaMonoBehaviour {
	/// <summary>
	/// Row position in the list; -1 until the menu that spawns the row sets it.
	/// </summary>
	[HideInInspector]
	public	int	index = -1;

	public	const	float	MOVE_LENGTH	= 10f;

	public	tk2dSlicedSprite	imageBackground;
	public	tk2dTextMesh		textItem;
	public	tk2dTextMesh		textTime;
	public	tk2dSlicedSprite	imageStar;
	public	tk2dSlicedSprite	imageStar2Hard;

	public	tk2dUIItem	uiItem;
	Vector3				downPosition	= Vector3.zero;
	float				downTime;
	bool				didClickThisFrame;

	#region Unity

	void	OnEnable() {
		uiItem.OnDownUIItem += OnDown;
		uiItem.OnReleaseUIItem += OnRelease;
		uiItem.OnClickUIItem += OnClick;
	}

	void	OnDisable() {
		uiItem.OnDownUIItem -= OnDown;
		uiItem.OnReleaseUIItem -= OnRelease;
		uiItem.OnClickUIItem -= OnClick;
	}
	#endregion

	#region Events
	void	OnDown(tk2dUIItem theUIItem) {
		didClickThisFrame	= false;
		downPosition	= Globals.GetMousePosition(0f);
		downTime	= Time.time;
	}

	void	OnRelease(tk2dUIItem theUIItem) {
		if (didClickThisFrame == false) {
			float	thisClickTime	= Time.time - downTime;
			if (thisClickTime < 0.5f) {
				OnClick(theUIItem);
			}
		}
	}

	void	OnClick(tk2dUIItem theUIItem) {
		Vector3	upPosition	= Globals.GetMousePosition(0f);

		Vector3	checkMove	= upPosition - downPosition;
		
		float	ratioUnityToTk2d	= Globals.adminBehavior.gameCamera.pixelHeight / Globals.adminBehavior.tkCamera.ScreenExtents.height;

		// The 10-unit threshold is scaled by the camera ratio, so 1536 / 768 = 2 gives 20 on each
		// axis.
		if ((Mathf.Abs(checkMove.x) < (MOVE_LENGTH * ratioUnityToTk2d)) && (Mathf.Abs(checkMove.y) < (MOVE_LENGTH * ratioUnityToTk2d))) {
			if (Globals.menuAdminBehavior.currentMenu == MenuAdminBehavior.MenuType.HardCategory) {
				Globals.menuHardCategory.OnClickedPuzzleItem(this.index);
			}
			else {
				Globals.menuCategory.OnClickedPuzzleItem(this.index);
			}
		}

		didClickThisFrame	= true;
	}
	#endregion

}
