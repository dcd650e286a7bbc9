using UnityEngine;

/// <summary>
/// Credits screen. It is opened from Options, so Back returns there.
/// </summary>
public class MenuCredits : MenuBaseBehavior
{
    public override void OnBackButtonPressed()
    {
        if (Globals.messageBoxBehavior.isActive) return;
        Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Credits, MenuAdminBehavior.MenuType.Options, 0.0f);
    }

    public override void OnMenuButtonPressed()
    {
        if (Globals.messageBoxBehavior.isActive) return;

    }
}
