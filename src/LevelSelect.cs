/*
 * Draws a paged level-select screen that slides in and out on motionTimer. Start measures the
 * first page and skips ahead to the page holding the first starless level. OnGUI lays out buttons
 * row by row and stores in onPage the offset of the last one shown, and the page arrows move
 * startLevel by onPage + 1. Update runs the timers and loads the main menu once the slide-out
 * ends. UIPosInfoLevel holds the per-platform layout that Awake selects.
 */
using UnityEngine;

[System.Serializable]
public class UIPosInfoLevel
{
	public string name;
	public GUISkin guiSkin;
	public Rect windowPos;
	public Rect titlePos;
	public Rect backPos;
	public Rect playPos;
	public Rect levelSelectPos;
	public Vector2 levelButtonSize;
	public int padding;
	public Rect starOffset;
	public int starSpacing;
	public Rect prevPagePos;
	public Rect nextPagePos;
	public Rect soundTogglePos;
	public Rect loading;
}

[System.Serializable]
public class LevelSelect : MonoBehaviour
{
	public LevelList levelList;
	public UIPosInfoLevel[] uiPoses;
	public UIPosInfoLevel uiPos;

	int startLevel;
	int onPage;
	int lastAvailable;

	public float inactiveTimerDuration = 0.5f;
	float inactiveTimer;
	public Timer motionTimer;

	public bool isIn = true;

	public bool isLoading = false;

	public void Awake ()
	{
		levelList = gameObject.AddComponent<LevelList> ();
		startLevel = 0;
		inactiveTimer = inactiveTimerDuration;
		isIn = true;
		motionTimer.Reset ();

		MusicManager.GetInstance ().SetToAudioState (AudioStateType.Menu);

		// The platform value indexes uiPoses, so there must be an entry for every platform value.
		uiPos = uiPoses [(int)CurrentPlatform.GetPlatform ()];
	}

	public void Start ()
	{
		GetOnPageCount ();
		lastAvailable = 0;
		// lastAvailable stops at the first level with zero stars, or at the list length if every
		// level has some.
		for (; lastAvailable < levelList.list.Length; ++lastAvailable)
			if (levelList.list [lastAvailable].starCount == 0)
		    	break;
		// Pages forward using the first page's onPage. With onPage 9 and lastAvailable 23,
		// startLevel goes 0, 10, 20.
		while(lastAvailable > startLevel + onPage)
			startLevel += onPage + 1;
	}

	public void StartLoading ()
	{
		isLoading = true;
		DrawLoading ();
	}

	public void DrawLoading ()
	{
		if (isLoading)
			GUI.Box (uiPos.loading, "Loading", "loading");
	}

	public int GetOnPageCount()
	{
		float curX = uiPos.levelSelectPos.xMin;
		float curY = uiPos.levelSelectPos.yMin;
		float sizeX = uiPos.levelButtonSize.x;
		float sizeY = uiPos.levelButtonSize.y;

		// If every remaining level fits, onPage is the offset of the last one.
		onPage = levelList.list.Length - startLevel - 1;
		for (int i = startLevel; i < levelList.list.Length; ++i)
		{
			// A row wraps once the next button's left edge would pass xMax. The page ends when the
			// next row would overrun yMax, but the level that triggered the wrap stays on the
			// page.
			curX += sizeX + uiPos.padding;
			if (curX > uiPos.levelSelectPos.xMax)
			{
				curX = uiPos.levelSelectPos.xMin;
				curY += sizeY + uiPos.padding;

				if (curY + sizeY + uiPos.padding > uiPos.levelSelectPos.yMax)
				{
					onPage = i - startLevel;
					break;
				}
			}
		}

		// The result is always 0, and the count lives in onPage.
		return 0;
	}

	public void OnGUI ()
	{
		GUI.skin = uiPos.guiSkin;
		if (!isIn && motionTimer.IsDone())
			return;

		// At time equal to duration, pos is 1 and the window sits at windowPos. At 0 it moves left
		// by x plus width, so x 100 and width 400 put it at -400.
		float time = isIn ? motionTimer.duration - motionTimer.current : motionTimer.current;
		float pos = Mathf.Sin (Mathf.PI / 2 * time / motionTimer.duration);
		
		GUI.Box (new Rect ((uiPos.windowPos.x + uiPos.windowPos.width) * pos - uiPos.windowPos.width, uiPos.windowPos.y,
			uiPos.windowPos.width, uiPos.windowPos.height), string.Empty, "window");
		
		GUI.Box (new Rect (uiPos.titlePos.x, (uiPos.titlePos.y + uiPos.titlePos.height) * pos - uiPos.titlePos.height,
			uiPos.titlePos.width, uiPos.titlePos.height), string.Empty, "level_title");

		// Level buttons appear only after the slide finishes.
		if (!motionTimer.IsDone())
			return;
		
		float curX = uiPos.levelSelectPos.xMin;
		float curY = uiPos.levelSelectPos.yMin;
		float sizeX = uiPos.levelButtonSize.x;
		float sizeY = uiPos.levelButtonSize.y;
		
		for (int i = startLevel; i < levelList.list.Length; ++i)
		{
			LevelInfo info = levelList.list[i];
			
			if (info.name == "more")
			{
				if (GUI.Button (new Rect (curX, curY, sizeX, sizeY), info.shortName, "level_button_request_more"))
				{
					Metrics.Log("RequestMore");
					Application.OpenURL("http://www.studio.example/game/little-weebo/?thanks#thanks");
				}
			}
			else
			{
				if (info.isUnlocked)
				{
					// During the first inactiveTimerDuration seconds, unlocked levels are drawn as
					// boxes so they can't be clicked.
					if (inactiveTimer <= 0)
					{
						if (GUI.Button (new Rect (curX, curY, sizeX, sizeY), info.shortName, "level_button_active"))
						{
							StartLoading();
							Application.LoadLevel (info.name);
							MusicManager.GetInstance().PlayClick();
						}
					}
					else
						GUI.Box (new Rect (curX, curY, sizeX, sizeY), info.shortName, "level_button_active");
					
					// There are three star slots, gold below starCount, each shifted by star width
					// plus starSpacing.
					for (int j = 0; j < 3; ++j)
					{
						if (j < info.starCount)
							GUI.Box (new Rect (curX + uiPos.starOffset.x + j * (uiPos.starOffset.width + uiPos.starSpacing),
							                   curY + uiPos.starOffset.y, uiPos.starOffset.width, uiPos.starOffset.height),
							         string.Empty, "small_star_gold");
						else
							GUI.Box (new Rect (curX + uiPos.starOffset.x + j * (uiPos.starOffset.width + uiPos.starSpacing),
					           	                curY + uiPos.starOffset.y, uiPos.starOffset.width, uiPos.starOffset.height),
						         	string.Empty, "small_star_grey");
					}
				}
				else
				{
					if (GUI.Button (new Rect (curX, curY, sizeX, sizeY), info.shortName, "level_button_locked"))
						MusicManager.GetInstance().PlayClickFailed();
				}
			}
			
			curX += sizeX + uiPos.padding;
			if (curX > uiPos.levelSelectPos.xMax)
			{
				curX = uiPos.levelSelectPos.xMin;
				curY += sizeY + uiPos.padding;
				
				if (curY + sizeY + uiPos.padding > uiPos.levelSelectPos.yMax)
				{
					onPage = i - startLevel;
					break;
				}
			}
		}
		
		DrawLoading();
		
		if (startLevel > 0)
		{
			if (GUI.Button (uiPos.prevPagePos, string.Empty, "arrow_left_blue"))
			{
				// Steps back by this page's size, clamped at 0.
				startLevel = Mathf.Max(startLevel - onPage - 1, 0);
				MusicManager.GetInstance().PlayClick();
			}
		}
		else
			if (GUI.Button (uiPos.prevPagePos, string.Empty, "arrow_left_grey"))
				MusicManager.GetInstance().PlayClickFailed();
		
		// More levels exist past the last one drawn.
		if (startLevel + onPage + 1 < levelList.list.Length)
		{
			if (GUI.Button (uiPos.nextPagePos, string.Empty, "arrow_right_blue"))
			{
				startLevel = startLevel + onPage + 1;
				MusicManager.GetInstance().PlayClick();
			}
		}
		else
			if (GUI.Button (uiPos.nextPagePos, string.Empty, "arrow_right_grey"))
				MusicManager.GetInstance().PlayClickFailed();


		if (GUI.Button(uiPos.playPos, "Play Last", "level_button_green"))
		{
			string level = GetLastLevelPlayed ();
			StartLoading();
			
			// With no saved last level, the first level in the list loads.
			if (!string.IsNullOrEmpty (level))
				Application.LoadLevel (level);
			else
				Application.LoadLevel (levelList.list[0].name);

			MusicManager.GetInstance().PlayClick();
		}
		
		
		if (MusicManager.GetInstance().GetSoundIsOn())
		{
			if (GUI.Button (uiPos.soundTogglePos, string.Empty, "sound_toggle_on"))
			{
				MusicManager.GetInstance().PlayClick();
				MusicManager.GetInstance().Off();
			}
		}
		else
			if (GUI.Button (uiPos.soundTogglePos, string.Empty, "sound_toggle_off"))
			{
				MusicManager.GetInstance().On();
				MusicManager.GetInstance().PlayClick();
			}
		
		if (GUI.Button (uiPos.backPos, "Back to Title", "level_button_red"))
		{
			MusicManager.GetInstance().PlayClick();
			// This starts the slide-out, and Update loads the main menu when the timer finishes.
			isIn = false;
			motionTimer.Reset ();
		}
	}

	public void Update ()
	{
		if (inactiveTimer > 0)
			inactiveTimer -= Time.deltaTime;
		
		if (!motionTimer.IsDone())
			motionTimer.Update ();
		else if (!isIn)
			Application.LoadLevel ("MainMenu");
	}

	public string GetLastLevelPlayed ()
	{
		if (!PlayerPrefs.HasKey ("lastLevel"))
			return null;

		return PlayerPrefs.GetString ("lastLevel");
	}
}
