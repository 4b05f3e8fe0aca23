/*
 * Drives the Animator's integer "state" parameter: Start reads the Animator and applies the
 * inspector value of state, and SetState updates both.
 */
using UnityEngine;

public class DirectionLight : MonoBehaviour
{

    public int state;
    private bool fromPrefab = true;
    Animator anim;

    // Start is called before the first frame update
    void Start()
    {
        if (!fromPrefab) {
            GameObject go = (GameObject)Instantiate(Resources.Load(gameObject.name, typeof(GameObject)));
            go.transform.parent = transform.parent;
            go.transform.localPosition = transform.localPosition;
            go.GetComponent<DirectionLight>().state = state;
            go.GetComponent<DirectionLight>().fromPrefab = true;
            Destroy(this);
            gameObject.GetComponent<Renderer>().enabled = false;
            Destroy(GetComponent<Animator>());
        } 
        else {
            anim = GetComponent<Animator>();
            anim.SetInteger("state", state);
        }
        
    }

    void SetState(int s) {
        state = s;
        // anim is set only in Start, so a call before Start just stores the value, which Start
        // then applies.
        if (anim) anim.SetInteger("state", state);
    }
}
