using UnityEngine;

public class Parallaxed : MonoBehaviour {

    public int level;

	// Use this for initialization
	void Start () {
        GameObject ground = GameObject.Find("parallax0");
        Transform optGround = ground.transform;
        Vector3 displacement = optGround.worldToLocalMatrix * transform.parent.position;
        transform.parent = GameObject.Find("parallax" + level).transform;
        transform.localPosition = displacement;
    }
}
