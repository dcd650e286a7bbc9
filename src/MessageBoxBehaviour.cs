/*
 * Drives a modal box with four layouts: an OK button, a yes/no pair, a rating panel and a text
 * field with a blinking cursor. Show stores the callbacks and the stay-open flag, sets the labels,
 * toggles which button objects are active and then activates the box. Confirm and cancel hide the
 * box unless it is kept open, then pass CONFIRM or CANCEL to the stored callback. The rating
 * handlers update the save game and save it. In TEXT or OK mode, Update maps Return, keypad Enter
 * and Escape to those handlers.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class MessageBoxBehaviour : MonoBehaviour
{
    public enum MSGBOX_TYPE
    {
        OK = 1,
        YES_NO,
        RATE,
        TEXT
    };

    public const float RATE_WAIT_TIME = 5f;
    public enum MSGBOX_RESULT
    {
        CONFIRM = 1,
        CANCEL,
    };

    [HideInInspector]
    public MSGBOX_TYPE MsgBoxType = MSGBOX_TYPE.OK;
    [HideInInspector]
    public MSGBOX_RESULT MsgBoxResult = MSGBOX_RESULT.CANCEL;
	
    public GameObject GoButtonConfirm;
    public GameObject GoButtonCancel;
    public GameObject GoButtonOK;
    public GameObject GoRate;
    public GameObject GoTextInput;
    public tk2dTextMesh textMessage;
    public tk2dTextMesh LabelButtonConfirm;
    public tk2dTextMesh LabelButtonCancel;
    public tk2dTextMesh LabelButtonOK;
    public tk2dTextMesh LabelMessageRate;
    public tk2dTextMesh LabelTextCursor;
    public tk2dUITextInput TextInput;
    public Sequence TweenTextCursor;

    [HideInInspector]
    public bool isActive = false;
    /// <summary>
    /// Replaced on every Show, including with null, so a callback never carries over to the next
    /// box.
    /// </summary>
    public System.Action<MSGBOX_RESULT> OnComplete;
    public System.Action OnClickedOusideButtons;
    /// <summary>
    /// When set, Hide without forceClose returns early, so a button click reports its result but
    /// the box stays visible.
    /// </summary>
    bool stayOpen;

    public void Show(MSGBOX_TYPE theType, string message, string buttonOKConfirm, string buttonCancel = "", System.Action<MSGBOX_RESULT> doOnComplete = null, System.Action onClickedOutsideButtons = null, bool dontCloseOnClick=false) {
        MsgBoxType = theType;
        OnComplete = doOnComplete;
        OnClickedOusideButtons = onClickedOutsideButtons;
        stayOpen = dontCloseOnClick;

        textMessage.text = message;
        isActive = true;
        switch (MsgBoxType) {
            case MSGBOX_TYPE.OK:
                // A null or empty label falls back to the localized "OK" text; YES_NO does the
                // same with "YES" and "NO".
                if (buttonOKConfirm == null || buttonOKConfirm.Length == 0)
                    buttonOKConfirm = Globals.textManager.GetText("OK");

                LabelButtonOK.text = buttonOKConfirm;

                if (GoRate != null)
                    GoRate.SetActive(false);
                GoButtonConfirm.SetActive(false);
                GoButtonCancel.SetActive(false);
                GoButtonOK.SetActive(true);

                if (GoTextInput != null)
                    GoTextInput.SetActive(false);
                break;
            case MSGBOX_TYPE.YES_NO:
                if (buttonOKConfirm == null || buttonOKConfirm.Length == 0)
                    buttonOKConfirm = Globals.textManager.GetText("YES");
                if (buttonCancel == null || buttonCancel.Length == 0)
                    buttonCancel = Globals.textManager.GetText("NO");

                LabelButtonConfirm.text = buttonOKConfirm;
                LabelButtonCancel.text = buttonCancel;

                if (GoRate != null)
                    GoRate.SetActive(false);
                GoButtonConfirm.SetActive(true);
                GoButtonCancel.SetActive(true);
                GoButtonOK.SetActive(false);

                if (GoTextInput != null)
                    GoTextInput.SetActive(false);
                break;
            // RATE sets no labels and hides all three standard buttons, leaving only the rating
            // panel.
            case MSGBOX_TYPE.RATE:
                if (GoRate != null)
                    GoRate.SetActive(true);
                GoButtonConfirm.SetActive(false);
                GoButtonCancel.SetActive(false);
                GoButtonOK.SetActive(false);

                if (GoTextInput != null)
                    GoTextInput.SetActive(false);
                break;
            // TEXT has no label fallback, so null button strings throw here.
            case MSGBOX_TYPE.TEXT:
                LabelButtonConfirm.text = buttonOKConfirm;
                // maxChars is sized to the label's exact length before Commit, so the whole label
                // fits.
                LabelButtonConfirm.maxChars = buttonOKConfirm.Length;
                LabelButtonConfirm.Commit();
                LabelButtonCancel.text = buttonCancel;
                LabelButtonCancel.maxChars = buttonCancel.Length;
                LabelButtonCancel.Commit();
                TextInput.Text = string.Empty;

                if (GoRate != null)
                    GoRate.SetActive(false);
                GoButtonConfirm.SetActive(true);
                GoButtonCancel.SetActive(true);
                GoButtonOK.SetActive(false);

                if (GoTextInput != null)
                    GoTextInput.SetActive(true);

                // Focus is requested now and again after 0.5 s through InvokeSetTextFocus, each
                // time after clearing isSelected.
                TextInput.isSelected = false;
                TextInput.SetFocus();

                Invoke("InvokeSetTextFocus", 0.5f);

                // A cursor tween left from an earlier TEXT box is killed before a new one is
                // built, so only one blink loop runs.
                if (TweenTextCursor != null)
                    TweenTextCursor.Kill(false);
                TweenTextCursor = DOTween.Sequence();
                // Replays the sequence when it finishes, giving an endless blink of yellow then
                // transparent every 0.5 s. It is kept after completing so it can be replayed.
                TweenTextCursor.SetAutoKill(false);
                TweenTextCursor.OnComplete(OnCompleteTweenCursor);

                // Each step is a 0.5 s delay followed by a 0.01 s colour change, so one full cycle
                // lasts about 1.02 s before OnCompleteTweenCursor restarts it.
                TweenTextCursor.Append(LabelTextCursor.DOColor(Color.yellow, 0.01f).SetDelay(0.5f));
                TweenTextCursor.Append(LabelTextCursor.DOColor(new Color(1, 1, 1, 0f), 0.01f).SetDelay(0.5f));
                TweenTextCursor.Play();
                break;
        }
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Clears the message and isActive; while stayOpen is set, only forceClose gets past the early
    /// return.
    /// </summary>
    public void Hide(bool forceClose=false) {
        if (stayOpen && !forceClose)
            return;

        gameObject.SetActive(false);
        textMessage.text = string.Empty;
        isActive = false;
    }

    public void OnCompleteTweenCursor() {
        TweenTextCursor.Restart();
    }

    public void InvokeSetTextFocus() {
        TextInput.isSelected = false;
        TextInput.SetFocus();
    }

    public void ButtonClickedOutsideButtons() {
        if (OnClickedOusideButtons != null)
            OnClickedOusideButtons();
    }


    /// <summary>
    /// Hide runs before the callback, so a callback that calls Show reopens the box instead of
    /// having it closed afterwards.
    /// </summary>
    public void ButtonConfirm() {

        Hide(false);
        if (!stayOpen)
            textMessage.text = string.Empty;
        if (OnComplete != null) {
            OnComplete(MSGBOX_RESULT.CONFIRM);
        }
    }

    public void ButtonCancel() {
        Hide(false);
        if (!stayOpen)
            textMessage.text = string.Empty;
        if (OnComplete != null) {
            OnComplete(MSGBOX_RESULT.CANCEL);
        }
    }

    public void ButtonRateNo() {
        // Yes and No both turn off rateShow and reset rateAskCount, while Maybe only resets the
        // count and leaves rateShow as it was.
        Globals.savegame.rateShow = false;
        Globals.savegame.rateAskCount = 0;
        Globals.saveManager.Save(true);
        Hide(false);
    }

    public void ButtonRateMaybe() {
        Globals.savegame.rateAskCount = 0;
        Globals.saveManager.Save(true);
        Hide(false);
    }

    public void ButtonRateYes() {
        Globals.savegame.rateShow = false;
        Globals.savegame.rateAskCount = 0;
        Globals.savegame.hasRated = true;
        Globals.saveManager.Save(true);

        // Marks both puzzle menus and the custom pack list for rebuilding now that hasRated is
        // set.
        Globals.menuPuzzles.hasMadeMenu = false;
        Globals.menuHardPuzzles.hasMadeMenu = false;
        Globals.menuCustom.refreshPackList = true;

        Application.OpenURL(NorvitiaNetwork.Instance.GetUrlRateReview());
        // The box stays up while the review URL opens. After 1 s, InvokeRated replaces it with a
        // localized success message, but only when OnlineOptions.showrating is 1.
        Invoke("InvokeRated", 1f);
    }

    private void InvokeRated() {
        if (OnlineOptions.showrating == 1) {
            Hide(false);
            Show(MSGBOX_TYPE.OK, Globals.textManager.GetText("RATE SUCCESSFUL"), string.Empty, string.Empty, null, null, false);
        }
    }

    private void Update() {
        // TEXT returns here so the OK branch is not checked as well. Escape cancels in TEXT but
        // confirms in OK, and YES_NO and RATE respond to no keys.
        if (MsgBoxType == MessageBoxBehaviour.MSGBOX_TYPE.TEXT) {
            if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter)) {
                ButtonConfirm();
            } else if (Input.GetKeyUp(KeyCode.Escape)) {
                ButtonCancel();
            } else if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand)) {
                if (Input.GetKeyDown(KeyCode.V)) {
                }
            }
            return;
        } else if (MsgBoxType == MSGBOX_TYPE.OK) {
            if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter) || Input.GetKeyUp(KeyCode.Escape)) {
                ButtonConfirm();
            }
        }
    }
}
