/*
 * Holds the ordered level catalogue and derives each entry's unlock state and star count from
 * PlayerPrefs. Array order is the progression: an entry unlocks when the one before it has a
 * positive value under its name plus "_S", stars come from its name plus "_SC", and both are read
 * into the entries once, in Awake. Lookups compare against LevelInfo.name; the current level is
 * matched against Application.loadedLevelName.
 */
using UnityEngine;

[System.Serializable]
public class LevelInfo {
    public string name;
    public string title;
    public string shortName;
    public bool isUnlocked;
    public int starCount;
    
    /// <summary>
    /// Entries start locked with no stars; LevelList.Awake overwrites both from PlayerPrefs.
    /// </summary>
    public LevelInfo (string n, string t, string s) {
        name = n;
        title = t;
        shortName = s;       
        isUnlocked = false;
        starCount = 0;
    }
}

[System.Serializable]
public class LevelList : MonoBehaviour {
    /// <summary>
    /// Order matters: GetNextLevelName, GetPreviousLevel and IsLevelUnlocked all work by array
    /// position, and the first entry is always unlocked.
    /// </summary>
    public LevelInfo[] list;    
    public LevelInfo dbgLevel;
    
    private LevelInfo currLevel;
    public int currLevelIndex;

    /// <summary>
    /// The last entry, "more", is always unlocked and never returned by GetNextLevelName.
    /// </summary>
    public LevelList () {
        //name, title, shortname
        list = new LevelInfo[] {new LevelInfo("level31", "Welcome to Little Weebo", "Weebo"),
                new LevelInfo("level1", "The Cannon", "Cannon"),
			    new LevelInfo("level2", "You Can Use it to Get Over Things", "Gap"),
                new LevelInfo("level15", "You Can Use it Mid-Air", "Double Jump"),
				new LevelInfo("level3", "Use it Twice to Cross the Long Gap", "Double Gap"),
				new LevelInfo("level4", "Heave-Ho", "Heave-Ho"),
				new LevelInfo("level12", "The Bank is Open", "Bank"),
				new LevelInfo("level6", "Expert Timing", "Quick Drop"),
				new LevelInfo("level7", "Multinational Bank", "Climbing"),
				new LevelInfo("level9", "Press and Hold to Attach -- Release!", "Rope"),
				new LevelInfo("level10", "Rope Around the Corner", "Quick 90"),
				new LevelInfo("level25", "Shoot when you're falling", "Monkey Bars"),
				new LevelInfo("level13", "Swingin' Stylistics", "Style Swing"),
				new LevelInfo("level14", "Pop On In", "Shoot-in"),
				new LevelInfo("level11", "Swing Right In", "Swing-in"),
				new LevelInfo("level16", "Bounce is Your Greatest Asset", "Wall Bounce"),
                new LevelInfo("level21", "Swing and Shoot", "Rope & Cannon"),
                new LevelInfo("level22", "Do it Again", "Rope & Cannon 2"),
                new LevelInfo("level17", "Bounce Shot", "Far Bounce"),
                new LevelInfo("level18", "Going the Distance", "Distance"),
                new LevelInfo("level19", "Handy Platform for Rest", "Down & Up"),
                new LevelInfo("level20", "Now it's Gone!", "Down & Up 2"),
                new LevelInfo("level24", "Don't lose your momentum!", "Quick 180"),
                new LevelInfo("level23", "Escape Attempts are Futile", "The Pit"),
                new LevelInfo("level30", "Take your time", "Invert Steps"),
                new LevelInfo("level5", "High Wall", "High Wall"),
                new LevelInfo("level27", "Rope is useful for a quick turn", "Steps"),
                new LevelInfo("level8", "Patience is a virtue", "Maze"),
                new LevelInfo("level26", "Ropes can be used for many things", "Flipover"),
                new LevelInfo("level29", "You could do it with less...", "Swingaround"),
                new LevelInfo("level28", "So many paths", "Pillars"),
                new LevelInfo("more", "more", "Request More Levels")
                };

        // Fallback from GetCurrentLevel when the loaded scene matches no entry; it isn't in list,
        // so currLevelIndex then keeps its previous value.
        dbgLevel = new LevelInfo("debug", "debug level", "debug");
    }
    
    public void Awake() {    
        for (int i = 0; i < list.Length; i++) {
            list[i].isUnlocked = IsLevelUnlocked(list[i].name);
            list[i].starCount = GetStarCount(list[i].name);
        }
    }
    
    /// <summary>
    /// Returns the entry after currLevel but checks only up to the third-to-last index: "level29"
    /// gives "level28", while "level28", "more" and unknown names give null.
    /// </summary>
    public string GetNextLevelName(string currLevel) {
        for (var i = 1; i < list.Length - 1; i++) {
            if (list[i-1].name == currLevel) {
                return list[i].name;
            }
        }
        return null;
    }
    
    /// <summary>
    /// Also caches the match in currLevel and currLevelIndex; the first entry whose name equals the
    /// loaded scene wins.
    /// </summary>
    public LevelInfo GetCurrentLevel() {
        for (var i = 0; i < list.Length; i++) {
            if (list[i].name == Application.loadedLevelName) {
                currLevel = list[i];
                currLevelIndex = i;
                return currLevel; 
            }
        }

        currLevel = dbgLevel;
        return currLevel;
    }
    
    /// <summary>
    /// Unknown names give null; the first entry has no predecessor and returns its own name.
    /// </summary>
    public string GetPreviousLevel(string level) {
        var index = -1; 
        for (var i = 0; i < list.Length; i++) {
            if (list[i].name == level) {
                index = i;
                break;
            }
        }
        if (index == -1) return null;
        index = Mathf.Max(index - 1, 0);
        return list[index].name;
    }
    
    /// <summary>
    /// Example: "level1" is unlocked only if PlayerPrefs holds "level31_S" above 0; a missing key
    /// counts as locked.
    /// </summary>
    public bool IsLevelUnlocked(string level) {
        if (list[0].name == level || level == "more")
            return true;
        level = GetPreviousLevel(level);
        if (PlayerPrefs.HasKey(level + "_S")) {
            return PlayerPrefs.GetInt(level + "_S") > 0;
        }
        return false;
    }
    
    /// <summary>
    /// A level with no saved "_SC" key reads as zero stars.
    /// </summary>
    public int GetStarCount(string level) {
        if (!PlayerPrefs.HasKey(level + "_SC"))
            return 0;
        return PlayerPrefs.GetInt(level + "_SC");
    }
}
