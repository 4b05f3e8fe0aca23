/*
 * Drives the timer label and handles pause, quit and retry. Start shows the mode's record, stores
 * the mixer volumes, and calls TooglePause with paused set to true, which unpauses when the state
 * is Playing. While playing, the label shows the current time, Escape pauses (or quits if already
 * paused), and Space toggles pause. Pausing stops time and mutes both mixers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

public class Record : MonoBehaviour {

    private	Logic l;

    Text text;
    Vector3 pos;

    bool gameEnded;

    Transform guiCam;

    Animator anim;

    public AudioMixer music,sounds;

    float soundVolume,musicVolume;

    char[] timeString;
    string timeStringString="XXX.XX sec";

    bool paused;

    // Use this for initialization
    void Start () {
        l = GameObject.FindGameObjectWithTag("Logic").GetComponent<Logic>();
        text=gameObject.GetComponent<Text>();
        timeString = timeStringString.ToCharArray();
        anim=gameObject.GetComponentInParent<Animator>();
        text.text=l.recordTime[l.GetMode()].ToString("F1")+" sec";
        paused=true;
        music.GetFloat("MasterVolume",out musicVolume);
        sounds.GetFloat("MasterVolume",out soundVolume);
        TooglePause();
    }
	
	// Update is called once per frame
	void Update () {

        if(l.GetState()==Logic.GameState.Playing){
            text.text = l.time.ToString("F1") + " sec";
            if(Input.GetKeyDown(KeyCode.Escape)){
                if(!paused)
                    TooglePause();
                else
                    Quit();
            }
            if (Input.GetKeyDown (KeyCode.Space)) {
                TooglePause ();
            }
        }
        // gameEnded makes the dead animation and the retry line happen only once.
        if(!gameEnded && l.GetState()==Logic.GameState.Lost){
            gameEnded=true;
            anim.SetBool("dead",true);
            if(Application.isMobilePlatform){
                text.text+="\nTAP TO RETRY";
            }
            else{
                text.text+="\nSPACE TO RETRY";
            }
        }
	}

    void UpdateTimeString(){
        float f=l.time;

        // Each digit is taken mod 10, so only three integer digits fit. 48 is the character code
        // of 0 and 32 is a space, which hides leading zeros. Example: 7.25 gives "  7.25 sec".
        int hundred = Mathf.FloorToInt(f/100)%10;
        int ten = Mathf.FloorToInt(f/10)%10;
        int one = Mathf.FloorToInt(f)%10;
        int tenths = Mathf.FloorToInt(f*10)%10;
        int hundredths = Mathf.FloorToInt(f*100)%10;

        timeString[0] = (char)(hundred!=0 ? 48+hundred : 32);
        timeString[1] = (char)((hundred!=0 || ten!=0) ? 48+ten : 32);
        timeString[2] = (char)(48+one);

        timeString[4] = (char)(48+tenths);
        timeString[5] = (char)(48+hundredths);
    }

    public void TooglePause(){
        if(l.GetState()==Logic.GameState.Playing){
            paused = !paused;
            Time.timeScale = paused ? 0 : 1;
            anim.SetBool("pause",paused);
            // -80 dB mutes the mixer; unpausing restores the volumes read in Start.
            music.SetFloat("MasterVolume",paused ? -80 : musicVolume);
            sounds.SetFloat("MasterVolume",paused ? -80 : soundVolume);
        }
    }

    public void Quit(){
        // When reached from Escape the game is paused here, so this call resumes it and resets
        // timeScale before the previous scene by build index loads.
        TooglePause();
        l.Lose();
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex-1);
    }

    void OnApplicationFocus(bool focus){
        // UnityEditor lost the focus always, so im not able to modify the scene correctly
        if(Application.isEditor)
            return;
        // Only an unpaused running game pauses on focus loss; regaining focus does not resume it.
        if (l.GetState() == Logic.GameState.Playing && !focus && !paused)
            {
            TooglePause();
        }
    }
}
