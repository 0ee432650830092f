using UnityEngine;

// This is our first real attempt at creating a discrete UI menu on top of our one-scene-
// per-level mappings for GUI.

[System.Serializable]
public class UIPosInfoPause {
	public string name;
	
	public Rect pauseWindowPos;
	public Rect pausedPos;
	public Rect restartPos;
	public Rect resumePos;
	public Rect levelSelectPos;
}

[System.Serializable]
[RequireComponent(typeof(LevelLogic))]
public class PauseMenu : MonoBehaviour {

	public UIPosInfoPause[] uiPoses;
	public UIPosInfoPause uiPos;

    // need a pointer to the level we reside in
    LevelLogic logic;
    
    // animate between off-screen and fully on
    public Timer motionTimer;
    public bool isIn = true;
	
	public virtual void Start () {
        logic = (LevelLogic)this.gameObject.GetComponent(typeof(LevelLogic));
        uiPos = uiPoses[(int)CurrentPlatform.GetPlatform()];
        ResetMotion();
    }
    
    public virtual void ResetMotion() {
        motionTimer.Reset();
    }
    
    public virtual void Pause() {
        ResetMotion();
        isIn = true;
    }
    
    public virtual void UnPause() {
        ResetMotion();
        isIn = false;
    }
	
	public virtual void OnGUI() {
        GUI.skin = logic.uiPos.guiSkin;
		
		// Hidden while the order menu or the map owns the paused screen.
		if (!logic.isPaused || logic.isOrdering || logic.isMapShowing) return;
        
        // Lock some dimensions to the motion of our timer...
        
        float currentTimer = (isIn == true) ? (motionTimer.duration - motionTimer.current) : motionTimer.current;
        float lerpT = Mathf.Sin((Mathf.PI/2)*currentTimer / motionTimer.duration);

		// Both boxes ease in with a sine curve driven by the countdown timer; the window slides
		// from the left and the title drops from the top.
		GUI.Box(new Rect((uiPos.pauseWindowPos.x + uiPos.pauseWindowPos.width) * lerpT - uiPos.pauseWindowPos.width,
						  uiPos.pauseWindowPos.y,
						  uiPos.pauseWindowPos.width,
						  uiPos.pauseWindowPos.height),
						  string.Empty,"pause_window");
		
		GUI.Box(new Rect( uiPos.pausedPos.x,
						 (uiPos.pausedPos.y + uiPos.pausedPos.height) * lerpT - uiPos.pausedPos.height,
						  uiPos.pausedPos.width,
						  uiPos.pausedPos.height),
						  string.Empty,"paused");
		
		// don't bother drawing links until we've settled in.
		if (!motionTimer.IsDone()) return;
		
		if (GUI.Button(uiPos.restartPos ,"Retry","small_button_red")) {
            // The reload is requested before the loading overlay is started and the click played.
            Application.LoadLevel(Application.loadedLevelName);
            logic.StartLoading();
			MusicManager.GetInstance().PlayClick();
		}
		
		if (GUI.Button(uiPos.resumePos,"Resume","small_button_green")) {
			logic.UnPause();
			MusicManager.GetInstance().PlayClick();
        }
		
        if (GUI.Button(uiPos.levelSelectPos,"Levels","small_button_blue")) {
            logic.StartLoading();
            Application.LoadLevel("LevelSelect");
			MusicManager.GetInstance().PlayClick();
        }

        logic.DrawLoading();
	}
    
    public virtual void Update () {
        if (logic.isPaused) {
            motionTimer.Update();
            
            // hook back to logic when we're unpaused
            if (isIn == false && motionTimer.IsDone()) logic.UnPausePost();
        }
    }
}
