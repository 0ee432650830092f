using UnityEngine;

// Think of this as the singleton object for audio purposes in the game - ALL audio controls
// should happen through this object (including the SFX that aren't continuous).

[System.Serializable]
public class MusicManager : MonoBehaviour {

    // the single client to this object
    [System.NonSerialized]
    static MusicManager instance;

    // We need to enumerate all the possible audio states that we want access to. These should
    // be divided into tentpole defaults and "beat-level" ones.
	
    static public MusicManager GetInstance() { return(instance); }
	
    public AudioClip threeTwoOneGo;
    public AudioClip click;
    public AudioClip inactiveClick;
    public AudioClip tutorial;
    public AudioClip defeat;
    public AudioClip victory;
    public AudioClip whistle;
    public AudioClip cannonRaise;
    public AudioClip cannonShot;
    public AudioClip ropeShot;
    public AudioClip ropeAttach;
    public AudioClip wallBounce;
    public AudioClip hop;
    public AudioClip footstep;
    public AudioClip weebo;
    public AudioClip rope;
    public AudioClip cannon;
 
    Camera cam;    

    // our audio states, accessible by name
    public AudioState[] states;

    // default is the menu
    AudioStateType currentState = AudioStateType.Menu;
    AudioStateType oldState = AudioStateType.Menu;

    // now let's now store all of our audio sources, which currently will never
    // get paused or anything.
    AudioSource menuMusic;
    AudioSource levelMusic;
    AudioSource ambientMusic;
    AudioSource victoryMusic;
    AudioSource sfx;

    // volume fades are smoothed by this
    public Timer crossfadeTimer;

    /// <summary>
    /// The first instance wins and survives scene loads; any later copy destroys its own game
    /// object so only one manager is active.
    /// </summary>
    public virtual void Awake() {
		// only allow one of these (and make sure it doesn't get deleted in the process)
        if (instance != null && instance != this)
            Destroy(gameObject);
        else {
            instance = this;
		
            // Initialize audio state, just like the constructor would but not accessible to caller
            levelMusic   = (AudioSource)this.gameObject.GetComponents(typeof(AudioSource))[0];
            menuMusic    = (AudioSource)this.gameObject.GetComponents(typeof(AudioSource))[1];
            ambientMusic = (AudioSource)this.gameObject.GetComponents(typeof(AudioSource))[2];
            victoryMusic = (AudioSource)this.gameObject.GetComponents(typeof(AudioSource))[3];
            sfx          = (AudioSource)this.gameObject.GetComponents(typeof(AudioSource))[4];
		
            // set the sliders to the right level for the right initial state,
            // and then crossfade all the audio to that state
            SetToAudioState(AudioStateType.Menu);
            Off();
		
            // don't hit our would-be destroyer
            DontDestroyOnLoad(this.gameObject);
        }
    }
    
    public virtual void Update() {
        // Keeps the listener sources just in front of whatever camera the current scene has, since
        // this object persists across scenes.
        transform.position = ((Camera)GameObject.FindObjectOfType(typeof(Camera))).transform.position + Vector3.forward;
        crossfadeTimer.Update();
        SetVolume();
    }

    /// <summary>
    /// Indexes states by the enum value, so the states array must list one entry per AudioStateType
    /// in enum order.
    /// </summary>
    public void SetToAudioState(AudioStateType state) {
        if (currentState != state) {
            oldState = currentState;
            currentState = state;
            
            if(GetSoundIsOn() == true) {
                StartFadeVolume();
                
                // Music restarts if either the state being left or the state being entered asks
                // for it.
                if (states[(int)oldState].resetsMusic || states[(int)currentState].resetsMusic)
                    ResetMusic();
            }
        }
	}

    public void StartFadeVolume() { crossfadeTimer.Reset(); }

    public void SetVolume() {
        if(GetSoundIsOn() == false) return;
        
        // The timer counts down, so lerper runs from 1 to 0 and volumes move from the old state to
        // the current one; for example, duration 2 with current 0.5 gives 0.25, three quarters of
        // the way to the new state.
        float lerper = crossfadeTimer.current / crossfadeTimer.duration;

        // all we have to do is lerp our settings through the fade
        menuMusic.volume = Mathf.Lerp(states[(int)currentState].menuMusicVol, states[(int)oldState].menuMusicVol, lerper);
        levelMusic.volume = Mathf.Lerp(states[(int)currentState].levelMusicVol, states[(int)oldState].levelMusicVol, lerper);
        ambientMusic.volume = Mathf.Lerp(states[(int)currentState].ambientMusicVol, states[(int)oldState].ambientMusicVol, lerper);
        victoryMusic.volume = Mathf.Lerp(states[(int)currentState].victoryMusicVol, states[(int)oldState].victoryMusicVol, lerper);
        sfx.volume = Mathf.Lerp(states[(int)currentState].sfxVol, states[(int)oldState].sfxVol, lerper);
    }

    public void ResetMusic() {
        // avoid starting up the silent audio to optimize a little
        if (states[(int)currentState].menuMusicVol > 0) menuMusic.Play(0);
        if (states[(int)currentState].levelMusicVol > 0) levelMusic.Play(0);
        if (states[(int)currentState].ambientMusicVol > 0) ambientMusic.Play(0);
        if (states[(int)currentState].victoryMusicVol > 0) victoryMusic.Play(0);
    }

    public void SetIsOn(bool isOn) {
        if (isOn) On();
        else Off();
    }

    public void On() {
        StartFadeVolume();
        ResetMusic();
        SetSoundIsOn(true);
    }

    /// <summary>
    /// Only the music is paused; sfx keeps its volume, and one-shots are blocked by the on/off
    /// check instead.
    /// </summary>
    public void Off() {
        levelMusic.Pause(); levelMusic.volume = 0;
        menuMusic.Pause(); menuMusic.volume = 0;
        ambientMusic.Pause(); ambientMusic.volume = 0;
        victoryMusic.Pause(); victoryMusic.volume = 0;
        SetSoundIsOn(false);
    } 

    public void TutorialMenuAudioHack() {
        // Treating the old state as Order makes the next fade start from Order volumes while the
        // menu music is silenced at once.
        oldState = AudioStateType.Order;
        menuMusic.Pause();
        menuMusic.volume = 0;
    }

    // SFX

    public void PlayClick() {
        if (GetSoundIsOn() == false) return;
        sfx.PlayOneShot(click) ;
    }

    public void PlayClickFailed() {
        if (GetSoundIsOn() == false) return;
        sfx.PlayOneShot(inactiveClick);
    }

    public void PlayTutorial() {
        if (GetSoundIsOn() == false) return;
        sfx.PlayOneShot(tutorial) ;
    }

    public void PlayDefeat() {
        if (GetSoundIsOn() == false) return;
        sfx.PlayOneShot(defeat) ;
    }

    public void PlayVictory() {
        if (GetSoundIsOn() == false) return;
        sfx.PlayOneShot(victory) ;
    }

    public void PlayThreeTwoOneGo() {
        if (GetSoundIsOn() == false) return;
        sfx.PlayOneShot(threeTwoOneGo) ;
    }

    public void PlayWhistle() {
        if (GetSoundIsOn() == false) return;
        sfx.PlayOneShot(whistle) ;
    }
    
    public void PlayCannonRaise() {
        if (GetSoundIsOn() == false) return;
        sfx.PlayOneShot(cannonRaise) ;
    }

    public void PlayCannonShot() {
        if (GetSoundIsOn() == false) return;
        sfx.PlayOneShot(cannonShot) ;
    }

    public void PlayRopeShot() {
        if (GetSoundIsOn() == false) return;
        sfx.PlayOneShot(ropeShot) ;
    }

    public void PlayRopeAttach() {
        if (GetSoundIsOn() == false) return;
        sfx.PlayOneShot(ropeAttach) ;
    }

    public void PlayHop() {
        if (GetSoundIsOn() == false) return;
        sfx.PlayOneShot(hop);
    }

    public void PlayWallBounce() {
        if (GetSoundIsOn() == false) return;
        sfx.PlayOneShot(wallBounce) ;
    }

    public void PlayFootstep() {
        if (GetSoundIsOn() == false) return;
        sfx.PlayOneShot(footstep) ;
    }

    public void PlayWeebo() {
        if (GetSoundIsOn() == false) return;
        sfx.PlayOneShot(weebo) ;
    }

    public void PlayRope() {
        if (GetSoundIsOn() == false) return;
        sfx.PlayOneShot(rope) ;
    }

    public void PlayCannon() {
        if (GetSoundIsOn() == false) return;
        sfx.PlayOneShot(cannon) ;
    }

    public bool GetSoundIsOn() {
        // Sound counts as on until the player has saved a setting.
        if (!PlayerPrefs.HasKey("isSoundOn")) return(true);
        return(PlayerPrefs.GetInt("isSoundOn") == 1);
    }

    public void SetSoundIsOn(bool isOn) {
        PlayerPrefs.SetInt("isSoundOn", isOn ? 1 : 0);
    }
}
