/*
 * Fills a fixed grid of background tiles, currentBackground[column, row, parallax layer] on
 * PersistentBackground, and reuses it as a ring buffer. Generate takes one upper/lower limit pair
 * per column from each new preset, moves the oldest columns to the right and picks their sprites.
 * CheckYPosition recycles rows the same way when the camera changes tile row. AssignSprite picks
 * sprites from l.world or an active transition pattern, and SetSprite applies them to each
 * parallax layer. Init must run before Generate or CheckYPosition, because it looks up l and bg.
 */
using UnityEngine;

public class BackgroundGenerator : MonoBehaviour
{
    /// <summary>
    /// transitionIt is the column inside the transition pattern; transitionTo is the target pattern
    /// (-1 for none); clearing transitioning ends the transition on the next Generate.
    /// </summary>
    int transitionIt = 0;
    bool transitioning = false;
    int transitionTo = -1;
    /// <summary>
    /// Limits of the last two generated columns, stored in absolute height between calls and made
    /// relative to baseY while a call uses them, so neighbours are known across preset boundaries.
    /// </summary>
    Vector2 lastLimit, lastLastLimit;
    /// <summary>
    /// lastsX is the leftmost column slot, the next one moved right; lastsY is the bottom row slot,
    /// the next one moved up.
    /// </summary>
    int lastsX, lastsY;

    Vector2 delta;
    float baseY;

    Logic l;
    PersistentBackground bg;

    public void Init() {
        lastsX = 0;
        lastsY = 0;
        l = GameObject.FindGameObjectWithTag("Logic").GetComponent<Logic>();
        bg = l.gameObject.GetComponent<PersistentBackground>();
        lastLimit = new Vector2(0, 0);
        lastLastLimit = new Vector2(0, 0);
        bg.Reposition();
        baseY = 0;
        // Adds flat columns at height 0 until bg.backgroundX reaches 0; each call adds one to it.
        Vector2[] zeroLimits = new Vector2[1];
        zeroLimits[0] = new Vector2(0f, 0f);
        while (bg.backgroundX < 0) Generate(zeroLimits, 0f);
    }

    /// <summary>
    /// A negative world keeps transitionTo but clears transitioning, so the next Generate resets
    /// transitionIt and sets transitionTo to -1.
    /// </summary>
    public void SetTransitionTo(int world, float baseY) {
        transitioning = world >= 0;
        transitionTo = world < 0? transitionTo : world;
    }

    /// <summary>
    /// levelLimits needs at least one entry, since its last element is read after the main block.
    /// Each entry is one column; the last column of a call keeps its old sprite until the next call
    /// redraws it with its right neighbour known.
    /// </summary>
    public void Generate(Vector2[] levelLimits, float newBaseY) {
        baseY = newBaseY;
        // AssignSprite compares limits with localY, which is relative to baseY, so the stored
        // absolute limits are moved into the new preset's frame first.
        lastLimit.x -= baseY;
        lastLimit.y -= baseY;
        lastLastLimit.x -= baseY;
        lastLastLimit.y -= baseY;
        int reps = levelLimits.Length;

        if (reps > 0) {

            // Redraws the previous call's last column, the slot just before lastsX, now with
            // levelLimits[0] as its right neighbour.
            int xx = MathUtils.mod(lastsX - 1, bg.sizeX);
            for (int i = 0; i < bg.sizeY; i++) {
                AssignSprite(xx, i, lastLastLimit, lastLimit, levelLimits[0]);
            }

            // Counts the redrawn column, or, once transitioning is cleared, drops the transition
            // before new columns are drawn.
            if (transitionTo != -1) {
                transitionIt++;
                if (!transitioning) {
                    transitionIt = 0;
                    transitionTo = -1;
                }
            }

            int lIter = 0;
            while (reps > 0) {
                xx = lastsX;
                for (int i = 0; i < bg.sizeY; i++) {
                    // Moves the column sizeX local units right, past the current rightmost column,
                    // keeping each parallax layer at layer 0's position.
                    Vector3 newPos = bg.currentBackground[xx, i, 0].transform.localPosition;
                    newPos.x += bg.sizeX;
                    for (int j = 0; j < Values.parallaxLevels; j++) {
                        bg.currentBackground[xx, i, j].transform.localPosition = newPos;
                    }
                    // Only columns with a right neighbour in this array are drawn now; limits of
                    // length 3 draw columns 0 and 1 and leave column 2 for the next call.
                    if (lIter < levelLimits.Length - 1) {
                        AssignSprite(xx, i, 
                           lIter == 0  ? lastLimit : levelLimits[lIter - 1], 
                                         levelLimits[lIter], 
                           lIter == levelLimits.Length - 1  ? levelLimits[lIter] : levelLimits[lIter + 1]
                            );
                    }
                }
                lastsX = MathUtils.mod(lastsX + 1, bg.sizeX);
                reps--;
                if (lIter < levelLimits.Length - 1 && transitionTo != -1) transitionIt++;
                lIter++;
            }

            bg.backgroundX = bg.backgroundX + levelLimits.Length;
        }

        // Keeps the last two limits in absolute height; with one entry the older one is the
        // previous lastLimit, still relative here, so adding baseY restores it.
        if (levelLimits.Length > 1) {
            lastLastLimit.x = (levelLimits[levelLimits.Length - 2].x + baseY);
            lastLastLimit.y = (levelLimits[levelLimits.Length - 2].y + baseY);
        } else {
            lastLastLimit.x = (lastLimit.x + baseY);
            lastLastLimit.y = (lastLimit.y + baseY);
        }
        lastLimit.x = (levelLimits[levelLimits.Length - 1].x + baseY);
        lastLimit.y = (levelLimits[levelLimits.Length - 1].y + baseY);

    }

    /// <summary>
    /// Camera height in tile rows via the anchor's world scale: camera y 12 with scale 2 is row 6,
    /// and from backgroundY 4 two rows move up.
    /// </summary>
    public void CheckYPosition() {
        int yy = Mathf.RoundToInt(Camera.main.transform.position.y / bg.anchor.transform.lossyScale.y);
        int delta = yy - bg.backgroundY;

        if (delta != 0) {
            
            lastLimit.x -= baseY;
            lastLimit.y -= baseY;
            while (delta != 0) {

                // Climbing moves the bottom row (lastsY) to the top; descending moves the top row
                // (lastsY - 1) down. With sizeY 10 and lastsY 3, delta 2 moves rows 3 and 4 up by
                // 10 and leaves lastsY at 5.
                int yyy = delta > 0? lastsY : MathUtils.mod(lastsY - 1, bg.sizeY);
                for (int i = 0; i < bg.sizeX; i++) {
                    int xx = (i + lastsX) % bg.sizeX;
                    Vector3 newPos = bg.currentBackground[xx, yyy, 0].transform.localPosition;
                    newPos.y += delta > 0 ? bg.sizeY : -bg.sizeY;
                    for (int j = 0; j < Values.parallaxLevels; j++) {
                        bg.currentBackground[xx, yyy, j].transform.localPosition = newPos;
                    }
                    // i counts from the leftmost slot, so only the right half is redrawn, with
                    // lastLimit as all three limits; the left half keeps its sprites.
                    if (i > bg.sizeX/2) AssignSprite(xx, yyy, lastLimit, lastLimit, lastLimit);
                }

                lastsY = MathUtils.mod(lastsY + (delta > 0 ? 1 : -1), bg.sizeY);
                delta -= delta > 0 ? 1 : -1;
            }
            lastLimit.x += baseY;
            lastLimit.y += baseY;
            bg.backgroundY = yy;
        }

    }

    /// <summary>
    /// Chooses the sprite set for slot (i, j) from its row against the column's limits: x is the
    /// upper edge and y the lower edge. lastLimits and nextLimits belong to the neighbouring
    /// columns and select corner pieces. An active transition overrides l.world, and any world
    /// other than 0, 1 or 2 uses the night rules.
    /// </summary>
    private void AssignSprite(int i, int j, Vector2 lastLimits, Vector2 levelLimits, Vector2 nextLimits) {
        Vector3 pos = bg.currentBackground[i, j, 0].transform.localPosition;
        float rnd = Random.Range(0f, 1f);
        // Row relative to the current preset base, rounded to a whole tile: pos.y 7.4 with baseY 3
        // gives 4.
        float localY = Mathf.Round(pos.y - baseY);
        if (transitionTo >= 0) {
            int it = MathUtils.clampMod((int)localY + bg.patternHeight / 2, bg.patternHeight);
            switch (transitionTo) {
                case 0:
                    // Target 0 reads the pattern of target 1 from its last column backwards and
                    // swaps sprite indices 26 with 27 and 28 with 29.
                    int ss = bg.transForestCity[bg.patternWidth - 1 - transitionIt + it * bg.patternWidth].r;
                    if (ss >= 26 && ss <= 29) {
                        if (ss == 26)           ss = 27;
                        else if (ss == 27)      ss = 26;
                        else if (ss == 28)      ss = 29;
                        else if (ss == 29)      ss = 28;
                    }
                    SetSprite(i, j, bg.sprites[ss]);
                    break;
                case 1:
                    SetSprite(i, j, bg.sprites[bg.transForestCity[transitionIt + it * bg.patternWidth].r]);
                    break;
                case 2:
                    SetSprite(i, j, bg.sprites[bg.transCityCliff[transitionIt + it * bg.patternWidth].r]);
                    break;
                case 3:
                    SetSprite(i, j, bg.sprites[bg.transCliffNight[transitionIt + it * bg.patternWidth].r]);
                    break;
            }
        }
        else if (l.world == 0) {
            // With x 3 and y 0, localY 4 is grass (inside y-2..x+2), 5 is bush (inside y-3..x+3)
            // and 6 is a tree; rnd picks the variant.
            if (localY < levelLimits.x + 2 && localY > levelLimits.y - 2) {
                if (rnd < 0.5f) SetSprite(i, j, bg.grass0);
                else SetSprite(i, j, bg.grass1);
            }
            else if (localY < levelLimits.x + 3 && localY > levelLimits.y - 3) {
                if (rnd < 0.65f) SetSprite(i, j, bg.bush0);
                else SetSprite(i, j, bg.bush1);
            }
            else {
                if (rnd < 0.34f) SetSprite(i, j, bg.tree0);
                else if (rnd < 0.66f) SetSprite(i, j, bg.tree1);
                else SetSprite(i, j, bg.tree2);
            }
        }
        else if (l.world == 1) {
            // Pattern index from slot column i and the tile's local row, so the pattern repeats
            // every patternWidth columns and patternHeight rows.
            int s = bg.patternCity[MathUtils.mod(i, bg.patternWidth) + MathUtils.mod(((int)pos.y - (bg.patternHeight / 2)), bg.patternHeight) * bg.patternWidth].r;

            // Outside the track: more than one row past a limit, or 0.5 to 1 past it when also at
            // least 0.5 past both neighbours' limits on that side.
            if ((localY > levelLimits.x + 0.5f && (localY > levelLimits.x + 1f || localY >= lastLimits.x + 0.5f && localY >= nextLimits.x + 0.5f)) || (localY < levelLimits.y - 0.5f && (localY < levelLimits.y - 1f || localY <= lastLimits.y - 0.5f && localY <= nextLimits.y - 0.5f))) {

                // The first row past the rounded limit keeps pattern sprites 24 to 30 and
                // otherwise gets a random afterBush.
                if (localY == Mathf.Ceil(levelLimits.x) + 1f || localY == Mathf.Floor(levelLimits.y) - 1f) {
                    if (s >= 24 && s <= 30)
                        SetSprite(i, j, bg.sprites[s]);
                    else {
                        if (rnd < 0.5f) SetSprite(i, j, bg.afterBush0);
                        else SetSprite(i, j, bg.afterBush1);
                    }
                }
                else SetSprite(i, j, bg.sprites[s]);
            }
            else {

                // upSpaced means the row sits on the upper limit and no neighbour's upper limit is
                // over half a row higher; downSpaced mirrors it below. Both hold for a
                // one-row-high track.
                bool upSpaced = localY == levelLimits.x && (localY >= lastLimits.x - 0.5f && localY >= nextLimits.x - 0.5f);
                bool downSpaced = localY == levelLimits.y && (localY <= lastLimits.y + 0.5f && localY <= nextLimits.y + 0.5f);
                if (upSpaced && downSpaced) {
                    if (s == 25) SetSprite(i, j, bg.trainCrossing);
                    else SetSprite(i, j, bg.cityBushMiddle);
                    return;
                }
                if (upSpaced) SetSprite(i, j, bg.cityBushUp);
                else if (downSpaced) SetSprite(i, j, bg.cityBushDown);
                else if ((localY >= levelLimits.y + 0.5f || localY == levelLimits.y && (localY > lastLimits.y + 0.5f || localY > nextLimits.y + 0.5f)) && (localY <= levelLimits.x - 0.5f || localY == levelLimits.x && (localY < lastLimits.x - 0.5f || localY < nextLimits.x - 0.5f)))
                    SetSprite(i, j, bg.floor);
                else if (localY >= levelLimits.x) {
                    // A neighbour is outside when its floored upper limit is above this one, or
                    // equal to a fractional one. x 3 with last.x 4 and next.x 3 gives
                    // cityBushDiagonalDownLeft.
                    bool lastOutside = Mathf.Floor(lastLimits.x) > levelLimits.x || (lastLimits.x == levelLimits.x && Mathf.Abs(levelLimits.x - Mathf.Floor(levelLimits.x)) != 0);
                    bool nextOutside = Mathf.Floor(nextLimits.x) > levelLimits.x || (nextLimits.x == levelLimits.x && Mathf.Abs(levelLimits.x - Mathf.Floor(levelLimits.x)) != 0);
                    if (lastOutside && nextOutside) SetSprite(i, j, bg.cityBushUp);
                    else if (lastOutside) SetSprite(i, j, bg.cityBushDiagonalDownLeft);
                    else if (nextOutside) SetSprite(i, j, bg.cityBushDiagonalDownRight);
                    else SetSprite(i, j, bg.cityBushDown);
                }
                else if (localY <= levelLimits.y) {
                    bool lastOutside = Mathf.Ceil(lastLimits.y) < levelLimits.y || (lastLimits.y == levelLimits.y && Mathf.Abs(levelLimits.y - Mathf.Floor(levelLimits.y)) != 0);
                    bool nextOutside = Mathf.Ceil(nextLimits.y) < levelLimits.y || (nextLimits.y == levelLimits.y && Mathf.Abs(levelLimits.y - Mathf.Floor(levelLimits.y)) != 0);
                    if (lastOutside && nextOutside) SetSprite(i, j, bg.cityBushDown);
                    else if (lastOutside) SetSprite(i, j, bg.cityBushDiagonalUpLeft);
                    else if (nextOutside) SetSprite(i, j, bg.cityBushDiagonalUpRight);
                    else SetSprite(i, j, bg.cityBushUp);
                }
                else SetSprite(i, j, bg.grass0);
            }
        }

        else if (l.world == 2) {

            // Cliff tiles are indexed by slot i and j, not by height, and repeat over half of
            // patternHeight rows.
            if (localY > levelLimits.x + 0.5f) {
                int partX = i % bg.patternWidth;
                int partY = j % (bg.patternHeight/2);
                int s = bg.patternCliff[partX + partY * bg.patternWidth].r;
                SetSprite(i, j, bg.sprites[s]);
            }
            else if (localY - 0.5f >= levelLimits.y || (localY == levelLimits.y && (localY - 0.5f > lastLimits.y || localY - 0.5f > nextLimits.y))) {
                SetSprite(i, j, bg.riftFloorMiddle);
            }

            //chao
            else if (levelLimits.y + 0.5f > localY && localY > levelLimits.y - 0.5f) {
                if (rnd < 0.25f) {
                    SetSprite(i, j, bg.riftEdge0);
                }
                else if (rnd < 0.5f) {
                    SetSprite(i, j, bg.riftEdge1);
                }
                else if (rnd < 0.75f) {
                    SetSprite(i, j, bg.riftEdge2);
                }
                else {
                    SetSprite(i, j, bg.riftEdge3);
                }
            }
            else if (levelLimits.y - 0.5f > localY && localY > levelLimits.y - 1.5f && levelLimits.y - 0.5f <= lastLimits.y && levelLimits.y - 0.5f <= nextLimits.y) {
                if (rnd < 0.25f) {
                    SetSprite(i, j, bg.afterEdge0);
                }
                else if (rnd < 0.5f) {
                    SetSprite(i, j, bg.afterEdge1);
                }
                else if (rnd < 0.75f) {
                    SetSprite(i, j, bg.afterEdge2);
                }
                else {
                    SetSprite(i, j, bg.afterEdge3);
                }
            }
            
            else if (levelLimits.y - 1f == localY) {
                // Reached when a neighbour's lower limit is over half a row lower; the diagonal
                // follows which neighbours are not higher and, if both, which is lower.
                if (lastLimits.y - 0.5f < levelLimits.y && nextLimits.y - 0.5f < levelLimits.y) {
                    if (lastLimits.y < nextLimits.y) {
                        SetSprite(i, j, bg.riftEdgeDiagonalUp);
                    }
                    else if (lastLimits.y > nextLimits.y) {
                        SetSprite(i, j, bg.riftEdgeDiagonalDown);
                    }
                    else {
                        SetSprite(i, j, bg.riftEdge0);
                    }
                }
                else if (lastLimits.y - 0.5f < levelLimits.y) {
                    SetSprite(i, j, bg.riftEdgeDiagonalUp);
                }
                else if (nextLimits.y - 0.5f < levelLimits.y) {
                    SetSprite(i, j, bg.riftEdgeDiagonalDown);
                }
                else {
                    SetSprite(i, j, bg.nullSprite);
                }
            }
            else if (levelLimits.y > localY && localY > levelLimits.y - 1f) {

                if (lastLimits.y >= levelLimits.y && nextLimits.y >= levelLimits.y) {
                    SetSprite(i, j, bg.nullSprite);
                }
                else if (nextLimits.y >= levelLimits.y) {
                    SetSprite(i, j, bg.riftEdgeDiagonalUp);
                }
                else if (lastLimits.y >= levelLimits.y) {
                    SetSprite(i, j, bg.riftEdgeDiagonalDown);
                }
                else {
                    SetSprite(i, j, bg.riftEdge0);
                }
            }

            else {
                SetSprite(i, j, bg.nullSprite);
            }
        }



        else {
            // Uses patternNight indexed like the city pattern and the same outside test; other
            // rows get rail pieces.
            int s = bg.patternNight[MathUtils.mod(i, bg.patternWidth) + MathUtils.mod(((int)pos.y - (bg.patternHeight / 2)), bg.patternHeight) * bg.patternWidth].r;
            //trilho
            if ((localY > levelLimits.x + 0.5f && (localY > levelLimits.x + 1f || localY >= lastLimits.x + 0.5f && localY >= nextLimits.x + 0.5f)) || (localY < levelLimits.y - 0.5f && (localY < levelLimits.y - 1f || localY <= lastLimits.y - 0.5f && localY <= nextLimits.y - 0.5f)))
                SetSprite(i, j, bg.sprites[s]);
            //chao
            else if ((localY >= levelLimits.y + 0.5f || localY == levelLimits.y && (localY > lastLimits.y + 0.5f || localY > nextLimits.y + 0.5f)) && (localY <= levelLimits.x - 0.5f || localY == levelLimits.x && (localY < lastLimits.x - 0.5f || localY < nextLimits.x - 0.5f))) {
                SetSprite(i, j, bg.nightRailMiddle);
            }
            else if (localY >= levelLimits.x) {
                // Same neighbour tests as world 1; a diagonal rail piece appears only where
                // exactly one neighbour is outside.
                bool lastOutside = Mathf.Floor(lastLimits.x) > levelLimits.x || (lastLimits.x == levelLimits.x && Mathf.Abs(levelLimits.x - Mathf.Floor(levelLimits.x)) != 0);
                bool nextOutside = Mathf.Floor(nextLimits.x) > levelLimits.x || (nextLimits.x == levelLimits.x && Mathf.Abs(levelLimits.x - Mathf.Floor(levelLimits.x)) != 0);
                if (lastOutside && nextOutside) SetSprite(i, j, bg.nightRailMiddle);
                else if (lastOutside) SetSprite(i, j, bg.nightRailDiagonalDownLeft);
                else if (nextOutside) SetSprite(i, j, bg.nightRailDiagonalDownRight);
                else SetSprite(i, j, bg.nightRailMiddle);
            }
            else if (localY <= levelLimits.y) {
                bool lastOutside = Mathf.Ceil(lastLimits.y) < levelLimits.y || (lastLimits.y == levelLimits.y && Mathf.Abs(levelLimits.y - Mathf.Floor(levelLimits.y)) != 0);
                bool nextOutside = Mathf.Ceil(nextLimits.y) < levelLimits.y || (nextLimits.y == levelLimits.y && Mathf.Abs(levelLimits.y - Mathf.Floor(levelLimits.y)) != 0);
                if (lastOutside && nextOutside) SetSprite(i, j, bg.nightRailMiddle);
                else if (lastOutside) SetSprite(i, j, bg.nightRailDiagonalUpLeft);
                else if (nextOutside) SetSprite(i, j, bg.nightRailDiagonalUpRight);
                else SetSprite(i, j, bg.nightRailMiddle);
            }
            else SetSprite(i, j, bg.nightRailMiddle);

        }
    }

    /// <summary>
    /// One sprite per parallax layer; layers past the array, or all for null, are hidden, so two
    /// sprites with three levels hide layer 2.
    /// </summary>
    private void SetSprite(int i, int j, Sprite[] s) {

        for (int k = 0; k < Values.parallaxLevels; k++) {
            if (s != null && k < s.Length) {
                bg.currentBackground[i, j, k].GetComponent<Renderer>().enabled = true;
                bg.currentBackground[i, j, k].GetComponent<SpriteRenderer>().sprite = s[k];
            }
            else {
                bg.currentBackground[i, j, k].GetComponent<Renderer>().enabled = false;
            }
        }
    }
}
