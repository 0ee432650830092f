using UnityEngine;

public static class CurrentPlatform {

    // Need to debug the iPhone HD? Change this value once and only once.
    // (the #if DEBUG version is a bad idea since the shipping build would be way too big)
    // * In the debugger, it starts off generic at editor start, so we need to set this to
    //   an actual generation value.
    [System.NonSerialized]
    static public UIBuild debugiPhoneGeneration = UIBuild.iPhone4;
      
    // right now difficult to resolve the different Android versions, so I'm simplifying to a single one (in Unity's simulator)
    [System.NonSerialized]
    static public UIBuild debugAndroidBuild = UIBuild.And480;
	
	/// <summary>
	/// Always returns Standalone, so every uiPoses array must have an entry at the Standalone
	/// index.
	/// </summary>
	static public UIBuild GetPlatform() {
		
        return(UIBuild.Standalone);
	}
	
	static public string GetPlatformString() {
	string aspectName = "Win";
	string variableSize = "Win";
		
	// Let's build a string which gets these two variables concatenated together.
	string platform = GetPlatform().ToString();
	// Produces "Win-Standalone-Win".
	return( aspectName + "-" + platform + "-" + variableSize );
	}
}
