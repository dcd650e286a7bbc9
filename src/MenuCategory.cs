/*
 * Lists the levels of the current puzzle category as pooled rows, each showing a completion star,
 * its number and its best time, and starts the picked level. Rows are spawned when the menu is
 * entered and all despawned when it is left, so the list is rebuilt each time.
 */
using UnityEngine;
using PathologicalGames;

public class MenuCategory : MenuBaseBehavior {

	public	GameObject	prefabPuzzleItem;
	public	Transform	transContents;
	public	SpawnPool	poolLevels;
	public	tk2dTextMesh	textCategoryHeader;
	/// <summary>
	/// Sprite ids are looked up once, on first entry; -1 means not yet looked up.
	/// </summary>
	private	int	idStarImageOn	= -1;
	private	int	idStarImageOff	= -1;

	#region Functions
	
	public	override	void	OnTransitionToStart(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to) {
		Globals.menuAdminBehavior.ShowTopMenu();
		
		if (idStarImageOn == -1) {
			idStarImageOn	= Globals.adminBehavior.scMain.GetSpriteIdByName("StarSmallOn");
			idStarImageOff	= Globals.adminBehavior.scMain.GetSpriteIdByName("StarSmallOff");
		}
		
		try {
			int	indexCat	= Globals.gameBehavior.currentPuzzleCategoryId;
			
			//	Create new items
			float	ySize	= 0f;
			for (int num = 0; num < Globals.gameBehavior.storedCategories[indexCat].levels.Count; num++) {
				Transform	transItem	= this.poolLevels.Spawn(prefabPuzzleItem);
				LevelItemBehavior	item	= transItem.gameObject.GetComponent<LevelItemBehavior>();
				
				if (ySize == 0) {
					ySize	= transItem.gameObject.GetComponent<tk2dSlicedSprite>().dimensions.y;
				}
				
				// The call's bool result, with dontsSetOnlyGet set, picks the lit or dim star.
				if (Globals.savegame.SetLevelAsCompleted(Globals.gameBehavior.storedCategories[indexCat].categoryID, num, dontsSetOnlyGet: true) == true) {
					item.imageStar.SetSprite(idStarImageOn);
				}
				else {
					item.imageStar.SetSprite(idStarImageOff);
				}
				
				item.trans.SetParent(this.transContents);
				// Rows stack downward by the first row's sprite height, so row 2 sits at -2 ×
				// ySize.
				item.trans.localPosition	= new Vector3(0f, -(num * ySize), 0f);
				// Labels are one-based: index 0 shows 1.
				item.textItem.text	= Globals.textManager.GetText("PUZZLE ITEM").Replace("#", (num + 1).ToString());
				// An empty time (0) is shown as --:--.
				int	bestTime	= Globals.savegame.storedLevelTimes.GetTime(indexCat, num);
				item.textTime.text	= Globals.textManager.GetText("PUZZLE TIME").Replace("#", bestTime > 0 ? Norvitia.KTimer.SecondsToClockString(bestTime) : "--:--");
				item.index	= num;

				item.imageBackground.color	= new Color(0f, 0f, 0f, 0f);
			}
			textCategoryHeader.text	= Globals.textManager.GetText(Globals.gameBehavior.storedCategories[indexCat].categoryID.Trim());
		}
		catch (System.Exception e) {
			// A failure is logged and reported; rows spawned before it stay in the list.
			Debug.Log("MenuCategory.OnTransitionToStart() Exception!");
			NorvitiaExceptionHandler.Instance.CrashLog("MenuCategory.OnTransitionToStart() Exception! " + e.Message, e.StackTrace, "");
		}
	}
	
	
	public	override	void	OnTransitionFromEnd(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to) {
		poolLevels.DespawnAll();
	}
	
	public	void	OnClickedPuzzleItem(int index) {
		// The level starts after the transition begins; the gameplay menu becomes current only at
		// the end of the frame.
		Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Gameplay, 0f);
		Globals.menuAdminBehavior.HideTopMenu();

		Globals.gameBehavior.StartNewStoredGame(Globals.gameBehavior.currentPuzzleCategoryId, index);
	}
	
	
#endregion
	
	#region Buttons
	public	override	void	OnBackButtonPressed() {
		if (Globals.messageBoxBehavior.isActive == true) {
			return;
		}

		// Since the current menu is Category, this transitions to the puzzles menu.
		Globals.menuAdminBehavior.MenuButtonPuzzles();
	}
	
	public	override	void	OnMenuButtonPressed() {
		if (Globals.messageBoxBehavior.isActive == true) {
			return;
		}
	}
	#endregion
	
}
