/*
 * Loads a scene on click, Return or Space once more than one second has passed since this object
 * started. The title sound plays at start only when Logic reports the intro was skipped.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PressToStart : MonoBehaviour {
    public AudioClip titleSound;
    public int level = -1;
    float time = 0;

    void OnMouseDown() {
        if (time > 1) {
            // A negative level means the next build index, so -1 from scene 2 loads scene 3.
            SceneManager.LoadScene (level >= 0 ? level : SceneManager.GetActiveScene().buildIndex + 1);
        }
    }

    void Start() {
        if (GameObject.FindGameObjectWithTag ("Logic").GetComponent<Logic> ().HasSkippedIntro ()) {
            Camera.main.GetComponent<AudioSource> ().PlayOneShot (titleSound);
        }
    }

    void Update() {
        time += Time.deltaTime;
        if (Input.GetKeyDown (KeyCode.Return) || Input.GetKeyDown (KeyCode.Space)) {
            OnMouseDown ();
        }
    }
}
