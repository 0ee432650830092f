using UnityEngine;

// This is a container for a full state inside of the audio system.

[System.Serializable]
public class AudioState {

    public string name;
	
	public float menuMusicVol;
	public float levelMusicVol;
	public float ambientMusicVol;
	public float victoryMusicVol;
	public float sfxVol;
    public bool resetsMusic = true;
	
	/// <summary>
	/// Argument order is menu, level, ambient, victory, sfx, then whether entering or leaving this
	/// state restarts the music.
	/// </summary>
	public AudioState(float m, float l, float a, float v, float s, bool r) {
        menuMusicVol = m;
		levelMusicVol = l;
		ambientMusicVol = a;
        victoryMusicVol = v;
		sfxVol = s;
        resetsMusic = r;
		}
	}
