/*
 * Keeps the main camera ahead of the train and sizes it so the visible width scales with Logic's
 * mode, with an optional shake. CheckCameraFactor sets the orthographic size and the margin, and
 * it reruns whenever the pixel resolution changes. Update places the camera margin units to the
 * right of the train, eases it vertically toward the train, and blends in random shake offsets.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    Transform player;

    public Vector2 camScale;

    // Something to tweak
    public float wantedLeftPercentage = 25;

    // Internal
    private float margin;
    private float ratio;

    // Shake
	float shakingTime = 0.5f;
	Vector2 shakeAmount=new Vector2(0.7f,0.7f);
	float lastShake;
	float factor;

	bool shake;
    Vector3 shakePosition;
    Vector3 rightPosition;

    Logic l;

    Vector2Int res;

    // Use this for initialization
	void Start () {
        player = GameObject.FindGameObjectWithTag("Train").transform;
        l = GameObject.FindGameObjectWithTag("Logic").GetComponent<Logic>();
        CheckCameraFactor();
        rightPosition.x=player.position.x+margin;
        rightPosition.y=player.position.y;
        rightPosition.z=transform.position.z;
	}

	// Update is called once per frame
	void Update ()
    {
        if(Camera.main.pixelWidth!=res.x || Camera.main.pixelHeight!=res.y){
            CheckCameraFactor();
        }
        // With the default 25%, margin*2 equals half the visible width, so the left edge of the
        // view never goes below world x 0.
        rightPosition.x=Mathf.Max(margin*2,player.position.x+margin); 
        rightPosition.y=Mathf.Lerp(rightPosition.y,player.position.y,Time.deltaTime);
        rightPosition.z=transform.position.z;

		if (shake && Time.time - lastShake < shakingTime)
		{
			shakePosition.x = rightPosition.x + Random.Range(-shakeAmount.x, shakeAmount.x);
			shakePosition.y = rightPosition.y + Random.Range(-shakeAmount.y, shakeAmount.y);
            shakePosition.z =rightPosition.z;
			// The random offset fades toward the rest position as the shake ages and reaches it at
			// shakingTime.
			transform.position= Vector3.Lerp(shakePosition,rightPosition,(Time.time-lastShake)/shakingTime);
		}
		else
		{
			shake=false;
            transform.position = rightPosition;
		}

    }

    void Shake(Vector2 newShake)
    {
        lastShake=Time.time;
		shake = true;
        shakeAmount = newShake;
    }

    void CheckCameraFactor()
    {
        res=new Vector2Int(Camera.main.pixelWidth,Camera.main.pixelHeight);
        ratio = (float)res.x / (float)res.y;
        factor = l.GetMode();
        factor = factor * 0.25f;
        factor++;
        // Factor is 1 + mode*0.25. Example: camScale.x 15, mode 0 and a 1920x1080 screen give
        // w_total 20, margin 5, a vertical size of 11.25 and an orthographicSize of 5.625, which
        // leaves the train 25% from the left edge.
        float w_total = camScale.x * factor * 100 / (100 - wantedLeftPercentage); // Camera's frustum total horizontal world positions
        float horizontalFOV = w_total / ratio; // New vertical fov
        margin = w_total * wantedLeftPercentage / 100;
        Camera.main.orthographicSize = horizontalFOV / 2;
    }
}
