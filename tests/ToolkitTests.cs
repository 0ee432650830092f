/*
 * Exercises toolkit pieces on their own, calling their Update methods or advancing the engine
 * clock instead of running a full level. Machine supplies handlers that StateMachine.Bind finds by
 * their SM_ names, and Node builds one state with at most one edge.
 */
using UnityEngine;
using Xunit;

// The scripting toolkit: StateMachine, SpriteAnimation, Timer, ParticleContainer and Parallax.
public class ToolkitTests : GameTest
{
	public class Machine
	{
		public StateMachine sm = new StateMachine ();
		public string trace = string.Empty;
		public bool go;

		public void SM_idle_enter () { trace += "idle+"; }
		public void SM_idle_exit () { trace += "idle-"; }
		public bool SM_idle_TO_walk () { return go; }
		public void SM_walk_enter () { trace += "walk+"; }
		public void SM_run_update () { trace += "run"; }
	}

	static StateNodeInfo Node (string name, string dest, bool passThru)
	{
		StateEdgeInfo[] edges = dest == null ? new StateEdgeInfo[0] : new[] { new StateEdgeInfo { dest = dest, isPassThru = passThru } };
		return new StateNodeInfo { name = name, edges = edges };
	}

	[Fact]
	public void StateMachineBindsHandlersAndFollowsEdgesThroughPassThroughs ()
	{
		Machine m = new Machine ();
		m.sm.stateDescription = new[] { Node ("idle", "walk", false), Node ("walk", "run", true), Node ("run", null, false) };
		m.sm.Bind (m);
		m.sm.Update ();
		Assert.Equal ("idle+", m.trace);
		Assert.Equal (0, m.sm.currentNode);
		m.go = true;
		// One Update leaves idle, enters walk and follows the pass-through edge to run without a
		// condition, then runs run's update. No walk- appears because walk has no exit handler.
		m.sm.Update ();
		Assert.Equal ("idle+idle-walk+run", m.trace);
		Assert.Equal (2, m.sm.currentNode);
		m.sm.OnGUI ();

		m.sm.stateDescription = new[] { Node ("idle", "nowhere", false) };
		// An edge with no matching condition method makes Bind throw, naming the method it looked
		// for.
		System.Exception e = Assert.Throws<System.Exception> (() => m.sm.Bind (m));
		Assert.Contains ("SM_idle_TO_nowhere", e.Message);
	}

	[Fact]
	public void SpriteAnimationPicksTheFrameByItsTiming ()
	{
		SpriteAnimation anim = new SpriteAnimation { frames = new[] { new Texture2D (), new Texture2D () }, timing = new[] { 0.1f, 0.2f } };
		anim.Start ();
		// Frames last 0.1 and 0.2 s. At 0.06 s frame 0 shows, at 0.26 s frame 1, and at 0.36 s the
		// 0.3 s cycle is complete and wraps to frame 0; playOnce then holds the last frame.
		Engine.Run (0.06f);
		anim.Update ();
		Assert.Same (anim.frames[0], anim.currentFrame);
		Engine.Run (0.2f);
		anim.Update ();
		Assert.Same (anim.frames[1], anim.currentFrame);
		Engine.Run (0.1f);
		anim.Update ();
		Assert.True (anim.isComplete);
		Assert.Same (anim.frames[0], anim.currentFrame);
		anim.playOnce = true;
		anim.Update ();
		Assert.Same (anim.frames[1], anim.currentFrame);
	}

	[Fact]
	public void TimerCountsDownToZeroAndStaysDone ()
	{
		Timer timer = new Timer ();
		timer.SetDuration (0.05f);
		// current stops at 0 rather than going below it, and UpdateFixed also reports done.
		Assert.False (timer.Update () || timer.Update ());
		Assert.True (timer.Update ());
		Assert.Equal (0, timer.current);
		Assert.True (timer.UpdateFixed ());
		Assert.Equal (0, timer.current);
	}

	[Fact]
	public void ParticleContainerGoesOnceNoEmitterIsLeftUnderIt ()
	{
		GameObject container = new GameObject ("effect"), emitter = new GameObject ("emitter");
		container.AddComponent (typeof(ParticleContainer));
		emitter.AddComponent (typeof(ParticleEmitter));
		emitter.transform.parent = container.transform;
		Wait (0.1f);
		// Unity objects test false once destroyed, so the container must outlive the emitter only
		// while the emitter exists.
		Assert.True (container);
		UnityEngine.Object.Destroy (emitter);
		Wait (0.1f);
		Assert.False (container);
	}

	[Fact]
	public void ParallaxMovesALayerByTheCameraOverItsDepth ()
	{
		Engine.LoadLevel ("MainMenu");
		GameObject layer = new GameObject ("layer");
		layer.transform.position = new Vector3 (1, 0, 4);
		layer.AddComponent (typeof(Parallax));
		Engine.Step ();
		Camera cam = (Camera)UnityEngine.Object.FindObjectOfType (typeof(Camera));
		// After a first step, an 8 unit camera move over a depth of 4 shifts the layer by 2, from
		// x 1 to 3.
		cam.transform.position += new Vector3 (8, 0, 0);
		Engine.Step ();
		Assert.Equal (3, layer.transform.position.x, 3);
	}
}
