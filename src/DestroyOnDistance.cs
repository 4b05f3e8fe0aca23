using UnityEngine;

public class DestroyOnDistance : MonoBehaviour
{
    float radius = 40;

    public bool isPreset = false;
    RailPreset preset;
    
    // Start is called before the first frame update
    void Start()
    {
        if (isPreset) preset = gameObject.GetComponent<RailPreset>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!isPreset) {
            if (Camera.main.transform.position.x - transform.position.x > radius) {
                Destroy(gameObject);
            }
        }
        else {
            if (Camera.main.transform.position.x - preset.exits[0].gameObject.transform.position.x > radius - radius * 0.1f) Destroy(gameObject);
        }
    }
}
