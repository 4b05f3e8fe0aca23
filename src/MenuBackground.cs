/*
 * Builds and scrolls the world-selection background. Start copies a pattern texture, spawns one
 * parallax anchor per level from PersistentBackground's anchor, fills the anchors with sprite
 * blocks and repeats the rail every eight rows. The selected world is an index from 0 to 3 that
 * Change, the arrow keys and the unlock check move. Update eases currentY between the old and new
 * world heights over interpolationTime seconds and passes it to every anchor. CheckButtons mirrors
 * unlock state onto the up and down arrows; MenuRails also calls it when the train changes.
 */
using UnityEngine;

public class MenuBackground : MonoBehaviour {
    public Texture2D patternTexture;
    Color32[] pattern;
    public GameObject rail;

    /// <summary>
    /// Only the y of this default is kept; Start replaces x with this object's x and then divides
    /// both by the anchor's world scale.
    /// </summary>
    Vector2 basePos = new Vector2(23f, -6.5f);

    // Background
    PersistentBackground bg;

    // Camera anchors
    GameObject[] anchors;
    ParallaxBackground[] anch;
    /// <summary>
    /// Vertical offset given to every anchor; world w sits at w * 8 * 1.815 = w * 14.52.
    /// </summary>
    float currentY;

    public int world;
    /// <summary>
    /// World index the running interpolation starts from.
    /// </summary>
    int previousY;

    float t;
    float interpolationTime = 0.35f;
    bool interpolating;

    public Animator upWorld;
    public Animator downWorld;
    public GameObject upLock;
    public GameObject downLock;
    public MenuRails menuRails;
    /// <summary>
    /// Direction of the last change request, which gives Inertia its sign.
    /// </summary>
    bool wasUp;

    Logic l;

    public AudioClip changeSound;

    void Start () {
        // Logic
        l = GameObject.FindGameObjectWithTag ("Logic").GetComponent<Logic> ();

        // Create background
        basePos.x = transform.position.x;
        bg = GameObject.FindGameObjectWithTag("Logic").GetComponent<PersistentBackground>();
        // Converting to Color32 makes the red channel a byte that can index bg.sprites.
        Color[] p = patternTexture.GetPixels();
        pattern = new Color32[p.Length];
        for(int i = 0; i < p.Length; ++i) {
            pattern[i] = p[i];
        }

        // Anchors
        anchors = new GameObject[Values.parallaxLevels];
        anch = new ParallaxBackground[Values.parallaxLevels];
        anchors[0] = Instantiate(bg.anchor);
        anch[0] = anchors[0].GetComponent<ParallaxBackground>();
        // Level 0 keeps the unscaled anchor, and level i gets factor^i on each axis. For example,
        // with a factor of 0.5 level 1 gets 0.5 and level 2 gets 0.25. The last level instead gets
        // 2 - factor.
        Vector2 parallax = new Vector2(1 * Values.parallaxFactorX, 1 * Values.parallaxFactorY);
        for(int i = 1; i < anchors.Length; ++i) {
            if (i == anchors.Length - 1) {
				parallax.y = 2 - Values.parallaxFactorY * 1;
				parallax.x = 2 - Values.parallaxFactorX * 1;
			}
            anchors[i] = Instantiate(bg.anchor);
            // Rescale
            Vector3 scale = anchors[i].transform.localScale;
            scale.y = bg.anchor.transform.localScale.y * parallax.y;
            scale.x = bg.anchor.transform.localScale.x * parallax.x;
            anchors[i].transform.localScale = scale;

            anch[i] = anchors[i].GetComponent<ParallaxBackground>();
            anch[i].parallax = parallax;
            parallax.x *= Values.parallaxFactorX;
            parallax.y *= Values.parallaxFactorY;
        }
        // Converts basePos from world units into the local units of an unscaled anchor.
        basePos.x /= bg.anchor.transform.lossyScale.x;
        basePos.y /= bg.anchor.transform.lossyScale.y;

        // Create level
        for(int i = 0; i < patternTexture.width; ++i) {
            // j starts at -1 to add one extra row below the texture, which reuses row 0's pixel
            // through Mathf.Max(0, j).
            for(int j = -1; j < patternTexture.height; ++j) {

                // Create background
                Sprite[] sprites = bg.sprites[pattern[i + Mathf.Max(0,j) * patternTexture.width].r];
                for(int k = 0; k < sprites.Length; ++k) {
                    if(sprites[k] != null) {
                        GameObject obj = GameObject.Instantiate(bg.backgroundBlocks[k]);
                        obj.transform.parent = anchors[k].transform;
                        obj.transform.localPosition = new Vector3(basePos.x + i + 0.5f, basePos.y + j + 0.5f);
                        // Every level except the last is scaled by inverseBackgroundScale times
                        // that level's x parallax.
                        if (k != Values.parallaxLevels - 1) {
                            obj.transform.localScale = Values.inverseBackgroundScale * bg.parallaxes [k].parallax.x;
                        }
                        obj.GetComponent<SpriteRenderer>().sprite = sprites[k];
                    }
                }

                // Create rail
                if (i == 0 && (j-3)%8 == 0) {
                    GameObject rail;
                    if (j == 3) {
                        rail = this.rail;
                    } else {
                        rail = GameObject.Instantiate (this.rail);
                    }
                    rail.transform.parent = anchors [0].transform;
                    rail.transform.localScale = this.rail.transform.localScale;
                    rail.transform.localPosition = this.rail.transform.localPosition + Vector3.up * (8.01f * ((j - 3) / 8));
                }
            }
        }

        // When Logic's selectedWorld differs from the inspector value, the menu animates towards
        // it, capped at 3, starting from previousY, which is still 0.
        if (l.selectedWorld != world) {
            wasUp = l.selectedWorld > world;
            world = Mathf.Min (3, l.selectedWorld);
            t = 0;
            interpolating = true;
            Camera.main.GetComponent<AudioSource>().PlayOneShot(changeSound);
        }

        CheckButtons ();
    }

    void Update () {
        if(interpolating) {
            t += Time.deltaTime;
            if(t >= interpolationTime) {
                t = interpolationTime;
                interpolating = false;
            }
            // Blends the two heights with a cubic in-out ease. For example, moving from world 1 to
            // 2 at half the time gives 14.52 * 0.5 + 29.04 * 0.5 = 21.78.
            currentY = previousY * 8 * 1.815f * (1 - Easing.Cubic.InOut(t/interpolationTime)) + world * 8 * 1.815f * Easing.Cubic.InOut(t/interpolationTime);
        }

        else {
            // All unlocked check
            if (!l.unlocked [menuRails.train, world]) {
                previousY = world;
                while (!l.unlocked [menuRails.train, world] && world > 0) {
                    world--;
                }

                t = 0;
                interpolating = true;
                Camera.main.GetComponent<AudioSource>().PlayOneShot(changeSound);

                CheckButtons ();
            }

            // Key input
            if (Input.GetKeyDown (KeyCode.UpArrow)) {
                Change (true);
            } else if (Input.GetKeyDown (KeyCode.DownArrow)) {
                Change (false);
            }
        }

        // Set baseY
        for (int i = 0; i < anch.Length; ++i) {
            anch [i].SetBaseY (currentY);
        }
    }

    /// <summary>
    /// During a change this returns an eased value, negated after an upward request; when idle it
    /// returns 0.
    /// </summary>
    public float Inertia() {
        if(interpolating) {
            return (wasUp ? -1 : 1) * Easing.Back.Out(t/interpolationTime);
        }
        return 0;
    }

    /// <summary>
    /// Requests are ignored while animating or when the menu is locked. Going up needs world below
    /// 3 and the next world unlocked for the current train; going down only needs world above 0.
    /// wasUp is set even when the move is refused.
    /// </summary>
    public void Change(bool up) {
        wasUp = up;
        if(!interpolating && l.GetState() != Logic.GameState.MenuLocked) {
            if (up && world < 3 && l.unlocked [menuRails.train, Mathf.Min(3,world + 1)]) {
                previousY = world;
                world++;
                t = 0;
                interpolating = true;
                Camera.main.GetComponent<AudioSource>().PlayOneShot(changeSound);
            }
            else if(!up && world > 0) {
                previousY = world;
                world--;
                t = 0;
                interpolating = true;
                Camera.main.GetComponent<AudioSource>().PlayOneShot(changeSound);
            }
            CheckButtons ();
        }
    }

    public void CheckButtons() {
        // The world == 3 test comes first, so unlocked is never indexed at world 4. At world 3 no
        // lock is shown, while a locked next world below 3 shows the lock.
        if (world == 3 || !l.unlocked [menuRails.train, world + 1]) {
            upWorld.SetBool ("enabled", false);
            upLock.SetActive (world != 3);
        } else {
            upWorld.SetBool ("enabled", true);
            upLock.SetActive (false);
        }

        if (world == 0) {
            downWorld.SetBool ("enabled", false);
        }
        else {
            downWorld.SetBool ("enabled", true);
        }
    }
}
