/*
 * Serializable container for three float position settings, each with a default value.
 */
using UnityEngine;

[System.Serializable]
public class LevelTerrainPositions {
    public float foregroundPos = 1.45f;
    public float characterPos = -0.6f;
    public float characterBackPos = 1;
}
