/*
 * Inspector data for a rail segment: entry and exit points, each an object with a height, the
 * segment's dimensions, limits and a difficulty.
 */
using UnityEngine;

public class RailPreset : MonoBehaviour {

    [System.Serializable]
    public class PresetIntersection {
        public GameObject gameObject;
        public float height;
    }

     [System.Serializable]
    public class TransformHolder {
        public Vector3 localPosition;
        public Quaternion rotation;
        public Vector3 scale;
        public TransformHolder() { }
    }

    /// <summary>
    /// Length, value 7, sits last so it equals the number of difficulty values before it.
    /// </summary>
    public enum Difficulty { None = 0, Change1, Act2, React3, ActTwo4, ActTwoChange5, ReactTwo6, Length }
    
    public PresetIntersection[] enterings, exits;
    public float height, width, inHeight, outHeight;
    public Vector2[] limits;
    public Difficulty difficulty;
}
