/*
 * Streams rail pieces ahead of the main camera, choosing each next piece by the last piece's exit
 * shape alone. With a chance set by mode and time factor it places a straight or r2x/r3x piece.
 * Otherwise it picks uniformly from the matching p1x, p2x, p3x or p3ox lists of worlds 0 to min(2,
 * world). The first call after Awake or GenerateTransition lays four straight pieces and the world
 * intro. GeneratePreset chains each piece and passes it to the background generator, as in the
 * matrix generator.
 */
using UnityEngine;

public class LevelGeneratorProgressive : MonoBehaviour
{
    private PersistentLevel presets;
    private Logic l;
    private RailPreset lastPreset;
    private BackgroundGenerator back;

    public float generationRadius = 25f;

    /// <summary>
    /// worldSizes[world, shape] holds the length of p1x, p2x, p3x or p3ox, using shape codes 0 to 3
    /// in that order.
    /// </summary>
    private int[,] worldSizes;

    private bool firstTime = true;
    private float maxDifficulty;
    private float currentDifficulty;

    void Awake()
    {
        lastPreset = GameObject.FindGameObjectWithTag("Start").GetComponent<RailPreset>();
        l = GameObject.FindGameObjectWithTag("Logic").GetComponent<Logic>();
        back = this.gameObject.GetComponent<BackgroundGenerator>();
        presets = l.gameObject.GetComponent<PersistentLevel>();

        back.Init();

        worldSizes = new int[presets.world.Length, 4];
        for (int i = 0; i < presets.world.Length; i++)
        {
            worldSizes[i, 0] = presets.world[i].p1x.Length;
            worldSizes[i, 1] = presets.world[i].p2x.Length;
            worldSizes[i, 2] = presets.world[i].p3x.Length;
            worldSizes[i, 3] = presets.world[i].p3ox.Length;
        }
    }

    public void Reset()
    {
        lastPreset = GameObject.FindGameObjectWithTag("Start").GetComponent<RailPreset>();
    }

    void Update()
    {
        back.CheckYPosition();
        maxDifficulty = l.GetSpeedFactor() * 7f;
        // Generates until the last piece's first exit is generationRadius plus twice the speed
        // factor ahead of the camera.
        while (lastPreset.exits[0].gameObject.transform.position.x - Camera.main.transform.position.x
                    < generationRadius + 2f * l.GetSpeedFactor())
        {
            GenerateNextPreset();
        }
    }

    public void GenerateTransition(int nextWorld)
    {
        // Two or three exits get a matching mutater piece; a single exit gets none.
        switch (lastPreset.exits.Length)
        {
            case 2:
                if (lastPreset.exits[1].height - lastPreset.exits[0].height == 1)
                    GeneratePreset(presets.mutaters.p2x[0]);
                else
                    GeneratePreset(presets.mutaters.p3ox[0]);
                break;
            case 3:
                GeneratePreset(presets.mutaters.p3x[0]);
                break;
        }
        GeneratePreset(presets.s1);
        // The background switches at the first straight piece and gets -1 after four more straight
        // pieces.
        back.SetTransitionTo(nextWorld, lastPreset.transform.localPosition.y);
        for (int i = 0; i < 4; i++)
        {
            GeneratePreset(presets.s1);
        }
        back.SetTransitionTo(-1, lastPreset.transform.localPosition.y);
        firstTime = true;
    }

    private void GenerateNextPreset()
    {
        if (firstTime)
        {
            // Four straight pieces, then the intro for worlds 0 to 2 in every mode; other worlds
            // get no intro.
            for (int i = 0; i < 4; i++)
            {
                GeneratePreset(presets.s1);
            }
            switch (l.world)
            {
                case 0:
                    GeneratePreset(presets.w0intro);
                    break;
                case 1:
                    GeneratePreset(presets.w1intro);
                    break;
                case 2:
                    GeneratePreset(presets.w2intro);
                    break;
            }
            firstTime = false;
        }
        else
        {
            // The chance of taking the straight or r-piece branch below: mode 0 gives 0.5, mode 1
            // gives 0.25, and mode 2 or any other mode gives 0.125.
            float difficulty = 0.125f;
            switch (l.GetMode())
            {
                case 0:
                    difficulty = 0.5f;
                    break;
                case 1:
                    difficulty = 0.25f;
                    break;
                case 2:
                    difficulty = 0.125f;
                    break;
            }
            // Example: mode 0 with a time factor of 0.5 gives 0.5 × 1.0 = 0.5; from 1.5 upward the
            // chance is 0.
            difficulty *= (1.5f - Mathf.Min(1.5f, l.GetTimeFactor()));

            switch (lastPreset.exits.Length)
            {
                case 1:
                    if (Random.Range(0.0f, 1.0f) < difficulty)
                        GeneratePreset(presets.s1);
                    else
                        GeneratePreset(GetRandomPreset(0));
                    break;
                case 2:
                    if (lastPreset.exits[1].height - lastPreset.exits[0].height == 1)
                    {
                        float random = Random.Range(0.0f, 1.0f);
                        if (random < difficulty)
                        {
                            // Rescales the hit to [0, 1) so the r2x list and s2 each get half of
                            // it. Example: difficulty 0.4 and random 0.1 give 0.25, which picks
                            // r2x.
                            random /= difficulty;
                            if (random < 0.5f)
                                GeneratePreset(presets.r2x[Random.Range(0, presets.r2x.Length)]);
                            else
                                GeneratePreset(presets.s2);
                        }
                        else
                            GeneratePreset(GetRandomPreset(1));
                    }
                    else
                    {
                        if (Random.Range(0.0f, 1.0f) < difficulty)
                            GeneratePreset(presets.s3o);
                        else
                            GeneratePreset(GetRandomPreset(3));
                    }
                    break;
                case 3:
                    float r = Random.Range(0.0f, 1.0f);
                    if (r < difficulty)
                    {
                        // Same even split as the two-rail case, here between the r3x list and s3.
                        r /= difficulty;
                        if (r < 0.5f)
                            GeneratePreset(presets.r3x[Random.Range(0, presets.r3x.Length)]);
                        else
                            GeneratePreset(presets.s3);
                    }
                    else
                        GeneratePreset(GetRandomPreset(2));
                    break;
            }
        }

        currentDifficulty *= 0.7f;
        currentDifficulty += 0.3f * (int)lastPreset.difficulty;
    }
    
    private GameObject GetRandomPreset(int ins)
    {
        int total = 0;
        int choice = 0;
        // The mode plays no part here, unlike in the matrix generator.
        int maxWorld = Mathf.Min(2, l.world);
        switch (ins)
        { 
            case 0:
                for (int i = 0; i <= maxWorld; i++)
                {
                    total += worldSizes[i, 0];
                }
                // A uniform draw over the pooled lists, cascading through worlds 0, 1 and 2.
                // Example: counts 4 and 6 with choice 7 give world 1, index 3. World 2 is read
                // only when the choice passes the first two counts, which requires maxWorld of 2.
                choice = Random.Range(0, total);
                if (choice < worldSizes[0, 0])
                    return presets.world[0].p1x[choice];
                choice -= worldSizes[0, 0];
                if (choice < worldSizes[1, 0])
                    return presets.world[1].p1x[choice];
                else
                    return presets.world[2].p1x[choice - worldSizes[1, 0]];
            case 1:
                for (int i = 0; i <= maxWorld; i++)
                {
                    total += worldSizes[i, 1];
                }
                choice = Random.Range(0, total);
                if (choice < worldSizes[0, 1])
                    return presets.world[0].p2x[choice];
                choice -= worldSizes[0, 1];
                if (choice < worldSizes[1, 1])
                    return presets.world[1].p2x[choice];
                else
                    return presets.world[2].p2x[choice - worldSizes[1, 1]];
            case 2:
                for (int i = 0; i <= maxWorld; i++)
                {
                    total += worldSizes[i, 2];
                }
                choice = Random.Range(0, total);
                if (choice < worldSizes[0, 2])
                    return presets.world[0].p3x[choice];
                choice -= worldSizes[0, 2];
                if (choice < worldSizes[1, 2])
                    return presets.world[1].p3x[choice];
                else
                    return presets.world[2].p3x[choice - worldSizes[1, 2]];
            case 3:
                for (int i = 0; i <= maxWorld; i++)
                {
                    total += worldSizes[i, 3];
                }
                choice = Random.Range(0, total);
                if (choice < worldSizes[0, 3])
                    return presets.world[0].p3ox[choice];
                choice -= worldSizes[0, 3];
                if (choice < worldSizes[1, 3])
                    return presets.world[1].p3ox[choice];
                else
                    return presets.world[2].p3ox[choice - worldSizes[1, 3]];
            default:
                return null;
        }
    }
    private void GeneratePreset(GameObject preset)
    {
        if (preset != null)
        {
            GameObject current = Instantiate(preset, this.transform.position, 
                this.transform.rotation);
            RailPreset newPreset = current.GetComponent<RailPreset>();
            current.transform.parent = this.transform;
            current.transform.localPosition = lastPreset.gameObject.transform.localPosition 
                + new Vector3(lastPreset.width, lastPreset.outHeight, 0f);
            // A mismatched piece is destroyed and lastPreset stays, so Update's loop tries again.
            if (lastPreset.exits.Length != newPreset.enterings.Length)
            {
                Destroy(current);
                return;
            }
            lastPreset = newPreset;
            back.Generate(newPreset.limits, current.transform.localPosition.y);
            back.CheckYPosition();
        }
    }
}
