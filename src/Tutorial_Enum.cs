/*
 * Enumerations shared by the game code. AudioStateType values go to the music manager. The
 * animation enums list facing-specific clips. ShowState and TutorialState drive the tutorial
 * overlay's display phase and current step.
 */
using System;

[Serializable]
public enum AudioStateType
{
    Menu,
    Order,
    Pause,
    InGame,
    Victory
}

[Serializable]
public enum CannonAnimation
{
    IdleRight,
    IdleLeft,
    WalkRight,
    WalkLeft,
    VictoryRight,
    VictoryLeft,
    LaunchRight,
    LaunchLeft,
    FireRight,
    FireLeft,
    UsedRight,
    UsedLeft,
}

[Serializable]
public enum RopeAnimation
{
    IdleRight,
    IdleLeft,
    WalkRight,
    WalkLeft,
    VictoryRight,
    VictoryLeft,
    LaunchRight,
    LaunchLeft,
    FireRight,
    FireLeft,
    UsedRight,
    UsedLeft,
}

[Serializable]
public enum BabyAnimation
{
    IdleRight,
    IdleLeft,
    WalkRight,
    WalkLeft,
    VictoryRight,
    VictoryLeft,
    BumpRight,
    BumpLeft,
    FlyRight,
    FlyLeft
}

[Serializable]
public enum ShowState
{
    /// <summary>
    /// Display phases in order: not shown, shown before clickable, clickable, waiting to advance.
    /// </summary>
    Hidden,
    PreDismiss,
    Visible,
    PostDismiss
}


[Serializable]
public enum TutorialState
{
    /// <summary>
    /// Order matters: steps advance with ++, are saved as integers and index per-step arrays, so
    /// inserting or reordering values shifts saved progress and array entries.
    /// </summary>
    StartScreen,
    MapButton,
    StartButton,
    WeeboIntro,  
    ExitIntro,
    PauseButton,
    SoundButton,
    UnitMovement,
    VictoryScreen,
    VictoryScreen1,
    VictoryScreen2,
    VictoryScreen3,
    StartScreenCannon,
    StartButtonCannon,
    CannonIntro,
    CannonIntro1,
    CannonCount,
    CannonIntro2,
    LevelHint,
    LevelHint1,
    RopeIntro,
    RopeIntro1,
    RopeOutro,
    Reorder,
    Reorder1,
    Reorder2,
    Complete
}
