/*
 * Main menu. Back quits the application. Opening the menu switches to the main top menu and shows
 * the upgrade button unless both packs are owned. Leaving it shows a banner ad when the ad system
 * exists.
 */
using UnityEngine;
using PathologicalGames;

public class MenuMain : MenuBaseBehavior
{
    public GameObject goButtonUpgrade;

    void Start()
    {
    }

    public override void OnBackButtonPressed()
    {
        // So, this is the main menu, if we press 'back' then we want to exit game
        if (Globals.messageBoxBehavior.isActive) return;

        // Reached only when no message box is open, so a back press while a dialog is up does
        // nothing.
        Application.Quit();
    }

    public override void OnMenuButtonPressed()
    {
        if (Globals.messageBoxBehavior.isActive) return;
    }

    public void SetUpgradeButton()
    {
        bool hasPhone = true;
        // This overwrites the initial true. The button stays visible while either pack is missing.
        hasPhone = !(Globals.savegame.pack1 && Globals.savegame.pack2);
        goButtonUpgrade.SetActive(hasPhone);
    }

    public override void OnTransitionToStart(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
    {
        Globals.menuAdminBehavior.SwitchTopMenu(Globals.menuAdminBehavior.topMenuMain);
        Globals.menuAdminBehavior.ShowTopMenu();
        SetUpgradeButton();
    }

    public override void OnTransitionFromEnd(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
    {
        if (NorvitiaAdSystem.Instance != null)
        {
            // Shown when the transition away from the main menu ends.
            NorvitiaAdSystem.Instance.ShowBannerAd(true, false);
        }
    }

    public void ButtonHelp()
    {
    }

    public void ButtonSettings()
    {
    }

    public void ButtonMoreGames()
    {
    }

    public void ButtonPlay()
    {
        Globals.menuAdminBehavior.MenuButtonPuzzles();
    }
}
