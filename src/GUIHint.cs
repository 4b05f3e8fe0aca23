/*
 * Shows control hints in mode 0 when the GUI preference is on. It removes itself once both the
 * front and back controls have been used while playing, or once the game is lost. On desktop, the
 * arrow objects are removed at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIHint : MonoBehaviour {

    Logic l;

    public GameObject arrowBack;
    public GameObject arrowFront;

    bool leftPressed=false,rightPressed=false;
    float time=0;

    public Text text;

    // Use this for initialization
	void Start () {
        l = GameObject.FindGameObjectWithTag("Logic").GetComponent<Logic>();
        text.text = "";
        if(!l.prefs.guiOn || l.GetMode()!=0){
            Clean();
            return;
        }
        if(!Application.isMobilePlatform){
            Destroy(arrowFront);
            Destroy(arrowBack);
        }
    }
	
	// Update is called once per frame
	void Update () {
        // To start showing this time delay is needed, not a hudge one but necessary
		if(l.GetState()==Logic.GameState.Playing && time>0.2f){
            if(!rightPressed && Control.frontState!=0){
                rightPressed=true;
                Destroy(arrowFront);
            }
            if(!leftPressed && Control.backState!=0){
                leftPressed=true;
                Destroy(arrowBack);
            }
            if(rightPressed && leftPressed){
                Clean();
            }
        }
        else if(l.GetState()==Logic.GameState.Lost){
            Clean();
        }
        else{
            time+=Time.deltaTime;
        }
	}

    void Clean(){
        Destroy(gameObject);
        // Destroyed Unity objects compare equal to null, so arrows already removed are skipped.
        if(arrowFront!=null)
            Destroy(arrowFront);
        if(arrowBack!=null)
            Destroy(arrowBack);
    }
}
