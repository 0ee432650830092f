/*
 * Title screen whose title and two play buttons slide in on motionTimer, then become clickable.
 * Start checks the hosting page, sets up metrics once and picks the per-platform layout. Play
 * either loads the tutorial directly or starts a slide-out, after which Update loads level select.
 */
using UnityEngine;

[System.Serializable]
public class UIPosInfoMain
{
	public string name;
	public GUISkin guiSkin;
	public Rect playPos;
	public Rect playNoSoundPos;
	public Rect titlePos;
	public Rect logoPos;
}

[System.Serializable]
public class MainMenu : MonoBehaviour 
{
	public UIPosInfoMain[] uiPoses;
	public UIPosInfoMain uiPos;	
	public Texture titleTex;
	
	public Timer motionTimer;
	public bool isIn = true;
	
	private GameObject glowParticles;

	public void Start ()
	{
		// In a browser build, a page whose address contains none of the listed hosts causes
		// another page to open.
		if (Application.isWebPlayer
            && !Application.absoluteURL.Contains("studio.example/")
		    && !Application.absoluteURL.Contains("http://www.flashgamelicense.com/")
		    && !Application.absoluteURL.Contains("https://www.flashgamelicense.com/")
		    && !Application.absoluteURL.Contains("kongregate.com/")
		    && !Application.absoluteURL.Contains("wooglie.com/")
		    && !Application.absoluteURL.Contains("shockwave.com/")
		    && !Application.absoluteURL.Contains("indiepubgames.com/"))
			Application.OpenURL ("http://www.studio.example");

        // Metrics starts only while no API object exists, so returning to this scene does not
        // start it again.
        if (Metrics.API == null)
		{
            string apiKey = "YOUR_METRICS_API_KEY";
            Metrics.Initialize(apiKey, CurrentPlatform.GetPlatformString());
			Metrics.View ();
		}
		
		uiPos = uiPoses [(int)CurrentPlatform.GetPlatform ()];
		
		motionTimer.Reset ();
		
		isIn = true;
		
		glowParticles = GameObject.Find ("Splash bg");
	}

	public void OnGUI ()
	{
		GUI.skin = uiPos.guiSkin;
		if (!isIn && motionTimer.IsDone())
			return;
		
		float time = isIn ? motionTimer.duration - motionTimer.current : motionTimer.current;
		// A lerp of 0 puts elements off screen and 1 at their layout. Sliding in uses duration
		// minus current, and sliding out uses current.
		float lerp = Mathf.Sin (Mathf.PI / 2 * time / motionTimer.duration);

		GUI.Box (RectHelper.AddToRect (uiPos.titlePos, new Vector2(0, (uiPos.titlePos.y + uiPos.titlePos.height) * lerp - uiPos.titlePos.height - uiPos.titlePos.y)), 
					string.Empty, "title");

		if (!motionTimer.IsDone())
		{
			// While moving, the buttons are plain boxes. Play's offset is -(x + width) at lerp 0,
			// and the no-sound button starts at Screen.width.
			GUI.Box (RectHelper.AddToRect(uiPos.playPos, new Vector2((uiPos.playPos.x + uiPos.playPos.width) * lerp - uiPos.playPos.width - uiPos.playPos.x, 0)), 
			         string.Empty, "title_button");
			
			GUI.Box (RectHelper.AddToRect(uiPos.playNoSoundPos, new Vector2(uiPos.playNoSoundPos.x * lerp + Screen.width * (1 - lerp) - uiPos.playNoSoundPos.x, 0)),
			         string.Empty, "title_nosound");
		}
		else
		{
			if (	GUI.Button (uiPos.playPos, string.Empty, "title_button"))
			{
				MusicManager.GetInstance ().On();
				MusicManager.GetInstance ().PlayClick ();
				
                Metrics.Play();
				
				// With no saved tutorial_state the state is StartScreen, so a first run goes
				// straight to the tutorial level.
				if (GetTutorialState () == TutorialState.StartScreen)
				{
					MusicManager.GetInstance ().TutorialMenuAudioHack();
					Application.LoadLevel ("level31");
				}
				else
				{
					isIn = false;
					motionTimer.Reset ();
				}
			}

			// Same flow as Play, but with sound off and no click sound.
			if (	GUI.Button (uiPos.playNoSoundPos, string.Empty, "title_nosound"))
			{
				MusicManager.GetInstance ().Off();
				
				Metrics.Play();
				
				if (GetTutorialState () == TutorialState.StartScreen)
					Application.LoadLevel ("level31");
				else
				{
					isIn = false;
					motionTimer.Reset ();
				}
			}
		}
	}

	public void Update ()
	{
		if (!motionTimer.IsDone())
		{
			motionTimer.Update ();
			
			// Glow particles emit only while the menu rests fully in.
			if (glowParticles.particleEmitter.emit)
				glowParticles.particleEmitter.emit = false;
		}
		else
		{
			if (!isIn)
				Application.LoadLevel ("LevelSelect");
			else
			{
				if (!glowParticles.particleEmitter.emit)
					glowParticles.particleEmitter.emit = true;
			}
		}
	}
	
	public TutorialState GetTutorialState ()
	{
		TutorialState state = TutorialState.StartScreen;
		
		if (PlayerPrefs.HasKey ("tutorial_state"))
			state = (TutorialState)PlayerPrefs.GetInt ("tutorial_state");
		
		return state;
	}
}
