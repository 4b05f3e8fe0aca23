/*
 * Drives a GUI Image that shows the state of the front or back control and jitters while shaking.
 * Start always switches to the desktop sprites. When the GUI preference is off, Start also removes
 * the image, so both update methods do nothing. Update picks the sprite from Control.frontState or
 * Control.backState, and FixedUpdate offsets the position from where it started.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShakeCamera : MonoBehaviour {

	public float shakingTime=0.5f;
	Vector2 shakeAmount=new Vector2(2,2);
	float lastShake;

	bool shake;
    Vector2 shaking;
    Vector3 originalPos;

    public bool front;

    Image image;
    
    public Sprite upTexture;
    public Sprite downTexture;
    public Sprite neutralTexture;
    
    public Sprite upTextureDesktop;
    public Sprite downTextureDesktop;
    public Sprite neutralTextureDesktop;

    bool guiOn=true;

	// Use this for initialization
	void Start () {
        Logic l = GameObject.FindGameObjectWithTag("Logic").GetComponent<Logic>();
        originalPos=transform.position;
        image = GetComponent<Image>();
        if(!l.prefs.guiOn){
            Destroy(image);
            guiOn=false;
        }
        upTexture = upTextureDesktop;
        downTexture = downTextureDesktop;
        neutralTexture = neutralTextureDesktop;
	}
	
    // Update is called once per frame
    void Update()
    {
        if(guiOn){
            int stat = front ? Control.frontState : Control.backState;

            // A state of 1 shows the up sprite, -1 the down sprite, and any other value the
            // neutral one.
            if (stat == 1)
            {
                image.sprite = upTexture;
            }
            else if(stat==-1)
            {
                image.sprite = downTexture;
            }
            else
            {
                image.sprite = neutralTexture;
            }
            if(image.rectTransform.anchoredPosition!=Vector2.zero)
                image.rectTransform.anchoredPosition=Vector2.zero;
        }
    }

    void FixedUpdate () {
        if(guiOn){
            if (shake && Time.time - lastShake < shakingTime)
			{
				// A new random offset is picked each physics step within ±shakeAmount until
				// shakingTime passes, then the offset returns to zero.
				shaking=new Vector2(Random.Range(-shakeAmount.x, shakeAmount.x), Random.Range(-shakeAmount.y, shakeAmount.y));
			}
			else if(shake)
			{
				shake=false;
				shaking = new Vector2(0,0);
			}
            transform.position=new Vector3(originalPos.x+shaking.x,originalPos.y+shaking.y,originalPos.z);
        }
	}

    void Shake(Vector2 newShake){
        lastShake=Time.time;
		shake = true;
        // A new shake restarts the timer and replaces the amount.
        shakeAmount = newShake;
    }
}
