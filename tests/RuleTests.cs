/*
 * Checks level unlocking and chaining, scoring and stars, the order menu, the tutorial's input
 * gates and the music fade. Most tests load a level with the tutorial marked complete and then
 * read PlayerPrefs or drawn labels. NewLevelList builds a LevelList on a fresh GameObject after
 * the test has set its PlayerPrefs, so the list reflects those values.
 */
using UnityEngine;
using Xunit;

// The rules that the jobs rest on.
public class RuleTests : GameTest
{
	static LevelList NewLevelList () { return (LevelList)new GameObject ("list").AddComponent (typeof(LevelList)); }

	[Fact]
	public void LevelListUnlocksByThePreviousScoreAndChainsTheLevels ()
	{
		// Here list[0] is level31 and list[1] is level1. A saved score on level31 unlocks level1,
		// while level1's score of 0 leaves the third entry locked. The first level is its own
		// previous level, and level28 has no next.
		PlayerPrefs.SetInt ("level31_S", 12);
		PlayerPrefs.SetInt ("level31_SC", 1);
		PlayerPrefs.SetInt ("level1_S", 0);
		LevelList levels = NewLevelList ();
		Assert.True (levels.list[0].isUnlocked && levels.list[1].isUnlocked);
		Assert.False (levels.list[2].isUnlocked);
		Assert.True (levels.IsLevelUnlocked ("more"));
		Assert.Equal (1, levels.list[0].starCount);
		Assert.Equal (0, levels.GetStarCount ("level1"));
		Assert.Equal ("level31", levels.GetPreviousLevel ("level31"));
		Assert.Equal ("level31", levels.GetPreviousLevel ("level1"));
		Assert.Null (levels.GetPreviousLevel ("nowhere"));
		Assert.Equal ("level1", levels.GetNextLevelName ("level31"));
		Assert.Null (levels.GetNextLevelName ("level28"));
	}

	[Fact]
	public void LastLevelsNextGoesToTheLevelSelect ()
	{
		PlayerPrefs.SetInt ("tutorial_state", (int)TutorialState.Complete);
		Engine.LoadLevel ("level28");
		Engine.ContextMenu ("End Level Victory");
		Wait (0.6f);
		// With no level after level28, the score screen's Next button loads LevelSelect.
		Click ("small_button_green_next", "Next");
		Assert.Equal ("LevelSelect", Application.loadedLevelName);
	}

	// Ended at once, level1 scores 3 leftover units x 10 plus the full 60 s bonus: 90.
	[Theory]
	[InlineData (90, 91, 2)]
	[InlineData (91, 92, 1)]
	[InlineData (40, 90, 3)]
	public void StarsAreAwardedAtTheSilverAndGoldMarks (int silver, int gold, int stars)
	{
		// The score is 90 in every case: meeting silver but not gold gives 2 stars, missing silver
		// gives 1, and meeting both gives 3.
		PlayerPrefs.SetInt ("tutorial_state", (int)TutorialState.Complete);
		Engine.LoadLevel ("level1");
		Logic.pointsForSilver = silver;
		Logic.pointsForGold = gold;
		Engine.ContextMenu ("End Level Victory");
		Assert.Equal (90, PlayerPrefs.GetInt ("level1_S"));
		Assert.Equal (stars, PlayerPrefs.GetInt ("level1_SC"));
	}

	[Fact]
	public void OnlyBetterScoresAreSavedAndMarkedNew ()
	{
		PlayerPrefs.SetInt ("tutorial_state", (int)TutorialState.Complete);
		// A stored best of 100 beats this run's 90, so it is kept. 30 lands under level1_RS, and
		// labels for both the 90 and the 30 are drawn.
		PlayerPrefs.SetInt ("level1_S", 100);
		Engine.LoadLevel ("level1");
		Engine.ContextMenu ("End Level Victory");
		Wait (0.6f);
		Assert.Equal (100, PlayerPrefs.GetInt ("level1_S"));
		Assert.Equal (30, PlayerPrefs.GetInt ("level1_RS"));
		Assert.NotNull (Drawn ("score_screen_label", "90 Points"));
		Assert.NotNull (Drawn ("score_screen_label", "30 Points!"));
	}

	[Fact]
	public void OrderMenuSlotsRoundTripAndADropOnTheSameSlotKeepsTheOrder ()
	{
		PlayerPrefs.SetInt ("tutorial_state", (int)TutorialState.Complete);
		Engine.LoadLevel ("level1");
		Wait (0.6f);
		OrderMenu order = Get<OrderMenu> (Logic.gameObject);
		for (int i = 0; i < 3; ++i) {
			Vector2 pos = order.GetButtonPos (i);
			Assert.Equal (i, order.GetButtonSlot (i));
			// Each slot's x must match the drawn RepeatButtons in draw order, leaving out the
			// show_map one.
			Assert.Equal (GUI.drawn.FindAll (e => e.kind == "RepeatButton" && e.style != "show_map")[i].rect.x, pos.x);
		}
		// Units are compared by hash code, so this checks object order. The picks on slots 0 and 2
		// leave that order unchanged, while the saved string becomes CCR.
		string before = string.Join (",", Team.ConvertAll (u => u.GetHashCode ()));
		order.ChangeOrder (0);
		order.ChangeOrder (2);
		Assert.Equal (before, string.Join (",", Team.ConvertAll (u => u.GetHashCode ())));
		Assert.Equal ("CCR", PlayerPrefs.GetString ("level1_Order"));
	}

	[Fact]
	public void LevelWithoutATeamSaysSo ()
	{
		PlayerPrefs.SetInt ("tutorial_state", (int)TutorialState.Complete);
		Engine.LoadLevel ("level31");
		Wait (0.6f);
		Assert.NotNull (Drawn ("pick_order_none", "No team for this level."));
	}

	[Fact]
	public void TutorialLetsOnlyTheButtonItPointsAtBePressedAndFiringOnlyWhenNoHintIsUp ()
	{
		PlayerPrefs.SetInt ("tutorial_state", (int)TutorialState.Complete);
		Engine.LoadLevel ("level1");
		Tutorial tutorial = Get<Tutorial> (Logic.gameObject);
		Assert.True (tutorial.CanPress ("Retry", "small_button_red") && tutorial.CanFire ());

		// Mid-tutorial, a button passes only if it is the one pointed at and the hint is Visible.
		// RopeOutro blocks firing; CannonIntro1 allows it until the hint goes to PreDismiss.
		tutorial.showState = ShowState.PreDismiss;
		tutorial.state = TutorialState.StartButton;
		Assert.False (tutorial.CanPress ("Start", "large_button_green"));
		tutorial.showState = ShowState.Visible;
		Assert.True (tutorial.CanPress ("Start", "large_button_green"));
		Assert.False (tutorial.CanPress (string.Empty, "pause"));
		tutorial.state = TutorialState.SoundButton;
		Assert.True (tutorial.CanPress (string.Empty, "sound_toggle_off"));
		tutorial.state = TutorialState.RopeOutro;
		Assert.True (tutorial.CanPress ("Next", "small_button_green_next"));
		Assert.False (tutorial.CanPress ("Retry", "small_button_red"));
		Assert.False (tutorial.CanFire ());

		tutorial.state = TutorialState.CannonIntro1;
		Assert.True (tutorial.CanFire ());
		tutorial.showState = ShowState.PreDismiss;
		Assert.False (tutorial.CanFire ());
	}

	[Fact]
	public void MusicVolumesMoveFromTheOldStateToTheNewDuringTheFade ()
	{
		Engine.LoadLevel ("MainMenu");
		MusicManager music = MusicManager.GetInstance ();
		music.On ();
		Wait (1);
		music.SetToAudioState (AudioStateType.InGame);
		Wait (0.5f);
		Component[] sources = music.gameObject.GetComponents (typeof(AudioSource));
		AudioState menu = music.states[(int)AudioStateType.Menu], inGame = music.states[(int)AudioStateType.InGame];
		// Half way through the fade, each source sits at the midpoint of the two states' volumes,
		// to two decimals. sources[0] follows levelMusicVol and sources[1] follows menuMusicVol.
		Assert.Equal ((menu.levelMusicVol + inGame.levelMusicVol) / 2, ((AudioSource)sources[0]).volume, 2);
		Assert.Equal ((menu.menuMusicVol + inGame.menuMusicVol) / 2, ((AudioSource)sources[1]).volume, 2);
		Wait (0.6f);
		Assert.Equal (inGame.levelMusicVol, ((AudioSource)sources[0]).volume);
	}
}
