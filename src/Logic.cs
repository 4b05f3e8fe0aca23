using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Game state kept across scenes on the object tagged Logic: the chosen train (mode) and world,
/// the run time and the world changes during a run, and the unlocks, best times and win, which
/// PlayerPrefs keeps between program starts.
/// </summary>
public class Logic : MonoBehaviour {

	public enum GameState { Menu, MenuLocked, Playing, Lost }

	[System.Serializable]
	public class Prefs {
		public bool guiOn = true;
	}

	public Prefs prefs = new Prefs();

	public bool skippedIntro = false;

	public int world, selectedWorld;

	// [train, world]; only the cart in the forest is open from the start.
	public bool[,] unlocked = new bool[3,4];

	public bool gameWon;

	// Best run time per train; negative means no record yet.
	public float[] recordTime = new float[3];

	public float time;

	// Front and back players of the run.
	public GameObject f, b;

	// Run time spent in each world. The time factor counts these, so callers clamping it at 1.2
	// or 1.5 reach their hardest rails 72 or 90 seconds into a run.
	private const float WORLD_TIME = 60f;

	private const float GROOVE_BEATS = 2f;

	private GameState state = GameState.Menu;

	private int mode;

	private float deadTime;

	private float nextWorldTime;

	/// <summary>
	/// Runs once: the object is instantiated a single time and kept across scenes. This
	/// subscription pairs with the unsubscribe in OnDestroy.
	/// </summary>
	void Awake () {
		SceneManager.sceneLoaded += OnSceneLoaded;
		for(int i = 0; i < 3; i++){
			recordTime[i] = PlayerPrefs.GetFloat("record" + i, -1);
			for(int j = 0; j < 4; j++){
				unlocked[i,j] = PlayerPrefs.GetInt("unlocked" + i + j, 0) == 1;
			}
		}
		unlocked[0,0] = true;
		gameWon = PlayerPrefs.GetInt("gameWon", 0) == 1;

		GetComponentInChildren<Achievements>().Init(this);
	}

	void OnDestroy () {
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	/// <summary>
	/// The level finds its two players; any other scene is a free menu.
	/// </summary>
	void OnSceneLoaded (Scene scene, LoadSceneMode loadMode) {
		if(scene.buildIndex == 2){
			foreach(GameObject g in GameObject.FindGameObjectsWithTag("Player")){
				if(g.GetComponent<Movement>().front){
					f = g;
				}else{
					b = g;
				}
			}
		}else{
			state = GameState.Menu;
		}
	}

	void Update () {
		if(state == GameState.Playing){
			time += Time.deltaTime;
			if(time >= nextWorldTime){
				nextWorldTime += WORLD_TIME;
				NextWorld();
			}
		}
		// Retry the same world and train, as Record prints.
		else if(state == GameState.Lost && SceneManager.GetActiveScene().buildIndex == 2){
			if(Application.isMobilePlatform ? Input.GetMouseButtonDown(0) : Input.GetKeyDown(KeyCode.Space)){
				StartLevel(selectedWorld, mode);
			}
		}
	}

	/// <summary>
	/// Worlds go 0, 1, 2, 3 and back to 0. Reaching a world unlocks it for this train; coming back
	/// to world 0 unlocks the next train (achievements 4 and 8), or on the last train wins the
	/// game (achievement 12).
	/// </summary>
	void NextWorld () {
		world = (world + 1) % 4;
		GameObject.FindGameObjectWithTag("Background").SendMessage("GenerateTransition", world);
		if(world != 0){
			unlocked[mode,world] = true;
			Achievements.instance.Unlock(mode*4 + world);
		}else if(mode < 2){
			unlocked[mode+1,0] = true;
			Achievements.instance.Unlock((mode+1)*4);
		}else{
			gameWon = true;
			Achievements.instance.Unlock(12);
		}
	}

	public GameState GetState () {
		return state;
	}

	public void SetState (GameState s) {
		state = s;
	}

	public int GetMode () {
		return mode;
	}

	public bool HasSkippedIntro () {
		return skippedIntro;
	}

	/// <summary>
	/// A pulse from 0 to 1, GROOVE_BEATS times a second. It follows Time.time, so every caller in
	/// a frame gets the same value whatever dt it passes.
	/// </summary>
	public float GetMusicGroove (float dt) {
		return Mathf.Abs(Mathf.Sin(Time.time * Mathf.PI * GROOVE_BEATS));
	}

	public float GetDeadTime () {
		return deadTime;
	}

	/// <summary>
	/// Worlds passed so far: 0 at the start, 1 at the first world change.
	/// </summary>
	public float GetTimeFactor () {
		return time / WORLD_TIME;
	}

	/// <summary>
	/// 1 at the start, a quarter more with each world, so twice as fast after all four.
	/// </summary>
	public float GetSpeedFactor () {
		return 1 + GetTimeFactor() / 4;
	}

	/// <summary>
	/// Ends the run, keeps a longer time as the train's record and saves records and unlocks.
	/// </summary>
	public void Lose () {
		state = GameState.Lost;
		deadTime = Time.time;
		if(time > recordTime[mode]){
			recordTime[mode] = time;
		}
		for(int i = 0; i < 3; i++){
			PlayerPrefs.SetFloat("record" + i, recordTime[i]);
			for(int j = 0; j < 4; j++){
				PlayerPrefs.SetInt("unlocked" + i + j, unlocked[i,j] ? 1 : 0);
			}
		}
		PlayerPrefs.SetInt("gameWon", gameWon ? 1 : 0);
		PlayerPrefs.Save();
	}

	public void StartLevel (int world, int train) {
		this.world = selectedWorld = world;
		mode = train;
		time = 0;
		nextWorldTime = WORLD_TIME;
		deadTime = 0;
		state = GameState.Playing;
		SceneManager.LoadScene(2);
	}

	public void PlayChangeRailSound () {
		SfxrSynth synth = new SfxrSynth();
		synth.startFrequency = 880;
		synth.length = 0.08f;
		GameObject sound = new GameObject("ChangeRailSound");
		sound.AddComponent<SfxrAudioPlayer>().SetSfxrSynth(synth);
	}
}
