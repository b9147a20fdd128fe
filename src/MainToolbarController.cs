/*
 * Runs the game toolbar and every dialog it opens. Open dialogs sit on closingStack as panel
 * pairs: OpenTopDialog pushes a pair and fades the top entry in, and CloseTopDialog fades the top
 * out. When it pops, CloseTopDialog calls OpenTopDialog(null) so the entry below fades back in.
 * PanelTweenAlpha ends every fade to zero by deactivating the panel. Yes/no questions go through
 * ShowMessageBox, whose callbacks start a coroutine that posts a new-game message. Short notices
 * queue in infos, and FixedUpdate prunes them by end time and shows the newest one on
 * bottomInformationLine.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Text;	// StringBuilder

public class MainToolbarController : MonoBehaviour, IMessageObserver {

    public float tweenSpeed = 0.2f; // 0.0 for instant change or any other value (best value: 0.2s)

    // don't forget to add here any new dialog you need for the wining or losing of a game
    // they are used to accept the ESC key to quit the current dialog and come back to the game
    private Stack<Pair<GameObject, GameObject>> closingStack = new Stack<Pair<GameObject, GameObject>>();

    public float FADE_OUT_DURATION = 1.0f;
    public Camera gameCamera;
    public GameObject winPanel;
    public GameObject tutorialPanel;
    public GameObject messageBoxPanel;
    private MessageBoxController messageBox;
    public GameObject soundPanel;
    public GameObject quitGamePanel;
    public GameObject selectPlayerPanel;
    public GameObject changeLayoutPanel;
    public GameObject changeThemePanel;
    public GameObject changeThemePanelCombos;
    public GameObject creditsPanel;
    public GameObject pausePanel;
    public GameObject scorePanel;
    public GameObject themeLoadingPanel;
    public GameObject viewPanel;
    public GameObject bottomInformationLine;        // layout-dependant line at the bottom of the screen
    public GameObject barOffsetNode;
    public GameObject faderCollider;
    public GameObject facebookObject;
    /// <summary>
    /// Selects which MessageBoxController Show method ShowMessageBox calls; every type then pushes
    /// messageBoxPanel onto the stack.
    /// </summary>
    public enum MessageBoxType
    {
        TYPE_INFO,
        TYPE_ALERT,
        TYPE_QUESTION,
        TYPE_IN_PROGRESS,
    }
    private UIPanel _uipanel;
    private UISlider _cacheProgressSlider;
    private UILabel _cacheProgressLabel;

    /// <summary>
    /// Bottom-line notices in the order they were added; the last element is the one displayed. The
    /// capacity of 10 is only a starting size.
    /// </summary>
    private List<BottomLineInfo> infos = new List<BottomLineInfo>(10);
    /// <summary>
    /// Set when a notice is added or removed so the line is redrawn on one update, then cleared
    /// after the redraw.
    /// </summary>
    private bool doUpdateBottomInfoThisFrame = false;

    /// <summary>
    /// source lets HideBottomInformation find one caller's notices; str is a localization key or
    /// final text, depending on isAlreadyLocalized.
    /// </summary>
    private class BottomLineInfo
    {
        public GameObject source;
        public string str;
        public float startTime;
        public float endTime;
        public bool isAlreadyLocalized;
        public BottomLineInfo(GameObject p_source, string p_string, float p_startTime, float p_endTime, bool p_isAlreadyLocalized)
        {
            source = p_source;
            str = p_string;
            startTime = p_startTime;
            endTime = p_endTime;
            isAlreadyLocalized = p_isAlreadyLocalized;
        }
        /// <summary>
        /// An endTime of 0 is already in the past, but pruning starts at the end of the list, so
        /// the notice is removed only once no live notice sits after it.
        /// </summary>
        public void Kill()
        {
            endTime = 0;
        }
    }

    public void Awake()
    {
        _uipanel = GetComponent<UIPanel>();

        // Both progress widgets are looked up before initPanel deactivates themeLoadingPanel,
        // because GetComponentInChildren without includeInactive skips inactive objects.
        _cacheProgressSlider = themeLoadingPanel.GetComponentInChildren<UISlider>();
        _cacheProgressLabel = themeLoadingPanel.GetComponentInChildren<UILabel>();

        // Every dialog starts inactive at alpha 0, so each fade-in starts from zero. The theme
        // dialog is set up together with its combos panel.
        initPanel(winPanel);
        initPanel(tutorialPanel);
        initPanel(messageBoxPanel);
        initPanel(soundPanel);
        initPanel(quitGamePanel);
        initPanel(selectPlayerPanel);
        initPanel(changeLayoutPanel);
        initPanel(changeThemePanel, changeThemePanelCombos);
        initPanel(creditsPanel);
        initPanel(scorePanel);
        initPanel(viewPanel);
        initPanel(bottomInformationLine);
        initPanel(themeLoadingPanel);
        initPanel(pausePanel);

        // If the component is missing, messageBox stays null and ShowMessageBox and HideMessageBox
        // do nothing.
        messageBox = messageBoxPanel.GetComponent<MessageBoxController>();
        MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGameIsBeingShuffled));
        MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGameIsWon));
        MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGameIsLost));
        MessageDispatcher.Instance.attachObserver(this, typeof(MessageSendingOfflineScoreToServer));
    }

    void IMessageObserver.OnMessage(IMessage p_msg)
    {
        Type type = p_msg.GetType();
        if (type == typeof(MessageMahjongGameIsBeingShuffled))
        {
            // The text is a localization key that has not been translated yet. The null source
            // means only HideBottomInformation(null) can kill this notice early.
            ShowBottomInformation(null,  "game.shuffle.text", 5f);
        }
        else if (type == typeof(MessageMahjongGameIsWon))
        {
            // OpenTopDialog activates winPanel before DialogWin is told the result.
            OpenTopDialog(winPanel);
            winPanel.GetComponent<DialogWin>().OnGameIsWon();
        }
        else if (type == typeof(MessageMahjongGameIsLost))
        {
            OpenTopDialog(winPanel);
            winPanel.GetComponent<DialogWin>().OnGameIsLost();
        }
        else if (type == typeof(MessageSendingOfflineScoreToServer))
        {
            MessageSendingOfflineScoreToServer message = (MessageSendingOfflineScoreToServer)p_msg;
            int gameTotal = message.total;
            int gameCurrent = message.current;
            // For example, current 2 and total 5 fill the {0} and {1} slots. The result is already
            // final text, hence the true flag passed below.
            string noticeText = Localization.Get("bottomLine.sendingOffLineStatistics", true).Replace("{0}", gameCurrent.ToString()).Replace("{1}", gameTotal.ToString());

            ShowBottomInformation(this.gameObject, noticeText, 3f, true);
        }
    }

    public void FixedUpdate()
    {
        // Notices are processed on every fixed step, before the Escape check.
        UpdateBottomInformations();

        // listen for ESCAPE key on the game screen only!!!
        if (GetClosingStackSize() == 0 && Input.GetKey(KeyCode.Escape))
        {
            TweenAlpha tweenAlpha = quitGamePanel.GetComponent<TweenAlpha>();
            if (tweenAlpha == null || tweenAlpha.value <= 0)
            {
                OpenQuitGameDialog();
            }
        }
    }

    public void OnShowMainToolbar()
    {
        // Fades the toolbar fully in and slides barOffsetNode down 64 units over 0.3 s.
        TweenAlpha.Begin(_uipanel.gameObject, 0.30f, 1f);
        TweenPosition.Begin(barOffsetNode, 0.30f, new Vector3(0f, -64f, 0f));

        MessageDispatcher.Instance.postMessage(MessageMahjongGameShowParticles.Create(false));
    }

    public void OnHideMainToolBar()
    {
        // The toolbar only dims to 0.8 and its offset returns to the origin, so it stays visible
        // behind the dialogs.
        TweenAlpha.Begin(_uipanel.gameObject, 0.30f, 0.8f);
        TweenPosition.Begin(barOffsetNode, 0.30f, new Vector3(0, 0, 0));
    }

    //===================================

    public void OnButtonStartNewGame()
    {
        OnHideMainToolBar();
        // DoStartNewGame receives the player's answer once a button in the box is clicked.
        ShowMessageBox(MessageBoxType.TYPE_QUESTION, "maintoolbar.question.doyouwanttorestart", this.DoStartNewGame);
    }

    private void DoStartNewGame(bool p_result)
    {
        if (p_result)
        {
            MessageDispatcher.Instance.postMessage(MessageMahjongGameShowParticles.Create(false));
            // true asks for a fresh random seed; DoReplay passes false to reuse the grid's current
            // seed.
            StartCoroutine(delayedStartNewGame(true));
        }
    }

    // resets the timer to 0 and smashes the game
    private IEnumerator delayedStartNewGame(bool p_isNewSeed)
    {
        MahjongManager GM = MahjongManager.Instance;

        // if we are starting a new game and the panel is not already visible, let's wait a small amount of sec
        if (GM.mahjongGrid != null &&  GM.mahjongGrid.commandGetCountOfRestingTiles() < 4)
        {
            yield return new WaitForSeconds(0.5f);
        }

        // With no grid there is no seed to reuse, so a random seed is drawn even for a replay.
        int l_seed = (p_isNewSeed || (GM.mahjongGrid == null)) ? (new System.Random().Next()) : GM.mahjongGrid.getSeed();

        MessageDispatcher.Instance.postMessage(MessageCreateNewGameFromCurrentLayout.Create(l_seed));
    }

    public void OnButtonUndo()
    {
        MessageDispatcher.Instance.postMessage(MessageMahjongAskForUndo.Create());
    }

    public void OnButtonPause()
    {
        OnHideMainToolBar();
        MessageDispatcher.Instance.postMessage(MessageMahjongGamePause.Create(true));
        OpenTopDialog(pausePanel);
    }

    /// <summary>
    /// Closes whatever is on top of the stack, which is the pause panel when nothing else was
    /// opened over it.
    /// </summary>
    public void OnDisablePause()
    {
        MessageDispatcher.Instance.postMessage(MessageMahjongGamePause.Create(false));
        CloseTopDialog();
    }

    public void OnButton2D3D()
    {
        // sent by the selected RadioButton

        OnHideMainToolBar();
        OpenTopDialog(viewPanel);
    }

    public void OnButtonAdvice()
    {                                                                                                             
        MahjongManager GM = MahjongManager.Instance;

        // The last advice tiles are read and posted only when commandAddNewAdvices returns more
        // than zero.
        if (GM.mahjongGrid != null && GM.mahjongGrid.commandAddNewAdvices(true) > 0)
        {
            int tile1 = GM.mahjongGrid.resultLastAdviceTile1;
            int tile2 = GM.mahjongGrid.resultLastAdviceTile2;

            MessageDispatcher.Instance.postMessage(MessageShowSpecifiedGameAdvice.Create(tile1, tile2));
        }
    }

    public void OnButtonReplay()
    {
        OnHideMainToolBar();
        ShowMessageBox(MessageBoxType.TYPE_QUESTION, "maintoolbar.question.doyouwanttoreplay", this.DoReplay);
    }

    private void DoReplay(bool p_result)
    {
        if (p_result)
        {
            MessageDispatcher.Instance.postMessage(MessageMahjongGameShowParticles.Create(false));
            StartCoroutine(delayedStartNewGame(false));
        }
    }

    //===================================

    // openSoundDialog (no desc)
    public void OpenSoundDialog()
    {
        OnHideMainToolBar();
        OpenTopDialog(soundPanel);
    }

    // openScoreDialog ()

    public void OnButtonShowStats()
    {
        OnHideMainToolBar();
        OpenTopDialog(scorePanel);
    }


    // openTutorialDialog (no desc)
    public void OpenTutorialDialog()
    {
        OnHideMainToolBar();
        OpenTopDialog(tutorialPanel);

        // notify the tutorial panel that it is about to be shown
        tutorialPanel.SendMessage("OnDialogOpening", this, SendMessageOptions.DontRequireReceiver);
    }

    // openQuitGameDialog (no desc)
    public void OpenQuitGameDialog()
    {
        OnHideMainToolBar();
        OpenTopDialog(quitGamePanel);
    }

    // showWebsite ()
    public void ShowWebsite()
    {
        Application.OpenURL(GlobalUtils.WEBSITE_ADDRESS_FOR_INFORMATIONS);
    }

    // showFacebook ()
    public void ShowFacebook()
    {
        Application.OpenURL("https://www.facebook.com/mahjongindalvarix");
    }

    // showTwitter ()
    public void ShowTwitter()
    {
        Application.OpenURL("https://twitter.com/intent/tweet?hashtags=mahjongindalvarix&original_referer=http%3A%2F%2Fin-dalvarix.com%2Ffr%2Fjeu-de-mahjong%2Fparticiper.html&text=http%3A%2F%2Fwww.in-dalvarix.com");
    }

    public void OpenChangeLayoutDialog()
    {
        // Unlike the earlier openers, this and the next three openers do not dim the toolbar.
        OpenTopDialog(changeLayoutPanel);
    }

    public void OpenChangeThemeDialog()
    {
        OpenTopDialog(changeThemePanel);
    }

    public void ShowCreditsDialog()
    {
        OpenTopDialog(creditsPanel);
    }

    public void OpenChangePlayerDialog()
    {
        OpenTopDialog(selectPlayerPanel);
    }

    /// <summary>
    /// Each themed layout entry opens the same layout dialog.
    /// </summary>
    public void OpenChangeLayoutAsianDialog()
    {
        OpenChangeLayoutDialog();
    }

    public void OpenChangeLayoutHalloweenDialog()
    {
        OpenChangeLayoutDialog();
    }

    public void OpenChangeLayoutEasterDialog()
    {
        OpenChangeLayoutDialog();
    }

    public void OpenChangeLayoutNeutralDialog()
    {
        OpenChangeLayoutDialog();
    }

    public void OpenChangeLayoutWonderlandDialog()
    {
        OpenChangeLayoutDialog();
    }

    public void OpenChangeLayoutChristmasDialog()
    {
        OpenChangeLayoutDialog();
    }

    //############
    private void initPanel(GameObject p_go, GameObject p_goBis = null)
    {
        // Every non-null panel passed here must carry a UIPanel component.
        if (p_go != null)
        {
            p_go.SetActive(false);
            p_go.GetComponent<UIPanel>().alpha = 0.0f;
        }

        if (p_goBis != null)
        {
            p_goBis.SetActive(false);
            p_goBis.GetComponent<UIPanel>().alpha = 0.0f;
        }
    }

    /// <summary>
    /// Called by name as a tween finish callback, so a panel faded to zero also ends up inactive.
    /// </summary>
    private void DisableTweenedPanel(UnityEngine.Object p_go)
    {
        if (p_go != null)
        {
            (p_go as MonoBehaviour).gameObject.SetActive(false);
        }
    }

    private void PanelTweenAlpha(Pair<GameObject, GameObject> p_gos, float p_toAlpha)
    {
        if (p_gos.First != null)
        {
            UITweener tweener = TweenAlpha.Begin(p_gos.First, this.tweenSpeed, p_toAlpha);
            // Only fades to 0.01 or below schedule the deactivation; fades upward leave the panel
            // active.
            if (p_toAlpha <= 0.01f)
            {
                tweener.eventReceiver = this.gameObject;
                tweener.callWhenFinished = "DisableTweenedPanel";
            }
        }

        if (p_gos.Second != null)
        {
            UITweener tweener = TweenAlpha.Begin(p_gos.Second, this.tweenSpeed, p_toAlpha);
            if (p_toAlpha <= 0.01f)
            {
                tweener.eventReceiver = this.gameObject;
                tweener.callWhenFinished = "DisableTweenedPanel";
            }
        }
    }

    // p_isRemoveFromStack = true when we close the panel with the quit button, else 'false' if we toggle to another panel
    /*
     * This function CAN be called directly from the Back Button
     *
     */
    public void CloseTopDialog(bool p_isRemoveFromStack = true)
    {
        // With an empty stack, closing does nothing.
        if (closingStack.Count > 0)
        {
            Pair<GameObject, GameObject> topDialogs;
            // false fades the top out but keeps it on the stack, for switching to another panel;
            // true pops it and reopens the one below.
            if (p_isRemoveFromStack == true)
            {
                topDialogs = closingStack.Pop();
            }
            else
            {
                topDialogs = closingStack.Peek();
            }
            
            PanelTweenAlpha(topDialogs, 0.0f);

            if (p_isRemoveFromStack == true)
            {
                // OpenTopDialog(null) pushes nothing and fades the new top, if any, back in. For
                // example, closing a message box opened over the pause panel shows the pause panel
                // again.
                OpenTopDialog(null);
            }
        }
    }

    /*
     * This function can be called from the main scene script when it goes away
     *
     */
    public void CloseAllDialogs()
    {
        // Each call pops one entry, so the loop ends. Entries below are faded in briefly before
        // their own close restarts the fade toward zero.
        while (closingStack.Count > 0)
        {
            CloseTopDialog();
        }
    }

    private void OpenTopDialog(GameObject p_go = null)
    {
        if (p_go != null)
        {
            // on va traiter les dialogues des themes de facon speciale
            Pair<GameObject, GameObject> item = null;
            // The theme dialog is the only pair with a second panel; every other pair stores null
            // as Second.
            if (p_go == changeThemePanel)
            {
                item = new Pair<GameObject, GameObject>(p_go, this.changeThemePanelCombos);
            }
            else
            {
                item = new Pair<GameObject, GameObject>(p_go, null);
            }

            // Opening a panel that is already on the stack pushes it again, so it takes two closes
            // to clear it.
            closingStack.Push(item);
        }

        if (closingStack.Count > 0)
        {
            Pair<GameObject, GameObject> topDialogs = closingStack.Peek();
            if (topDialogs.First != null)
            {
                topDialogs.First.SetActive(true);
            }

            if (topDialogs.Second != null)
            {
                topDialogs.Second.SetActive(true);
            }

            PanelTweenAlpha(topDialogs, 1.0f);
        }
    }

    /*
     * Called from the main scene
     */
    public int GetClosingStackSize()
    {
        return closingStack.Count;
    }

    public void ShowThemeLoadingPanel()
    {
        // The panel is reset to 0 before fading in. It is not pushed onto closingStack, so it does
        // not count as an open dialog.
        this.themeLoadingPanel.SetActive(true);
        SetThemeLoadingProgressionPercentage(0f, 0);
        this.PanelTweenAlpha(new Pair<GameObject, GameObject>(this.themeLoadingPanel, null), 1f);
    }

    public void HideThemeLoadingPanel()
    {
        // close the current dialog box
        this.PanelTweenAlpha(new Pair<GameObject, GameObject>(this.themeLoadingPanel, null), 0f);
    }

    public void SetThemeLoadingProgressionPercentage(float p_ratio, int p_bytesDownloaded)
    {
        this._cacheProgressSlider.value = p_ratio;
        // A ratio above 0 shows a percentage; for example, 0.427 becomes (int)42.7 = 42 in the {0}
        // slot. A ratio of 0 or less shows the in-progress title instead.
        this._cacheProgressLabel.text = ((p_ratio > 0f) ? Localization.Get("loadingpercent", true).Replace("{0}", ((int)(p_ratio * 100)).ToString()) : Localization.Get("dialog.title.inprogress", true));
    }

    public void SetThemeLoadingProgressionPercentageForFile(float p_ratio, int p_bytesDownloaded)
    {
        this.SetThemeLoadingProgressionPercentage(p_ratio, p_bytesDownloaded);
    }

    //############

    // interface
    public void ShowMessageBox(MessageBoxType p_type, string p_text, System.Action<bool> p_callback)
    {
        if (messageBox != null)
        {
            // Each case sets the box's buttons and callback before pushing messageBoxPanel; a type
            // with no case does nothing.
            switch (p_type)
            {
                case MessageBoxType.TYPE_INFO: messageBox.ShowInfoDialog(p_text, p_callback); this.OpenTopDialog(this.messageBoxPanel); break;
                case MessageBoxType.TYPE_ALERT: messageBox.ShowAlertDialog(p_text, p_callback); this.OpenTopDialog(this.messageBoxPanel); break;
                case MessageBoxType.TYPE_QUESTION: messageBox.ShowQuestionDialog(p_text, p_callback); this.OpenTopDialog(this.messageBoxPanel); break;
                case MessageBoxType.TYPE_IN_PROGRESS: messageBox.ShowInProgressDialog(p_text, p_callback); this.OpenTopDialog(this.messageBoxPanel); break;
            }
        }
    }

    public void HideMessageBox()
    {
        // Closes only when the message box is on top, so a dialog opened over it is not closed
        // instead.
        if (messageBox != null && closingStack.Count > 0 && closingStack.Peek().First == this.messageBoxPanel)
        {
            // close the current dialog box
            CloseTopDialog();
        }
    }

    public void ShowBottomInformation(GameObject p_parent, string p_str, float p_maxTime, bool p_isAlreadyLocalized = false)
    {
        // Each new notice goes at the end of the list, so the newest one is the one shown.
        float currentTime = Time.time;
        infos.Add(new BottomLineInfo(p_parent, p_str, currentTime, currentTime + p_maxTime, p_isAlreadyLocalized));
        this.doUpdateBottomInfoThisFrame = true;
    }

    public void HideBottomInformation(GameObject p_parent)
    {
        // Kills every notice from p_parent, including several from the same source.
        for (int i = 0, n = infos.Count; i < n; ++i)
        {
            if (infos[i].source == p_parent)
            {
                infos[i].Kill();
            }
        }
    }

    public void UpdateBottomInformations()
    {
        float currentTime = Time.time;

        // clean up useless infos
        while (infos.Count > 0)
        {
            // Walks back from the end and stops at the first notice that has not expired.
            int index = infos.Count - 1;
            if (infos[index].endTime < currentTime)
            {
                infos.RemoveAt(index);
                // When this removal empties the list, the check below fades the line out, and the
                // fade ends with the line inactive.
                this.doUpdateBottomInfoThisFrame = true;
            }
            else
            {
                // infos are ordered from young to old, that's why we can break now
                break;
            }

            // we popped the last element?
            if (infos.Count == 0)
            {
                // then disable it with smooth tweening
                PanelTweenAlpha(new Pair<GameObject, GameObject>(bottomInformationLine, null), 0.0f);
            }
        }

        // if we still have an active info, let's show it
        if (infos.Count > 0 && this.doUpdateBottomInfoThisFrame == true)
        {
            // Redraws only on an update flagged by an add or a removal, not on every fixed step.
            int j = infos.Count - 1;
            bottomInformationLine.SetActive(true);
            UILocalize localize = bottomInformationLine.GetComponentInChildren<UILocalize>();
            if (infos[j].isAlreadyLocalized == true)
            {
                if (localize != null)
                {
                    // The key is cleared so that UILocalize does not replace the text written
                    // below.
                    localize.key = null;
                }

                bottomInformationLine.GetComponentInChildren<UILabel>().text = infos[j].str;
            }
            else
            {
                if (localize != null)
                {
                    localize.key = infos[j].str;
                    // The key is set first, then OnLocalize asks UILocalize to fill the label from
                    // it.
                    localize.SendMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
                }
            }

            PanelTweenAlpha(new Pair<GameObject, GameObject>(bottomInformationLine, null), 1.0f);
            this.doUpdateBottomInfoThisFrame = false;
        }
    }
}
