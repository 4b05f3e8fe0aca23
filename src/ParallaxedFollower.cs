/*
 * Detaches from its parent at start. Each frame it places itself where the former parent's
 * position maps from the parallax0 layer into the chosen layer.
 */
using UnityEngine;

public class ParallaxedFollower : MonoBehaviour {

    public int level;
    private Transform ground;
    private Transform toFollow;
    private Transform layer;

    // Use this for initialization
    void Start () {
        toFollow = transform.parent;
        // Without a parent at start, Update never moves this object.
        if (toFollow != null)
        {
            transform.parent = null;
            transform.position = toFollow.position;
        }
        ground = GameObject.Find("parallax" + 0).transform;
        layer = GameObject.Find("parallax" + level).transform;
    }
	
	// Update is called once per frame
	void Update () {
		if(toFollow != null)
        {
            Vector3 displacement = layer.localToWorldMatrix * (ground.worldToLocalMatrix * toFollow.position);
            displacement += layer.position;
            transform.position = displacement;
            Vector3 rotation = toFollow.rotation.eulerAngles;
            // Keeps only the parent's rotation about z.
            rotation.x = 0f;
            rotation.y = 0f;
            transform.rotation = Quaternion.Euler(rotation);
        }
	}
}
