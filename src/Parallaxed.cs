/*
 * Moves this object onto the layer named parallax plus level, reusing its parent's offset from the
 * parallax0 layer.
 */
using UnityEngine;

public class Parallaxed : MonoBehaviour {

    public int level;

	// Use this for initialization
	void Start () {
        Transform ground = GameObject.Find("parallax0").transform;
        Vector3 displacement = ground.worldToLocalMatrix * transform.parent.position;
        transform.parent = GameObject.Find("parallax" + level).transform;
        transform.localPosition = displacement;
    }
}
