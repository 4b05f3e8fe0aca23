/*
 * An asset, created from the Unity create menu, that holds a list of named width and height pairs.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Screenshot Resolutions", menuName = "Screenshot Resolutions")]
public class ScreenshotResolutions : ScriptableObject
{
    [System.Serializable]
    public class Resolution
    {
        public string name;
        public int width;
        public int height;
    }

    public Resolution[] resolutions;
}
