// The engine's part of the scenes: what Unity's scene files and the inspector would hold. Art and sound are
// blank placeholders; what the game decides, its scripts decide.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Scenes
{
	/// <summary>
	/// Builds the name-to-builder table that Engine.LoadLevel looks up, so it must run before the
	/// first LoadLevel. A name that was never registered makes LoadLevel log an error and load
	/// nothing. Adding a scene under a name already used replaces the earlier builder.
	/// </summary>
	public static void Register ()
	{
		Engine.AddScene ("MainMenu", MainMenuScene);
		Engine.AddScene ("LevelSelect", LevelSelectScene);
		// One level scene per entry of a freshly made LevelList. They all share the LevelScene
		// layout and differ only by their name.
		foreach (LevelInfo info in new LevelList ().list) {
			// The name is read into a local now, so each builder closure keeps its own level name
			// and does not look at the LevelInfo when the scene loads.
			string name = info.name;
			Engine.AddScene (name, () => LevelScene (name));
		}
	}

	// What the GUI drew on the last frame, then each unit with its shown frame.
	public static string Screen ()
	{
		// GUI.drawn is emptied just before OnGUI in each Engine.Step, so these lines show only the
		// latest frame's GUI calls.
		StringBuilder text = new StringBuilder ();
		foreach (GUIEntry entry in GUI.drawn)
			text.AppendFormat ("{0} {1} \"{2}\" at {3}\n", entry.kind, entry.style, entry.text, entry.rect);
		foreach (walk_ai unit in UnityEngine.Object.FindObjectsOfType (typeof(walk_ai))) {
			// The frame comes from the MeshRenderer that Unit puts on the "body" child, whose
			// texture UnitAnimation.Show sets each time it advances an animation. A unit with no
			// texture set yet prints "none".
			Texture frame = ((MeshRenderer)unit.gameObject.GetComponentInChildren (typeof(MeshRenderer))).material.mainTexture;
			text.AppendFormat ("Unit {0} at {1} frame {2}\n", unit.gameObject.name, unit.transform.position, frame == null ? "none" : frame.name);
		}
		return text.ToString ();
	}

	// Every uiPoses array is read at the Standalone index.
	static T[] Standalone<T> (T pos)
	{
		// Only the Standalone slot is filled; slots before it hold the type's default (null for a
		// class), so code reading another index gets nothing. For example, if Standalone were the
		// third enum value, the array would have three slots and only poses[2] would be set.
		T[] poses = new T[(int)UIBuild.Standalone + 1];
		poses[(int)UIBuild.Standalone] = pos;
		return poses;
	}

	/// <summary>
	/// Only the duration is set; every other Timer field keeps its default.
	/// </summary>
	static Timer NewTimer (float duration) { return new Timer { duration = duration }; }

	// Every scene has its music manager (the first one made is kept across loads) and a camera.
	static GameObject Common ()
	{
		// Each load builds a new Music object: five AudioSource components, then the MusicManager
		// on the same object.
		GameObject music = new GameObject ("Music");
		for (int i = 0; i < 5; ++i) music.AddComponent (typeof(AudioSource));
		MusicManager manager = (MusicManager)music.AddComponent (typeof(MusicManager));
		// Reflection finds every public AudioClip field of MusicManager and gives each its own
		// clip, named after the field. A clip field later added to MusicManager is therefore
		// filled here without further edits.
		foreach (FieldInfo field in typeof(MusicManager).GetFields ())
			if (field.FieldType == typeof(AudioClip)) field.SetValue (manager, new AudioClip { name = field.Name });
		// menu, level, ambient, victory, sfx, resets music; one per AudioStateType
		manager.states = new AudioState[] {
			new AudioState (1, 0, 0, 0, 1, true) { name = "Menu" },
			new AudioState (0, 0.4f, 0.6f, 0, 1, false) { name = "Order" },
			new AudioState (0, 0.2f, 0.6f, 0, 1, false) { name = "Pause" },
			new AudioState (0, 1, 0.4f, 0, 1, false) { name = "InGame" },
			new AudioState (0, 0, 0.3f, 1, 1, true) { name = "Victory" } };
		manager.crossfadeTimer = NewTimer (1);

		// The camera sits ten units back along -z from the z = 0 plane where boxes, the spawn
		// point and the exit are placed. It is returned so LevelScene can move it and add
		// CamFollow; the menu scenes ignore it.
		GameObject cam = new GameObject ("Main Camera");
		cam.AddComponent (typeof(Camera));
		cam.transform.position = new Vector3 (0, 0, -10);
		return cam;
	}

	/// <summary>
	/// The title screen: music, camera, a particle emitter object and the MainMenu script with its
	/// single layout.
	/// </summary>
	static void MainMenuScene ()
	{
		Common ();
		new GameObject ("Splash bg").AddComponent (typeof(ParticleEmitter));
		MainMenu menu = (MainMenu)new GameObject ("MainMenu").AddComponent (typeof(MainMenu));
		menu.uiPoses = Standalone (new UIPosInfoMain { name = "Standalone", guiSkin = new GUISkin (),
			titlePos = new Rect (150, 40, 500, 180), playPos = new Rect (300, 300, 200, 80),
			playNoSoundPos = new Rect (300, 400, 200, 50), logoPos = new Rect (650, 520, 120, 60) });
		menu.titleTex = new Texture2D { name = "title" };
		menu.motionTimer = NewTimer (0.5f);
	}

	/// <summary>
	/// The level picker: music, camera and the LevelSelect script with its layout; unlike
	/// LevelScene it builds no terrain.
	/// </summary>
	static void LevelSelectScene ()
	{
		Common ();
		LevelSelect select = (LevelSelect)new GameObject ("LevelSelect").AddComponent (typeof(LevelSelect));
		select.uiPoses = Standalone (new UIPosInfoLevel { name = "Standalone", guiSkin = new GUISkin (),
			windowPos = new Rect (50, 50, 700, 520), titlePos = new Rect (250, 20, 300, 70),
			backPos = new Rect (70, 510, 160, 50), playPos = new Rect (320, 510, 160, 50),
			levelSelectPos = new Rect (100, 120, 560, 360), levelButtonSize = new Vector2 (100, 60), padding = 20,
			starOffset = new Rect (10, 44, 20, 14), starSpacing = 10,
			prevPagePos = new Rect (55, 270, 40, 60), nextPagePos = new Rect (705, 270, 40, 60),
			soundTogglePos = new Rect (680, 510, 50, 50), loading = new Rect (300, 270, 200, 60) });
		select.motionTimer = NewTimer (0.5f);
	}

	/// <summary>
	/// Names the textures from the prefix and index. Frames ("baby_WalkRight", 2) gives
	/// "baby_WalkRight_0" and "baby_WalkRight_1", the names that Screen prints as a unit's frame.
	/// </summary>
	static Texture2D[] Frames (string name, int count)
	{
		Texture2D[] frames = new Texture2D[count];
		for (int i = 0; i < count; ++i) frames[i] = new Texture2D { name = name + "_" + i };
		return frames;
	}

	// One animation per value of the unit's animation enum; launch and fire play once.
	static SpriteAnimation[] Anims (string unit, Type animEnum)
	{
		// Enum.GetNames lists names in order of their values, so anims[i] matches enum value i
		// only when the values run 0, 1, 2 and so on without gaps; UnitAnimation relies on this
		// when it indexes anims by enum value. Each animation has two 0.15 s frames, a 0.3 s
		// cycle, and plays once when its name starts with Launch or Fire.
		List<SpriteAnimation> anims = new List<SpriteAnimation> ();
		foreach (string anim in Enum.GetNames (animEnum))
			anims.Add (new SpriteAnimation { name = anim, frames = Frames (unit + "_" + anim, 2), timing = new float[] { 0.15f, 0.15f },
				playOnce = anim.StartsWith ("Launch") || anim.StartsWith ("Fire") });
		return anims.ToArray ();
	}

	/// <summary>
	/// Components are added in the order given. MakePrefab then takes the object out of the live
	/// list, so it never gets Start, Update or OnGUI and serves only as a template to copy.
	/// </summary>
	static GameObject Prefab (string name, params Type[] components)
	{
		GameObject go = new GameObject (name);
		foreach (Type type in components) go.AddComponent (type);
		return Engine.MakePrefab (go);
	}

	/// <summary>
	/// Builds one unit template: a root tagged "Player" that holds the ability script and its
	/// movement, plus a "body" child that carries the renderer.
	/// </summary>
	static GameObject Unit (string name, Type ability, GameObject particle)
	{
		GameObject unit = new GameObject (name);
		unit.tag = "Player";
		unit.AddComponent (ability);
		// Follow is added only when adding the ability did not already put one on the object, so
		// the unit does not end up with two.
		if (unit.GetComponent (typeof(Follow)) == null) unit.AddComponent (typeof(Follow));
		// The CharacterController and walk_ai are looked up, not added: they are expected to be on
		// the object once the ability script is added.
		CharacterController controller = (CharacterController)unit.GetComponent (typeof(CharacterController));
		controller.radius = 0.4f;
		controller.height = 1;
		walk_ai walkAi = (walk_ai)unit.GetComponent (typeof(walk_ai));
		// One particle template serves for landing, hopping and hitting a wall.
		walkAi.landParticle = walkAi.hopParticle = walkAi.wallParticle = particle;
		GameObject body = new GameObject ("body");
		body.AddComponent (typeof(walk_anim_trigger));
		body.AddComponent (typeof(MeshRenderer));
		// Because the body is parented to the root, MakePrefab pulls it out of the scene along
		// with the unit.
		body.transform.parent = unit.transform;
		return Engine.MakePrefab (unit);
	}

	/// <summary>
	/// Puts a box collider at x,y with the given width and height. If the collider is centred on
	/// its object, Box ("Ground", terrain, 8, -0.5f, 16, 1) spans x 0 to 16 with its top at y 0,
	/// the surface units walk on.
	/// </summary>
	static GameObject Box (string name, GameObject parent, float x, float y, float width, float height)
	{
		GameObject go = new GameObject (name);
		go.transform.position = new Vector3 (x, y, 0);
		((BoxCollider)go.AddComponent (typeof(BoxCollider))).size = new Vector3 (width, height, 1);
		// With a null parent the box stays at the scene root, as Pit and Exit do, outside Terrain.
		if (parent != null) go.transform.parent = parent.transform;
		return go;
	}

	// The level layout for every level: ground with a pit that the team walks into unless the player uses a
	// unit, a ceiling the rope can hook with a wall hanging from it, and the exit. "level31" holds the base unit
	// alone and no pit.
	static void LevelScene (string name)
	{
		// Only the exact name "level31" gets the flat layout with no pit, cannon or rope; every
		// other registered level gets the full one.
		bool first = name == "level31";
		GameObject cam = Common ();
		Camera camera = (Camera)cam.GetComponent (typeof(Camera));
		// In Unity an orthographic size of 8 is half the view height. With the camera at y 5 the
		// view shows y -3 to 13, which covers the level bounds set below.
		camera.orthographicSize = 8;
		cam.transform.position = new Vector3 (12, 5, -10);

		// A single particle template is shared by the camera, every unit, the cannon shot, the
		// rope shot, the hook and the victory effect.
		GameObject particle = Prefab ("particle", typeof(ParticleContainer), typeof(ParticleSystem));
		CamFollow follow = (CamFollow)cam.AddComponent (typeof(CamFollow));
		follow.damping = new Vector3 (3, 3, 2);
		follow.minZoom = 3;
		follow.targetOffset = new Vector3 (0.3f, 0.1f, 0);
		follow.driftParticle = particle;

		GameObject background = new GameObject ("Background");
		// At z = 4 the background lies beyond the z = 0 play plane, as seen from the camera at z =
		// -10.
		background.transform.position = new Vector3 (12, 5, 4);
		Parallax parallax = (Parallax)background.AddComponent (typeof(Parallax));
		parallax.swayAmount = 0.2f;
		parallax.swaySpeed = 1;

		GameObject terrain = new GameObject ("Terrain");
		new GameObject ("foreground 1").transform.parent = terrain.transform;
		if (first)
			Box ("Ground", terrain, 12, -0.5f, 24, 1);
		else {
			// Ground runs from x 0 to 16 and Ground 2 from x 18 to 24. That leaves a 2-unit gap
			// from x 16 to 18, which the Pit box fills.
			Box ("Ground", terrain, 8, -0.5f, 16, 1);
			Box ("Ground 2", terrain, 21, -0.5f, 6, 1);
			// Centred at (17, -2), the pit spans x 16 to 18 and y -3 to -1, below the ground tops
			// at y 0. It is made a trigger, so it reports overlap to DeathTrigger instead of
			// blocking movement.
			GameObject pit = Box ("Pit", null, 17, -2, 2, 2);
			((BoxCollider)pit.GetComponent (typeof(BoxCollider))).isTrigger = true;
			pit.AddComponent (typeof(DeathTrigger));
		}
		// The ceiling spans x 0 to 12 and y 4 to 5. The hanging wall spans x 12 to 12.5 and y 2 to
		// 4, so its top meets the ceiling's underside at the ceiling's right end.
		Box ("Ceiling", terrain, 6, 4.5f, 12, 1);
		Box ("Hanging wall", terrain, 12.25f, 3, 0.5f, 2);
		// The exit trigger covers x 21 to 23 and y 0 to 2: on Ground 2 beyond the pit, or on the
		// single ground in level31. Victory reacts to it.
		GameObject exit = Box ("Exit", null, 22, 1, 2, 2);
		((BoxCollider)exit.GetComponent (typeof(BoxCollider))).isTrigger = true;
		exit.AddComponent (typeof(Victory));

		GameObject spawn = new GameObject ("SpawnPoint");
		// The spawn point is half a unit above the ground top at y 0. A unit controller of height
		// 1 centred there rests with its bottom at y 0.
		spawn.transform.position = new Vector3 (2, 0.5f, 0);
		spawn.AddComponent (typeof(LevelSpawn));

		GameObject baby = Unit ("baby", typeof(Baby), particle);
		((Baby)baby.GetComponent (typeof(Baby))).anims = Anims ("baby", typeof(BabyAnimation));
		GameObject cannon = Unit ("cannon", typeof(Cannon), particle);
		Cannon cannonAbility = (Cannon)cannon.GetComponent (typeof(Cannon));
		cannonAbility.anims = Anims ("cannon", typeof(CannonAnimation));
		cannonAbility.shotPower = 10;
		cannonAbility.shotParticle = particle;
		GameObject rope = Unit ("rope", typeof(Rope), particle);
		Rope ropeAbility = (Rope)rope.GetComponent (typeof(Rope));
		ropeAbility.anims = Anims ("rope", typeof(RopeAnimation));
		ropeAbility.jumpVector = new Vector3 (2, 8, 0);
		ropeAbility.shotPower = 10;
		ropeAbility.ropeShot = particle;
		GameObject hook = Prefab ("hook", typeof(HookLatch));
		((HookLatch)hook.GetComponent (typeof(HookLatch))).hookParticle = particle;
		// As with units, the hook's CharacterController is expected to come with HookLatch and is
		// only sized here, much smaller than a unit's.
		CharacterController hookController = (CharacterController)hook.GetComponent (typeof(CharacterController));
		hookController.radius = 0.1f;
		hookController.height = 0.2f;
		ropeAbility.hook = hook;

		GameObject level = new GameObject ("Level");
		LevelLogic logic = (LevelLogic)level.AddComponent (typeof(LevelLogic));
		// level31 starts with no cannons or ropes; every other level starts with two cannons and
		// one rope.
		logic.numCannon = first ? 0 : 2;
		logic.numRope = first ? 0 : 1;
		logic.spawnPoint = spawn;
		logic.cam = cam;
		logic.baby = baby;
		logic.cannon = cannon;
		logic.rope = rope;
		// activeTeam is given an empty list here rather than left null.
		logic.activeTeam = new List<GameObject> ();
		logic.victoryParticle = particle;
		logic.preVictoryTimer = NewTimer (2);
		logic.preVictoryAudioTimer = NewTimer (0.5f);
		logic.motionTimer = NewTimer (0.5f);
		logic.pointsForSilver = 40;
		logic.pointsForGold = 60;
		// The bounds run from x 0 to 24, the full ground width, and from y -2 to 12, reaching just
		// below the ground.
		logic.bounds = new Rect (0, -2, 24, 14);
		logic.terrainPositions = new LevelTerrainPositions ();
		logic.scoreScreenTex = new Texture2D { name = "score" };
		logic.uiPoses = Standalone (new UIPosInfo { name = "Standalone", guiSkin = new GUISkin (),
			showMap = new Rect (620, 10, 50, 50), soundToggle = new Rect (680, 10, 50, 50), pause = new Rect (740, 10, 50, 50),
			cannonCount = new Rect (10, 10, 60, 40), ropeCount = new Rect (80, 10, 60, 40), levelTitle = new Rect (180, 10, 420, 40),
			startTimer = new Rect (350, 250, 100, 100), retryLevelAtEnd = new Rect (10, 540, 120, 50),
			scoreHighlightOffset = new RectOffset (-2, 2, -2, 2), score = new Rect (200, 90, 400, 420),
			scoreHeaderLabel = new Rect (300, 100, 200, 50), scoreLeftLabel = new Rect (220, 170, 170, 30), scoreLeft = new Rect (410, 170, 170, 30),
			scoreTimeLabel = new Rect (220, 210, 170, 30), scoreTime = new Rect (410, 210, 170, 30), scorePointsRule = new Rect (220, 250, 360, 10),
			scorePoints = new Rect (410, 270, 170, 30), scoreStars = new Rect (275, 320, 70, 70), scoreStarsSpacing = 10,
			scoreLevelSelect = new Rect (220, 440, 110, 50), scoreMiddle = new Rect (345, 440, 110, 50), scoreNextLevel = new Rect (470, 440, 110, 50),
			scoreOops = new Rect (200, 150, 400, 300), scoreSadWeebo = new Rect (230, 180, 100, 100), scoreText = new Rect (350, 190, 230, 60),
			scoreLevelSelectLarge = new Rect (220, 370, 170, 60), scoreRestartLarge = new Rect (410, 370, 170, 60), loading = new Rect (300, 270, 200, 60) });

		// The pause, order and tutorial scripts share the Level object with LevelLogic.
		PauseMenu pause = (PauseMenu)level.AddComponent (typeof(PauseMenu));
		pause.uiPoses = Standalone (new UIPosInfoPause { name = "Standalone", pauseWindowPos = new Rect (250, 110, 300, 380),
			pausedPos = new Rect (300, 120, 200, 60), restartPos = new Rect (300, 210, 200, 50),
			resumePos = new Rect (300, 280, 200, 50), levelSelectPos = new Rect (300, 350, 200, 50) });
		pause.motionTimer = NewTimer (0.5f);

		OrderMenu order = (OrderMenu)level.AddComponent (typeof(OrderMenu));
		order.uiPoses = Standalone (new UIPosInfoOrder { name = "Standalone", teamOrderPos = new Rect (230, 200, 60, 80),
			orderHint = new Rect (230, 150, 340, 30), spacing = 10, spacingH = 20, slotsAcross = 5,
			windowPos = new Rect (200, 90, 400, 420), pickOrderPos = new Rect (230, 100, 340, 40), startPos = new Rect (300, 420, 200, 60) });
		order.motionTimer = NewTimer (0.5f);

		Tutorial tutorial = (Tutorial)level.AddComponent (typeof(Tutorial));
		List<TutorialInfoPos> positions = new List<TutorialInfoPos> ();
		// One tutorial entry is made per TutorialState name, in enum order, so positions[i] and
		// tutInfos[i] describe the same state. Every state needs an entry in Hints; a missing one
		// makes the lookup throw KeyNotFoundException, and the scene build stops there.
		foreach (string state in Enum.GetNames (typeof(TutorialState))) {
			string[] hint = Hints[state];
			// Entries 1 and 2 become the pointer position and entry 3 its style. For example,
			// MapButton's "630", "70" gives (630, 70).
			positions.Add (new TutorialInfoPos { name = state, pos = new Vector2 (float.Parse (hint[1]), float.Parse (hint[2])), style = hint[3] });
			tutorial.tutInfos.Add (new TutorialInfo { name = state, text = hint[0] });
		}
		tutorial.uiPoses = Standalone (new UIPosInfoTutorial { name = "Standalone", windowPos = new Rect (230, 430, 340, 120),
			skipButtonOffset = new RectOffset (-10, -200, -85, -5), buttonOffset = new RectOffset (-200, -10, -85, -5),
			cursorSize = new Vector2 (40, 40), tutInfos = positions.ToArray () });
	}

	// One hint per TutorialState: text, where its pointer sits (GUI pixels) and the pointer's style.
	static readonly Dictionary<string, string[]> Hints = new Dictionary<string, string[]> {
		{ "StartScreen", new[] { "Welcome! Get your team to the exit.", "400", "300", "cursor_ul" } },
		{ "MapButton", new[] { "Hold the map button to see the whole level.", "630", "70", "cursor_ur" } },
		{ "StartButton", new[] { "Press Start when your team is ready.", "380", "480", "cursor_ul" } },
		{ "WeeboIntro", new[] { "This is your base unit. It must reach the exit.", "80", "330", "cursor_ul" } },
		{ "ExitIntro", new[] { "This is the exit.", "700", "380", "cursor_ur" } },
		{ "PauseButton", new[] { "The pause button stops the game.", "750", "70", "cursor_ur" } },
		{ "SoundButton", new[] { "This button turns the sound on and off.", "690", "70", "cursor_ur" } },
		{ "UnitMovement", new[] { "Your units walk on their own.", "120", "330", "cursor_ul" } },
		{ "VictoryScreen", new[] { "You made it!", "400", "120", "cursor_ul" } },
		{ "VictoryScreen1", new[] { "Every unit left over earns points.", "420", "180", "cursor_ul" } },
		{ "VictoryScreen2", new[] { "A quick finish earns a time bonus.", "420", "220", "cursor_ul" } },
		{ "VictoryScreen3", new[] { "Press Next for the next level.", "500", "450", "cursor_ul" } },
		{ "StartScreenCannon", new[] { "This level has cannon units.", "260", "220", "cursor_ul" } },
		{ "StartButtonCannon", new[] { "Press Start when you are ready.", "380", "480", "cursor_ul" } },
		{ "CannonIntro", new[] { "The unit on top is a cannon.", "120", "300", "cursor_ul" } },
		{ "CannonIntro1", new[] { "Click to fire the next unit from the cannon.", "120", "300", "cursor_ul" } },
		{ "CannonCount", new[] { "A cannon is used up once it fires.", "20", "60", "cursor_ul" } },
		{ "CannonIntro2", new[] { "The counters show the units you have left.", "20", "60", "cursor_ul" } },
		{ "LevelHint", new[] { "Fire the cannon to get over the gap.", "500", "330", "cursor_ul" } },
		{ "LevelHint1", new[] { "Well done! Press Next.", "500", "450", "cursor_ul" } },
		{ "RopeIntro", new[] { "The unit on top has a rope.", "120", "300", "cursor_ul" } },
		{ "RopeIntro1", new[] { "Press and hold to hook the rope; release to swing off.", "200", "150", "cursor_ul" } },
		{ "RopeOutro", new[] { "Nice swing! Press Next.", "500", "450", "cursor_ul" } },
		{ "Reorder", new[] { "You can change the order of your team.", "260", "220", "cursor_ul" } },
		{ "Reorder1", new[] { "Drag a card to another slot.", "260", "220", "cursor_ul" } },
		{ "Reorder2", new[] { "The leftmost card goes first.", "240", "220", "cursor_ul" } },
		{ "Complete", new[] { string.Empty, "0", "0", "cursor_ul" } } };
}
