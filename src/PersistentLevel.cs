/*
 * Holds prefab lists set in the inspector: per-world preset groups, a mutaters group, the r2x and
 * r3x arrays, single s objects and three intro objects.
 */
using UnityEngine;

public class PersistentLevel : MonoBehaviour {

    [System.Serializable]
    public class WorldPresets {
        //World presets
        public string name;
        public GameObject[] p1x, p2x, p3x, p3ox;
        //Presets per difficulty
        public GameObject[,,] presets;
        public GameObject[] p1x1, p1x2, p1x3, p1x3o;
        public GameObject[] p2x1, p2x2, p2x3, p2x3o;
        public GameObject[] p3x1, p3x2, p3x3, p3x3o;
        public GameObject[] p3ox1, p3ox2, p3ox3, p3ox3o;
    }

    public WorldPresets[] world;
    public WorldPresets mutaters;
    public GameObject[] r2x, r3x;
    public GameObject s1, s2, s3, s3o;
    public GameObject w0intro, w1intro, w2intro;
}
