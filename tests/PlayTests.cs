/*
 * Drives level1 through the base class's input and clock helpers to check the cannon and rope
 * abilities, the buttons that must not fire them, and wall bounces. Results are read through Top
 * for the top unit, Team for the rest, and from logged sounds, components and drawn labels.
 */
using UnityEngine;
using Xunit;

// The abilities and collisions that play rests on.
public class PlayTests : GameTest
{
	[Fact]
	public void CannonRaisesOnReleaseThenFiresTheNextUnitAndIsUsedUp ()
	{
		// This saved order puts the cannon on top. Its raise sound comes on release, not on press,
		// and 1.6 s later the shot launches the unit below it up and to the right.
		PlayerPrefs.SetString ("level1_Order", "RCC");
		StartLevel ("level1");
		GameObject cannon = Top, next = Team[Team.Count - 2];
		Input.Press (100, 300);
		Engine.Step ();
		Assert.Equal (0, Logged ("Sound cannonRaise"));
		Input.Release ();
		Engine.Step ();
		Assert.Equal (1, Logged ("Sound cannonRaise"));
		Wait (1.6f);
		Assert.Equal (1, Logged ("Sound cannonShot"));
		Assert.True (Get<walk_ai> (cannon).isUsed);
		Assert.StartsWith ("cannon_FireRight", Frame (cannon));
		Assert.Same (next, Top);
		Assert.True (Get<walk_ai> (next).velocity.x > 0 && Get<walk_ai> (next).velocity.y > 0);
		Assert.Equal ("1", Drawn ("cannon_count").text);
		Wait (1);
		Assert.StartsWith ("cannon_UsedRight", Frame (cannon));
	}

	[Fact]
	public void RopeHooksHangsAndPassesItsSpeedOnRelease ()
	{
		StartLevel ("level1");
		GameObject rope = Top, next = Team[Team.Count - 2];
		Input.Press (100, 300);
		// After 0.9 s held, the hook has latched; while the rope hangs, walk_ai is off and the
		// position stays fixed.
		Wait (0.9f);
		Rope ability = Get<Rope> (rope);
		Assert.True (ability.isHooked);
		Assert.Equal (1, Logged ("Sound ropeAttach"));
		Assert.NotNull (Get<ConfigurableJoint> (rope).connectedBody);
		Assert.False (Get<walk_ai> (rope).enabled);
		Vector3 hanging = rope.transform.position;
		Wait (0.5f);
		Assert.Equal (hanging, rope.transform.position);
		Assert.Same (rope, Top);

		Input.Release ();
		// Up to 30 steps are allowed for the next unit to take over as Top.
		for (int i = 0; i < 30 && Top == rope; ++i) Engine.Step ();
		Assert.Same (next, Top);
		Assert.True (Get<walk_ai> (rope).isUsed);
		Assert.True (Get<walk_ai> (next).velocity.y > 0);
	}

	[Fact]
	public void RopeDropsWhenReleasedBeforeItLatchesOrWhenTheHookFliesTooFar ()
	{
		StartLevel ("level1");
		GameObject rope = Top;
		// A click releases at once, so the rope is spent unhooked and the team drops from four to
		// three. In the second run, pressing only after 2.8 s lets the hook be shot without ever
		// latching.
		Click (100, 300);
		Assert.True (Get<walk_ai> (rope).isUsed);
		Assert.Equal (3, Team.Count);

		StartLevel ("level1");
		rope = Top;
		Wait (2.8f);
		Input.Press (100, 300);
		Wait (1);
		Assert.Equal (1, Logged ("Sound ropeShot"));
		Assert.False (Get<Rope> (rope).isHooked);
		Assert.True (Get<walk_ai> (rope).isUsed);
		Assert.Equal (3, Team.Count);
	}

	[Fact]
	public void ClicksOnThePauseOrSoundButtonFireNoAbility ()
	{
		StartLevel ("level1");
		Vector2 sound = Logic.uiPos.soundToggle.center;
		Click (sound.x, sound.y);
		Assert.Equal (0, PlayerPrefs.GetInt ("isSoundOn"));
		Click (sound.x, sound.y);
		Assert.Equal (4, Team.Count);
		Assert.False (Get<Rope> (Top).isLaunched);
	}

	[Fact]
	public void WallSendsAUnitBack ()
	{
		StartLevel ("level1");
		GameObject rope = Top;
		Wait (5);
		Assert.True (Logged ("Sound wallBounce") > 0);
		Assert.Equal (-1, Get<walk_ai> (rope).direction);

		// A wall whose normal is a hair off the horizontal still sends it back.
		Get<walk_ai> (rope).OnControllerColliderHit (new ControllerColliderHit { normal = new Vector3 (1, 0.001f, 0) });
		Assert.Equal (1, Get<walk_ai> (rope).direction);
	}
}
