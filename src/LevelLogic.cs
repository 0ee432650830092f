/*
 * Runs one level of a side-scrolling team game, from setup through play to the score screen. Awake
 * and Start spawn a chain of units in activeTeam, aim the camera and build boundary colliders,
 * then open the level paused for ordering. Update then drives a 3-2-1 countdown, frame-by-frame
 * play where the last team member reacts to the "Jump" button, and the ending and pre-victory
 * timers, while OnGUI draws the HUD, countdown and end screens from the same state flags. Best
 * scores and the last unit order are kept in PlayerPrefs under keys built from the loaded scene
 * name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A single scene-wide controller: other code reaches it through GetInstance, and its flags
/// (isPaused, isStarting, isEnding, gameOver, preVictory, victory) decide which branches Update and
/// OnGUI take.
/// </summary>
[Serializable]
public class LevelLogic : MonoBehaviour
{
    /// <summary>
    /// Set in the inspector as the level's supply, but Update recomputes both counts from
    /// activeTeam on every play frame through UpdateUnitCounts.
    /// </summary>
    public int numCannon;
    public int numRope;
    public GameObject spawnPoint;

    public GameObject cam;
    public GameObject cannon;
    public GameObject rope;
    public GameObject baby;
    public Texture scoreScreenTex;
    /// <summary>
    /// Ordered chain of units: index 0 is the spawned baby prefab and the last element is the unit
    /// currently under player control. Each earlier member's Follow targets the member after it.
    /// </summary>
    public List<GameObject> activeTeam;

    public bool gameOver;
    public bool preVictory;
    public bool victory;

    public GameObject victoryParticle;

    /// <summary>
    /// preVictoryTimer ends the pre-victory phase, preVictoryAudioTimer repeats the victory sounds
    /// during it, and motionTimer animates the score panels after victory.
    /// </summary>
    public Timer preVictoryTimer;
    public Timer preVictoryAudioTimer;
    public Timer motionTimer;

    /// <summary>
    /// Selects how motionTimer maps to panel position in OnGUI: when true the ratio is built from
    /// duration minus current, otherwise from current itself.
    /// </summary>
    public bool isIn = true;

    /// <summary>
    /// One layout per platform, indexed by the value of CurrentPlatform.GetPlatform() in Awake;
    /// uiPos holds the chosen entry and OnGUI reads every rectangle from it.
    /// </summary>
    public UIPosInfo[] uiPoses;
    public UIPosInfo uiPos;

    /// <summary>
    /// Seconds of active play only; Update stops adding to it while paused, counting down, ending
    /// or after game over.
    /// </summary>
    float timeInLevel = 0;
    public float levelTimeForBonus = 60;
    public int pointsForLeftoverUnit = 10;
    public int pointsForSeconds = 1;
    public int pointsForSilver;
    public int pointsForGold;

    /// <summary>
    /// Best values read from PlayerPrefs before a victory is scored; they stay 0 when no record
    /// exists and are compared with the new values to add "!" on the score screen.
    /// </summary>
    int oldRemainingScore = 0;
    int oldTimeScore = 0;
    int oldScore = 0;
    int oldStarCount = 0;

    int remainingScore;
    int timeScore;
    int score;
    int starCount;

    private Color sceneViewDisplayColor = new Color(0.27f, 0.8f, 0.27f, 0.5f);
    /// <summary>
    /// Playable area in world x/y; Start builds walls around it and OnDrawGizmos outlines it in the
    /// scene view.
    /// </summary>
    public Rect bounds;
    /// <summary>
    /// Extra depth below bounds.yMin that units may fall through before the bottom collider stops
    /// them.
    /// </summary>
    public float fallOutBuffer = 5;
    public float colliderThickness = 10;

    public LevelList levelList;

    private PauseMenu pauseObj;
    private OrderMenu orderObj;
    private Tutorial tutObj;

    public float startTimerSpeed = 0.5f;
    private float startTimer;
    /// <summary>
    /// Counts 3, 2, 1, 0 as each countdown sound is played, so each sound plays once even though
    /// OnGUI runs several times per frame.
    /// </summary>
    private int startTimerTic = 3;

    public float goTimerDuration = 0.5f;
    private float goTimer;

    public bool isOrdering;
    public bool isPaused;
    public bool isStarting;

    public bool isEnding;
    public bool isEnded;

    public bool isMapShowing;
    private bool lastIsMapShowing;

    public bool isLoading;

    public float endingTimerDuration = 3;
    private float endingTimer;

    public float hookTimerDuration = 0.3f;
    private float hookTimer;

    /// <summary>
    /// Depth step between consecutive team members set by AddToTeam.
    /// </summary>
    public float zSeparation = 0.1f;

    public LevelTerrainPositions terrainPositions;

    /// <summary>
    /// Cached lookup for GetInstance; OnDisable clears it so a later call searches the scene again.
    /// </summary>
    [NonSerialized]
    static LevelLogic instance;
    /// <summary>
    /// Returns the cached instance, or searches the scene with FindObjectOfType on first use and
    /// logs an error when none exists; the result may still be null.
    /// </summary>
    public static LevelLogic GetInstance()
    {
        if (!instance)
        {
            instance = (LevelLogic)FindObjectOfType(typeof(LevelLogic));
            if (!instance)
                Debug.LogError("There needs to be one active LevelLogic script on a GameObject in your scene.");
        }
        return instance;
    }
    public void OnDisable()
    {
        instance = null;
    }

    [ContextMenu("End Level Victory")]
    public void EndLevelVictoryContext()
    {
        EndLevelVictory();
    }

    [ContextMenu("End Level Defeat")]
    public void EndLevelDefeatContext()
    {
        EndLevelDefeat();
    }

    /// <summary>
    /// Freezes gameplay by setting gameOver, which makes Update return early, and broadcasts
    /// OnPauseGame to every GameObject.
    /// </summary>
    public void EndLevel()
    {
        gameOver = true;
        SendPauseSignal();
    }

    /// <summary>
    /// Starts the victory celebration once: later calls return at the guard. The team gathers on
    /// the Victory object, particles spawn, and Update ends the level when preVictoryTimer
    /// finishes.
    /// </summary>
    public void EndLevelPreVictory()
    {
        if (preVictory)
            return;
        preVictory = true;
        preVictoryTimer.Reset();

        // A rope unit still hooked is dropped first, so the unit moved onto the pillar is the next
        // one down the chain.
        GameObject topUnit = activeTeam[activeTeam.Count - 1];
        if ((topUnit.gameObject.GetComponent(typeof(Rope)) as Rope) != null && (topUnit.gameObject.GetComponent(typeof(Rope)) as Rope).isHooked)
            topUnit = PromoteMember();

        Victory victObj = (Victory)FindObjectOfType(typeof(Victory));

        // Captured before the move; the move keeps z because pillarMove.z is zeroed, so every unit
        // below lands at the top unit's depth.
        float particleZ = topUnit.transform.position.z;

        // Offset from the top unit to the victory object in x and y; the unit keeps its depth.
        Vector3 pillarMove = victObj.transform.position - topUnit.transform.position;
        pillarMove.z = 0;
        (topUnit.gameObject.GetComponent(typeof(CharacterController)) as CharacterController).Move(pillarMove);

        // The tiny step along Vector3.back places the particle fractionally apart in z from the
        // top unit.
        Vector3 particleSpawn = topUnit.transform.position + Vector3.back * float.Epsilon;
        float particleY = topUnit.transform.position.y;

        // Units are scattered at random x between these collider edges, all at the top unit's new
        // height.
        float victMin = victObj.collider.bounds.min.x;
        float victMax = victObj.collider.bounds.max.x;

        // Alternates facing: the first unit gets -1, the second 1, the third -1 and so on, as the
        // post-increment is tested before it grows.
        int leftRight = 0;
        foreach (GameObject unit in activeTeam)
        {
            (unit.gameObject.GetComponent(typeof(walk_ai)) as walk_ai).velocity = Vector3.zero;

            (unit.gameObject.GetComponent(typeof(walk_ai)) as walk_ai).isVictorious = true;
            unit.transform.position = new Vector3(UnityEngine.Random.Range(victMin, victMax), particleY, particleZ);

            (unit.gameObject.GetComponent(typeof(walk_ai)) as walk_ai).direction = leftRight++ % 2 != 0 ? 1 : -1;
        }

        // The spawned copy is destroyed after the prefab particle system's duration.
        GameObject obj = (GameObject)Instantiate(victoryParticle, particleSpawn, victoryParticle.transform.rotation);
        Destroy(obj, (victoryParticle.gameObject.GetComponent(typeof(ParticleSystem)) as ParticleSystem).duration);

        MusicManager.GetInstance().SetToAudioState(AudioStateType.Victory);
        MusicManager.GetInstance().PlayVictory();
    }

    /// <summary>
    /// Plays a cannon sound only if any cannon units are counted, a rope sound only if any rope
    /// units are, and always the weebo sound; Update calls it each time preVictoryAudioTimer
    /// finishes.
    /// </summary>
    public void PlayVictoryAudio()
    {
        if (numCannon > 0)
            MusicManager.GetInstance().PlayCannon();
        if (numRope > 0)
            MusicManager.GetInstance().PlayRope();
        MusicManager.GetInstance().PlayWeebo();
    }

    /// <summary>
    /// Scores the win and freezes play. Example: 3 team members left with pointsForLeftoverUnit 10
    /// gives (3-1)*10 = 20; 42.5 s against a 60 s bonus at 1 point per second gives (int)17.5 = 17;
    /// total 37, then compared with pointsForSilver and pointsForGold for 2 or 3 stars.
    /// </summary>
    public void EndLevelVictory()
    {
        victory = true;
        preVictory = false;
        motionTimer.Reset();

        // Old records must be read before SetLastLevelScores overwrites them, or the "!" markers
        // on the score screen could never appear.
        GetLastLevelScores();
        // The base unit at index 0 is not counted as a leftover unit.
        remainingScore = (activeTeam.Count - 1) * pointsForLeftoverUnit;
        // Finishing after levelTimeForBonus earns 0 rather than a negative score.
        timeScore = (int)(Mathf.Max(levelTimeForBonus - timeInLevel, 0) * pointsForSeconds);
        score = (remainingScore + timeScore);
        starCount = 1;
        if (score >= pointsForSilver)
            starCount = 2;
        if (score >= pointsForGold)
            starCount = 3;

        Metrics.LogLevel("Victory", levelList.GetCurrentLevel().shortName, levelList.currLevelIndex, new Hashtable { { "Stars", starCount } });

        SetLastLevelScores();
        EndLevel();
    }

    /// <summary>
    /// Freezes play with victory false, so OnGUI shows the failure panel instead of the score
    /// screen.
    /// </summary>
    public void EndLevelDefeat()
    {
        victory = false;
        EndLevel();

        Metrics.LogLevel("Death", levelList.GetCurrentLevel().shortName, levelList.currLevelIndex);

        MusicManager.GetInstance().PlayDefeat();
        MusicManager.GetInstance().SetToAudioState(AudioStateType.Pause);
    }

    /// <summary>
    /// Scales only the position to screen pixels; width and height pass through. Example: x 0.5 on
    /// a 1024-pixel-wide screen gives 512.
    /// </summary>
    public Rect DenormalizeRect(Rect rect)
    {
        return new Rect(Screen.width * rect.x, Screen.height * rect.y, rect.width, rect.height);
    }

    /// <summary>
    /// Sets the flag and draws the box at once, so the box appears in the same GUI pass that
    /// requested a scene load.
    /// </summary>
    public void StartLoading()
    {
        isLoading = true;
        DrawLoading();
    }

    public void DrawLoading()
    {
        if (isLoading)
        {
            GUI.Box(uiPos.loading, "Loading", "loading");
        }
    }

    /// <summary>
    /// Immediate-mode GUI: runs several times per frame, and the state flags choose which of the
    /// HUD, countdown, retry button and end screens are drawn.
    /// </summary>
    public void OnGUI()
    {
        GUI.skin = uiPos.guiSkin;

        // Map and buttons
        if (isPaused)
        {
            // The map is shown only while this repeat button reports true during a pause; Update
            // plays a click on the frame it turns on.
            if (tutObj.RepeatButtonBox(uiPos.showMap, string.Empty, "show_map"))
                isMapShowing = true;
            else
                isMapShowing = false;
        }
        if (!preVictory && !gameOver)
        {
            // Equivalent to "not paused or not ordering": the HUD is hidden only while the pause
            // happens during unit ordering.
            if (!isPaused || (isPaused && !isOrdering))
            {
                if (levelList.GetCurrentLevel() != null)
                    GUI.Box(uiPos.levelTitle, levelList.GetCurrentLevel().title, "ingame_title");
                if (!isMapShowing)
                {
                    if (MusicManager.GetInstance().GetSoundIsOn())
                    {
                        if (tutObj.ButtonBox(uiPos.soundToggle, string.Empty, "sound_toggle_on"))
                        {
                            MusicManager.GetInstance().Off();
                            MusicManager.GetInstance().PlayClick();
                        }
                    }
                    else
                    {
                        if (tutObj.ButtonBox(uiPos.soundToggle, string.Empty, "sound_toggle_off"))
                        {
                            MusicManager.GetInstance().On();
                            MusicManager.GetInstance().PlayClick();
                        }
                    }
                    if (tutObj.ButtonBox(uiPos.pause, string.Empty, "pause"))
                    {
                        MusicManager.GetInstance().PlayClick();
                        if (isPaused)
                            UnPause();
                        else
                            Pause();
                    }
                    GUI.Box(uiPos.cannonCount, numCannon.ToString(), "cannon_count");
                    GUI.Box(uiPos.ropeCount, numRope.ToString(), "rope_count");
                }
            }

        }

        // Timer
        if (isStarting)
        {
            // startTimer starts at 3 * startTimerSpeed. With speed 0.5 it starts at 1.5, showing
            // "three" in (1.0, 1.5], "two" in (0.5, 1.0] and "one" in (0, 0.5]; each band plays
            // its sound once when startTimerTic matches.
            if (startTimer > 2 * startTimerSpeed)
            {
                GUI.Box(uiPos.startTimer, string.Empty, "three");
                if (startTimerTic == 3)
                {
                    MusicManager.GetInstance().PlayThreeTwoOneGo();
                    startTimerTic--;
                }
            }
            else if (startTimer > 1 * startTimerSpeed)
            {
                GUI.Box(uiPos.startTimer, string.Empty, "two");
                if (startTimerTic == 2)
                {
                    MusicManager.GetInstance().PlayThreeTwoOneGo();
                    startTimerTic--;
                }
            }
            else if (startTimer > 0)
            {
                GUI.Box(uiPos.startTimer, string.Empty, "one");
                if (startTimerTic == 1)
                {
                    MusicManager.GetInstance().PlayThreeTwoOneGo();
                    startTimerTic--;
                }
            }
        }
        // goTimer is set by Update when the countdown reaches zero; the whistle and music switch
        // run once, dropping startTimerTic to -1.
        if (goTimer > 0)
        {
            GUI.Box(uiPos.startTimer, string.Empty, "go");
            if (startTimerTic == 0)
            {
                MusicManager.GetInstance().PlayWhistle();
                MusicManager.GetInstance().SetToAudioState(AudioStateType.Order);
                MusicManager.GetInstance().SetToAudioState(AudioStateType.InGame);
                MusicManager.GetInstance().ResetMusic();
                startTimerTic--;
            }
        }

        // Restart button
        if (isEnded && !isStarting && !gameOver && goTimer <= 0)
        {
            if (GUI.Button(uiPos.retryLevelAtEnd, "Retry", "small_button_red"))
            {
                StartLoading();
                Application.LoadLevel(Application.loadedLevelName);
                MusicManager.GetInstance().PlayClick();
            }
            DrawLoading();
        }

        // Game Over
        if (gameOver && !preVictory)
        {
            if (victory)
            {
                // motionRatio follows a quarter sine from 0 to 1. At ratio 1 the panel sits at
                // uiPos.score.x and the header at its y; at ratio 0 the panel is one width left of
                // the screen edge and the header one height above the top.
                float motionValue = !isIn ? motionTimer.current : (motionTimer.duration - motionTimer.current);
                float motionRatio = Mathf.Sin(Mathf.PI * motionValue / (2 * motionTimer.duration));

                GUI.Box(new Rect((uiPos.score.x + uiPos.score.width) * motionRatio - uiPos.score.width,
                                 uiPos.score.y,
                                 uiPos.score.width,
                                 uiPos.score.height),
                                 string.Empty,
                                 "window");
                GUI.Box(new Rect(uiPos.scoreHeaderLabel.x,
                                 (uiPos.scoreHeaderLabel.y + uiPos.scoreHeaderLabel.height) * motionRatio - uiPos.scoreHeaderLabel.height,
                                 uiPos.scoreHeaderLabel.width,
                                 uiPos.scoreHeaderLabel.height),
                                 string.Empty,
                                 "success");

                // The remaining score rows, stars and buttons wait for the slide to finish; this
                // return also skips DrawLoading for that pass.
                if (!motionTimer.IsDone())
                    return;

                // Each value is drawn twice, first in a highlight style shifted by
                // scoreHighlightOffset, then in the normal style at the plain rectangle.
                GUI.Label(uiPos.scoreHighlightOffset.Add(uiPos.scoreLeftLabel), "Left: " + (activeTeam.Count - 1), "score_screen_label_highlight");
                GUI.Label(uiPos.scoreLeftLabel, "Left: " + (activeTeam.Count - 1), "score_screen_label");
                // "!" marks a value that beats the stored record for this level.
                GUI.Label(uiPos.scoreHighlightOffset.Add(uiPos.scoreLeft), remainingScore + " Points" + (oldRemainingScore < remainingScore ? "!" : string.Empty), "score_screen_label_highlight");
                GUI.Label(uiPos.scoreLeft, remainingScore + " Points" + (oldRemainingScore < remainingScore ? "!" : string.Empty), "score_screen_label");

                GUI.Label(uiPos.scoreHighlightOffset.Add(uiPos.scoreTimeLabel), "Time: " + timeInLevel.ToString("F1") + " s", "score_screen_label_highlight");
                GUI.Label(uiPos.scoreTimeLabel, "Time: " + timeInLevel.ToString("F1") + " s", "score_screen_label");
                GUI.Label(uiPos.scoreHighlightOffset.Add(uiPos.scoreTime), "+ " + timeScore + " Points" + (oldTimeScore < timeScore ? "!" : string.Empty), "score_screen_label_highlight");
                GUI.Label(uiPos.scoreTime, "+ " + timeScore + " Points" + (oldTimeScore < timeScore ? "!" : string.Empty), "score_screen_label");

                GUI.Box(uiPos.scorePointsRule, "-----------", "points_rule");
                GUI.Label(uiPos.scoreHighlightOffset.Add(uiPos.scorePoints), score + " Points" + (oldScore < score ? "!" : string.Empty), "score_screen_label_highlight");
                GUI.Label(uiPos.scorePoints, score + " Points" + (oldScore < score ? "!" : string.Empty), "score_screen_label");

                // Three star slots laid out left to right. Example: width 64 and spacing 8 give x
                // offsets 0, 72 and 144; the first starCount slots are gold.
                for (int i = 0; i < 3; ++i)
                {
                    if (i < starCount)
                        GUI.Box(new Rect(uiPos.scoreStars.x + i * (uiPos.scoreStars.width + uiPos.scoreStarsSpacing), uiPos.scoreStars.y, uiPos.scoreStars.width, uiPos.scoreStars.height), string.Empty, "large_star_gold");
                    else
                        GUI.Box(new Rect(uiPos.scoreStars.x + i * (uiPos.scoreStars.width + uiPos.scoreStarsSpacing), uiPos.scoreStars.y, uiPos.scoreStars.width, uiPos.scoreStars.height), string.Empty, "large_star_grey");
                }

                if (tutObj.ButtonBox(uiPos.scoreLevelSelect, "Levels", "small_button_blue"))
                {
                    StartLoading();
                    Application.LoadLevel("LevelSelect");
                    MusicManager.GetInstance().PlayClick();
                }
                if (tutObj.ButtonBox(uiPos.scoreMiddle, "Retry", "small_button_red"))
                {
                    StartLoading();
                    Application.LoadLevel(Application.loadedLevelName);
                    MusicManager.GetInstance().PlayClick();
                }
                // When the level list reports no next level, Next leads to the level select scene.
                string nextLevelName = levelList.GetNextLevelName(Application.loadedLevelName);
                nextLevelName = nextLevelName != null ? nextLevelName : "LevelSelect";
                if (tutObj.ButtonBox(uiPos.scoreNextLevel, "Next", "small_button_green_next"))
                {
                    tutObj.LevelChange();
                    StartLoading();
                    Application.LoadLevel(nextLevelName);
                    MusicManager.GetInstance().PlayClick();
                }
            }
            else
            {
                GUI.Box(uiPos.scoreOops, string.Empty, "window");
                GUI.Box(uiPos.scoreSadWeebo, string.Empty, "sad_weebo");
                GUI.Label(uiPos.scoreText, "Little Weebo didn't make it.", "score_screen_label_text");

                if (GUI.Button(uiPos.scoreLevelSelectLarge, "Level Select", "large_button_blue"))
                {
                    StartLoading();
                    Application.LoadLevel("LevelSelect");
                    MusicManager.GetInstance().PlayClick();
                }
                if (GUI.Button(uiPos.scoreRestartLarge, "Try Again", "large_button_green"))
                {
                    StartLoading();
                    Application.LoadLevel(Application.loadedLevelName);
                    MusicManager.GetInstance().PlayClick();
                }
            }
            DrawLoading();
        }
    }

    /// <summary>
    /// Pauses through PauseMenu, marks the game paused, cancels any countdown, zooms the camera out
    /// and broadcasts OnPauseGame, without changing the audio state.
    /// </summary>
    public void PauseNoAudioStateSwitch()
    {
        pauseObj.Pause();
        isPaused = true;
        isStarting = false;
        (cam.gameObject.GetComponent(typeof(CamFollow)) as CamFollow).isZoomedOut = true;

        SendPauseSignal();
    }

    /// <summary>
    /// Reaches every GameObject, and DontRequireReceiver lets objects without an OnPauseGame method
    /// ignore it silently.
    /// </summary>
    public void SendPauseSignal()
    {
        object[] obj = FindObjectsOfType(typeof(GameObject));
        foreach (GameObject go in obj)
        {
            go.SendMessage("OnPauseGame", SendMessageOptions.DontRequireReceiver);
        }
    }

    public void SendResumeSignal()
    {
        object[] obj = FindObjectsOfType(typeof(GameObject));
        foreach (GameObject go in obj)
        {
            go.SendMessage("OnResumeGame", SendMessageOptions.DontRequireReceiver);
        }
    }

    public void Pause()
    {
        PauseNoAudioStateSwitch();
        MusicManager.GetInstance().SetToAudioState(AudioStateType.Pause);
    }

    /// <summary>
    /// Only asks PauseMenu to resume and zooms back in; isPaused stays true until UnPausePost runs.
    /// </summary>
    public void UnPause()
    {
        pauseObj.UnPause();
        (cam.gameObject.GetComponent(typeof(CamFollow)) as CamFollow).isZoomedOut = false;
    }

    /// <summary>
    /// Skips PauseMenu and goes straight to the resume countdown.
    /// </summary>
    public void QuickUnPause()
    {
        (cam.gameObject.GetComponent(typeof(CamFollow)) as CamFollow).isZoomedOut = false;
        UnPausePost();
    }

    /// <summary>
    /// Clears the pause and restarts the 3-2-1 countdown; gameplay resumes when Update runs
    /// StartGame at the end of it.
    /// </summary>
    public void UnPausePost()
    {
        isPaused = false;
        isStarting = true;
        startTimer = 3 * startTimerSpeed;
        startTimerTic = 3;
    }

    /// <summary>
    /// Called from Update when the countdown hits zero; broadcasting OnResumeGame is what lets the
    /// paused objects move again.
    /// </summary>
    public void StartGame()
    {
        isStarting = false;
        SendResumeSignal();
    }

    /// <summary>
    /// Outlines bounds at z = 0 in the scene view.
    /// </summary>
    public void OnDrawGizmos()
    {
        Gizmos.color = sceneViewDisplayColor;
        Vector3 upLeft = new Vector3(bounds.xMin, bounds.yMax, 0);
        Vector3 downLeft = new Vector3(bounds.xMin, bounds.yMin, 0);
        Vector3 upRight = new Vector3(bounds.xMax, bounds.yMax, 0);
        Vector3 downRight = new Vector3(bounds.xMax, bounds.yMin, 0);
        Gizmos.DrawLine(upLeft, downLeft);
        Gizmos.DrawLine(downLeft, downRight);
        Gizmos.DrawLine(downRight, upRight);
        Gizmos.DrawLine(upRight, upLeft);
    }

    /// <summary>
    /// Order matters: terrain depths are set before Spawn so units are created at the adjusted
    /// spawn point, the camera can only follow once Spawn has filled activeTeam, and OnGUI depends
    /// on uiPos chosen here.
    /// </summary>
    public void Awake()
    {
        // LevelList is added as a new component here, not looked up on the object.
        levelList = (LevelList)gameObject.AddComponent(typeof(LevelList));
        pauseObj = (PauseMenu)gameObject.GetComponent(typeof(PauseMenu));
        orderObj = (OrderMenu)gameObject.GetComponent(typeof(OrderMenu));
        tutObj = (Tutorial)gameObject.GetComponent(typeof(Tutorial));

        if (spawnPoint == null)
        {
            throw new Exception("Spawnpoint not attached to level object.");
        }
        SetUpTerrainZs();
        Spawn();

        if (cam == null)
        {
            throw new Exception("Camera is not attached to level object.");
        }
        SetUpCamera();

        MusicManager.GetInstance().SetToAudioState(AudioStateType.Order);

        uiPos = uiPoses[(int)CurrentPlatform.GetPlatform()];
    }

    /// <summary>
    /// Spawns the base unit, then the cannon and rope units in the order saved for this level when
    /// it still fits the counts (else cannons first), and opens the level paused in the order menu.
    /// </summary>
    public void Spawn()
    {
        // Default order is all cannons then all ropes, e.g. 2 cannons and 1 rope give "CCR". A
        // saved "RCC" sorts to "CCR", matches and is used; a saved order with other counts is
        // ignored. The comparison works because 'C' sorts before 'R'.
        string order = new string('C', numCannon) + new string('R', numRope);
        char[] lastOrder = GetLastOrder();
        if (lastOrder != null)
        {
            char[] sorted = (char[])lastOrder.Clone();
            Array.Sort(sorted);
            if (new string(sorted) == order)
                order = new string(lastOrder);
        }

        // The baby is added first so it is index 0, the end of the chain that is never launched.
        SpawnUnit(baby);
        foreach (char unit in order)
            SpawnUnit(unit == 'C' ? cannon : rope);

        // The level opens in the order menu state with audio left in the Order state set by Awake.
        isOrdering = true;
        PauseNoAudioStateSwitch();
    }

    /// <summary>
    /// Creates a unit at the spawn point with that spawn's starting velocity and appends it as the
    /// new top of the chain.
    /// </summary>
    public void SpawnUnit(GameObject prefab)
    {
        GameObject member = (GameObject)Instantiate(prefab, spawnPoint.transform.position, prefab.transform.rotation);
        (member.gameObject.GetComponent(typeof(walk_ai)) as walk_ai).velocity = (spawnPoint.gameObject.GetComponent(typeof(LevelSpawn)) as LevelSpawn).startingVelocity;
        AddToTeam(member);
    }

    /// <summary>
    /// Looks objects up by scene path from the root, so renamed or nested objects are logged as
    /// missing rather than moved. The local spawnPoint shadows the field of the same name.
    /// </summary>
    public void SetUpTerrainZs()
    {
        GameObject foreground = GameObject.Find("/Terrain/foreground 1");
        if (foreground != null)
        {
            Vector3 position = foreground.transform.position;
            position.z = terrainPositions.foregroundPos;
            foreground.transform.position = position;
        }
        else
        {
            Debug.Log("No foreground terrain");
        }

        GameObject spawnPoint = GameObject.Find("/SpawnPoint");
        if (spawnPoint != null)
        {
            Vector3 position = spawnPoint.transform.position;
            position.z = terrainPositions.characterPos;
            spawnPoint.transform.position = position;
            (spawnPoint.gameObject.GetComponent(typeof(LevelSpawn)) as LevelSpawn).zPos = terrainPositions.characterPos;
        }
        else
        {
            Debug.Log("No spawnpoint");
        }
    }

    /// <summary>
    /// Builds four box colliders on layer 9 around bounds. Example: bounds (0, 0, 100, 50),
    /// thickness 10, buffer 5 give side walls 75 high centred at y 22.5, covering -15 to 60, which
    /// meets the top wall (50 to 60) and the lowered bottom wall (-15 to -5).
    /// </summary>
    public void Start()
    {
        SaveLastLevelPlayed();

        Metrics.LogLevel("Start", levelList.GetCurrentLevel().shortName, levelList.currLevelIndex);

        // Each new GameObject is created at the world origin and keeps that position when
        // parented, so collider centres are written as world-style coordinates relative to the
        // origin.
        GameObject boundaries = new GameObject("Created Boundaries");
        boundaries.transform.parent = transform;
        boundaries.layer = 9;

        GameObject leftBound = new GameObject("Left Boundary");
        leftBound.transform.parent = boundaries.transform;
        leftBound.layer = 9;
        BoxCollider leftBoundCollider = leftBound.AddComponent(typeof(BoxCollider)) as BoxCollider;
        // Height adds both wall thicknesses and the fall-out buffer so the side walls close the
        // corners with the top and lowered bottom walls.
        leftBoundCollider.size = new Vector3(colliderThickness, bounds.height + colliderThickness * 2 + fallOutBuffer, colliderThickness);
        // Shifted half a thickness outward so the inner face lies exactly on bounds.xMin; the y
        // centre drops by half the buffer to reach the lowered bottom.
        leftBoundCollider.center = new Vector3(bounds.xMin - colliderThickness * 0.5f, bounds.y + bounds.height * 0.5f - fallOutBuffer * 0.5f, 0);

        GameObject rightBound = new GameObject("Right Boundary");
        rightBound.transform.parent = boundaries.transform;
        rightBound.layer = 9;
        BoxCollider rightBoundCollider = rightBound.AddComponent(typeof(BoxCollider)) as BoxCollider;
        rightBoundCollider.size = new Vector3(colliderThickness, bounds.height + colliderThickness * 2 + fallOutBuffer, colliderThickness);
        rightBoundCollider.center = new Vector3(bounds.xMax + colliderThickness * 0.5f, bounds.y + bounds.height * 0.5f - fallOutBuffer * 0.5f, 0);

        GameObject topBound = new GameObject("Top Boundary");
        topBound.transform.parent = boundaries.transform;
        topBound.layer = 9;
        BoxCollider topBoundCollider = topBound.AddComponent(typeof(BoxCollider)) as BoxCollider;
        topBoundCollider.size = new Vector3(bounds.width + colliderThickness * 2, colliderThickness, colliderThickness);
        topBoundCollider.center = new Vector3(bounds.x + bounds.width * 0.5f, bounds.yMax + colliderThickness * 0.5f, 0);

        GameObject botBound = new GameObject("Bottom Boundary (Including Fallout Buffer)");
        botBound.transform.parent = boundaries.transform;
        botBound.layer = 9;
        BoxCollider botBoundCollider = botBound.AddComponent(typeof(BoxCollider)) as BoxCollider;
        botBoundCollider.size = new Vector3(bounds.width + colliderThickness * 2, colliderThickness, colliderThickness);
        // Sits fallOutBuffer below bounds.yMin, so units drop past the visible edge before landing
        // on it.
        botBoundCollider.center = new Vector3(bounds.x + bounds.width * 0.5f, bounds.yMin - colliderThickness * 0.5f - fallOutBuffer, 0);
    }

    public void SetUpCamera()
    {
        SetCamFollow();
    }

    /// <summary>
    /// The camera always targets the last team member, the unit the player controls.
    /// </summary>
    public void SetCamFollow()
    {
        GameObject topUnit = activeTeam[activeTeam.Count - 1];
        (cam.gameObject.GetComponent(typeof(CamFollow)) as CamFollow).target = topUnit;
    }

    /// <summary>
    /// Appends a unit as the new top: the previous top starts following it with its line visible,
    /// and the new unit is placed zSeparation lower in z than that previous top. Example: base at z
    /// 0 gives later members -0.1, -0.2.
    /// </summary>
    public void AddToTeam(GameObject member)
    {
        (member.gameObject.GetComponent(typeof(walk_ai)) as walk_ai).enabled = true;
        (member.gameObject.GetComponent(typeof(CharacterController)) as CharacterController).enabled = true;
        (member.gameObject.GetComponent(typeof(Follow)) as Follow).enabled = false;

        if (activeTeam.Count > 0)
        {
            (activeTeam[activeTeam.Count - 1].gameObject.GetComponent(typeof(Follow)) as Follow).target = member;
            (activeTeam[activeTeam.Count - 1].gameObject.GetComponent(typeof(Follow)) as Follow).enabled = true;
            (activeTeam[activeTeam.Count - 1].gameObject.GetComponent(typeof(LineRenderer)) as LineRenderer).enabled = true;

            float memberAboveZ = (activeTeam[activeTeam.Count - 1].gameObject.GetComponent(typeof(Follow)) as Follow).transform.position.z - zSeparation;
            Vector3 position = member.transform.position;
            position.z = memberAboveZ;
            member.transform.position = position;
        }

        (member.gameObject.GetComponent(typeof(Follow)) as Follow).enabled = false;
        (member.gameObject.GetComponent(typeof(CharacterController)) as CharacterController).enabled = true;

        activeTeam.Add(member);
    }

    /// <summary>
    /// Spends the current top unit and hands control to the next one down. Returns null when only
    /// the base unit is left; otherwise returns the new top after retargeting the camera and
    /// checking for the level end.
    /// </summary>
    public GameObject PromoteMember()
    {
        if (activeTeam.Count == 1)
            return null;
        GameObject member = activeTeam[activeTeam.Count - 1];
        activeTeam.RemoveAt(activeTeam.Count - 1);

        // The removed unit is parked at the back depth with zero velocity and marked used; it
        // stays in the scene.
        UseUp(member);
        // The new top stops following, hides its line and loses its walk target.
        member = activeTeam[activeTeam.Count - 1];
        (member.gameObject.GetComponent(typeof(Follow)) as Follow).enabled = false;
        (member.gameObject.GetComponent(typeof(LineRenderer)) as LineRenderer).enabled = false;
        (member.gameObject.GetComponent(typeof(CharacterController)) as CharacterController).enabled = true;
        (member.gameObject.GetComponent(typeof(walk_ai)) as walk_ai).hasTarget = false;

        SetCamFollow();
        CheckLevelEnding();

        return member;
    }

    /// <summary>
    /// Marks a unit spent, moves it to the back terrain depth and stops it.
    /// </summary>
    public void UseUp(GameObject member)
    {
        (member.gameObject.GetComponent(typeof(walk_ai)) as walk_ai).isUsed = true;

        Vector3 position = member.transform.position;
        position.z = terrainPositions.characterBackPos;
        member.transform.position = position;

        (member.gameObject.GetComponent(typeof(walk_ai)) as walk_ai).velocity = Vector3.zero;
    }

    /// <summary>
    /// Rebuilds the follow chain and depths by re-adding every member in the same order. Example:
    /// [A, B, C] is copied in reverse to [C, B, A], and popping from the end re-adds A, then B,
    /// then C.
    /// </summary>
    public void ResetTeamFollows()
    {
        UnityScript.Lang.Array tempList = new UnityScript.Lang.Array();
        while (activeTeam.Count > 0)
        {
            tempList.Add(activeTeam[activeTeam.Count - 1]);
            activeTeam.RemoveAt(activeTeam.Count - 1);
        }
        while (tempList.Count > 0)
            AddToTeam(tempList.Pop() as GameObject);
    }

    /// <summary>
    /// A unit with both abilities counts as a cannon; the base unit counts as neither.
    /// </summary>
    public void UpdateUnitCounts()
    {
        numCannon = 0;
        numRope = 0;
        for (int i = 0; i < activeTeam.Count; ++i)
        {
            Cannon cannonAbility = activeTeam[i].gameObject.GetComponent(typeof(Cannon)) as Cannon;
            Rope ropeAbility = activeTeam[i].gameObject.GetComponent(typeof(Rope)) as Rope;
            if (cannonAbility)
                numCannon++;
            else if (ropeAbility)
                numRope++;
        }
    }

    /// <summary>
    /// Destroys the team's objects but leaves their entries in activeTeam.
    /// </summary>
    public void DestroyActive()
    {
        for (int i = 0; i < activeTeam.Count; ++i)
        {
            Destroy(activeTeam[i]);
        }
    }

    /// <summary>
    /// Every member, the top one included, follows the top unit closely; each current scale is
    /// saved so Unclump can restore it.
    /// </summary>
    public void Clump()
    {
        GameObject topUnit = activeTeam[activeTeam.Count - 1];
        for (int i = 0; i < activeTeam.Count; ++i)
        {
            (activeTeam[i].gameObject.GetComponent(typeof(Follow)) as Follow).isFollowingClose = true;
            (activeTeam[i].gameObject.GetComponent(typeof(Follow)) as Follow).leader = topUnit;
            (activeTeam[i].gameObject.GetComponent(typeof(Follow)) as Follow).prevScale = activeTeam[i].transform.localScale;
        }
    }

    public void Unclump()
    {
        for (int i = 0; i < activeTeam.Count; ++i)
        {
            (activeTeam[i].gameObject.GetComponent(typeof(Follow)) as Follow).isFollowingClose = false;
            activeTeam[i].transform.localScale = (activeTeam[i].gameObject.GetComponent(typeof(Follow)) as Follow).prevScale;
        }
    }

    /// <summary>
    /// Per-frame state machine. Pre-victory timers, the map click, the "go" display and the score
    /// slide run even while paused or after game over; the countdown, ending countdown and unit
    /// control run only when neither applies.
    /// </summary>
    public void Update()
    {
        if (preVictory)
        {
            if (preVictoryAudioTimer.Update())
            {
                PlayVictoryAudio();
                preVictoryAudioTimer.Reset();
            }
            if (preVictoryTimer.Update())
                EndLevelVictory();
        }

        // Play Click Sound
        if (isMapShowing && !lastIsMapShowing)
            MusicManager.GetInstance().PlayClick();
        lastIsMapShowing = isMapShowing;

        // Go Sound Tick
        if (goTimer > 0)
            goTimer -= Time.deltaTime;

        if (gameOver && victory)
            motionTimer.Update();

        if (isPaused || gameOver)
            return;
        else
        {
            if (isStarting)
            {
                startTimer -= Time.deltaTime;
                if (startTimer <= 0)
                {
                    goTimer = goTimerDuration;
                    StartGame();
                }
            }
            else if (isEnding && !preVictory)
            {
                endingTimer -= Time.deltaTime;
                if (endingTimer <= 0)
                {
                    isEnding = false;
                    isEnded = true;
                }
            }
            else
            {
                timeInLevel += Time.deltaTime;

                // Needs at least one unit above the base; with only the base left nothing can be
                // launched.
                if (!isPaused && !preVictory && !gameOver && activeTeam.Count > 1)
                {
                    GameObject topUnit = activeTeam[activeTeam.Count - 1];
                    Cannon cannonAbility = topUnit.gameObject.GetComponent(typeof(Cannon)) as Cannon;
                    Rope ropeAbility = topUnit.gameObject.GetComponent(typeof(Rope)) as Rope;

                    // Cannons fire when the button is released; the rope branch fires on press and
                    // lets go on release.
                    if (cannonAbility && !IsHooking())
                    {
                        if (IsButtonUp())
                            cannonAbility.Launch();
                    }
                    else if (ropeAbility && !IsHooking())
                    {
                        // A hooked rope starts the hook timer, and the rope branch is skipped
                        // until it runs out.
                        if (ropeAbility.isHooked)
                        {
                            StartHooking();
                        }
                        else if (IsButtonDown())
                        {
                            ropeAbility.Launch();
                        }
                        else if (IsButtonUp())
                        {
                            ropeAbility.Release();
                        }
                    }
                    // Also runs on the frame StartHooking was called, so the timer starts counting
                    // down at once.
                    if (IsHooking())
                    {
                        hookTimer -= Time.deltaTime;
                        // Releases only once the minimum hook time has passed and the button is
                        // not held.
                        if (hookTimer <= 0 && IsButtonReleased())
                        {
                            ropeAbility.Release();
                        }
                    }
                }
                UpdateUnitCounts();
            }
        }
    }

    /// <summary>
    /// While hookTimer stays positive, IsHooking is true and the normal cannon and rope input is
    /// skipped.
    /// </summary>
    public void StartHooking()
    {
        hookTimer = hookTimerDuration;
    }

    public bool IsHooking()
    {
        return hookTimer > 0;
    }

    /// <summary>
    /// Starts the ending countdown once only the base unit remains; Update then sets isEnded, which
    /// shows the retry button.
    /// </summary>
    public void CheckLevelEnding()
    {
        if (activeTeam.Count == 1)
        {
            isEnding = true;
            endingTimer = endingTimerDuration;
        }
    }

    /// <summary>
    /// Press is accepted only away from the pause, sound and, while paused, resume buttons, and
    /// when the tutorial allows firing.
    /// </summary>
    public bool IsButtonDown()
    {
        return Input.GetButtonDown("Jump") && IsInGUIElements() && tutObj.CanFire();
    }

    public bool IsButtonUp()
    {
        return Input.GetButtonUp("Jump") && IsInGUIElements() && tutObj.CanFire();
    }

    public bool IsButtonReleased()
    {
        // True on every frame the button is not held, not just the release frame.
        return !Input.GetButton("Jump") && IsInGUIElements() && tutObj.CanFire();
    }

    /// <summary>
    /// Same as IsButtonUp without the tutorial's CanFire check.
    /// </summary>
    public bool IsButtonUpTutorial()
    {
        return Input.GetButtonUp("Jump") && IsInGUIElements();
    }

    /// <summary>
    /// Flips y because Input.mousePosition is measured from the bottom of the screen and GUI
    /// rectangles from the top. Example: height 768 and mouse y 700 give GUI y 68.
    /// </summary>
    public Vector2 MouseGUIPos()
    {
        return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
    }

    public bool IsInGUIElements()
    {
        return uiPos.pause.Contains(MouseGUIPos()) == false &&
               uiPos.soundToggle.Contains(MouseGUIPos()) == false &&
               (isPaused == false || pauseObj.uiPos.resumePos.Contains(MouseGUIPos()) == false);
    }

    public void SaveLastLevelPlayed()
    {
        PlayerPrefs.SetString("lastLevel", Application.loadedLevelName);
    }

    public void GetLastLevelScores()
    {
        // Missing keys leave the old values at their current value, 0 unless an earlier call
        // loaded them.
        if (PlayerPrefs.HasKey(Application.loadedLevelName + "_RS"))
            oldRemainingScore = PlayerPrefs.GetInt(Application.loadedLevelName + "_RS");
        if (PlayerPrefs.HasKey(Application.loadedLevelName + "_TS"))
            oldTimeScore = PlayerPrefs.GetInt(Application.loadedLevelName + "_TS");
        if (PlayerPrefs.HasKey(Application.loadedLevelName + "_S"))
            oldScore = PlayerPrefs.GetInt(Application.loadedLevelName + "_S");
        if (PlayerPrefs.HasKey(Application.loadedLevelName + "_SC"))
            oldStarCount = PlayerPrefs.GetInt(Application.loadedLevelName + "_SC");
    }

    /// <summary>
    /// Each value is saved only when it improves on its own record, so the four stored values can
    /// come from different runs.
    /// </summary>
    public void SetLastLevelScores()
    {
        if (oldRemainingScore < remainingScore)
            PlayerPrefs.SetInt(Application.loadedLevelName + "_RS", remainingScore);

        if (oldTimeScore < timeScore)
            PlayerPrefs.SetInt(Application.loadedLevelName + "_TS", timeScore);

        if (oldScore < score)
            PlayerPrefs.SetInt(Application.loadedLevelName + "_S", score);

        if (oldStarCount < starCount)
            PlayerPrefs.SetInt(Application.loadedLevelName + "_SC", starCount);
    }

    public char[] GetLastOrder()
    {
        if (PlayerPrefs.HasKey(Application.loadedLevelName + "_Order"))
        {
            return PlayerPrefs.GetString(Application.loadedLevelName + "_Order").ToCharArray();
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Saves the team order above the base as a string of 'C' and 'R' for Spawn to reuse. It
    /// returns early when the team is shorter than the counted units plus the base.
    /// </summary>
    public void SetLastOrder()
    {
        if (activeTeam.Count < numRope + numCannon + 1)
            return;

        string buttons = string.Empty;
        // Starts at 1 to leave out the base unit; members with neither ability add nothing.
        for (int i = 1; i < activeTeam.Count; ++i)
        {
            GameObject pawn = activeTeam[i];
            Cannon cannonAbility = pawn.gameObject.GetComponent(typeof(Cannon)) as Cannon;
            Rope ropeAbility = pawn.gameObject.GetComponent(typeof(Rope)) as Rope;

            if (cannonAbility)
                buttons += "C";
            else if (ropeAbility)
                buttons += "R";
        }
        PlayerPrefs.SetString(Application.loadedLevelName + "_Order", buttons);
    }
}
