/*
 * Base for each menu screen: the admin calls the two Start hooks at once during a transition and
 * the two End hooks at the end of that frame; back and menu handlers are required.
 */
using UnityEngine;

public abstract class MenuBaseBehavior : NorvitiaMonoBehaviour {
	#region Functions
	public	virtual	void	OnTransitionToStart(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to) {
	}
	
	public	virtual	void	OnTransitionToEnd(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to) {
	}
	
	public	virtual	void	OnTransitionFromStart(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to) {
	}
	
	public	virtual	void	OnTransitionFromEnd(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to) {
	}

	public	abstract	void	OnBackButtonPressed();
	public	abstract	void	OnMenuButtonPressed();
	
	#endregion
}
