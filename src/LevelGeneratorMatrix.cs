/*
 * Streams rail pieces ahead of the main camera and picks each next piece from the PersistentLevel
 * tables. The choice is weighted by a 4x4x4 probability table, indexed by the entry and exit shape
 * of the previous piece. Awake normalizes that table, caches how many presets each world has per
 * shape pair, and finds the start piece, Logic and BackgroundGenerator. Update then calls
 * GenerateNextBiasedPreset until the last piece's first exit is far enough ahead. Every placement
 * goes through GeneratePreset, which chains the new piece onto lastPreset and passes it to the
 * background generator.
 */
using UnityEngine;

public class LevelGeneratorMatrix : MonoBehaviour
{
    private PersistentLevel presets;
    private Logic l;
    private RailPreset lastPreset;
    /// <summary>
    /// Set in Awake so that the first generation call lays three straight s1 pieces before anything
    /// else.
    /// </summary>
    private bool restarted;

    private BackgroundGenerator back;

    public float generationRadius = 25f;

    /// <summary>
    /// worldSizes[world, entry shape, exit shape] holds the length of the matching preset array, in
    /// the same order GetWorldPreset switches on.
    /// </summary>
    private int[,,] worldSizes;

    /// <summary>
    /// Indexed [entry shape of last piece, exit shape of last piece, exit shape to pick next], with
    /// shape codes from LastPresetExits. The values are raw weights until Awake divides each row by
    /// its sum.
    /// </summary>
    private float[,,] probabilityMatrix = 
        {{{ 0.25f, 1f, 1f, 1f}, { 0.5f, 0.75f, 1f, 1f}, { 0.5f, 1f, 0.75f, 1f}, 
        { 0.5f, 1f, 1f, 0.75f }}, {{ 0.75f, 0.5f, 1f, 0.75f}, { 1f, 0.25f, 1f, 1f }, 
        { 1f, 0.5f, 0.75f, 1f}, { 1f, 0.5f, 1f, 0.75f } }, { { 0.75f, 1f, 0.5f, 0.75f}, 
        { 1f, 0.75f, 0.5f, 0.75f }, { 1f, 1f, 0.25f, 0.5f}, { 1f, 1f, 0.5f, 0.75f} }, 
        { { 0.75f, 1f, 0.75f, 0.5f }, { 1f, 0.75f, 0.75f, 0.5f}, { 1f, 1f, 0.5f, 0.5f}, { 1f, 1f, 0.75f, 0.25f } } };

    /// <summary>
    /// True at start and after GenerateTransition, so the next generation call places the intro
    /// pieces instead of a random one.
    /// </summary>
    private bool firstTime = true;
    private float maxDifficulty;
    /// <summary>
    /// Exponential moving average of the difficulty of placed pieces, where each new piece weighs
    /// 0.3.
    /// </summary>
    private float currentDifficulty;

    void Awake()
    {
        // Normalizes every row so its four entries sum to 1, as the roulette in GetBiasedPreset
        // requires. Example: {0.25, 1, 1, 1} sums to 3.25 and becomes about {0.077, 0.308, 0.308,
        // 0.308}.
        for (int j = 0; j < 4; j++)
        {
            for (int i = 0; i < 4; i++)
            {
                float denom = 0;
                for (int r = 0; r < 4; r++)
                {
                    denom += probabilityMatrix[j, i, r];
                }
                for (int r = 0; r < 4; r++)
                {
                    probabilityMatrix[j, i, r] /= denom;
                }
            }
        }
        lastPreset = GameObject.FindGameObjectWithTag("Start").GetComponent<RailPreset>();
        l = GameObject.FindGameObjectWithTag("Logic").GetComponent<Logic>();
        back = this.gameObject.GetComponent<BackgroundGenerator>();
        // Presets live on the Logic object, so l must be found first.
        presets = l.gameObject.GetComponent<PersistentLevel>();

        // Runs before any back.Generate call that GeneratePreset makes.
        back.Init();

        // One slot per world in presets.world; the two inner indexes are the entry and exit shape
        // codes.
        worldSizes = new int[presets.world.Length,4,4];
        for(int i = 0; i < presets.world.Length; i++)
        {
            worldSizes[i, 0, 0] = presets.world[i].p1x1.Length;
            worldSizes[i, 0, 1] = presets.world[i].p1x2.Length;
            worldSizes[i, 0, 2] = presets.world[i].p1x3.Length;
            worldSizes[i, 0, 3] = presets.world[i].p1x3o.Length;
            worldSizes[i, 1, 0] = presets.world[i].p2x1.Length;
            worldSizes[i, 1, 1] = presets.world[i].p2x2.Length;
            worldSizes[i, 1, 2] = presets.world[i].p2x3.Length;
            worldSizes[i, 1, 3] = presets.world[i].p2x3o.Length;
            worldSizes[i, 2, 0] = presets.world[i].p3x1.Length;
            worldSizes[i, 2, 1] = presets.world[i].p3x2.Length;
            worldSizes[i, 2, 2] = presets.world[i].p3x3.Length;
            worldSizes[i, 2, 3] = presets.world[i].p3x3o.Length;
            worldSizes[i, 3, 0] = presets.world[i].p3ox1.Length;
            worldSizes[i, 3, 1] = presets.world[i].p3ox2.Length;
            worldSizes[i, 3, 2] = presets.world[i].p3ox3.Length;
            worldSizes[i, 3, 3] = presets.world[i].p3ox3o.Length;
        }
        restarted = true;
    }

    public void Reset()
    {
        // Re-anchors the chain to the object tagged Start; firstTime and restarted are left
        // unchanged.
        lastPreset = GameObject.FindGameObjectWithTag("Start").GetComponent<RailPreset>();
    }

    void Update()
    {
        back.CheckYPosition();
        maxDifficulty = l.GetSpeedFactor() * 7f;
        // Keeps adding pieces until the last piece's first exit is at least generationRadius plus
        // twice the speed factor ahead of the camera. Example: radius 25 and speed factor 1.5 give
        // 28 units. A rejected piece leaves lastPreset unchanged, so the loop simply tries again.
        while (lastPreset.exits[0].gameObject.transform.position.x - Camera.main.transform.position.x
                    < generationRadius + 2f * l.GetSpeedFactor())
        {
            GenerateNextBiasedPreset();
        }
    }

    public void GenerateTransition(int nextWorld)
    {
        // A piece with two or three exits gets a matching mutater piece first; a piece with one
        // exit gets none.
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
        // The background switches to nextWorld at the height of the first straight piece. After
        // four more straight pieces it gets -1 at the new height.
        back.SetTransitionTo(nextWorld, lastPreset.transform.localPosition.y);
        for (int i = 0; i < 4; i++)
        {
            GeneratePreset(presets.s1);
        }
        back.SetTransitionTo(-1, lastPreset.transform.localPosition.y);
        firstTime = true;
    }

    private void GenerateNextBiasedPreset()
    {
        // On the first call after Awake, three straight pieces come before the intro logic below.
        if (restarted)
        {
            for (int i = 0; i < 3; i++)
            {
                GeneratePreset(presets.s1);
            }
            restarted = false;
        }
        if (firstTime)
        {
            // Worlds 0 to 2 add their intro piece in mode 0; any other world or mode only gets a
            // straight piece.
            switch (l.world)
            {
                case 0:
                    GeneratePreset(presets.s1);
                    if (l.GetMode() == 0)
                        GeneratePreset(presets.w0intro);
                    break;
                case 1:
                    GeneratePreset(presets.s1);
                    if (l.GetMode() == 0)
                        GeneratePreset(presets.w1intro);
                    break;
                case 2:
                    GeneratePreset(presets.s1);
                    if (l.GetMode() == 0)
                        GeneratePreset(presets.w2intro);
                    break;
                default:
                    GeneratePreset(presets.s1);
                    break;
            }
            firstTime = false;
        }
        else
        {
            // r is the chance of a straight piece: mode 0 gives 0.4, mode 1 gives 0.25, and mode 2
            // or any other mode gives 0.1.
            float r = 0.1f;
            switch (l.GetMode())
            {
                case 0:
                    r = 0.4f;
                    break;
                case 1:
                    r = 0.25f;
                    break;
                case 2:
                    r = 0.1f;
                    break;
            }
            // Scales the chance down as the time factor grows. Example: mode 1 with a time factor
            // of 0.4 gives 0.25 × 0.8 = 0.2; from 1.2 upward r is 0 and straight pieces stop.
            r *= (1.2f - Mathf.Min(1.2f, l.GetTimeFactor()));

            if (Random.Range(0.0f, 1.0f) < r)
                GenerateStraightPreset(LastPresetExits());
            else
                GeneratePreset(GetBiasedPreset(LastPresetEnterings(), LastPresetExits()));
        }

        // Each new piece moves the average 30% toward its difficulty, read as an integer.
        currentDifficulty *= 0.7f;
        currentDifficulty += 0.3f * (int)lastPreset.difficulty;
    }

    private int LastPresetEnterings()
    {
        // Shape codes: one rail is 0, two rails one height step apart is 1, two rails at any other
        // spacing is 3, and three rails is 2. Any other count falls back to 0.
        switch (lastPreset.enterings.Length)
        {
            case 1:
                return 0;
            case 2:
                if (lastPreset.enterings[1].height - lastPreset.enterings[0].height == 1)
                    return 1;
                else
                    return 3;
            case 3:
                return 2;
            default:
                return 0;
        }
    }

    private int LastPresetExits()
    {
        // Uses the same shape codes as LastPresetEnterings, but reads the exits.
        switch (lastPreset.exits.Length)
        {
            case 1:
                return 0;
            case 2:
                if (lastPreset.exits[1].height - lastPreset.exits[0].height == 1)
                    return 1;
                else
                    return 3;
            case 3:
                return 2;
            default:
                return 0;
        }
    }

    private void GenerateStraightPreset(int height)
    {
        // Picks the straight piece whose shape matches the given exit code; an unknown code places
        // nothing.
        switch (height)
        {
            case 0:
                GeneratePreset(presets.s1);
                break;
            case 1:
                GeneratePreset(presets.s2);
                break;
            case 2:
                GeneratePreset(presets.s3);
                break;
            case 3:
                GeneratePreset(presets.s3o);
                break;
            default:
                break;
        }
    }

    private GameObject GetBiasedPreset(int ent, int ext)
    {
        // Highest world index to draw from. It is min(2, world) plus three per mode, capped at the
        // last world. Example: world 1 in mode 1 gives 4, or less if fewer worlds exist.
        int maxWorld = Mathf.Min(presets.world.Length - 1, Mathf.Min(2, l.world) + l.GetMode() * 3);
        float r = Random.Range(0.0f, 1.0f);
        int nextExits = 0;
        // Roulette over the normalized row; the cap at 3 sends any rounding remainder to the last
        // shape. Example: row {0.077, 0.308, 0.308, 0.308} with r = 0.5 reduces r to 0.423, then
        // 0.115, and stops at nextExits = 2.
        while (nextExits < 3 && r > probabilityMatrix[ent, ext, nextExits])
        {
            r -= probabilityMatrix[ent, ext, nextExits];
            nextExits++;
        }
        // Pools the presets of every allowed world, so a world with more presets is picked more
        // often.
        int totalPresets = 0;
        for(int i = 0; i <= maxWorld; i++)
        {
            totalPresets += worldSizes[i, ext, nextExits];
        }
        int whichOne = Random.Range(0, totalPresets);
        int chosenWorld = 0;
        // Walks through the worlds, subtracting each world's count. Example: counts {3, 5} and
        // whichOne 4 land on world 1, index 1.
        while (whichOne >= worldSizes[chosenWorld, ext, nextExits])
        {
            whichOne -= worldSizes[chosenWorld, ext, nextExits];
            chosenWorld++;
        }
        return GetWorldPreset(chosenWorld, ext, nextExits, whichOne);
    }

    private GameObject GetWorldPreset(int world, int enter, int exits, int which)
    {
        // Maps the entry and exit codes to the matching preset array. Any code outside 0 to 3
        // returns null, which GeneratePreset ignores.
        switch (enter)
        {
            case 0:
                switch (exits)
                {
                    case 0:
                        return presets.world[world].p1x1[which];
                    case 1:
                        return presets.world[world].p1x2[which];
                    case 2:
                        return presets.world[world].p1x3[which];
                    case 3:
                        return presets.world[world].p1x3o[which];
                    default:
                        return null;
                }
            case 1:
                switch (exits)
                {
                    case 0:
                        return presets.world[world].p2x1[which];
                    case 1:
                        return presets.world[world].p2x2[which];
                    case 2:
                        return presets.world[world].p2x3[which];
                    case 3:
                        return presets.world[world].p2x3o[which];
                    default:
                        return null;
                }
            case 2:
                switch (exits)
                {
                    case 0:
                        return presets.world[world].p3x1[which];
                    case 1:
                        return presets.world[world].p3x2[which];
                    case 2:
                        return presets.world[world].p3x3[which];
                    case 3:
                        return presets.world[world].p3x3o[which];
                    default:
                        return null;
                }
            case 3:
                switch (exits)
                {
                    case 0:
                        return presets.world[world].p3ox1[which];
                    case 1:
                        return presets.world[world].p3ox2[which];
                    case 2:
                        return presets.world[world].p3ox3[which];
                    case 3:
                        return presets.world[world].p3ox3o[which];
                    default:
                        return null;
                }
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
            // Set after parenting, so the offset of the previous piece's width and outHeight is in
            // the generator's local space.
            current.transform.localPosition = lastPreset.gameObject.transform.localPosition 
                + new Vector3(lastPreset.width, lastPreset.outHeight, 0f);
            // A piece whose entrance count differs from the last piece's exit count is destroyed.
            // lastPreset stays unchanged, so Update tries again.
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
