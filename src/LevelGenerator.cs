/*
 * Builds track ahead of the camera: Update spawns rail presets while the last one's first exit is
 * closer than generationRadius. Each preset is placed at the end of the previous one, offset by
 * its width and outHeight. The last preset's exit count picks the next preset's group, and
 * l.GetTimeFactor sets the odds of the s-prefixed and ramp pieces. Each accepted preset's limits
 * go to BackgroundGenerator.Generate, with its height as the base.
 */
using UnityEngine;

public class LevelGenerator : MonoBehaviour
{
    [System.Serializable]
    public class PresetsHolder {
        public GameObject[] p1x; //para todas as plataformas de 1 step
        public GameObject[] p2x; //2 steps (-1, 0, 1)
        public GameObject[] p3x; //3 out 3 in
        public GameObject[] p3ox; //3 out, 2 in
        public GameObject[] r2x; //ramps que selam uma subida plataforma
        public GameObject[] r3x; //ramps que selam uma subida plataforma
        public GameObject s1, s2, s3, s3o;
    }
    public PresetsHolder presets;

    public float generationRadius = 25;

    private RailPreset lastPreset;
    private Logic l;
    private BackgroundGenerator back;
    private bool firstTime = true;

    /// <summary>
    /// back.Init runs here, so the background grid is filled before GeneratePreset first calls
    /// Generate from Update.
    /// </summary>
    void Awake() {
        lastPreset = GameObject.FindGameObjectWithTag("Start").GetComponent<RailPreset>();
        l = GameObject.FindGameObjectWithTag("Logic").GetComponent<Logic>();
        back = GameObject.FindGameObjectWithTag("Background").GetComponent<BackgroundGenerator>();
        back.Init();
    }

    // Update is called once per frame
    void Update()
    {
        while (lastPreset.exits[0].gameObject.transform.position.x - Camera.main.transform.position.x < generationRadius) GenerateNextPreset();
    }

    void GenerateNextPreset() {
        if (firstTime) {
            firstTime = false;
            // The first call places four s1 presets before any random choice.
            for (int i = 0; i < 4; i++) {
                GeneratePreset(presets.s1);
            }
            return;
        }
        // Odds of the s and ramp pieces: GetTimeFactor 0 gives 0.75, 0.5 gives 0.5, 1.5 or more
        // gives 0.
        float timeFactor = 0.5f * (1.5f - Mathf.Min(1.5f, l.GetTimeFactor()));
        float rnd;
        switch (lastPreset.exits.Length) {
            case 1:
                rnd = Random.Range(0f, 1f);
                if (rnd < timeFactor) GeneratePreset(presets.s1);
                else GeneratePreset(presets.p1x[Random.Range(0, presets.p1x.Length)]);
                break;
            case 2:
                if (lastPreset.exits[1].height - lastPreset.exits[0].height == 1) {
                    rnd = Random.Range(0f, 1f);
                    if (rnd < timeFactor) {
                        // Rescales rnd to 0..1 within the chosen share, so ramp and s2 are equally
                        // likely.
                        rnd /= timeFactor;
                        if (rnd < 0.5f) GeneratePreset(presets.r2x[Random.Range(0, presets.r2x.Length)]);
                        else GeneratePreset(presets.s2);
                    }
                    else GeneratePreset(presets.p2x[Random.Range(0, presets.p2x.Length)]);
                }
                else {
                    rnd = Random.Range(0f, 1f);
                    if (rnd < timeFactor) GeneratePreset(presets.s3o);
                    else GeneratePreset(presets.p3ox[Random.Range(0, presets.p3ox.Length)]);
                }
                break;
            case 3:
                rnd = Random.Range(0f, 1f);
                if (rnd < timeFactor) {
                    rnd /= timeFactor;
                    if (rnd < 0.5f) GeneratePreset(presets.r3x[Random.Range(0, presets.r3x.Length)]);
                    else GeneratePreset(presets.s3);
                }
                else GeneratePreset(presets.p3x[Random.Range(0, presets.p3x.Length)]);
                break;
        }
    }

    private void GeneratePreset(GameObject preset) {
        GameObject tmp_preset;

        tmp_preset = Instantiate(preset, gameObject.transform.position, gameObject.transform.rotation);
        RailPreset setUpPreset = tmp_preset.GetComponent<RailPreset>();
        
        tmp_preset.transform.parent = gameObject.transform;
        tmp_preset.transform.localPosition = lastPreset.gameObject.transform.localPosition + new Vector3(lastPreset.width, lastPreset.outHeight, 0);

        // A preset whose entry count differs from the last preset's exit count is destroyed and
        // lastPreset stays, so Update's loop draws again.
        if (lastPreset.exits.Length != setUpPreset.enterings.Length) {
            Destroy(tmp_preset);
            return;
        }

        lastPreset = setUpPreset;
        back.Generate(setUpPreset.limits, tmp_preset.transform.localPosition.y);
    }

    
}
