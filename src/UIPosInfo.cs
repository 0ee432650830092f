/*
 * Plain serializable layout record: a name and GUISkin plus screen Rects for the pause, sound and
 * counter controls, level title, start timer, end-of-level score screen and loading display, with
 * a RectOffset for score highlighting and an int spacing between score stars. It carries data only
 * and has no methods.
 */
using UnityEngine;

[System.Serializable]
public class UIPosInfo {
    public string name;
    public GUISkin guiSkin;
    public Rect pause;
    public Rect soundToggle;
    public Rect cannonCount;
    public Rect ropeCount;
    
    public Rect showMap;
    public Rect levelTitle;
    
    public Rect startTimer;
    
    public Rect retryLevelAtEnd;
    
    public RectOffset scoreHighlightOffset;
    public Rect score;
    public Rect scoreNextLevel;
    public Rect scoreMiddle;
    public Rect scoreLevelSelect;
    public Rect scoreHeaderLabel;
    public Rect scoreLeftLabel;
    public Rect scoreLeft;
    public Rect scoreTimeLabel;
    public Rect scoreTime;
    public Rect scorePointsRule;
    public Rect scorePoints;
    public Rect scoreStars;
    public int scoreStarsSpacing;
    public Rect scoreOops;
    public Rect scoreSadWeebo;
    public Rect scoreText;
    
    public Rect scoreLevelSelectLarge;
    public Rect scoreRestartLarge;
    
    public Rect loading;
}
