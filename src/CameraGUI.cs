/*
 * Fixes the GUI camera's visible width at 20 world units and aligns objects to its top or bottom
 * edge.
 */
using UnityEngine;

public class CameraGUI : MonoBehaviour {

    float w = 20;

	void Awake()
    {
		float h = (float)Screen.height / (float)Screen.width;
		GetComponent<Camera>().orthographicSize = (h * w) / 2;
	}

    Vector3 sPos;
    
    public void Align(GameObject g, bool top, float margin) {
        if (top)
        {
            // The target y is the top edge minus two thirds of the object's world height scale and
            // minus the margin; the bottom branch mirrors this.
            g.transform.position=new Vector3(g.transform.position.x,transform.position.y + GetComponent<Camera>().orthographicSize - ((g.transform.lossyScale.y*2)/3)-margin,g.transform.position.z);
        }
        else
        {
            g.transform.position=new Vector3(g.transform.position.x,transform.position.y - GetComponent<Camera>().orthographicSize + ((g.transform.lossyScale.y*2)/3)+margin,g.transform.position.z);
        }
    }
}
