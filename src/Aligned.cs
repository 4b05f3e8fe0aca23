/*
 * On start, asks the CameraGUI on the Control-tagged object to align this object to its top or
 * bottom edge.
 */
using UnityEngine;

public class Aligned : MonoBehaviour {

    public bool top=true;
    public float margin;

    private CameraGUI c;

	void Start () {
        c = GameObject.FindGameObjectWithTag("Control").GetComponent<CameraGUI>();
        c.Align(gameObject,top,margin);
	}
}
