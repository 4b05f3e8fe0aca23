/*
 * Each frame, positions a background layer relative to the main camera, scaled by its parallax
 * factors. It adds a vertical offset driven by the music groove and the smoothed control state,
 * and a decaying horizontal swing after death.
 */
using UnityEngine;

public class ParallaxBackground : MonoBehaviour
{
    public Vector2 parallax;
    private Vector3 pos;
    
    private float baseY;
    private float deltaY;
    private float deltaX;
    private float controlDeltaY;
    
    private Logic l;

    // Use this for initialization
    void Start()
    {
        l = GameObject.FindGameObjectWithTag("Logic").GetComponent<Logic>();
    }

    // Update is called once per frame
    void Update()
    {
        // Averages the two control states and smooths them at a rate of 5 per second.
        float ctrlSum = (Control.frontState + Control.backState) / 2f;
        controlDeltaY = Mathf.Lerp(controlDeltaY, ctrlSum, Time.deltaTime * 5f);
        float groove = l.GetMusicGroove(Time.deltaTime);
        float targetDeltaY = Mathf.Sign(controlDeltaY) * groove * 0.5f + groove * controlDeltaY * 0.5f;
        deltaY = Mathf.Lerp(deltaY, targetDeltaY, Time.deltaTime * 5f);
        // A nonzero dead time starts a sine swing that Lerp fades to 0 over 3 seconds.
        if (l.GetDeadTime() != 0)
        {
            deltaX = Mathf.Lerp(Mathf.Sin((Time.time - l.GetDeadTime()) * Mathf.PI), 0f, (Time.time - l.GetDeadTime()) / 3f);
        }
        else
        {
            deltaX = 0f;
        }
        pos = transform.position;
        // A parallax of 0 follows the camera fully and 1 stays at -baseY. Example: parallax.y 0.5,
        // baseY 2 and camera y 10 give -2 + 12 × 0.5 = 4, plus the groove offset.
        pos.y = -baseY + (Camera.main.transform.position.y + baseY) * (1f - parallax.y) + (parallax.y - 1f) * Values.addedParallax * deltaY;
        pos.x = (Camera.main.transform.position.x * (1f - parallax.x)) + (parallax.x - 1f) * Values.addedParallax * deltaX;
        transform.position = pos;
    }

    public void SetBaseY(float newY)
    {
        baseY = newY;
    }
}
