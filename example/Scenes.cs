/*
 * Builds in code every object that the three scenes and their shared Logic prefab need, and hands
 * the scene builders to Engine. Register must run first. It makes the shared sprite and mixers and
 * the asset prefabs the builders refer to: the explosion, the parallax anchor and blocks, the rail
 * presets and the Logic prefab. Each scene builder calls First, which places the object that
 * instantiates the Logic prefab, then adds a camera and the objects its scripts link to through
 * public fields. Rail presets come from lists of lanes: Preset turns entry and exit lanes into
 * rails of the matching switch type. Presets then arranges them into the tables that the Logic
 * prefab's PersistentLevel holds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using RT = Rail.RailType;

/// <summary>
/// What the scene files and prefabs would hold: the builders for scenes 0 (title), 1 (menu) and
/// 2 (play), the Logic prefab and the rail presets, all with blank placeholder art.
/// </summary>
public static class Scenes {

	/// <summary>
	/// Read by Play: "preset" and "progressive" pick those generators, and any other value picks
	/// the matrix one.
	/// </summary>
	public static string generator = "matrix";

	static Sprite blank;
	static Texture2D tex;
	static GameObject logicPrefab, explosion, anchor;
	static GameObject[] blocks;
	/// <summary>
	/// Both mixers get MasterVolume 0 in Register and are handed to the Record label in the play
	/// scene.
	/// </summary>
	static AudioMixer music = new AudioMixer(), sounds = new AudioMixer();

	public static void Register () {
		tex = new Texture2D(4, 4);
		blank = Sprite.Create(tex, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
		music.SetFloat("MasterVolume", 0);
		sounds.SetFloat("MasterVolume", 0);
		// Engine.Prefab builds assets that sit outside the scene and are never woken; scripts only
		// run on copies made by Instantiate.
		explosion = Engine.Prefab("explosion", g => { Particles(g); g.AddComponent<SpriteParticle>().layerName = "Sparklez"; g.GetComponent<SpriteParticle>().sprite = tex; g.AddComponent<DestroyOnDistance>(); });
		// Assets the Logic prefab refers to are made first, outside its build.
		anchor = Engine.Prefab("anchor", a => { a.AddComponent<ParallaxBackground>().parallax = Vector2.one; a.transform.localScale = Values.backgroundScale; });
		blocks = Enumerable.Range(0, Values.parallaxLevels).Select(k => Engine.Prefab("block" + k, b => Art(b))).ToArray();
		// Presets are made before the Logic prefab because BuildLogic passes the returned filler
		// its PersistentLevel.
		var presets = Presets();
		logicPrefab = Engine.Prefab("Logic", root => BuildLogic(root, presets));
		Engine.RegisterScene(0, Title);
		Engine.RegisterScene(1, Menu);
		Engine.RegisterScene(2, Play);
	}

	// ---- helpers -------------------------------------------------------------------------------

	static GameObject Obj (string name, GameObject parent = null, float x = 0, float y = 0, string tag = null) {
		var g = new GameObject(name);
		// The parent is set first, so x and y are taken relative to it.
		if(parent) g.transform.parent = parent.transform;
		g.transform.localPosition = new Vector3(x, y, 0);
		if(tag != null) g.tag = tag;
		return g;
	}

	static GameObject Art (GameObject g) { g.AddComponent<SpriteRenderer>().sprite = blank; return g; }

	static Animator Anim (GameObject g) => g.AddComponent<Animator>();

	static BoxCollider2D Box (GameObject g, float w, float h, bool trigger = false) {
		var c = g.AddComponent<BoxCollider2D>();
		c.size = new Vector2(w, h);
		c.isTrigger = trigger;
		return c;
	}

	static Text Label (string name, GameObject parent, string text = "") {
		var t = Obj(name, parent).AddComponent<Text>();
		t.text = text;
		return t;
	}

	static Image Img (GameObject g) { var i = g.AddComponent<Image>(); i.sprite = blank; return i; }

	static void Particles (GameObject g) {
		g.AddComponent<ParticleSystem>();
		g.AddComponent<ParticleSystemRenderer>().material = new Material();
	}

	static Sprite[] Sprites (int n) => Enumerable.Repeat(blank, n).ToArray();

	/// <summary>
	/// Puts the object at (0, 0, -10) in world space, overwriting any position given to Obj; the
	/// Control camera in Play has to be moved back afterwards.
	/// </summary>
	static Camera Cam (GameObject g) { g.transform.position = new Vector3(0, 0, -10); return g.AddComponent<Camera>(); }

	static void First () {
		// Every scene builder calls this first; OneTimeInstantiate gets the Logic prefab as its
		// only entry.
		Obj("OneTimeInstantiate").AddComponent<OneTimeInstantiate>().toInstantiate = new[] { logicPrefab };
	}

	// ---- the Logic prefab ----------------------------------------------------------------------

	// Sprite ids (indices of PersistentBackground.sprites) per world: [0] next to the rails, the rest
	// further away. Forest, city, cliff, night.
	static readonly int[][] ids = { new[] { 0, 2, 4, 5, 6 }, new[] { 24, 18, 19, 20, 25 }, new[] { 31, 42, 43, 44, 45 }, new[] { 51, 56, 57, 58, 59 } };

	/// <summary>
	/// Rows within one of railRow get the world's trackside sprite, and the other rows cycle
	/// through the remaining four by x + y. For world 1, x = 3, y = 2 and railRow 8, |2 − 8| = 6
	/// &gt; 1 gives w[1 + 5 % 4] = w[2] = 19. With y = 7 instead, the result is w[0] = 24.
	/// </summary>
	static int Id (int world, int x, int y, int railRow) {
		var w = ids[world];
		return Mathf.Abs(y - railRow) <= 1 ? w[0] : w[1 + (x + y) % 4];
	}

	/// <summary>
	/// The Sprite[] fields of PersistentBackground with these names get two sprites; every other
	/// Sprite[] field gets one.
	/// </summary>
	static readonly HashSet<string> layered = new HashSet<string> { "tree0", "tree1", "tree2", "house0", "house1", "house2", "house3", "house4", "house5",
		"riftRock0", "riftRock1", "riftRock2", "riftRock3", "riftRock4", "nightBuilding1", "nightBuilding2", "nightBuilding3" };

	static void BuildLogic (GameObject root, System.Action<PersistentLevel> presets) {
		root.tag = "Logic";
		root.AddComponent<Logic>();
		var bg = root.AddComponent<PersistentBackground>();
		// Pattern strip: 6 columns of 9x16 (forest/city, city, city/cliff, cliff, cliff/night, night),
		// the red channel holding a sprite id; rail rows in the middle (row 8).
		int[,] worlds = { { 0, 1 }, { 1, 1 }, { 1, 2 }, { 2, 2 }, { 2, 3 }, { 3, 3 } };
		bg.backgroundPatterns = new Texture2D(54, 16);
		for(int p = 0; p < 6; p++)
			for(int x = 0; x < 9; x++)
				for(int y = 0; y < 16; y++)
					bg.backgroundPatterns.SetPixel(p * 9 + x, y, new Color32((byte)Id(worlds[p, x < 4 ? 0 : 1], x, y, 8), 0, 0, 255));
		// Reflection fills every public Sprite[] field, so a new array field on
		// PersistentBackground gets filled without a change here.
		foreach(var f in typeof(PersistentBackground).GetFields())
			if(f.FieldType == typeof(Sprite[]))
				f.SetValue(bg, Sprites(layered.Contains(f.Name) ? 2 : 1));
		bg.anchor = anchor;
		bg.backgroundBlocks = blocks;
		presets(root.AddComponent<PersistentLevel>());
		root.AddComponent<DontDestroy>();

		// Logic's Awake looks up this Achievements among its own children, so the popup must stay
		// under the Logic root.
		var ach = Obj("Achievements", root);
		var a = ach.AddComponent<Achievements>();
		a.achievementAnim = Anim(ach);
		a.title = Label("title", ach);
		a.description = Label("description", ach);
		var dialogue = Obj("dialogue", ach);
		a.achievementDescAnim = Anim(dialogue);
		a.description1 = Label("description1", dialogue);
		a.description2 = Label("description2", dialogue);
	}

	// ---- rail presets --------------------------------------------------------------------------

	static readonly int[][] kinds = { new[] { 0 }, new[] { 0, 1 }, new[] { 0, 1, 2 }, new[] { 0, 2 } }; // 1x, 2x, 3x, 3ox

	static RailPreset.PresetIntersection At (GameObject rail, float h) => new RailPreset.PresetIntersection { gameObject = rail, height = h };

	/// <summary>
	/// Every rail is a 1×1 trigger with an Animator; onePass is stored on the Rail before Preset
	/// decides whether the rail gets a light.
	/// </summary>
	static GameObject RailObj (GameObject root, float x, float y, RT type, bool onePass = false) {
		var g = Art(Obj("rail_" + type, root, x, y));
		Box(g, 1, 1, true);
		Anim(g);
		var r = g.AddComponent<Rail>();
		r.type = type;
		r.onePass = onePass;
		return g;
	}

	/// <summary>
	/// Lanes 1 unit apart, heights relative to the lowest entry lane. A preset whose exits are its
	/// entries is a straight piece, 2 wide with one rail per lane. Otherwise a switch rail per entry
	/// lane at x = 0, typed by the exit lanes it reaches, and exit rails at x = 2, 4 wide. A kill lane
	/// (an entry lane with no straight exit) keeps its straight way open into a block.
	/// </summary>
	static GameObject Preset (string name, int[] ins, int[] outs, bool kill = false, bool onePass = false, bool decor = false) {
		// Each call registers a separate prefab asset, and the lambda runs at once inside
		// Engine.Prefab, so ins and outs are read at the time of the call.
		return Engine.Prefab(name, root => {
			var p = root.AddComponent<RailPreset>();
			root.AddComponent<DestroyOnDistance>().isPreset = true;
			bool straight = ins.SequenceEqual(outs);
			p.width = straight ? 2 : 4;
			p.inHeight = 0;
			p.outHeight = outs[0];
			// The height spans every lane used: ins {0, 1, 2} and outs {1, 2, 3} give 3 − 0 + 1 =
			// 4.
			p.height = Mathf.Max(ins.Max(), outs.Max()) - Mathf.Min(ins.Min(), outs.Min()) + 1;
			p.difficulty = straight ? RailPreset.Difficulty.None : RailPreset.Difficulty.Change1;
			p.enterings = ins.Select(h => {
				bool up = outs.Contains(h + 1), st = outs.Contains(h) || kill, dn = outs.Contains(h - 1);
				// The type follows which exit lanes lie just above, at and just below h. Ins {0}
				// with outs {-1, 0, 1} gives RT.three; with outs {0, 1} it gives RT.up, and
				// without the straight exit RT.just_up. A kill preset counts as straight, so the
				// kill lane's rail still leads ahead.
				RT t = up && dn ? (st ? RT.three : RT.open) : up ? (st ? RT.up : RT.just_up) : dn ? (st ? RT.down : RT.just_down) : RT.straight;
				var rail = RailObj(root, 0, h, t, onePass && t != RT.straight);
				// A kill lane has no exit rail, so a trigger block with KillOnTrigger takes the
				// place at x = 2 that an exit rail would fill.
				if(kill && !outs.Contains(h)) {
					var b = Art(Obj("block", root, 2, h));
					Box(b, 1, 1, true);
					b.AddComponent<KillOnTrigger>();
				}
				// Only rails that switch were given onePass, so straight rails never get a
				// direction light.
				if(rail.GetComponent<Rail>().onePass) {
					var light = Art(Obj("light", root, 0.5f, h + 0.6f));
					Anim(light);
					light.AddComponent<DirectionLight>();
					rail.GetComponent<Rail>().directionLight = light;
				}
				return At(rail, h);
			}).ToArray();
			// A straight piece uses the same rails as both its entries and its exits.
			p.exits = straight ? p.enterings : outs.Select(h => At(RailObj(root, 2, h, RT.straight), h)).ToArray();
			// One limit per unit of width: the first half of the columns get the entry lanes'
			// (max, min) and the rest get the exit lanes'. A width of 4 gives two of each.
			p.limits = Enumerable.Range(0, (int)p.width).Select(c => c < p.width / 2 ? new Vector2(ins.Max(), ins.Min()) : new Vector2(outs.Max(), outs.Min())).ToArray();
			if(decor) {
				var post = Art(Obj("post", root, 1, ins.Max() + 1.5f));
				post.AddComponent<WorldRelativeSprite>().sprites = Sprites(4);
			}
		});
	}

	static System.Action<PersistentLevel> Presets () {
		string[] kn = { "1", "2", "3", "3o" };
		float[] centre = { 0, 0.5f, 1, 1 };
		var m = new GameObject[4, 4];
		for(int a = 0; a < 4; a++)
			for(int b = 0; b < 4; b++) {
				// Shifts the exit lanes so that both groups share a centre. Math.Round rounds
				// halves to even, so 0.5 and -0.5 both give 0. From 3x to 1x the shift is 1, so
				// the exit is {1}, the middle lane. From 1x to 3x it is -1, so the exits are {-1,
				// 0, 1}.
				int off = (int)System.Math.Round(centre[a] - centre[b]);
				// The names run from p1x1 to p3ox3o; only p1x1 gets the decorative post.
				m[a, b] = Preset("p" + kn[a] + "x" + kn[b], kinds[a], kinds[b].Select(h => h + off).ToArray(), decor: a == 0 && b == 0);
			}
		var extra = new List<GameObject>[4, 4];
		// Each cell starts with its base preset; the next lines add kill and one-pass variants to
		// three of the cells.
		for(int a = 0; a < 4; a++) for(int b = 0; b < 4; b++) extra[a, b] = new List<GameObject> { m[a, b] };
		extra[0, 0].Add(Preset("p1x1k", new[] { 0 }, new[] { 1 }, kill: true));
		extra[1, 0].Add(Preset("p2x1k", new[] { 0, 1 }, new[] { 1 }, kill: true));
		extra[0, 1].Add(Preset("p1x2one", new[] { 0 }, new[] { 0, 1 }, onePass: true));
		var r2 = Preset("r2x", new[] { 0, 1 }, new[] { 1, 2 });
		var r3 = Preset("r3x", new[] { 0, 1, 2 }, new[] { 1, 2, 3 });
		GameObject[] L (int a, int b) => extra[a, b].ToArray();
		// In(a) gathers every preset with entry kind a, whatever its exits and including the
		// extras. In(0) holds p1x1, p1x1k, p1x2, p1x2one, p1x3 and p1x3o.
		GameObject[] In (int a) => Enumerable.Range(0, 4).SelectMany(b => extra[a, b]).ToArray();
		// The same presets in every world; 3 worlds, as the generators index up to world 2.
		return pl => {
		// The closure runs later, in BuildLogic, on the Logic prefab's PersistentLevel. L and In
		// build fresh arrays for each world that hold the same prefabs.
		pl.world = Enumerable.Range(0, 3).Select(w => new PersistentLevel.WorldPresets {
			name = "world" + w, p1x = In(0), p2x = In(1), p3x = In(2), p3ox = In(3),
			p1x1 = L(0, 0), p1x2 = L(0, 1), p1x3 = L(0, 2), p1x3o = L(0, 3),
			p2x1 = L(1, 0), p2x2 = L(1, 1), p2x3 = L(1, 2), p2x3o = L(1, 3),
			p3x1 = L(2, 0), p3x2 = L(2, 1), p3x3 = L(2, 2), p3x3o = L(2, 3),
			p3ox1 = L(3, 0), p3ox2 = L(3, 1), p3ox3 = L(3, 2), p3ox3o = L(3, 3),
		}).ToArray();
		// Mutaters bring 2, 3o and 3 lanes down to one for a world change.
		pl.mutaters = new PersistentLevel.WorldPresets { name = "mutaters", p2x = new[] { m[1, 0] }, p3ox = new[] { m[3, 0] }, p3x = new[] { m[2, 0] } };
		pl.r2x = new[] { r2 };
		pl.r3x = new[] { r3 };
		// The straight presets, one per lane kind, then the intros that go from one lane into 2, 3
		// and 3o lanes.
		pl.s1 = m[0, 0]; pl.s2 = m[1, 1]; pl.s3 = m[2, 2]; pl.s3o = m[3, 3];
		pl.w0intro = m[0, 1]; pl.w1intro = m[0, 2]; pl.w2intro = m[0, 3];
		};
	}

	// ---- scene 0: title ------------------------------------------------------------------------

	static void Title () {
		First();
		var cam = Obj("Main Camera", tag: "MainCamera");
		Cam(cam);
		cam.AddComponent<AudioSource>();
		var title = Art(Obj("title"));
		Box(title, 20, 12);
		var press = title.AddComponent<PressToStart>();
		press.titleSound = new AudioClip("title");
		Label("press", title, "PRESS RETURN");
		// The pattern strip laid out below the title, read from the Logic prefab's background.
		Obj("patterns", null, -27, 5).AddComponent<BackgroundHelper>().bg = logicPrefab.GetComponent<PersistentBackground>();
	}

	// ---- scene 1: menu -------------------------------------------------------------------------

	static void Menu () {
		First();
		var cam = Obj("Main Camera", tag: "MainCamera");
		Cam(cam);
		cam.AddComponent<AudioSource>();
		var change = new AudioClip("change");

		// The train stack sits at (4, -2). rails0 to rails2 are one unit apart going up, and each
		// carries its train 2 to the right and 0.3 up, in the order of Program's train names.
		var trains = Obj("trains", null, 4, -2);
		var rails = trains.AddComponent<MenuRails>();
		Anim(trains);
		rails.changeSound = change;
		string[] names = { "cart", "steam", "high_speed" };
		var trainAnims = new Animator[3];
		for(int i = 0; i < 3; i++) {
			var r = Art(Obj("rails" + i, trains, 0, i));
			Anim(r);
			trainAnims[i] = Anim(Art(Obj(names[i], r, 2, 0.3f)));
		}
		rails.blueprints = Anim(Art(Obj("blueprints", null, 9, -2)));
		rails.upRails = Anim(Art(Obj("upRails", null, 4, 1.5f)));
		rails.downRails = Anim(Art(Obj("downRails", null, 4, -3.5f)));
		rails.upLock = Art(Obj("upLock", null, 5, 1.5f));
		rails.downLock = Art(Obj("downLock", null, 5, -3.5f));
		// The drag area is an 8×4 box centred on the train stack; the one for worlds below is
		// centred 5 units higher.
		var drag = Obj("dragTrain", null, 4, -2);
		Box(drag, 8, 4);
		drag.AddComponent<DragToChangeTrain>().menu = rails;

		var worlds = Obj("worlds");
		var back = worlds.AddComponent<MenuBackground>();
		back.patternTexture = new Texture2D(12, 32);
		for(int x = 0; x < 12; x++)
			for(int y = 0; y < 32; y++)
				back.patternTexture.SetPixel(x, y, new Color32((byte)Id(y / 8, x, y % 8, 3), 0, 0, 255));
		back.rail = Art(Obj("menuRail", null, 0, -1));
		back.upWorld = Anim(Art(Obj("upWorld", null, 12, 4)));
		back.downWorld = Anim(Art(Obj("downWorld", null, 12, -4)));
		back.upLock = Art(Obj("upWorldLock", null, 13, 4));
		back.downLock = Art(Obj("downWorldLock", null, 13, -4));
		back.menuRails = rails;
		back.changeSound = change;
		// MenuRails and MenuBackground point at each other and share one change sound.
		rails.menuBackground = back;
		var dragWorld = Obj("dragWorld", null, 4, 3);
		Box(dragWorld, 8, 4);
		dragWorld.AddComponent<DragToChangeWorld>().menu = back;

		var start = Art(Obj("start", null, 13, 0));
		Box(start, 3, 2);
		var click = start.AddComponent<ClickToStart>();
		click.worlds = back;
		click.trains = rails;

		var records = Obj("records", null, 19, 2);
		var display = records.AddComponent<RecordDisplay>();
		display.records = names.Select((n, i) => Label("record_" + n, records)).ToArray();
		// The three record labels stack one unit apart below records. Each gets a 3×1 box, and
		// MenuRails receives these boxes as a collider list in train order.
		rails.leaderboardsColliders = display.records.Select((t, i) => { t.transform.localPosition = new Vector3(0, -i, 0); return (Collider2D)Box(t.gameObject, 3, 1); }).ToArray();

		var url = Art(Obj("url", null, 16.5f, -4));
		Box(url, 3, 1);
		url.AddComponent<URLClicker>().URL = "https://example.org/";

		var players = new MoveToPoint[2];
		// player_front starts at x 10 and player_back at 11, both tagged Player. Their idle points
		// are 9 and 11, their working points 18 and 20, and their boarding points 6 and 7.
		for(int i = 0; i < 2; i++) {
			var p = Art(Obj(i == 0 ? "player_front" : "player_back", null, 10 + i, -3.6f, "Player"));
			Anim(p);
			var mv = p.AddComponent<MoveToPoint>();
			mv.idlePoint = Obj("idle" + i, null, 9 + 2 * i, -4).transform;
			mv.workingPoint = Obj("working" + i, null, 18 + 2 * i, -4).transform;
			mv.trainPoint = Obj("board" + i, null, 6 + i, -2).transform;
			mv.trains = rails;
			mv.trainAnims = trainAnims;
			players[i] = mv;
		}
		cam.AddComponent<CameraMenu>().others = players;
	}

	// ---- scene 2: play -------------------------------------------------------------------------

	static void Play () {
		First();
		var cam = Obj("Main Camera", tag: "MainCamera");
		Cam(cam);
		cam.AddComponent<AudioSource>();
		cam.AddComponent<CameraFollow>().camScale = new Vector2(10, 10);

		var background = Obj("Background", tag: "Background");
		// The start piece: lane 0, rails every 2 units from x = 0 to 8, the next piece at x = 10.
		var startPiece = Obj("StartPreset", background, 0, 0, "Start");
		var sp = startPiece.AddComponent<RailPreset>();
		var startRails = Enumerable.Range(0, 5).Select(i => RailObj(startPiece, 2 * i, 0, RT.straight)).ToArray();
		sp.enterings = new[] { At(startRails[0], 0) };
		sp.exits = new[] { At(startRails[4], 0) };
		sp.width = 10;
		sp.height = 1;
		// Ten zero limits, one per unit of width, matching the start lane at 0.
		sp.limits = Enumerable.Repeat(Vector2.zero, 10).ToArray();
		var far = Obj("hill", startPiece, 6, 3);
		var farSprite = Art(Obj("far", far));
		farSprite.AddComponent<Parallaxed>().level = 2;
		farSprite.AddComponent<DestroyOnDistance>();
		var water = Art(Obj("water", null, 5, -4));
		water.GetComponent<SpriteRenderer>().sharedMaterial = new Material();
		water.AddComponent<AnimatedWater>();
		if(generator == "preset") {
			// The preset generator takes world 0's tables from the Logic prefab asset itself, not
			// from the copy the scene will hold.
			var pl = logicPrefab.GetComponent<PersistentLevel>();
			background.AddComponent<LevelGenerator>().presets = new LevelGenerator.PresetsHolder {
				p1x = pl.world[0].p1x, p2x = pl.world[0].p2x, p3x = pl.world[0].p3x, p3ox = pl.world[0].p3ox,
				r2x = pl.r2x, r3x = pl.r3x, s1 = pl.s1, s2 = pl.s2, s3 = pl.s3, s3o = pl.s3o };
		} else if(generator == "progressive") {
			background.AddComponent<LevelGeneratorProgressive>();
		} else {
			background.AddComponent<LevelGeneratorMatrix>();
		}
		background.AddComponent<BackgroundGenerator>();

		// Players (the bogies) on sliders, the train hinged between them.
		var train = Obj("Train", null, 2, 0, "Train");
		var bodies = new Rigidbody2D[2];
		for(int i = 0; i < 2; i++) {
			bool front = i == 0;
			var p = Obj(front ? "front" : "back", null, front ? 3 : 1, 0, "Player");
			var rb = p.AddComponent<Rigidbody2D>();
			rb.gravityScale = 0;
			Box(p, 0.5f, 0.5f);
			Particles(p);
			p.AddComponent<TrailRenderer>();
			p.AddComponent<Sparklez>().sprite = tex;
			p.AddComponent<AudioSource>().clip = new AudioClip("switch");
			var slider = Obj(front ? "slider_front" : "slider_back").AddComponent<SliderJoint2D>();
			// Each slider is anchored at its player's starting x (3 or 1) on y 0.
			slider.anchor = new Vector2(p.transform.position.x, 0);
			slider.limits = new JointTranslationLimits2D { min = -7.5f, max = 7.5f };
			var mv = p.AddComponent<Movement>();
			mv.front = front;
			mv.slider = slider;
			mv.explosion = explosion;
			var passenger = Art(Obj("passenger", p));
			passenger.AddComponent<Rigidbody2D>();
			passenger.AddComponent<DebugDie>();
			// The passenger is built inactive, so its scripts are not woken with the scene.
			passenger.SetActive(false);
			bodies[i] = rb;
		}
		var trb = train.AddComponent<Rigidbody2D>();
		trb.gravityScale = 0;
		Box(train, 2, 0.5f, true);
		train.AddComponent<AudioSource>();
		for(int i = 0; i < 2; i++) {
			var h = train.AddComponent<HingeJoint2D>();
			// Anchors at ±1 from the train's centre land on the players at 3 and 1; bodies[0] is
			// the front player.
			h.anchor = new Vector2(i == 0 ? 1 : -1, 0);
			h.connectedBody = bodies[i];
		}
		var tms = train.AddComponent<TrainMaxSpeed>();
		tms.trainSounds = new[] { new AudioClip("cart"), new AudioClip("steam"), new AudioClip("high_speed") };
		tms.explosion = explosion;
		tms.trains = new[] { "cart", "steam", "high_speed" }.Select(n => Art(Obj(n, train))).ToArray();
		// The smoke hangs under the steam train, index 1 of the train sprites.
		var smoke = Obj("smoke", tms.trains[1], 0.5f, 0.5f);
		Particles(smoke);
		smoke.AddComponent<Smoke>().smokeTex = tex;
		for(int i = 0; i < 2; i++) {
			var b = Art(Obj(i == 0 ? "bogie_front" : "bogie_back", train));
			Anim(b);
			var br = b.AddComponent<BoggieRendering>();
			br.front = i == 0;
			br.otherAnimator = Anim(Art(Obj("riders", b, 0, 0.4f)));
		}
		Art(Obj("shadow", train, 0, -0.3f)).AddComponent<ParallaxedFollower>().level = 1;

		// GUI: its own camera on the Control object, far from the level.
		var control = Obj("Control", null, 0, 100, "Control");
		control.AddComponent<Control>();
		Cam(control);
		// Cam has just moved the object to (0, 0, -10), so the GUI camera is put back at y 100,
		// away from the level.
		control.transform.position = new Vector3(0, 100, -10);
		control.AddComponent<CameraGUI>();
		for(int i = 0; i < 2; i++) {
			// The front indicator sits at x 8 and the back one at -8, matching the right and left
			// halves of the touch input.
			var ind = Obj(i == 0 ? "indicator_front" : "indicator_back", control, i == 0 ? 8 : -8, -4);
			Img(ind);
			var sh = ind.AddComponent<ShakeCamera>();
			sh.front = i == 0;
			sh.upTextureDesktop = sh.downTextureDesktop = sh.neutralTextureDesktop = blank;
			ind.AddComponent<Aligned>().top = false;
		}
		var panel = Obj("RecordPanel", control, 0, 4);
		Anim(panel);
		panel.AddComponent<Aligned>().margin = 0.2f;
		var rec = Label("Record", panel).gameObject.AddComponent<Record>();
		rec.music = music;
		rec.sounds = sounds;
		var pause = Obj("PauseButton", control, 9, 4);
		var pi = pause.AddComponent<PauseImage>();
		pi.image = Img(pause);
		pi.pauseIcon = Img(Obj("icon", pause));
		var hint = Obj("GUIHint", control, 0, 0);
		var gh = hint.AddComponent<GUIHint>();
		gh.text = Label("hint", hint, "W/S: back bogie, Up/Down: front bogie");
		gh.arrowBack = Img(Obj("arrowBack", hint, -6, 0)).gameObject;
		gh.arrowFront = Img(Obj("arrowFront", hint, 6, 0)).gameObject;
	}
}
