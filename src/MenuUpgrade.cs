/*
 * Runs the upgrade screen that sells two packs. Opening the screen sets the restore button, the
 * price labels and the owned checkmarks. The buy handlers either open a web page on desktop builds
 * or start a store purchase, guarded by attemptingPurchase. PurchaseWasSuccessful unlocks content
 * and, for a new purchase, thanks the user and logs analytics. FinishThePurchase stops the
 * progress indicator and clears the guard so another purchase can start. selectedPackID carries
 * the chosen pack from the buy handler to the analytics event.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Norvitia;

public class MenuUpgrade : MenuBaseBehavior
{
    public tk2dTextMesh textUpgradeMessage;
    public ProgressButton progressIcon;
    
    public GameObject goButtonRestore;

    public GameObject goUpgradeVersion;
    public GameObject goWebVersion;

    // Items for upgrading
    public Transform bottomContents;
    
    public GameObject transButton1Check;
    public GameObject transButton1Button;
    public GameObject transButton2Check;
    public GameObject transButton2Button;

    public tk2dTextMesh textBuyButton1;
    public tk2dTextMesh textBuyButton2;
 
    [HideInInspector]
    public bool wasFullscreen = false;
    /// <summary>
    /// Set when a store purchase starts and cleared only by FinishThePurchase; while it is true,
    /// buy presses start nothing.
    /// </summary>
    [HideInInspector]
    public bool attemptingPurchase;

    /// <summary>
    /// Set by PurchaseWasSuccessful and reset by FinishThePurchase.
    /// </summary>
    [HideInInspector]
    bool didFinishPurchase;


    // Id of the currently being puchased pack
    string selectedPackID = string.Empty;


    // Go back
    public override void OnBackButtonPressed()
    {
        // Ignored while a message box is open, as in the puzzles menu.
        if (Globals.messageBoxBehavior.isActive)
        {
            return;
        }

        if (Globals.returnToGameplayOnClose)
        {
            Globals.menuAdminBehavior.DoReturnToGameplay();
        }
        else
        {
            Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Upgrade, MenuAdminBehavior.MenuType.Main, 0f);
        }
    }

    // When the user clicks the menu button
    public override void OnMenuButtonPressed()
    {
        if (Globals.messageBoxBehavior.isActive)
        {
            return;
        }
    }

    // When the user clicks the back button
    void ButtonBack()
    {
        OnBackButtonPressed();
    }

    // When the user clicks restore
    public void ButtonRestore()
    {
        // Desktop builds do nothing here. Other builds start the progress indicator and ask the
        // store system to restore items.
        if (NorvitiaPlatform.IsDesktopBuild())
        {
        }
        else
        {
            progressIcon.StartProgress(false);
            NorvitiaIapSystem.Instance.RestoreItems();
        }
    }

    
    // Called right when switching to this menu
    public override void OnTransitionToStart(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
    {
        Globals.menuAdminBehavior.ShowTopMenu();
        
        
        bool showpurchase = true;



        // Show buttons
        goButtonRestore.SetActive(false);


        // The restore button starts hidden and is shown only on iOS and the Mac App Store.
        if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.iOS ||
            NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore)
        {
            goButtonRestore.SetActive(true);
        }
      

        if (showpurchase)
        {
            // Uses the price string from the store system, falling back to $1.99 when that string
            // fails the IsValidString check.
            string itemPrice = NorvitiaIapSystem.Instance.GetItemPrice("wordsearchepic.pack1");
            if (!kTools.IsValidString(itemPrice, 1))
            {
                itemPrice = "$1.99";
            }
        
            // The # in the BTN BUY text is replaced by the price.
            textBuyButton1.text = Globals.textManager.GetText("BTN BUY", "").Replace("#", itemPrice);


            itemPrice = NorvitiaIapSystem.Instance.GetItemPrice("wordsearchepic.pack2");
            if (!kTools.IsValidString(itemPrice, 1))
            {
                itemPrice = "$1.99";
            }

            textBuyButton2.text = Globals.textManager.GetText("BTN BUY", "").Replace("#", itemPrice);
        }
        else if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Web)
        {
            // Show web version
            goUpgradeVersion.SetActive(false);
            goWebVersion.SetActive(true);

        }
        else
        {
            // Cant do purchases here
            textBuyButton1.text = Globals.textManager.GetText("BTN BUY", "").Replace("#", "$1.99");
            textBuyButton2.text = Globals.textManager.GetText("BTN BUY", "").Replace("#", "$1.99");
        }

        // Upgrade pack 1 state
        if (Globals.savegame.pack1)
        {
            // An owned pack has its buy button swapped for a checkmark.
            transButton1Button.gameObject.SetActive(false);
            transButton1Check.gameObject.SetActive(true);
        }

        if (Globals.savegame.pack2)
        {
            transButton2Button.gameObject.SetActive(false);
            transButton2Check.gameObject.SetActive(true);
        }
    }

    // When the user presses buy button for pack 1
    void ButtonBuyPack1()
    {
        // Check if pack1 owned already
        if (Globals.savegame.pack1)
        {
            return;
        }

        // Desktop builds leave fullscreen, then open a web page with the lower-cased platform type
        // as its query string.
        if (NorvitiaPlatform.IsDesktopBuild())
        {
            // Goto site page.

            if (Screen.fullScreen)
            {
                Screen.fullScreen = false;
            }

            Application.OpenURL("http://www.studio.example/wordsearchepic/?" + NorvitiaPlatform.platformType.ToString().ToLower());
        }
        else
        {
            // No store call is made while offline; an OK box shows the INTERNET UNAVAILABLE text
            // instead.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Globals.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText("INTERNET UNAVAILABLE", ""), Globals.textManager.GetText("OK", ""), "", null, null, false);

                return;
            }

            // The guard stops repeat taps from starting a second purchase before FinishThePurchase
            // runs.
            if (!attemptingPurchase)
            {
                Debug.Log("Attempting purchase.");

                attemptingPurchase = true;


                // The progress indicator starts on every platform except Web.
                if (NorvitiaPlatform.platformType != NorvitiaPlatform.PlatformType.Web)
                {
                    progressIcon.StartProgress(false);
                }

                // Kept for the analytics event in PurchaseWasSuccessful.
                selectedPackID = "wordsearchepic.pack1";

                NorvitiaIapSystem.Instance.BuyItem("wordsearchepic.pack1");
            }
        }
    }

    // When the user presses buy button for pack 2
    void ButtonBuyPack2()
    {
        // Same flow as pack 1, using the pack 2 flag and id.
        if (Globals.savegame.pack2)
        {
            return;
        }


        if (NorvitiaPlatform.IsDesktopBuild())
        {
            // Goto site page.

            if (Screen.fullScreen)
            {
                Screen.fullScreen = false;
            }

            Application.OpenURL("http://www.studio.example/wordsearchepic/?" + NorvitiaPlatform.platformType.ToString().ToLower());
        }
        else
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Globals.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText("INTERNET UNAVAILABLE", ""), Globals.textManager.GetText("OK", ""), "", null, null, false);

                return;
            }


            if (!attemptingPurchase)
            {
                Debug.Log("Attempting purchase.");

                attemptingPurchase = true;

                if (NorvitiaPlatform.platformType != NorvitiaPlatform.PlatformType.Web)
                {
                    progressIcon.StartProgress(false);
                }

                selectedPackID = "wordsearchepic.pack2";

                NorvitiaIapSystem.Instance.BuyItem("wordsearchepic.pack2");
            }
        }
    }


    public void PurchaseWasSuccessful(bool restoring)
    {
        didFinishPurchase = true;

        // Unlocks on both new purchases and restores.
        Globals.adminBehavior.UnlockPurchase();


        // Restores skip the thanks box and the analytics events.
        if (!restoring)
        {
            // Closing the thanks box leads to the main menu through MessageBoxPurchasedReply.
            Globals.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText("THANKS FOR YOUR PURCHASE", ""), Globals.textManager.GetText("ok", ""), "", MessageBoxPurchasedReply, null, false);

            Globals.adminBehavior.AnalyticsLogEvent("Purchased Pack", selectedPackID);

            // Any failure while building this event is swallowed, so the purchase flow goes on.
            try
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                // Days from install to today: an install ten days before today logs 10.
                parameters.Add("Days", Globals.GetIntDateAsDateTime(Globals.GetTodaysDateAsInt()).Subtract(Globals.savegame.installDate).Days);
                Globals.adminBehavior.AnalyticsLogEventWithParameters("Purchase Done After Days", parameters);
            }
            catch (Exception)
            {
            }
        }
    }

    // Called to finish purchase session
    public void FinishThePurchase()
    {
        // Stops the indicator and clears both flags every time, whether or not a purchase
        // completed.
        progressIcon.StopProgress();
        progressIcon.DisableIndicator();

        if (didFinishPurchase)
        {
            didFinishPurchase = false;
        }

        attemptingPurchase = false;
    }

    public void MessageBoxPurchasedReply(MessageBoxBehaviour.MSGBOX_RESULT result)
    {
        Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Main, 0f);
    }
}
