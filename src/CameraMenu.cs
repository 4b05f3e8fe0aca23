/*
 * Scrolls the menu camera sideways by mouse or touch drag, with coasting, between minX (where the
 * left edge sits at world x 0) and 15.17. Crossing 1.3 times minX in either direction switches
 * between idle and working and passes the new state to every MoveToPoint in others.
 */
using UnityEngine;

public class CameraMenu : MonoBehaviour {

    public MoveToPoint[] others;
    private float maxX = 15.17f;

    float minX;
    float changeFactor= 1.3f;
    
    Vector3 to;

    float pixelToWorld;

    Vector3 lastMousePos,deltaMousePos;
    Vector3 vel;

    MoveToPoint.PlayerMenuState state;

    Vector2Int res;

    // Use this for initialization
    void Start () {
        RecalculateForResolution();
    }

    void RecalculateForResolution(){
        res = new Vector2Int(Camera.main.pixelWidth,Camera.main.pixelHeight);
        float ratio = (float)res.x / (float)res.y;
        minX=Camera.main.orthographicSize*ratio;
        // World units per pixel, from half the visible width over half the pixel width; for
        // example, size 5 at 1920x1080 gives minX 8.89 and about 0.0093.
        pixelToWorld=minX/(res.x/2);
        to = new Vector3(minX,0,transform.position.z);
        transform.position=to;

    }
	
	// Update is called once per frame
	void Update () {
		if (res.x != Camera.main.pixelWidth || res.y != Camera.main.pixelHeight)
        {
            RecalculateForResolution();
        }
        // Velocity decays every frame, so a released drag coasts to a stop.
        vel = Vector3.Lerp(vel, Vector3.zero, Time.deltaTime * 3);
        if(Input.GetMouseButtonDown(0)){
            MouseDown(Input.mousePosition);
        }
        else if(Input.touchCount>0 && Input.GetTouch(0).phase==TouchPhase.Began){
            MouseDown(Input.GetTouch(0).position);
        }
        else if(Input.GetMouseButton(0) || Input.touchCount>0){
            MouseMove(Input.touchCount>0 ? (Vector3)Input.GetTouch(0).position : Input.mousePosition);
        }
        else{
            to.x+=vel.x*Time.deltaTime;

            // Clearing the delta keeps a finished drag from moving the camera again below.
            deltaMousePos.x=0;
        }
        to.x+=deltaMousePos.x*pixelToWorld;
        to.x=Mathf.Max(minX,Mathf.Min(maxX,to.x));

        transform.position=to;

        switch (state){
        case MoveToPoint.PlayerMenuState.idle:
            // The other objects are told only when the threshold is crossed, not every frame.
            if(to.x>minX*changeFactor){
                state=MoveToPoint.PlayerMenuState.working;
                for(int i=0;i<others.Length;i++){
                    others[i].SetState(state);
                }
            }
            break;
        case MoveToPoint.PlayerMenuState.working:
            if(to.x<=minX*changeFactor){
                state=MoveToPoint.PlayerMenuState.idle;
                for(int i=0;i<others.Length;i++){
                    others[i].SetState(state);
                }
            }
            break;
        }
        
    }

    void MouseDown(Vector3 newPos){
        lastMousePos=newPos;
        deltaMousePos=Vector3.zero;
    }

    void MouseMove(Vector3 newPos){
        // The delta is last minus new, so dragging left moves the camera right.
        deltaMousePos=lastMousePos-newPos;
        lastMousePos=newPos;
        // The smoothed drag speed, in world units per second and clamped to ±30, drives coasting
        // after release.
        vel=vel*0.9f+0.1f*deltaMousePos*pixelToWorld/Time.deltaTime;
        if(Mathf.Abs(vel.x)>30){
            vel.x=30*(vel.x<0?-1:1);
        }
    }
}
