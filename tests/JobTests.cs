using UnityEngine;
using Xunit;

// One test a job of ../shared/JOBS.md, driven as a user drives the game.
public class JobTests : GameTest
{
	[Fact]
	public void TitleScreenStartsAnalyticsOnceAndPlayLoadsTheFirstLevelOrTheLevelSelect ()
	{
		// One frame after loading, the title button is drawn as a plain Box, which never reports a
		// click, so it is not yet usable.
		Engine.LoadLevel ("MainMenu");
		Engine.Step ();
		Assert.Equal ("Box", Drawn ("title_button").kind);
		Wait (0.6f);
		Click ("title_button");
		// With tutorial_state unset (GetInt gives 0 for a missing key), the click goes straight to
		// level31 and turns sound on.
		Assert.Equal ("level31", Application.loadedLevelName);
		Assert.Equal (1, PlayerPrefs.GetInt ("isSoundOn"));
		Assert.Equal (1, Logged ("Sound click"));

		// Once the saved tutorial state is StartScreenCannon, the title leads to LevelSelect
		// instead, and only after a further wait, since the level is still MainMenu right after
		// the click.
		PlayerPrefs.SetInt ("tutorial_state", (int)TutorialState.StartScreenCannon);
		Engine.LoadLevel ("MainMenu");
		Wait (0.6f);
		Click ("title_nosound");
		Assert.Equal (0, PlayerPrefs.GetInt ("isSoundOn"));
		Assert.Equal ("MainMenu", Application.loadedLevelName);
		Wait (0.6f);
		Assert.Equal ("LevelSelect", Application.loadedLevelName);
		// The title was loaded twice but Initialize was printed once.
		Assert.Equal (1, Logged ("Metrics Initialize Win-Standalone-Win"));
	}

	[Fact]
	public void LevelSelectShowsSavedProgressAndLoadsOnlyUnlockedLevels ()
	{
		// A score of 55 with 2 stars is saved for level31, so exactly 2 small gold stars must be
		// drawn.
		PlayerPrefs.SetInt ("level31_S", 55);
		PlayerPrefs.SetInt ("level31_SC", 2);
		Engine.LoadLevel ("LevelSelect");
		Wait (0.6f);
		Click ("sound_toggle_off");
		Assert.Equal (1, PlayerPrefs.GetInt ("isSoundOn"));
		Assert.Equal (2, GUI.drawn.FindAll (e => e.style == "small_star_gold").Count);
		// Gap is locked: clicking it plays inactiveClick and the level does not change.
		Click ("level_button_locked", "Gap");
		Assert.Equal (1, Logged ("Sound inactiveClick"));
		Assert.Equal ("LevelSelect", Application.loadedLevelName);

		// The next page holds the request button, which logs a metric and opens a web page; the
		// left arrow leads back to the page that holds Cannon.
		Click ("arrow_right_blue");
		Click ("level_button_request_more", "Request More Levels");
		Assert.Equal (1, Logged ("Metrics Log RequestMore"));
		Assert.Contains (Engine.log, l => l.StartsWith ("Open URL http://www.studio.example/"));
		Click ("arrow_left_blue");
		Click ("level_button_active", "Cannon");
		Assert.Equal ("level1", Application.loadedLevelName);

		// A layout that holds every level shows them all from the first, with no next page.
		Engine.LoadLevel ("LevelSelect");
		((LevelSelect)UnityEngine.Object.FindObjectOfType (typeof(LevelSelect))).uiPos.levelSelectPos = new Rect (100, 120, 560, 1000);
		Wait (0.6f);
		Assert.NotNull (Drawn ("level_button_active", "Weebo"));
		Assert.NotNull (Drawn ("arrow_right_grey"));
	}

	[Fact]
	public void LevelSelectPlaysTheLastLevelAndGoesBackToTheTitle ()
	{
		// With no saved lastLevel, Play Last opens level31, and the game then saves that name as
		// lastLevel.
		Engine.LoadLevel ("LevelSelect");
		Wait (0.6f);
		Click ("level_button_green", "Play Last");
		Assert.Equal ("level31", Application.loadedLevelName);
		Assert.Equal ("level31", PlayerPrefs.GetString ("lastLevel"));

		PlayerPrefs.SetString ("lastLevel", "level2");
		Engine.LoadLevel ("LevelSelect");
		Wait (0.6f);
		Click ("level_button_green", "Play Last");
		Assert.Equal ("level2", Application.loadedLevelName);

		Engine.LoadLevel ("LevelSelect");
		Wait (0.6f);
		Click ("level_button_red", "Back to Title");
		// Back to Title changes the level only after a further wait.
		Wait (0.6f);
		Assert.Equal ("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void LevelSpawnsItsTeamAndKeepsTheOrderTheMenuSets ()
	{
		PlayerPrefs.SetInt ("tutorial_state", (int)TutorialState.Complete);
		Engine.LoadLevel ("level1");
		// The order menu is already open and the game paused right after loading, before any frame
		// has run.
		Assert.True (Logic.isOrdering && Logic.isPaused);
		Assert.Equal (new[] { "baby(Clone)", "cannon(Clone)", "cannon(Clone)", "rope(Clone)" }, Team.ConvertAll (u => u.name));
		Vector3 spawn = GameObject.Find ("/SpawnPoint").transform.position;
		Assert.All (Team, u => Assert.Equal (spawn.x, u.transform.position.x));

		Wait (0.6f);
		// Dragging the rope card onto a cannon card moves the rope to index 1 and saves the units
		// after the baby as one letter each, giving RCC.
		Drag (Drawn ("rope_card").rect.center, Drawn ("cannon_card").rect.center);
		Assert.Equal ("RCC", PlayerPrefs.GetString ("level1_Order"));
		Assert.Equal ("rope(Clone)", Team[1].name);
		// Each unit follows the one after it in the list, so the rope now follows the first
		// cannon.
		Assert.Same (Team[2], Get<Follow> (Team[1]).target);

		// Reloading builds the team in the saved order.
		Engine.LoadLevel ("level1");
		Assert.Equal (new[] { "baby(Clone)", "rope(Clone)", "cannon(Clone)", "cannon(Clone)" }, Team.ConvertAll (u => u.name));
		Wait (0.6f);
		Click ("large_button_green", "Start");
		Wait (0.6f);
		// After Start a countdown runs while the top unit stays paused; 0.6 s plus 1.6 s, 2.2 s
		// after Start, it walks.
		Assert.True (Logic.isStarting && Get<walk_ai> (Top).isPaused);
		Wait (1.6f);
		Assert.False (Logic.isStarting || Get<walk_ai> (Top).isPaused);
		Wait (0.5f);
		Assert.True (Top.transform.position.x > spawn.x + 1);
	}

	[Fact]
	public void TeamWalksInAChainWithTheCameraAndTheHud ()
	{
		StartLevel ("level1");
		Wait (1);
		// Units are strung left to right in list order, so the last one leads, and the camera
		// follows it.
		for (int i = 1; i < Team.Count; ++i)
			Assert.True (Team[i - 1].transform.position.x < Team[i].transform.position.x);
		Assert.True (Top.transform.position.x > 5);
		Assert.StartsWith ("rope_WalkRight", Frame (Top));
		Assert.Same (Top, Get<CamFollow> (Logic.cam).target);
		Assert.True (Get<Camera> (Logic.cam).orthographicSize < 8);
		Assert.Equal ("The Cannon", Drawn ("ingame_title").text);
		// The HUD counts match level1's team: two cannons and one rope.
		Assert.Equal ("2", Drawn ("cannon_count").text);
		Assert.Equal ("1", Drawn ("rope_count").text);
	}

	[Fact]
	public void DefeatWhenTheTeamFallsIntoThePit ()
	{
		StartLevel ("level1");
		LevelLogic logic = Logic;
		// With no unit used, five seconds of walking take the team into level1's pit.
		Wait (5);
		Assert.True (logic.gameOver && !logic.victory);
		Assert.Equal (1, Logged ("Sound defeat"));
		Assert.NotNull (Drawn ("score_screen_label_text", "Little Weebo didn't make it."));
		Assert.NotNull (Drawn ("large_button_blue", "Level Select"));
		Click ("large_button_green", "Try Again");
		Assert.Equal ("level1", Application.loadedLevelName);
		// Try Again reloads level1 with a new LevelLogic, which is why the old one was kept in
		// logic.
		Assert.NotSame (logic, Logic);
		Assert.False (Logic.gameOver);
	}

	[Fact]
	public void VictoryScoresSavesAndUnlocksTheNextLevel ()
	{
		StartLevel ("level31");
		// Level31 is won within 8 seconds without any input.
		Wait (8);
		Assert.True (Logic.gameOver && Logic.victory);
		Assert.Equal (1, Logged ("Sound victory"));
		// The first 16 characters are exactly baby_VictoryLeft, so any frame suffix is ignored.
		Assert.Equal ("baby_VictoryLeft", Frame (Top).Substring (0, 16));
		// Stars follow the thresholds: with pointsForSilver 100 and pointsForGold 200, a score of
		// 150 fails 150 >= 200 but passes 150 >= 100, giving 2.
		int score = PlayerPrefs.GetInt ("level31_S"), stars = score >= Logic.pointsForGold ? 3 : score >= Logic.pointsForSilver ? 2 : 1;
		Assert.True (score > 0);
		Assert.Equal (stars, PlayerPrefs.GetInt ("level31_SC"));
		Assert.NotNull (Drawn ("score_screen_label", "Left: 0"));
		Assert.NotNull (Drawn ("score_screen_label", score + " Points!"));
		Assert.Equal (stars, GUI.drawn.FindAll (e => e.style == "large_star_gold").Count);
		Assert.NotNull (Drawn ("small_button_blue", "Levels"));
		Assert.NotNull (Drawn ("small_button_red", "Retry"));
		Click ("small_button_green_next", "Next");
		// Next after level31 is level1.
		Assert.Equal ("level1", Application.loadedLevelName);

		Engine.LoadLevel ("LevelSelect");
		Wait (0.6f);
		Assert.NotNull (Drawn ("level_button_active", "Cannon"));
		// The saved star count shows again on the level select.
		Assert.Equal (stars, GUI.drawn.FindAll (e => e.style == "small_star_gold").Count);
	}

	[Fact]
	public void PauseShowsTheWindowAndTheMapAndResumesAfterACountdown ()
	{
		StartLevel ("level1");
		Click ("pause");
		Wait (0.6f);
		Assert.True (Logic.isPaused && Get<CamFollow> (Logic.cam).isZoomedOut && Get<walk_ai> (Top).isPaused);
		Assert.NotNull (Drawn ("pause_window"));
		Assert.NotNull (Drawn ("small_button_red", "Retry"));
		Assert.NotNull (Drawn ("small_button_blue", "Levels"));

		// show_map acts while held: the map shows and the pause window hides during the press, and
		// the map closes on release. Single steps split the press and the release, because Click
		// would do both before any check could run.
		Input.Press (Drawn ("show_map").rect.center.x, Drawn ("show_map").rect.center.y);
		Engine.Step ();
		Assert.True (Logic.isMapShowing);
		Assert.Null (Drawn ("pause_window"));
		Input.Release ();
		Engine.Step ();
		Assert.False (Logic.isMapShowing);

		float x = Top.transform.position.x;
		Click ("small_button_green", "Resume");
		Wait (0.6f);
		// Resume starts a countdown again instead of unpausing the walkers at once.
		Assert.True (Logic.isStarting && !Logic.isPaused);
		Wait (2);
		Assert.False (Get<walk_ai> (Top).isPaused);
		Assert.True (Top.transform.position.x > x);
	}

	[Fact]
	public void SoundSettingIsSavedHonouredAndOneMusicManagerFadesTheStates ()
	{
		PlayerPrefs.SetInt ("tutorial_state", (int)TutorialState.Complete);
		Engine.LoadLevel ("MainMenu");
		// Taken before any level change, to show that the same MusicManager survives the title,
		// LevelSelect and level loads.
		MusicManager music = MusicManager.GetInstance ();
		Wait (0.6f);
		Click ("title_nosound");
		Wait (1.2f);
		Click ("level_button_active", "Weebo");
		// With sound off, no click sound is printed.
		Assert.Equal (0, Logged ("Sound click"));

		Assert.Same (music, MusicManager.GetInstance ());
		Assert.Single (UnityEngine.Object.FindObjectsOfType (typeof(MusicManager)));
		Wait (0.6f);
		Click ("large_button_green", "Start");
		Wait (0.6f);
		Click ("sound_toggle_off");
		Assert.Equal (1, PlayerPrefs.GetInt ("isSoundOn"));
		Assert.Equal (1, Logged ("Sound click"));
		Wait (3);
		AudioSource levelMusic = (AudioSource)music.gameObject.GetComponents (typeof(AudioSource))[0];
		// After 3 s, the first AudioSource on the manager has reached the InGame state's level
		// music volume.
		Assert.Equal (music.states[(int)AudioStateType.InGame].levelMusicVol, levelMusic.volume);
		Assert.True (levelMusic.isPlaying);
	}

	[Fact]
	public void FirstLevelTutorialWaitsForItsMomentsAndSkipEndsIt ()
	{
		Engine.LoadLevel ("level31");
		Tutorial tutorial = Get<Tutorial> (Logic.gameObject);
		Wait (0.6f);
		Assert.Equal (tutorial.tutInfos[(int)TutorialState.StartScreen].text, Drawn ("tutorial").text);
		// A click at (100, 300) in the first moments does not advance the tip; the same click does
		// after a further 1.6 s.
		Click (100, 300);
		Assert.Equal (TutorialState.StartScreen, tutorial.state);
		Wait (1.6f);
		Click (100, 300);
		Wait (0.6f);
		Assert.Equal (TutorialState.MapButton, tutorial.state);
		// At MapButton, Skip is not offered and Start is still a Box, so the level cannot start
		// yet.
		Assert.Null (Drawn ("tutorial_skip"));
		Assert.Equal ("Box", Drawn ("large_button_green", "Start").kind);

		Wait (2);
		Click (100, 300);
		Assert.Equal (ShowState.Visible, tutorial.showState);
		Click ("show_map");
		Wait (0.6f);
		Assert.Equal (TutorialState.StartButton, tutorial.state);
		Assert.Equal ("Box", Drawn ("large_button_green", "Start").kind);
		Wait (2);
		// Start becomes a Button only some time after the StartButton step is reached.
		Assert.Equal ("Button", Drawn ("large_button_green", "Start").kind);

		Engine.LoadLevel ("level31");
		Wait (2.1f);
		Click (100, 300);
		Wait (2.6f);
		Click ("tutorial_skip", "Skip Tutorials");
		// Skip saves Complete at once and logs a metric; 3 s later no tip is drawn.
		Assert.Equal ((int)TutorialState.Complete, PlayerPrefs.GetInt ("tutorial_state"));
		Assert.Equal (1, Logged ("Metrics Log SkippedTutorial"));
		Wait (3);
		Assert.Null (Drawn ("tutorial"));
	}

	[Fact]
	public void CannonTutorialPausesTheTeamAndSavesItsCheckpoint ()
	{
		// The tutorial starts at CannonIntro, and RCC puts the rope first after the baby, so the
		// top unit is a cannon.
		PlayerPrefs.SetInt ("tutorial_state", (int)TutorialState.CannonIntro);
		PlayerPrefs.SetString ("level1_Order", "RCC");
		Engine.LoadLevel ("level1");
		Tutorial tutorial = Get<Tutorial> (Logic.gameObject);
		Wait (0.6f);
		Click ("large_button_green", "Start");
		Wait (2.2f);
		Assert.Equal (TutorialState.CannonIntro, tutorial.state);
		Assert.True (Get<walk_ai> (Top).isPaused);
		GameObject cannon = Top;
		Wait (2);
		Click (100, 300);
		// Dismissing the intro leaves the cannon unused and enabled.
		Assert.False (Get<walk_ai> (cannon).isUsed || Get<walk_ai> (cannon).enabled == false);
		Wait (2.6f);
		Assert.Equal (TutorialState.CannonIntro1, tutorial.state);
		Click (100, 300);
		// At CannonIntro1, a click on the screen disables the cannon's walk_ai.
		Assert.False (Get<walk_ai> (cannon).enabled);
		// Three more dismissals, each after 2.6 s, reach LevelHint, which is saved to PlayerPrefs.
		for (int i = 0; i < 3; ++i) {
			Wait (2.6f);
			Click (100, 300);
		}
		Wait (0.6f);
		Assert.Equal ((int)TutorialState.LevelHint, PlayerPrefs.GetInt ("tutorial_state"));
	}

	[Fact]
	public void ContextMenuCommandsEndTheLevelAndSetTheTutorial ()
	{
		PlayerPrefs.SetInt ("tutorial_state", (int)TutorialState.Complete);
		Engine.LoadLevel ("level1");
		// End Level Victory ends the level as won at once and saves a score, with no play.
		Assert.Equal (1, Engine.ContextMenu ("End Level Victory"));
		Assert.True (Logic.gameOver && Logic.victory);
		Assert.True (PlayerPrefs.GetInt ("level1_S") > 0);
		Engine.LoadLevel ("level1");
		Engine.ContextMenu ("End Level Defeat");
		Assert.True (Logic.gameOver && !Logic.victory);

		Engine.ContextMenu ("Show Next Tutorial");
		// Show Next Tutorial moves the current tip to PreDismiss.
		Assert.Equal (ShowState.PreDismiss, Get<Tutorial> (Logic.gameObject).showState);
		Engine.ContextMenu ("Set Cannon Tutorial");
		Assert.Equal ((int)TutorialState.CannonIntro, PlayerPrefs.GetInt ("tutorial_state"));
		Engine.ContextMenu ("Set Rope Tutorial");
		Assert.Equal ((int)TutorialState.RopeIntro, PlayerPrefs.GetInt ("tutorial_state"));
		Engine.ContextMenu ("Reset Tutorials");
		// Reset Tutorials sets the saved state back to StartScreen.
		Assert.Equal ((int)TutorialState.StartScreen, PlayerPrefs.GetInt ("tutorial_state"));
	}
}
