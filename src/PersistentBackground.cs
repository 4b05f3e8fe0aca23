/*
 * Sets up a reusable background at Awake. InitSprites slices the pattern texture into per-region
 * color grids and builds a sprite table indexed by tile ID. InitBackground builds a grid of hidden
 * blocks, one per cell and parallax layer, parented to layer anchors that survive scene loads. A
 * sceneLoaded handler, registered in Awake and removed in OnDestroy, calls Reposition whenever the
 * scene with build index 2 loads. GetPattern hands out the color grids by region number.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PersistentBackground : MonoBehaviour {
    public Texture2D backgroundPatterns; //0 - Forest, 1 - Forest/City, 2 - City, 3 - City/Cliff, 4 - Cliff, 5 - Cliff/Night, 6 - Night
    private Color32[] pixels;
    /// <summary>
    /// Filled by InitSprites, each a row-major copy of one pattern slice read from its bottom-left
    /// corner, so index 0 is the slice's bottom-left pixel.
    /// </summary>
    public Color32[] transForestCity, patternCity, transCityCliff, patternCliff, transCliffNight, patternNight;

    public Sprite[] grass0, grass1, bush0, bush1, tree0, tree1, tree2, floor;
    public Sprite[] cityBushMiddle, cityBushDown, cityBushUp, cityBushDiagonalUpLeft, cityBushDiagonalUpRight, cityBushDiagonalDownLeft, cityBushDiagonalDownRight, afterBush0, afterBush1, cityFloor;
    public Sprite[] house0, house1, house2, house3, house4, house5;
    public Sprite[] roadHorizontal, roadVertical, roadUpLeft, roadUpRight, roadDownLeft, roadDownRight, roadCross;
    public Sprite[] trainCrossing;
    public Sprite[] darkCityFloor, lightRiftFloor, riftFloorMiddle;
    public Sprite[] riftEdge0, riftEdge1, riftEdge2, riftEdge3, riftEdgeDiagonalDown, riftEdgeDiagonalUp, afterEdge0, afterEdge1, afterEdge2, afterEdge3;
    public Sprite[] riftRock0, riftRock1, riftRock2, riftRock3, riftRock4;
    /// <summary>
    /// Tile ID lookup built by InitSprites: the ID is the position in this array, and each entry
    /// holds the sprite variants for that tile.
    /// </summary>
    public Sprite[][] sprites;

    public Sprite[] nullSprite;
    public Sprite[] nightRailMiddle, nightRailDiagonalUpLeft, nightRailDiagonalUpRight, nightRailDiagonalDownLeft, nightRailDiagonalDownRight, nightPark, nightBuilding1, nightBuilding2, nightBuilding3, nightFloor;


    /// <summary>
    /// Size in texture pixels of one pattern slice; slice n starts at x = n * patternWidth, so with
    /// 9 the city pattern starts at x = 9.
    /// </summary>
    public int patternWidth = 9;
    public int patternHeight = 16;

    public GameObject[] backgroundBlocks;
    public int backgroundX, backgroundY;
    /// <summary>
    /// Grid size in cells; InitBackground creates sizeX * sizeY blocks per parallax layer, 40 * 26
    /// = 1040 with these defaults.
    /// </summary>
    public int sizeX = 40, sizeY = 26;
    /// <summary>
    /// Indexed [column, row, layer]; each block is a child of its layer's anchor.
    /// </summary>
    public GameObject[,,] currentBackground;
    private GameObject[] anchors;
    public ParallaxBackground[] parallaxes;
    public GameObject anchor;


    void Awake() {
        SceneManager.sceneLoaded += OnSceneLoaded;
        InitSprites();
        InitBackground();
    }

    void OnDestroy() {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    /// <summary>
    /// Copies six slices from the bottom strip of the pattern texture into the Color32 fields,
    /// converting each float color to bytes, then fills the tile ID table and returns it.
    /// </summary>
    public Sprite[][] InitSprites() {
        Color[] pixels;
        pixels = backgroundPatterns.GetPixels();
        pixels = backgroundPatterns.GetPixels(0, 0, patternWidth, patternHeight);
        transForestCity = new Color32[patternWidth * patternHeight];
        for (int i = 0; i < pixels.Length; i++)
            transForestCity[i] = pixels[i];
        pixels = backgroundPatterns.GetPixels(patternWidth, 0, patternWidth, patternHeight);
        patternCity = new Color32[patternWidth * patternHeight];
        for (int i = 0; i < pixels.Length; i++)
            patternCity[i] = pixels[i];
        pixels = backgroundPatterns.GetPixels(2 * patternWidth, 0, patternWidth, patternHeight);
        transCityCliff = new Color32[patternWidth * patternHeight];
        for (int i = 0; i < pixels.Length; i++)
            transCityCliff[i] = pixels[i];
        // Starts at row patternHeight / 2 = 8 and reads 8 rows, the top half of slice 3, giving 9
        // * 8 = 72 pixels instead of 144.
        pixels = backgroundPatterns.GetPixels(3 * patternWidth, patternHeight / 2, patternWidth, patternHeight / 2); //Only need a half of the texture
        patternCliff = new Color32[patternWidth * patternHeight / 2];
        for (int i = 0; i < pixels.Length; i++)
            patternCliff[i] = pixels[i];
        pixels = backgroundPatterns.GetPixels(4 * patternWidth, 0, patternWidth, patternHeight);
        transCliffNight = new Color32[patternWidth * patternHeight];
        for (int i = 0; i < pixels.Length; i++)
            transCliffNight[i] = pixels[i];
        pixels = backgroundPatterns.GetPixels(5 * patternWidth, 0, patternWidth, patternHeight);
        patternNight = new Color32[patternWidth * patternHeight];
        for (int i = 0; i < pixels.Length; i++)
            patternNight[i] = pixels[i];

        nullSprite = new Sprite[0];
        // Sixty-one entries, one per assignment below; IDs are positional, so inserting or
        // removing a line shifts every later ID.
        this.sprites = new Sprite[61][];
        int index = 0;
        this.sprites[index++] = grass0;                     //ID: 0
        this.sprites[index++] = grass1;
        this.sprites[index++] = bush0;
        this.sprites[index++] = bush1;
        this.sprites[index++] = tree0;
        this.sprites[index++] = tree1;
        this.sprites[index++] = tree2;
        this.sprites[index++] = floor;
        this.sprites[index++] = cityBushMiddle;
        this.sprites[index++] = cityBushDown;
        this.sprites[index++] = cityBushUp;
        this.sprites[index++] = cityBushDiagonalUpLeft;     //ID: 11
        this.sprites[index++] = cityBushDiagonalUpRight;
        this.sprites[index++] = cityBushDiagonalDownLeft;
        this.sprites[index++] = cityBushDiagonalDownRight;
        this.sprites[index++] = afterBush0;
        this.sprites[index++] = afterBush1;
        this.sprites[index++] = cityFloor;
        this.sprites[index++] = house0;
        this.sprites[index++] = house1;
        this.sprites[index++] = house2;
        this.sprites[index++] = house3;                     //ID: 21
        this.sprites[index++] = house4;
        this.sprites[index++] = house5;
        this.sprites[index++] = roadHorizontal;
        this.sprites[index++] = roadVertical;
        this.sprites[index++] = roadUpLeft;
        this.sprites[index++] = roadUpRight;
        this.sprites[index++] = roadDownLeft;
        this.sprites[index++] = roadDownRight;
        this.sprites[index++] = roadCross;
        this.sprites[index++] = riftFloorMiddle;            //ID: 31
        this.sprites[index++] = riftEdge0;
        this.sprites[index++] = riftEdge1;
        this.sprites[index++] = riftEdge2;
        this.sprites[index++] = riftEdge3;
        this.sprites[index++] = riftEdgeDiagonalDown;
        this.sprites[index++] = riftEdgeDiagonalUp;
        this.sprites[index++] = afterEdge0;
        this.sprites[index++] = afterEdge1;
        this.sprites[index++] = afterEdge2;
        this.sprites[index++] = afterEdge3;                 //ID: 41
        this.sprites[index++] = riftRock0;
        this.sprites[index++] = riftRock1;
        this.sprites[index++] = riftRock2;
        this.sprites[index++] = riftRock3;
        this.sprites[index++] = riftRock4;
        // ID 47 maps to an empty array, so a lookup here finds no sprite variants.
        this.sprites[index++] = nullSprite;
        this.sprites[index++] = trainCrossing;
        this.sprites[index++] = darkCityFloor;
        this.sprites[index++] = lightRiftFloor;
        this.sprites[index++] = nightRailMiddle;            //ID: 51
        this.sprites[index++] = nightRailDiagonalUpLeft;
        this.sprites[index++] = nightRailDiagonalUpRight;
        this.sprites[index++] = nightRailDiagonalDownLeft;
        this.sprites[index++] = nightRailDiagonalDownRight;
        this.sprites[index++] = nightPark;
        this.sprites[index++] = nightBuilding1;
        this.sprites[index++] = nightBuilding2;
        this.sprites[index++] = nightBuilding3;
        this.sprites[index++] = nightFloor;
        return this.sprites;
    }

    /// <summary>
    /// Maps region numbers to pattern arrays; any number outside 0 to 6 gives null.
    /// </summary>
    public Color32[] GetPattern(int which) {
        switch(which) {
            case 0: return pixels;
            case 1: return transForestCity;
            case 2: return patternCity;
            case 3: return transCityCliff;
            case 4: return patternCliff;
            case 5: return transCliffNight;
            case 6: return patternNight;
        }
        return null;
    }

    /// <summary>
    /// Creates one anchor per parallax layer from the anchor prefab, sets each layer's parallax and
    /// scale, keeps the anchors across scene loads, then fills the block grid beneath them.
    /// </summary>
    public void InitBackground() {
        anchors = new GameObject[Values.parallaxLevels];
        anchors[0] = Instantiate(anchor);
        anchors[0].name = "parallax" + 0;
        parallaxes = new ParallaxBackground[Values.parallaxLevels];
        // Layer 0 keeps the prefab's scale and whatever parallax its ParallaxBackground already
        // holds; the loop starts at layer 1.
        parallaxes[0] = anchors[0].GetComponent<ParallaxBackground>();
        // Each layer k below the last gets factor^k per axis, since the value is assigned and then
        // multiplied by the factor at the end of each pass; with a factor of 0.5, layers 1 and 2
        // get 0.5 and 0.25.
        Vector2 parallax = new Vector2(1 * Values.parallaxFactorX, 1 * Values.parallaxFactorY);
        for(int k = 1; k < anchors.Length; ++k) {
            // The last layer leaves the power series and uses 2 - factor, e.g. 2 - 0.5 = 1.5.
            if(k == anchors.Length-1) {
                parallax.y = 2 - Values.parallaxFactorY * 1;
                parallax.x = 2 - Values.parallaxFactorX * 1;
            }
            anchors[k] = Instantiate(anchor);
            // Scales from the prefab's scale, not the instance's, so each layer gets the prefab
            // scale times its own parallax with no compounding.
            Vector3 scale = anchors[k].transform.localScale; scale.y = anchor.transform.localScale.y * parallax.y; scale.x = anchor.transform.localScale.x * parallax.x;
            anchors[k].transform.localScale = scale;
            parallaxes[k] = anchors[k].GetComponent<ParallaxBackground>();
            // Vector2 is a struct, so each layer keeps its own copy and the multiplications below
            // leave it unchanged.
            parallaxes[k].parallax = parallax;
            anchors[k].name = "parallax" + k;
            parallax.x *= Values.parallaxFactorX;
            parallax.y *= Values.parallaxFactorY;
        }

        // Keeping the anchors also keeps every block parented under them when a new scene loads.
        for(int k=0; k<anchors.Length; ++k)
            DontDestroyOnLoad(anchors[k]);

        currentBackground = new GameObject[sizeX, sizeY, Values.parallaxLevels];
        // With defaults, -40 - 13 = -53, since sizeY / 2 is integer division.
        backgroundX = -sizeX - sizeY / 2;
        for(int i = 0; i < sizeX; ++i) {
            for(int j=0; j<sizeY; ++j) {
                for(int k=0; k<Values.parallaxLevels; ++k) {
                    // backgroundBlocks supplies one prefab per layer and needs at least
                    // Values.parallaxLevels entries.
                    currentBackground[i, j, k] = Instantiate(backgroundBlocks[k]);
                    currentBackground[i, j, k].transform.parent = anchors[k].transform; //Anchors makes sure it's parallaxed properly
                    if(k != Values.parallaxLevels-1) // Last one is the same size
                        currentBackground[i, j, k].transform.localScale = Values.inverseBackgroundScale * parallaxes[k].parallax.x;
                    // Column i sits at i - sizeX + backgroundX + 0.5 and row j at j - sizeY / 2;
                    // with defaults x runs from -92.5 to -53.5 and y from -13 to 12, in the
                    // anchor's local space.
                    Vector3 position = currentBackground[i, j, k].transform.localPosition; position.x = i - sizeX + backgroundX + 0.5f;   position.y = j - sizeY / 2; currentBackground[i, j, k].transform.localPosition = position;
                    currentBackground[i, j, k].GetComponent<Renderer>().enabled = false;
                }
            }
        }
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
        // Only the scene with build index 2 resets the grid; other loads leave the kept blocks as
        // they are.
        if(scene.buildIndex == 2) {
            Reposition();
        }
    }

    /// <summary>
    /// Reuses the existing blocks to restore InitBackground's layout, resets backgroundY to 0 and
    /// hides every block; it needs currentBackground to hold the grid, so it must follow
    /// InitBackground and not follow CleanUp.
    /// </summary>
    public void Reposition() {
        backgroundX = -sizeX - sizeY / 2;
        backgroundY = 0;
        for(int i = 0; i < sizeX; ++i) {
            for(int j=0; j<sizeY; ++j) {
                for(int k=0; k<Values.parallaxLevels; ++k) {
                    Vector3 position = currentBackground[i, j, k].transform.localPosition; position.x = i - sizeX + backgroundX + 0.5f;   position.y = j - sizeY / 2; currentBackground[i, j, k].transform.localPosition = position;
                    currentBackground[i, j, k].GetComponent<Renderer>().enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Destroys each anchor along with its child blocks and drops the grid reference; the anchors
    /// array still points at the destroyed objects.
    /// </summary>
    void CleanUp() {
        if(anchors != null) {
            for(int i=0; i<anchors.Length; ++i) {
                Destroy(anchors[i]);
            }
            currentBackground = null;
        }
    }
}
