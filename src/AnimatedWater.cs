/*
 * Feeds a water material each frame with the camera position and an offset. The vertical part
 * follows the averaged front and back control state, scaled by the music groove. The horizontal
 * part is a decaying sine that starts once GetDeadTime is nonzero. It writes to sharedMaterial, so
 * every renderer sharing it moves together.
 */
using UnityEngine;

public class AnimatedWater : MonoBehaviour
{

    Vector4 position;
    Logic l;
    Renderer rend;
    float deltaY;
    float controlDeltaY;

    // Start is called before the first frame update
    void Start()
    {
        l = GameObject.FindGameObjectWithTag("Logic").GetComponent<Logic>();
        position = new Vector4();
        rend = GetComponent<Renderer>();
    }

    // Update is called once per frame
    void Update()
    {
        position.x = Camera.main.transform.position.x;
        position.y = Camera.main.transform.position.y;
        position.z = Camera.main.transform.position.z;
        rend.sharedMaterial.SetVector("cameraPosition", position);

        float t = (Control.frontState + Control.backState) / 2f;
        controlDeltaY = Mathf.Lerp(controlDeltaY, t, Time.deltaTime * 5f);

        float groove = l.GetMusicGroove(Time.deltaTime);
        // With controlDeltaY 1 and groove 2 this gives 1 + 1 = 2; Mathf.Sign(0) is 1, so at rest
        // it is still half the groove.
        float rawDeltaY = (Mathf.Sign(controlDeltaY) * groove * 0.5f + (groove * controlDeltaY * 0.5f));
        deltaY = Mathf.Lerp(deltaY, rawDeltaY, Time.deltaTime * 5f);

        float deadFactor = 0;
        if (l.GetDeadTime() != 0) {
            deadFactor = Mathf.Lerp(Mathf.Sin((Time.time - l.GetDeadTime()) * Mathf.PI), 0, (Time.time - l.GetDeadTime()) / 3f);
        } else {
            deadFactor = 0;
        }

        
        rend.sharedMaterial.SetVector("ownPosition", new Vector3(deadFactor*0.25f, deltaY*0.25f, 0f));
    }
}
