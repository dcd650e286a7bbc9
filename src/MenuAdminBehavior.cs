/*
 * Switches between the game's menu screens, one at a time. StartTransition maps the source and
 * target menu types to their objects and menu scripts, updates the top-bar button tint, shows the
 * target and runs the Start hooks. It then brings the target forward and hides the source. At end
 * of frame it runs the End hooks, clears the busy flag and makes the target current. Menu buttons
 * route here, and back or menu presses go to the current menu script, while the top bar slides in
 * and out on its own and the banner ad is hidden only during gameplay.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class MenuAdminBehavior : NorvitiaMonoBehaviour {

	public	enum	MenuType {
		None,		//	KEEP
		Main,
		Gameplay,
		Upgrade,
		Puzzles,
		Custom,
		Category,
		Options,
		Goals,
		Credits,
		HardPuzzles,
		HardCategory
	}

	public	bool	isTopMenuShown	{ get; private set; }

	public 	Transform	MainMenu;
	public 	Transform	Upgrade;
	public 	Transform	Gameplay;
	public	Transform	Puzzles;
	public	Transform	Custom;
	public	Transform	Category;
	public	Transform	Options;
	public	Transform	Goals;
	public	Transform	Credits;
	public	Transform	HardPuzzles;
	public	Transform	HardCategory;

	public	tk2dSprite	spriteTopMenuButtonPuzzles;
	public	tk2dSprite	spriteTopMenuButtonCustom;
	public	tk2dSprite	spriteTopMenuButtonOptions;
	public	tk2dSprite	spriteTopMenuButtonUpgrade;
	public	Transform	transTopMenu;
	public	GameObject	topMenuMain;
	public	GameObject	topMenuBack;

	/// <summary>
	/// Z depths for menus: the incoming one is put at -4, in front, and the outgoing one at 0
	/// before it is hidden.
	/// </summary>
	private	const	float	PositionBehindZ	= 0f;
	private	const	float	PositionFrontZ	= -4f;

	/// <summary>
	/// The From and To scripts live for one transition and are cleared at its end;
	/// currentMenuBehavior stays set to the target and receives back and menu presses.
	/// </summary>
	private	MenuBaseBehavior	currentMenuFromBehavior;
	private	MenuBaseBehavior	currentMenuToBehavior;
	private	MenuBaseBehavior	currentMenuBehavior;
	private	Transform			transitionFrom;
	private	Transform			transitionTo;
	/// <summary>
	/// currentMenu changes only when a transition completes, at end of frame; isDoingTransition is
	/// true from the start until then.
	/// </summary>
	public	MenuType			currentMenu			{ get; private set; }
	public	bool				isDoingTransition	{ get; private set; }
	/// <summary>
	/// Source and target of the running transition, None when idle.
	/// </summary>
	private	MenuType			currentTransitionTo		= MenuType.None;
	private	MenuType			currentTransitionFrom	= MenuType.None;

	#region Unity

	/// <summary>
	/// Caches each menu's script into Globals by looking it up on its assigned object, so
	/// StartTransition can reach it; a missing component leaves null, which StartTransition logs.
	/// </summary>
	void	Awake() {
		Globals.menuAdminBehavior	= this;

		Globals.menuMain			= MainMenu.GetComponent<MenuMain>();
		Globals.menuOptions			= Options.GetComponent<MenuOptions>();
		Globals.menuGameplay		= Gameplay.GetComponent<MenuGameplay>();
		Globals.menuPuzzles			= Puzzles.GetComponent<MenuPuzzles>();
		Globals.menuCustom			= Custom.GetComponent<MenuCustom>();
		Globals.menuCategory		= Category.GetComponent<MenuCategory>();
		Globals.menuGoals			= Goals.GetComponent<MenuGoals>();
		Globals.menuUpgrade			= Upgrade.GetComponent<MenuUpgrade>();
		Globals.menuCredits			= Credits.GetComponent<MenuCredits>();
		Globals.menuHardPuzzles		= HardPuzzles.GetComponent<MenuHardPuzzles>();
		Globals.menuHardCategory	= HardCategory.GetComponent<MenuHardCategory>();
	}

	#endregion

	#region Events

	public	void	PreLoadMenus() {
		StartCoroutine(Globals.adminBehavior.DelayedCoroutine(delegate() {
		}, AdminBehavior.DelayedActionType.OneFrame, 0f));
	}

	/// <summary>
	/// Back handling for button presses, ignored while a transition runs.
	/// </summary>
	void	OnBackButtonPressedGeneral() {
		if (isDoingTransition == true) {
			return;
		}

		currentMenuBehavior.OnBackButtonPressed();
	}
	
	/// <summary>
	/// Uses the current menu as the source; a target equal to it does nothing.
	/// </summary>
	public	void	StartTransition(MenuType to, float delay = 0f) {
		if (to == currentMenu) {
			return;
		}
		this.StartTransition(currentMenu, to, delay);
	}

	public	void	StartTransition(MenuType from, MenuType to, float delay = 0f) {
		if (to == currentMenu) {
			return;
		}

		// Only one transition runs at a time: while one runs, further requests are dropped, not
		// queued.
		if (isDoingTransition == true) {
			return;
		}
		isDoingTransition	= true;

		// Leaving a menu that has a top-bar button resets that button to white; the category and
		// hard menus share the Puzzles button.
		switch (from) {
		case MenuType.Main:
			transitionFrom			= MainMenu;
			currentMenuFromBehavior	= Globals.menuMain;
			break;
		case MenuType.Gameplay:
			transitionFrom			= Gameplay;
			currentMenuFromBehavior	= Globals.menuGameplay;
			break;
		case MenuType.Puzzles:
			transitionFrom			= Puzzles;
			currentMenuFromBehavior	= Globals.menuPuzzles;
			spriteTopMenuButtonPuzzles.color	= new Color(1f, 1f, 1f, 1f);
			break;
		case MenuType.Custom:
			transitionFrom			= Custom;
			currentMenuFromBehavior	= Globals.menuCustom;
			spriteTopMenuButtonCustom.color		= new Color(1f, 1f, 1f, 1f);
			break;
		case MenuType.Category:
			transitionFrom			= Category;
			currentMenuFromBehavior	= Globals.menuCategory;
			spriteTopMenuButtonPuzzles.color	= new Color(1f, 1f, 1f, 1f);
			break;
		case MenuType.Upgrade:
			transitionFrom			= Upgrade;
			currentMenuFromBehavior	= Globals.menuUpgrade;
			spriteTopMenuButtonUpgrade.color	= new Color(1f, 1f, 1f, 1f);
			break;
		case MenuType.Options:
			transitionFrom			= Options;
			currentMenuFromBehavior	= Globals.menuOptions;
			spriteTopMenuButtonOptions.color	= new Color(1f, 1f, 1f, 1f);
			break;
		case MenuType.Goals:
			transitionFrom			= Goals;
			currentMenuFromBehavior	= Globals.menuGoals;
			break;
		case MenuType.Credits:
			transitionFrom			= Credits;
			currentMenuFromBehavior	= Globals.menuCredits;
			break;
		case MenuType.HardPuzzles:
			transitionFrom			= HardPuzzles;
			currentMenuFromBehavior	= Globals.menuHardPuzzles;
			spriteTopMenuButtonPuzzles.color	= new Color(1f, 1f, 1f, 1f);
			break;
		case MenuType.HardCategory:
			transitionFrom			= HardCategory;
			currentMenuFromBehavior	= Globals.menuHardCategory;
			spriteTopMenuButtonPuzzles.color	= new Color(1f, 1f, 1f, 1f);
			break;
		case MenuType.None:
			break;
		default:
			Debug.Log("StartTransition: Invalid from transition: " + from);
			break;
		}


		// Entering such a menu tints its button with the highlight color.
		switch (to) {
		case MenuType.Main:
			transitionTo		= MainMenu;
			currentMenuToBehavior	= Globals.menuMain;
			break;
		case MenuType.Gameplay:
			transitionTo		= Gameplay;
			currentMenuToBehavior	= Globals.menuGameplay;
			break;
		case MenuType.Puzzles:
			transitionTo			= Puzzles;
			currentMenuToBehavior	= Globals.menuPuzzles;
			this.spriteTopMenuButtonPuzzles.color	= new Color(0.7294118f, 0.1098039f, 0.1647059f, 1f);
			break;
		case MenuType.Custom:
			transitionTo			= Custom;
			currentMenuToBehavior	= Globals.menuCustom;
			this.spriteTopMenuButtonCustom.color	= new Color(0.7294118f, 0.1098039f, 0.1647059f, 1f);
			break;
		case MenuType.Category:
			transitionTo			= Category;
			currentMenuToBehavior	= Globals.menuCategory;
			this.spriteTopMenuButtonPuzzles.color	= new Color(0.7294118f, 0.1098039f, 0.1647059f, 1f);
			break;
		case MenuType.Upgrade:
			transitionTo			= Upgrade;
			currentMenuToBehavior	= Globals.menuUpgrade;
			this.spriteTopMenuButtonUpgrade.color	= new Color(0.7294118f, 0.1098039f, 0.1647059f, 1f);
			break;
		case MenuType.Options:
			transitionTo			= Options;
			currentMenuToBehavior	= Globals.menuOptions;
			this.spriteTopMenuButtonOptions.color	= new Color(0.7294118f, 0.1098039f, 0.1647059f, 1f);
			break;
		case MenuType.Goals:
			transitionTo			= Goals;
			currentMenuToBehavior	= Globals.menuGoals;
			break;
		case MenuType.Credits:
			transitionTo			= Credits;
			currentMenuToBehavior	= Globals.menuCredits;
			break;
		case MenuType.HardPuzzles:
			transitionTo			= HardPuzzles;
			currentMenuToBehavior	= Globals.menuHardPuzzles;
			this.spriteTopMenuButtonPuzzles.color	= new Color(0.7294118f, 0.1098039f, 0.1647059f, 1f);
			break;
		case MenuType.HardCategory:
			transitionTo			= HardCategory;
			currentMenuToBehavior	= Globals.menuHardCategory;
			this.spriteTopMenuButtonPuzzles.color	= new Color(0.7294118f, 0.1098039f, 0.1647059f, 1f);
			break;
		default:
			Debug.Log("StartTransition: Invalid from transition: " + to);
			break;
		}

		// The target becomes the receiver of back and menu presses right away, before currentMenu
		// is updated.
		currentMenuBehavior		= currentMenuToBehavior;
		currentTransitionTo		= to;
		currentTransitionFrom	= from;

		transitionTo.gameObject.SetActive(true);


		// Start hooks run now, source first; the source hook is skipped when there is no source or
		// when it equals the target.
		if ((from != MenuType.None) && (from != to)) {
			if (currentMenuFromBehavior != null) {
				currentMenuFromBehavior.OnTransitionFromStart(from, to);
			}
			else {
				Debug.Log("currentMenuFromBehavior = null for FROM: " + from + ". Remember to GetComponent in Awake and adding the code file to the GameObject in the editor");
			}
		}
		
		if (to != MenuType.None) {
			if (currentMenuToBehavior != null) {
				currentMenuToBehavior.OnTransitionToStart(from, to);
			}
			else {
				Debug.Log("currentMenuToBehavior = null for TO: " + to + ". Remember to GetComponent in Awake and adding the code file to the GameObject in the editor");
			}
		}


		// Pushes the source back; TransitionFromFinished puts the target in front, so the whole
		// change is immediate.
		if ((transitionFrom != null) && (from != to)) {
			transitionFrom.SetZ(PositionBehindZ);
		}
		TransitionFromFinished();


		
		// Banner ad: hidden during gameplay and shown on every other menu, and only when the ad
		// system exists.
		if (to == MenuType.Main) {
			if (NorvitiaAdSystem.Instance != null) {
				NorvitiaAdSystem.Instance.ShowBannerAd(true, false);
			}
		}
		else if (to == MenuType.Gameplay) {
			if (NorvitiaAdSystem.Instance != null) {
				NorvitiaAdSystem.Instance.HideBannerAd();
			}
		}
		else {
			if (NorvitiaAdSystem.Instance != null) {
				NorvitiaAdSystem.Instance.ShowBannerAd(true, false);
			}
		}
	}
	
	#region Top Menu
	/// <summary>
	/// Slides the top bar to local y 130 over 0.25 s; isTopMenuShown turns false at once, not when
	/// the tween ends.
	/// </summary>
	public	void	HideTopMenu() {
		transTopMenu.DOLocalMoveY(130f, 0.25f).SetEase(Ease.InOutSine).SetAutoKill(true);
		isTopMenuShown	= false;
	}

	public	void	ShowTopMenu() {
		transTopMenu.DOLocalMoveY(0f, 0.25f).SetEase(Ease.InOutSine).SetAutoKill(true);
		isTopMenuShown	= true;
	}

	/// <summary>
	/// Deactivates whichever of the two top-bar variants is not turnOn, then activates turnOn.
	/// </summary>
	public	void	SwitchTopMenu(GameObject turnOn) {
		if (topMenuMain != turnOn) {
			topMenuMain.SetActive(false);
		}
		if (topMenuBack != turnOn) {
			topMenuBack.SetActive(false);
		}

		turnOn.SetActive(true);
	}
#endregion
	
	
	#region Transitions
	void	TransitionFadeIn() {
		transitionTo.localScale		= new Vector3(1f, 1f, 1f);
		transitionTo.localPosition	= new Vector3(0f, 0f, PositionFrontZ);
		
		TransitionFinished();
	}
	
	void	TransitionFromFinished() {
		transitionTo.localScale		= new Vector3(1f, 1f, 1f);
		transitionTo.localPosition	= new Vector3(0f, 0f, PositionFrontZ);
		
		TransitionFinished();
	}
	
	void	TransitionFinished() {
		// Hides the source unless it is also the target, then defers the rest to end of frame.
		if ((transitionFrom != null) && (currentTransitionFrom != currentTransitionTo)) {
			transitionFrom.gameObject.SetActive(false);
		}

		StartCoroutine(ManualLateUpdate());
	}

	System.Collections.IEnumerator	ManualLateUpdate() {
		// Waiting to end of frame keeps the busy flag up for the rest of this frame. End hooks run
		// source first, and during them currentMenu still holds the old menu; it is set only
		// afterwards.
		yield return new WaitForEndOfFrame();
		isDoingTransition	= false;

		if ((currentMenuFromBehavior != null) && (currentTransitionFrom != currentTransitionTo)) {
			currentMenuFromBehavior.OnTransitionFromEnd(currentTransitionFrom, currentTransitionTo);
		}
		if (currentMenuToBehavior != null) {
			currentMenuToBehavior.OnTransitionToEnd(currentTransitionFrom, currentTransitionTo);
		}
		// Clearing these makes the next transition start from fresh lookups; currentMenuBehavior
		// is kept.
		currentMenuToBehavior	= null;
		currentMenuFromBehavior	= null;

		currentMenu				= currentTransitionTo;
		currentTransitionTo		= MenuType.None;
		currentTransitionFrom	= MenuType.None;

	}


	/// <summary>
	/// Unlike OnBackButtonPressedGeneral, these forward even while a transition runs.
	/// </summary>
	public	void	BackButtonPressed() {
		if (currentMenuBehavior != null) {
			currentMenuBehavior.OnBackButtonPressed();
		}
	}

	public	void	MenuButtonPressed() {
		if (currentMenuBehavior != null) {
			currentMenuBehavior.OnMenuButtonPressed();
		}
	}
	#endregion

	#region Buttons
	public	void	MenuButtonPuzzles() {
		// Pressing the button of the menu already shown acts as back.
		if (currentMenu == MenuType.Puzzles) {
			this.OnBackButtonPressedGeneral();
			return;
		}

		// Leaving an unfinished puzzle flags a return to gameplay when the menu closes.
		if (Globals.menuAdminBehavior.currentMenu == MenuType.Gameplay) {
			if (Globals.gameBehavior.isPuzzleStateFinished == false) {
				Globals.returnToGameplayOnClose	= true;
			}
		}
		Globals.menuAdminBehavior.StartTransition(MenuType.Puzzles, 0f);
	}

	public	void	MenuButtonCustom() {
		if (currentMenu == MenuType.Custom) {
			this.OnBackButtonPressedGeneral();
			return;
		}

		if (Globals.menuAdminBehavior.currentMenu == MenuType.Gameplay) {
			if (Globals.gameBehavior.isPuzzleStateFinished == false) {
				Globals.returnToGameplayOnClose	= true;
			}
		}
		Globals.menuAdminBehavior.StartTransition(MenuType.Custom, 0f);
	}
	
	public	void	MenuButtonOptions() {
		if (currentMenu == MenuType.Options) {
			this.OnBackButtonPressedGeneral();
			return;
		}
		
		if (Globals.menuAdminBehavior.currentMenu == MenuType.Gameplay) {
			if (Globals.gameBehavior.isPuzzleStateFinished == false) {
				Globals.returnToGameplayOnClose	= true;
			}
		}
		Globals.menuAdminBehavior.StartTransition(MenuType.Options, 0f);
	}
	
	public	void	MenuButtonClose() {
		// Close hides the top bar on the main or gameplay screen. On other menus it acts as back
		// on the current menu, and it falls back to the main menu when no menu script is set.
		if ((currentMenu == MenuType.Main) || (currentMenu == MenuType.Gameplay)) {
			this.HideTopMenu();
		}
		else if (currentMenuBehavior != null) {
			currentMenuBehavior.OnBackButtonPressed();
		}
		else {
			Globals.menuAdminBehavior.StartTransition(MenuType.Main, 0f);
		}
	}

	public	void	DoReturnToGameplay() {
		// Resumes only when a gameplay save exists; the top bar is hidden either way.
		if (Globals.savegame.HasGameplaySave() == true) {
			Globals.menuAdminBehavior.StartTransition(MenuType.Gameplay, 0f);
			Globals.menuAdminBehavior.HideTopMenu();
			
			Globals.gameBehavior.ContinuePreviousGame();
		}
		this.HideTopMenu();
	}
	
	public	void	MenuButtonBack() {
		if (currentMenuBehavior != null) {
			currentMenuBehavior.OnBackButtonPressed();
		}
	}
	public	void	ButtonOpenTopMenu() {
		this.ShowTopMenu();
	}
	public	void	MenuButtonUpgrade() {
		// Upgrade skips the return-to-gameplay flag that the other top-bar buttons set.
		if (currentMenu == MenuType.Upgrade) {
			this.OnBackButtonPressedGeneral();
			return;
		}
		Globals.menuAdminBehavior.StartTransition(MenuType.Upgrade, 0f);
	}
	
	#endregion
	#endregion
}
