/*
 * Runs a step-by-step tutorial overlay whose current step is saved in PlayerPrefs under
 * "tutorial_state". Start loads the saved step. Each Update, while nothing is shown, checks that
 * step's trigger condition and calls ShowNextTutorial. That sets PreDismiss, and after
 * dismissTimerDuration seconds the step becomes Visible. A tutorial click (when CanDismiss allows
 * it) calls DismissTutorial, which enters PostDismiss. After postDismissTimerDuration seconds
 * IncrementTutorial moves to the next enum value, hides the overlay and may resume play or save
 * progress. OnGUI draws the current step by indexing per-step arrays with the state, and ButtonBox
 * and RepeatButtonBox ask CanPress whether a game button may be clicked meanwhile.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Layout for one platform. Start picks one entry of uiPoses by the platform's integer value.
/// </summary>
[System.Serializable]
public class UIPosInfoTutorial
{
    public string name;

    /// <summary>
    /// Passed to RectOffset.Add with the tutorial box, which grows the box rect by these margins to
    /// get the "Click to Continue" rect; skipButtonOffset does the same for the skip button.
    /// </summary>
    public RectOffset buttonOffset;
    public RectOffset skipButtonOffset;

    /// <summary>
    /// Default tutorial box. Steps with a zero windowPos use it whole; other steps use only its
    /// width and height.
    /// </summary>
    public Rect windowPos;

    public Vector2 cursorSize;
    /// <summary>
    /// Pixel amplitude of the cursor wobble: with 15 the offset swings between -15 and +15 on each
    /// axis.
    /// </summary>
    public int cursorShakeAmount = 15;

    /// <summary>
    /// Indexed by (int)TutorialState in OnGUI, so it needs one entry per state, in enum order, up
    /// to any state that is shown.
    /// </summary>
    public TutorialInfoPos[] tutInfos;
}

[System.Serializable]
public class TutorialInfoPos
{
    public string name;

    public Vector2 pos;
    /// <summary>
    /// Vector2.zero here means "use the platform's default box position".
    /// </summary>
    public Vector2 windowPos;

    /// <summary>
    /// GUI style name used to draw the cursor. "cursor_ul" and "cursor_dr" wobble along one
    /// diagonal; every other style wobbles along the other.
    /// </summary>
    public string style;
}
[System.Serializable]
public class TutorialInfo
{
    public string name;

    public string text;
}

[System.Serializable]
[RequireComponent(typeof (LevelLogic))]
public class Tutorial : MonoBehaviour {
    
    /// <summary>
    /// Indexed by the platform value in Start, so it needs an entry for every platform value that
    /// can occur.
    /// </summary>
    public UIPosInfoTutorial[] uiPoses;
    public UIPosInfoTutorial uiPos;

    /// <summary>
    /// Multiplies realtimeSinceStartup inside Mathf.Sin, so with 3 one full wobble takes 2π/3 ≈
    /// 2.09 seconds.
    /// </summary>
    public float cursorShakeSpeed = 3;

    LevelLogic logic;

    /// <summary>
    /// Time spent in PreDismiss before the step becomes Visible. During it, the skip and continue
    /// buttons are hidden and Update cannot dismiss the step.
    /// </summary>
    public float dismissTimerDuration = 2;
    float dismissTimer;

    /// <summary>
    /// Delay between a dismiss and IncrementTutorial advancing to the next step.
    /// </summary>
    public float postDismissTimerDuration = 0.5f;
    float postDismissTimer;

    public TutorialState state = TutorialState.StartScreen;
    public ShowState showState = ShowState.Hidden;

    /// <summary>
    /// Step texts, indexed by (int)state like uiPos.tutInfos.
    /// </summary>
    public List<TutorialInfo> tutInfos = new List<TutorialInfo>();
    
    /// <summary>
    /// Saved before the first team unit is frozen at WeeboIntro, so SkipTutorials and the
    /// VictoryScreen step can restore it.
    /// </summary>
    public float weebosPrevMoveSpeed;

    /// <summary>
    /// Team size recorded at CannonIntro1; the CannonCount step compares against it.
    /// </summary>
    int lastCannonCount;

    public virtual void Start()
    {
        logic = (LevelLogic)gameObject.GetComponent (typeof(LevelLogic));

        // The platform enum value is cast to an index into uiPoses.
        uiPos = uiPoses[(int)CurrentPlatform.GetPlatform()];

        state = GetTutorialState();

        switch (state)
        {
            case TutorialState.StartScreen:
                // Only "level31" shows the StartScreen step on load. In other levels the saved
                // state waits until Update finds its trigger condition.
                if (Application.loadedLevelName == "level31")
                    ShowNextTutorial();
                break;

        }

        // Reads the first active team member, so the team must be non-empty when Start runs.
        weebosPrevMoveSpeed = ((walk_ai)logic.activeTeam[0].gameObject.GetComponent(typeof(walk_ai))).moveSpeed;
    }

    public virtual void OnGUI()
    {   
        GUI.skin = logic.uiPos.guiSkin;
        
        GUI.depth = 1;
        // Only PreDismiss and Visible draw anything; Hidden and PostDismiss leave the screen
        // clear.
        if (showState != ShowState.Hidden && showState != ShowState.PostDismiss)
        {

            TutorialInfo info = tutInfos[(int)state];
            TutorialInfoPos pos = uiPos.tutInfos[(int)state];
            
            Vector2 tpos = pos.pos;
            
            Rect box = pos.windowPos == Vector2.zero ?
                uiPos.windowPos :
                new Rect(pos.windowPos.x, pos.windowPos.y, uiPos.windowPos.width, uiPos.windowPos.height);

            // The "tutorial" style must exist in the skin that logic.uiPos supplies.
            GUI.Box(box, info.text, "tutorial");

            // Both axes use the same sine. Example: with amount 15 and sin = 0.5, a "cursor_ul"
            // cursor moves (+7.5, +7.5), while other styles move (-7.5, +7.5).
            if (pos.style == "cursor_ul" || pos.style == "cursor_dr")
            {
                tpos.x += uiPos.cursorShakeAmount * Mathf.Sin(cursorShakeSpeed * Time.realtimeSinceStartup);
                tpos.y += uiPos.cursorShakeAmount * Mathf.Sin(cursorShakeSpeed * Time.realtimeSinceStartup);
            }
            else
            {
                tpos.x -= uiPos.cursorShakeAmount * Mathf.Sin(cursorShakeSpeed * Time.realtimeSinceStartup);
                tpos.y += uiPos.cursorShakeAmount * Mathf.Sin(cursorShakeSpeed * Time.realtimeSinceStartup);
            }

            GUI.Box(new Rect(tpos.x, tpos.y, uiPos.cursorSize.x, uiPos.cursorSize.y), string.Empty, pos.style);

            // The continue text is a plain box, not a button. The actual dismiss comes from Update
            // through logic.IsButtonUpTutorial.
            if (showState == ShowState.Visible)
            {
                if (GUI.Button(uiPos.skipButtonOffset.Add(box), "Skip Tutorials", "tutorial_skip"))
                    SkipTutorials();

                GUI.Box(uiPos.buttonOffset.Add(box), "Click to Continue", "tutorial_button");
            }

            GUI.depth = 0;
        }
    }

    public virtual void DismissTutorial()
    {
        showState = ShowState.PostDismiss;
        postDismissTimer = postDismissTimerDuration;
    }

    public virtual void SkipTutorials()
    {
        // Undoes whatever the current step paused. The steps from WeeboIntro through UnitMovement
        // also unfreeze the first unit. The cannon, hint and rope steps only resume the game and
        // restore in-game audio.
        switch (state)
        {
            case TutorialState.WeeboIntro:
            case TutorialState.ExitIntro:
            case TutorialState.PauseButton:
            case TutorialState.SoundButton:
            case TutorialState.UnitMovement:
                ((walk_ai)logic.activeTeam[0].gameObject.GetComponent(typeof(walk_ai))).moveSpeed = weebosPrevMoveSpeed;
                logic.SendResumeSignal();
                MusicManager.GetInstance().SetToAudioState(AudioStateType.InGame);
                break;
            case TutorialState.CannonIntro:
            case TutorialState.CannonIntro1:
            case TutorialState.CannonCount:
            case TutorialState.CannonIntro2:

            case TutorialState.LevelHint:
            case TutorialState.RopeIntro:
            case TutorialState.RopeIntro1:
                logic.SendResumeSignal();
                MusicManager.GetInstance().SetToAudioState(AudioStateType.InGame);
                break;
        }

        DismissTutorial();

        // Written after DismissTutorial, so the PostDismiss it set is replaced by Hidden at once,
        // and the saved state becomes Complete.
        showState = ShowState.Hidden;
        state = TutorialState.Complete;
        SetTutorialState(TutorialState.Complete);

        Metrics.Log("SkippedTutorial");
    }

    /// <summary>
    /// If a step is on screen it is dismissed, and any pending post-dismiss wait is cut short, so
    /// the step advances before the level changes instead of after the timer.
    /// </summary>
    public virtual void LevelChange()
    {
        if (showState == ShowState.Visible)
            DismissTutorial();

        if (postDismissTimer > 0)
        {
            IncrementTutorial();
            postDismissTimer = 0;
        }
    }

    /// <summary>
    /// Advances by one enum value, so the order of TutorialState is the tutorial sequence. The
    /// switch acts on the newly entered step: some cases resume play or audio that the previous
    /// step paused, and some save progress so a reload resumes from there.
    /// </summary>
    public virtual void IncrementTutorial()
    {
        showState = ShowState.Hidden; 

        state++;
        switch (state)
        {
            // Entering VictoryScreen means UnitMovement has finished, so the unit frozen since
            // WeeboIntro gets its speed back.
            case TutorialState.VictoryScreen:
                ((walk_ai)logic.activeTeam[0].gameObject.GetComponent(typeof(walk_ai))).moveSpeed = weebosPrevMoveSpeed;
                logic.SendResumeSignal();
                MusicManager.GetInstance().SetToAudioState(AudioStateType.InGame);
                break;
            case TutorialState.StartScreenCannon:
                SetTutorialState(state);
                break;

            case TutorialState.CannonCount: // unit falls off
                logic.SendResumeSignal();
               MusicManager.GetInstance().SetToAudioState(AudioStateType.InGame);
                break;
            case TutorialState.LevelHint:
                logic.SendResumeSignal();
                SetTutorialState(state);
                break;
            case TutorialState.LevelHint1:
                logic.SendResumeSignal();
                SetTutorialState(state);
                break;
            case TutorialState.RopeIntro:
                SetTutorialState(state);
                break;
            case TutorialState.RopeOutro:
                logic.SendResumeSignal();
                MusicManager.GetInstance().SetToAudioState(AudioStateType.InGame);
                break;
            case TutorialState.Reorder:
                SetTutorialState(state);
                break;
            case TutorialState.Complete:
                SetTutorialState(state);
                break;
        }
    }

    public virtual void Update ()
    {
        // Dismissing runs first, then the timers count down, so a click and a timer expiry in the
        // same frame are handled in that order.
        if (showState == ShowState.Visible && logic.IsButtonUpTutorial() && CanDismiss())
            DismissTutorial();

        if (dismissTimer > 0)
        {
            dismissTimer -= Time.deltaTime;

            // PreDismiss ends here and the step becomes clickable.
            if (dismissTimer <= 0)
                showState = ShowState.Visible;
        }

        if (postDismissTimer > 0)
        {
            postDismissTimer -= Time.deltaTime;

            // A step advances only after its PostDismiss delay runs out.
            if (postDismissTimer <= 0)
                IncrementTutorial();
        }

        // Edge detection on the flag that RepeatButtonBox sets in OnGUI: PressAction fires on the
        // first pressed frame and ReleaseAction on the first frame after the press ends.
        if (buttonIsPressed && !lastButtonIsPressed)
            PressAction(pressedText, pressedLabel);

        if (!buttonIsPressed && lastButtonIsPressed)
            ReleaseAction(pressedText, pressedLabel);

        lastButtonIsPressed = buttonIsPressed;

        // A new step is shown only when nothing is on screen; each case either shows at once or
        // waits for its game condition.
        if (showState == ShowState.Hidden)
        {
            switch (state)
            {
                case TutorialState.MapButton:
                    ShowNextTutorial();
                    break;
                case TutorialState.StartButton:
                    ShowNextTutorial();
                    break;

                case TutorialState.WeeboIntro:
                    // Waits for play to be running, then freezes the first team unit and switches
                    // to pause audio.
                    if (!logic.isPaused && !logic.isStarting)
                    {
                        ShowNextTutorial();
                        weebosPrevMoveSpeed = ((walk_ai)logic.activeTeam[0].gameObject.GetComponent(typeof(walk_ai))).moveSpeed;
                        ((walk_ai)logic.activeTeam[0].gameObject.GetComponent(typeof(walk_ai))).moveSpeed = 0;
                        MusicManager.GetInstance().SetToAudioState(AudioStateType.Pause);
                    }
                    break;
                case TutorialState.ExitIntro:
                    ShowNextTutorial();
                    ((walk_ai)logic.activeTeam[0].gameObject.GetComponent(typeof(walk_ai))).hopVector.y = 0;
                    MusicManager.GetInstance().PlayWeebo();
                    break;                
                case TutorialState.PauseButton:
                    ShowNextTutorial();
                    logic.SendPauseSignal();
                    break;
                case TutorialState.SoundButton:
                    ShowNextTutorial();
                    break;
                case TutorialState.UnitMovement:
                    ShowNextTutorial();
                    break;
                case TutorialState.VictoryScreen:
                    if (logic.gameOver && logic.victory)
                        ShowNextTutorial();
                    break;
                case TutorialState.VictoryScreen1:
                    ShowNextTutorial();
                    break;
                case TutorialState.VictoryScreen2:
                    ShowNextTutorial();
                    break;
                case TutorialState.VictoryScreen3:
                    ShowNextTutorial();
                    break;
                case TutorialState.StartScreenCannon:
                    
                    if (Application.loadedLevelName == "level1")
                        ShowNextTutorial();
                    
                    break;
                    
                case TutorialState.StartButtonCannon:
                    ShowNextTutorial();
                    break;
                case TutorialState.CannonIntro:// pause 
                    // Waits until ordering, pausing and starting are all over before pausing the
                    // game for the cannon step.
                    if (!logic.isOrdering && !logic.isPaused && !logic.isStarting)
                    {
                        ShowNextTutorial();
                        logic.SendPauseSignal();
                        MusicManager.GetInstance().SetToAudioState(AudioStateType.Pause);
                    }
                    break;
                case TutorialState.CannonIntro1:
                    ShowNextTutorial();
                    // Stores the team size so CannonCount can detect units that are lost after
                    // firing.
                    lastCannonCount = logic.activeTeam.Count;
                    MusicManager.GetInstance().PlayCannon();
                    break;
                case TutorialState.CannonCount: // unit falls off
                    // Shows when the last team member is grounded or the team has shrunk by two or
                    // more. Example: lastCannonCount 5 needs Count 3 or fewer, since 4 < 4 is
                    // false.
                    if (((CharacterController)logic.activeTeam[logic.activeTeam.Count - 1].gameObject.GetComponent(typeof(CharacterController))).isGrounded ||
                        logic.activeTeam.Count < lastCannonCount - 1)
                    {
                        ShowNextTutorial();
                        logic.SendPauseSignal();
                    }
                    break;
                case TutorialState.CannonIntro2:
                    ShowNextTutorial();
                    MusicManager.GetInstance().SetToAudioState(AudioStateType.InGame);
                    break;
                case TutorialState.LevelHint:
                    // The hint, rope and reorder steps wait for their specific level names; in
                    // other levels the state stays pending.
                    if (!logic.isOrdering && !logic.isPaused && !logic.isStarting &&
                        Application.loadedLevelName == "level2")
                    {
                        ShowNextTutorial();
                        logic.SendPauseSignal();
                    }
                    break;
                case TutorialState.LevelHint1:
                    if (logic.gameOver && logic.victory &&
                        Application.loadedLevelName == "level2")
                        ShowNextTutorial();
                    break;
                case TutorialState.RopeIntro:
                    if (!logic.isOrdering && !logic.isPaused && !logic.isStarting &&
                        Application.loadedLevelName == "level9")
                    {
                        ShowNextTutorial();
                        logic.SendPauseSignal();
                        MusicManager.GetInstance().SetToAudioState(AudioStateType.Pause);
                    }
                    break;
                case TutorialState.RopeIntro1:
                    ShowNextTutorial();
                    MusicManager.GetInstance().PlayRope();
                    break;
                case TutorialState.RopeOutro:
                    if (logic.gameOver && logic.victory)
                        ShowNextTutorial();
                    break;
                case TutorialState.Reorder:
                    if(Application.loadedLevelName == "level21")
                        ShowNextTutorial();
                    break;
                case TutorialState.Reorder1:
                    ShowNextTutorial();
                    break;
                case TutorialState.Reorder2:
                    ShowNextTutorial();
                    break;
            }
        }
    }

    [ContextMenu("Show Next Tutorial")]
    public virtual void ShowNextTutorial()
    {
        showState = ShowState.PreDismiss;
        dismissTimer = dismissTimerDuration;

        MusicManager.GetInstance().PlayTutorial();
    }
    
    [ContextMenu("Reset Tutorials")]
    public virtual void ResetTutorials()
    {
        SetTutorialState(TutorialState.StartScreen);
    }

    [ContextMenu("Set Cannon Tutorial")]
    public virtual void SetCannonTutorial()
    {
        SetTutorialState(TutorialState.CannonIntro);
    }

    [ContextMenu("Set Rope Tutorial")]
    public virtual void SetRopeTutorial()
    {
        SetTutorialState(TutorialState.RopeIntro);
    }

   
    /// <summary>
    /// With no step on screen every button works. Otherwise only the button each step teaches is
    /// allowed, and Start is still blocked during PreDismiss.
    /// </summary>
    public virtual bool CanPress(string text, string label)
    {
        
        if (showState == ShowState.Hidden)
            return true;
        
        if (state == TutorialState.StartButton && text == "Start")
            return showState != ShowState.PreDismiss;

        if (state == TutorialState.StartButtonCannon && text == "Start")
            return showState != ShowState.PreDismiss;

        if (state == TutorialState.MapButton && label == "show_map")
            return true;

        if ((state == TutorialState.VictoryScreen3 ||            
            state == TutorialState.LevelHint1 || 
            state == TutorialState.RopeOutro) && text == "Next")
            return true;

        if (state == TutorialState.SoundButton && (label == "sound_toggle_on" || label == "sound_toggle_off"))
            return true;
            
        if (showState == ShowState.PostDismiss && state == TutorialState.MapButton && label == "show_map")
            return true;

        return false;
    }

    public virtual void PressAction(string text, string label)
    {
    }

    public virtual void ReleaseAction(string text, string label)
    {
        // The MapButton step cannot be dismissed by a tutorial click (see CanDismiss); releasing
        // the "show_map" button dismisses it instead.
        if (state == TutorialState.MapButton && label == "show_map" )
            DismissTutorial();
    }

    public virtual bool CanFire()
    {
        // Cannons may fire freely with nothing shown, or during CannonIntro1 once the PreDismiss
        // delay has passed.
        return showState == ShowState.Hidden || (showState != ShowState.PreDismiss && state == TutorialState.CannonIntro1);
    }

    public virtual bool CanDismiss()
    {
        return state != TutorialState.MapButton;
    }

    /// <summary>
    /// Draws a clickable button when CanPress allows it, otherwise an inert box with the same look,
    /// and returns false.
    /// </summary>
    public virtual bool ButtonBox(Rect pos, string text, string label)
    {
        bool result = false;

        if (CanPress(text, label))
            result = GUI.Button(pos, text, label);
        else
            GUI.Box(pos, text, label);

        return result;
    }

    /// <summary>
    /// Set by RepeatButtonBox during OnGUI and read by Update for press and release edges.
    /// </summary>
    bool buttonIsPressed;
    bool lastButtonIsPressed;

    /// <summary>
    /// Text and label of the most recent pressed repeat button, passed to PressAction and
    /// ReleaseAction.
    /// </summary>
    string pressedText;
    string pressedLabel;

    public virtual bool RepeatButtonBox(Rect pos, string text, string label)
    {
        bool result;

        if (CanPress(text, label))
        {
            result = GUI.RepeatButton(pos, text, label);
            if (result)
            {
                pressedText = text;
                pressedLabel = label;
            }

            // A frame without a press clears the flag.
            buttonIsPressed = result;
        }
        else
        {
            GUI.Box(pos, text, label);
            result = false;
        }

        return result;
    }

    public virtual TutorialState GetTutorialState()
    {
        // With no saved key the tutorial starts from the beginning.
        TutorialState result = TutorialState.StartScreen;
        
        if (PlayerPrefs.HasKey("tutorial_state"))
            result = (TutorialState)PlayerPrefs.GetInt("tutorial_state");
        
        return result;
    }

    /// <summary>
    /// The parameter hides the state field, so only PlayerPrefs is written, not the field.
    /// </summary>
    public virtual void SetTutorialState(TutorialState state)
    {
        PlayerPrefs.SetInt("tutorial_state", (int)state);
    }
}
