/*
 * Shows the pause image and icon only while Logic reports Playing and time is running; on records
 * whether they are currently shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseImage : MonoBehaviour {

    bool on = true;
    public Image image;
    public Image pauseIcon;
    Logic l;

    // Use this for initialization
    void Start () {
        l = GameObject.FindGameObjectWithTag ("Logic").GetComponent<Logic> ();
    }
	
    // Update is called once per frame
    void Update () {
        // && binds tighter than ||, so any state other than Playing hides the images every frame,
        // whatever on is.
        if (on && Time.timeScale == 0 || l.GetState() != Logic.GameState.Playing) {
            image.enabled = false;
            pauseIcon.enabled = false;
            on = false;
        }
        else if(!on && Time.timeScale > 0 && l.GetState() == Logic.GameState.Playing) {
            image.enabled = true;
            pauseIcon.enabled = true;
            on = true;
        }
    }
}
