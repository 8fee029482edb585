// The four game scenes (colour select and pictures, train, find with its score scene, colouring train) and the rules they rest on.
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Colors = GameColors.Colors;

/// <summary>
/// Drives the game scenes by building each one in code with Host.Scene, loading it with Host.Start,
/// and then advancing time with Host.Frame or Host.Seconds and giving input with Host.Tap or
/// Host.Touches. Assertions read Host.Log lines (sounds played, scenes loaded, animations, particle
/// bursts) along with component state. Static game state such as MenuController.diffLevel,
/// GameColors.CurrentColor and ScoreController.total is set before a scene starts and read after
/// it. Sound clips must be registered through Clips before a scene asks for them, and their lengths
/// shape the waits the tests time against.
/// </summary>
public class GameScenesTests : GameTest
{
	/// <summary>
	/// Every Colors value in declaration order; the dice test compares its draws against the first
	/// seven of them.
	/// </summary>
	static readonly Colors[] AllColours = (Colors[])Enum.GetValues(typeof(Colors));

	/// <summary>
	/// Creates the object under parent (null leaves it at the root) and adds the components in the
	/// order given.
	/// </summary>
	static GameObject Make(string name, Transform parent, params Type[] types)
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		foreach (var type in types) go.AddComponent(type);
		return go;
	}

	static T Make<T>(string name, Transform parent = null) where T : Component => Make(name, parent, typeof(T)).GetComponent<T>();
	/// <summary>
	/// Finds only objects the engine reports as loaded, so pictures or items not yet spawned are
	/// absent from the array.
	/// </summary>
	static T[] All<T>() where T : Component => UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
	static string Sprite(Component c) => c.GetComponent<tk2dSprite>().spriteName;
	/// <summary>
	/// Matches the exact log text the audio layer writes, so the clip argument is the name given to
	/// Clips, such as "re_1" or "yl_s".
	/// </summary>
	static bool Said(string clip) => Host.Log.Contains("Audio: play one shot " + clip);
	/// <summary>
	/// Counts exact matches, so reloading the same scene raises the count; the colour arrow test
	/// relies on this to see a reload.
	/// </summary>
	static int Loads(string scene) => Host.Log.Count(l => l == "Scene loaded: " + scene);
	/// <summary>
	/// Enumerable.Last throws if no audio line has been logged yet.
	/// </summary>
	static string LastSound() => Host.Log.Last(l => l.StartsWith("Audio"));
	/// <summary>
	/// Registers a clip of the given length in seconds under the resource path the game loads its
	/// sounds from.
	/// </summary>
	static void Clips(float length, params string[] names) { foreach (var n in names) Host.Resource("Sounds/game/" + n, new AudioClip(n, length)); }
	static void Size(Component c, float x, float y, float z = 1) { c.GetComponent<BoxCollider>().size = new Vector3(x, y, z); }
	/// <summary>
	/// Moves the camera back from the z = 0 plane the scene objects sit on, so screen points and
	/// touch rays reach them.
	/// </summary>
	static void Camera10() { MainCamera().transform.position = new Vector3(0, 0, -10); }

	/// <summary>
	/// Steps seconds × 30 frames at most (5 seconds gives 150) and stops as soon as the condition
	/// holds. The last check runs after the loop, so a condition met on the final frame still
	/// returns true.
	/// </summary>
	static bool Until(Func<bool> condition, float seconds)
	{
		for (int i = 0; i < seconds * 30 && !condition(); i++) Host.Frame();
		return condition();
	}

	/// <summary>
	/// End-of-round splash used by the train, find-score and colouring scenes; its Touch child is
	/// the collider a tap restarts from, and Text carries the message.
	/// </summary>
	static GameObject SplashPrefab() => Host.Prefab(() =>
	{
		var splash = Make<EndLevelSplashController>("EndLevelSplash");
		splash.splashCollider = Make<BoxCollider>("Touch", splash.transform).transform;
		splash.text = Make<tk2dTextMesh>("Text", splash.transform);
		return splash.gameObject;
	});

	/// <summary>
	/// Builds the colour picture scene from a picture prefab and returns its single generator. Each
	/// picture is a button that messages itself "SpriteClick" when tapped, and its first child is
	/// the Tile sprite that the picture test checks for the background colour.
	/// </summary>
	static SpriteGeneratorController ColorGameScene()
	{
		var picture = Host.Prefab(() =>
		{
			var button = Make("Picture", null, typeof(tk2dButton), typeof(tk2dSprite), typeof(ColorGameItem), typeof(Animation), typeof(BoxCollider)).GetComponent<tk2dButton>();
			button.targetObject = button.gameObject;
			button.messageName = "SpriteClick";
			Make<tk2dSprite>("Tile", button.transform);
			return button.gameObject;
		});
		Host.Scene("ColorGame", () =>
		{
			MainCamera();
			var pictures = Make<SpriteGeneratorController>("Pictures");
			pictures.template = picture;
			pictures.bg = Make<tk2dSprite>("Background");
			// The Back button starts disabled; the picture test expects the game to enable it once
			// every picture is shown.
			Button("Back", new Vector3(-1.2f, 0.9f, 0), pictures.gameObject, "ScenePalette").enabled = false;
		});
		Host.Start("ColorGame");
		return All<SpriteGeneratorController>().Single();
	}

	[Fact]
	public void PaletteOfLevelFourShowsItsColoursByButtonNameAndAButtonOpensThatColour()
	{
		MenuController.diffLevel = 4;
		// Indexed by button number, not by creation order; indexes 2 and 10 both say Gr and 3 and
		// 11 both say Bl, so either button of a pair opens the same colour.
		string[] messages = { "Re", "Yl", "Gr", "Bl", "Or", "Lb", "Pu", "Br", "Wh", "Bk", "Gr", "Bl" };
		var buttons = new GameObject[12];
		Host.Scene("ColorSelect", () =>
		{
			MainCamera();
			var palette = Make("Palette", null, typeof(tk2dSprite), typeof(PaletteController));
			// n × 5 mod 12 visits 0, 5, 10, 3, 8, 1, 6, 11, 4, 9, 2, 7, which is every index
			// exactly once but shuffled. The palette therefore has to pick its buttons by name
			// rather than by the order they were made in.
			foreach (int i in Enumerable.Range(0, 12).Select(n => n * 5 % 12))
			{
				// Six columns 0.4 apart starting at x = −1; numbers below 6 go in the top row at y
				// = 0.4 and the rest in the bottom row at −0.4.
				var button = Button("Color" + i.ToString("00"), new Vector3(i % 6 * 0.4f - 1, i < 6 ? 0.4f : -0.4f, 0), palette, "SceneColor" + messages[i]);
				Size(button, 0.3f, 0.3f);
				buttons[i] = button.gameObject;
				buttons[i].tag = "PaletteButton";
			}
		});
		Host.Start("ColorSelect");
		Host.Frame();
		Assert.Equal("palette_4", Sprite(GameObject.Find("Palette").transform));
		// At level 4 only Color00, Color01, Color10 and Color11 stay active, even though twelve
		// were made.
		Assert.Equal(new[] { "Color00", "Color01", "Color10", "Color11" }, buttons.Where(b => b.activeSelf).Select(b => b.name));
		// Button 11 sends SceneColorBl, so the current colour becomes bl and ColorGame loads once.
		Host.Tap(buttons[11]);
		Assert.Equal(Colors.bl, GameColors.CurrentColor);
		Assert.Equal(1, Loads("ColorGame"));
	}

	[Fact]
	public void PicturesAppearOneByOneAfterTheirNamesAndTheFirstArrowRevealsTheRestTheSecondChangesColour()
	{
		GameColors.CurrentColor = Colors.re;
		// The clip lengths set the pace: the colour name lasts 1 s, the first picture's sound 2 s,
		// and each later one 0.5 s.
		Clips(1, "re");
		Clips(2, "re_1");
		Clips(0.5f, "re_2", "re_3", "re_4", "re_5");
		var pictures = ColorGameScene();
		Host.Seconds(1.4f);
		Assert.Equal((Color)GameColors.backgroundColors[0], pictures.bg.color);
		Assert.True(Said("re") && Said("re_1"));
		var first = All<ColorGameItem>().Single();
		Assert.Equal("re_1", Sprite(first));
		Assert.Equal((Color)GameColors.backgroundColors[0], first.transform.GetChild(0).GetComponent<tk2dSprite>().color);
		// At 3.5 s only the first picture exists, and by 3.7 s the second has appeared.
		Host.Seconds(2.1f);
		Assert.Single(All<ColorGameItem>());
		Host.Seconds(0.2f);
		var second = All<ColorGameItem>().Single(p => p != first);
		Assert.Equal("re_2", Sprite(second));

		Host.Tap(second.gameObject);
		// re_2 is counted twice, once when the picture appeared and once for the tap, and the tap
		// also plays the ColorSpriteLight animation.
		Assert.Equal(2, Host.Log.Count(l => l == "Audio: play one shot re_2"));
		Assert.True(Host.Logged("Animation: Picture(Clone) plays ColorSpriteLight"));

		// The first arrow press shows the remaining pictures without reloading the scene. The
		// second press moves on to the next colour and reloads ColorGame.
		pictures.NextColor();
		Host.Frame();
		Assert.Equal(new[] { "re_1", "re_2", "re_3", "re_4", "re_5" }, All<ColorGameItem>().Select(Sprite).OrderBy(n => n));
		Assert.True(GameObject.Find("Back").GetComponent<tk2dButton>().enabled);
		Assert.Equal(1, Loads("ColorGame"));
		pictures.NextColor();
		Host.Frame();
		Assert.Equal(Colors.yl, GameColors.CurrentColor);
		Assert.Equal(2, Loads("ColorGame"));
	}

	[Fact]
	public void ColourArrowsWrapWithinTheLevelAndTheDiceThrowsEveryColourOfIt()
	{
		var pictures = ColorGameScene();
		Host.Frame();
		// One press beforehand shows all the pictures, so each press inside the lambda changes the
		// colour instead of revealing pictures.
		pictures.NextColor();
		// Sets the level and starting colour, presses the arrow, and returns the colour that
		// results.
		Func<int, Colors, Action, Colors> press = (level, from, arrow) =>
		{
			MenuController.diffLevel = level;
			GameColors.CurrentColor = from;
			arrow();
			return GameColors.CurrentColor;
		};
		// At level 4 the colours wrap from bl forward to re and from re back to bl; at level 10
		// they wrap between bk and re.
		Assert.Equal(Colors.re, press(4, Colors.bl, pictures.NextColor));
		Assert.Equal(Colors.bl, press(4, Colors.re, pictures.BackColor));
		Assert.Equal(Colors.re, press(10, Colors.bk, pictures.NextColor));
		Assert.Equal(Colors.bk, press(10, Colors.re, pictures.BackColor));
		Assert.Equal(Colors.gr, press(7, Colors.yl, pictures.NextColor));

		var palette = Make<PaletteController>("Palette");
		// The query is lazy, so the 300 throws happen only when Distinct enumerates it. By then
		// the last press has left diffLevel at 7, which is why exactly the first seven colours are
		// expected.
		var picked = Enumerable.Range(0, 300).Select(i => { palette.SceneRndColor(); return GameColors.CurrentColor; });
		Assert.Equal(AllColours.Take(7), picked.Distinct().OrderBy(c => c));
	}

	/// <summary>
	/// The root is named after its colour so the test can find its clone as
	/// "train_&lt;colour&gt;(Clone)". The wagon holding TrainController sits four parts deep.
	/// </summary>
	static GameObject TrainPrefab(Colors colour, GameObject puff) => Host.Prefab(() =>
	{
		var root = new GameObject("train_" + colour);
		var parent = root.transform;
		// Each pass makes the new part a child of the previous one, giving a chain part0 → part1 →
		// part2 → part3.
		for (int i = 0; i < 4; i++) parent = Make("part" + i, parent).transform;
		var train = Make("wagon", parent, typeof(Animation), typeof(BoxCollider), typeof(TrainController)).GetComponent<TrainController>();
		Make<Animation>("cargo", train.transform);
		train.collider.isTrigger = true;
		// The trigger is 10 deep along z, so an item dropped anywhere in front of or behind the
		// wagon's plane still overlaps it.
		Size(train, 0.4f, 0.4f, 10);
		train.particle = puff;
		train.yPosTr = -0.54f;
		return root;
	});

	static TrainGeneratorController TrainScene()
	{
		// Each colour gets its own "_s" clip, which is played when a train of that colour fills.
		Clips(0.5f, new[] { "in_train", "new_train", "finish", "gudok" }.Concat(AllColours.Select(c => c + "_s")).ToArray());
		var puff = Host.Prefab(() => new GameObject("Puff"));
		var item = Host.Prefab(() =>
		{
			var go = Make("Item", null, typeof(tk2dSprite), typeof(TrainGameItem), typeof(Dragging), typeof(BoxCollider));
			Size(go.transform, 0.25f, 0.25f);
			return go;
		});
		var trains = AllColours.Select(c => TrainPrefab(c, puff)).ToArray();
		var piece = Host.Prefab(() => Make<tk2dSprite>("Piece").gameObject);
		var splash = SplashPrefab();
		Host.Scene("TrainGame", () =>
		{
			Camera10();
			var generator = Make<TrainGeneratorController>("Generator");
			generator.template = item;
			generator.trainTemplate = trains;
			// The generator and the timer share this one Trains object, so the timer acts on the
			// same trains the generator fills.
			generator.train = Make<Animation>("Trains").gameObject;
			var score = Make<ScoreController>("Score");
			// The score stays disabled during play; the timer test expects the board to appear
			// only after the round ends.
			score.enabled = false;
			score.templateScore = score.scoreParticle = piece;
			score.endLevelSplash = splash;
			score.spriteName = "train_score_{0}";
			var timer = Make<TimerTrain>("Lights", Make<Animation>("TimerPanel").transform);
			// The three lights start off, and the timer test expects two of them lit at 21 s.
			for (int i = 0; i < 3; i++) Make("Light" + i, timer.transform).SetActive(false);
			timer.rails = Make<Animation>("Rails").gameObject;
			timer.station = Make("Station", Make<Animation>("StationRoot").transform);
			timer.train = generator.train;
			timer.generator = generator;
			timer.score = score.gameObject;
			timer.destroyParticle = puff;
		});
		Host.Start("TrainGame");
		Host.Frames(2);
		// Two frames are enough for four trains to be placed.
		Assert.Equal(4, All<TrainController>().Length);
		return TrainGeneratorController.Instance;
	}

	/// <summary>
	/// Sends Began, then Moved to the target, then Ended, with frames between so each phase is
	/// seen. It clears the touches at the end so later frames see no finger.
	/// </summary>
	static void Drag(GameObject from, GameObject to)
	{
		Vector2 start = Host.ScreenPoint(from), end = Host.ScreenPoint(to);
		Host.Touches(new Touch { position = start, phase = TouchPhase.Began });
		Host.Frame();
		Host.Touches(new Touch { position = end, phase = TouchPhase.Moved });
		Host.Frames(2);
		Host.Touches(new Touch { position = end, phase = TouchPhase.Ended });
		Host.Frame();
		Host.Touches();
	}

	[Fact]
	public void ItemsDraggedIntoTheTrainOfTheirColourLoadItAndAFullTrainLeavesScoresAndIsReplaced()
	{
		TrainScene();
		Host.Seconds(2.5f);
		// Each item's sprite name is its colour and id joined by "_".
		Assert.All(All<TrainGameItem>(), i => Assert.Equal(i.ItemColor + "_" + i.Id, Sprite(i)));
		// a touch the system cancels lets go of the item, which the next drag takes up again
		var first = All<TrainGameItem>().First(i => All<TrainController>().Any(t => t.TrainColor == i.ItemColor));
		Vector2 at = Host.ScreenPoint(first.gameObject);
		Host.Touches(new Touch { position = at, phase = TouchPhase.Began });
		Host.Frame();
		Host.Touches(new Touch { position = at, phase = TouchPhase.Canceled });
		Host.Frame();
		Host.Touches();
		Assert.False(first.GetComponent<Dragging>().heldDown);
		GameObject full = null;
		// Drags items into trains of their colour until a point is scored, stopping after nine
		// drags. full records the root of the train just fed, which is the one that leaves when it
		// fills.
		for (int drags = 0; ScoreController.TotalCount() == 0 && drags < 9; drags++)
		{
			var trains = All<TrainController>();
			// Picks only items not already loaded whose colour has a train on screen, so each drag
			// has a valid target.
			var item = All<TrainGameItem>().First(i => !i.InTrain && trains.Any(t => t.TrainColor == i.ItemColor));
			var train = trains.First(t => t.TrainColor == item.ItemColor);
			full = GameObject.Find("train_" + train.TrainColor + "(Clone)");
			Drag(item.gameObject, train.gameObject);
			Assert.True(item.InTrain);
			// Half a second between drags lets the loading animation and any departure run.
			Host.Seconds(0.5f);
		}
		// Exactly one colour has scored exactly one point: the train that filled.
		var colour = AllColours.Single(c => ScoreController.total[(int)c] == 1);
		// The departed train's root has been destroyed, so Unity's equality reports it as null.
		Assert.True(full == null);
		Assert.True(Said("in_train") && Said(colour + "_s") && Said("new_train"));
		Assert.True(Host.Logged("Animation: cargo plays TrainLoading"));
		// A replacement keeps the number of trains at four.
		Assert.Equal(4, All<TrainController>().Length);
	}

	[Fact]
	public void TrainTimerLightsUpOverTheMinuteThenClearsTheItemsStopsTheTrainsAndShowsTheScore()
	{
		// Timer setting 1 gives the one-minute round the test times against.
		PlayerPrefs.SetInt("timer", 1);
		var generator = TrainScene();
		Host.Seconds(21);
		// At 21 s two of the three lights are on and eight items are out.
		Assert.Equal(new[] { true, true, false }, Enumerable.Range(0, 3).Select(i => GameObject.Find("Lights").transform.GetChild(i).gameObject.activeSelf));
		Assert.Equal(8, All<TrainGameItem>().Length);
		Host.Seconds(40);
		Assert.Empty(All<TrainGameItem>());
		Assert.False(generator.enabled);
		Assert.Equal(4, All<TrainController>().Count(t => !t.enabled));
		Assert.True(Said("finish") && Host.Logged("Animation: TimerPanel plays"));
		// gudok is heard only some seconds after finish, and the score appears with it.
		Assert.False(Said("gudok"));
		Host.Seconds(7.5f);
		Assert.True(Said("gudok"));
		// With nothing scored the board holds just its 20 own children.
		Assert.Equal(20, GameObject.Find("Score").transform.childCount);
		Assert.NotNull(GameObject.Find("EndLevelSplash(Clone)"));
	}

	static void FindScene()
	{
		// Clips for the right and wrong answer, five praise sounds, and the "_f" name of every
		// colour.
		Clips(0.5f, new[] { "good", "bad" }.Concat(Enumerable.Range(1, 5).Select(i => "nice_" + i)).Concat(AllColours.Select(c => c + "_f")).ToArray());
		var item = Host.Prefab(() =>
		{
			var go = Make("Item", null, typeof(tk2dSprite), typeof(Animation), typeof(BoxCollider), typeof(FindGameItem));
			Size(go.transform, 0.4f, 0.4f);
			return go;
		});
		Host.Scene("FindGame", () =>
		{
			Camera10();
			Make("Bubbles", null, typeof(ParticleEmitter), typeof(BubbleParticleGenerator));
			Make<FindGeneratorController>("Board").template = item;
			// The clock sprite is kept outside the Timer object.
			Make<Timer>("Timer").sprTimer = Make("Clock", null, typeof(tk2dSprite), typeof(Animation)).GetComponent<tk2dSprite>();
		});
	}

	static void FindScoreScene()
	{
		var piece = Host.Prefab(() => Make<tk2dSprite>("Piece").gameObject);
		var sparkle = Host.Prefab(() => new GameObject("Sparkle"));
		var splash = SplashPrefab();
		Host.Scene("FindScore", () =>
		{
			MainCamera();
			var score = Make<ScoreController>("Score");
			// The board's scale enters into where the pieces land; the widening test checks
			// positions with it in place.
			score.transform.localScale = new Vector3(2, 1.5f, 1);
			score.templateScore = piece;
			score.scoreParticle = sparkle;
			score.endLevelSplash = splash;
			score.spriteName = "find_{0}";
			// The scene that a tap on the end splash reloads.
			score.restartLevelName = "FindGame";
		});
	}

	[Fact]
	public void FindBoardNamesAColourAndFindingAllOfItScoresAndRefillsWithNewPairs()
	{
		MenuController.diffLevel = 4;
		FindScene();
		Host.Start("FindGame");
		Host.Seconds(1.1f);
		var board = FindGeneratorController.Instance;
		for (int round = 1; round <= 3; round++)
		{
			var items = All<FindGameItem>();
			// Fifteen distinct sprites means no two items share a picture, even within one colour.
			Assert.Equal(15, items.Select(Sprite).Distinct().Count());
			Assert.All(items, i => Assert.Equal(i.ItemColor + "_" + i.Id, Sprite(i)));
			var colour = board.CurrentGameColor;
			// The board names its colour with that colour's "_f" clip, and that name is the most
			// recent sound.
			Assert.Equal("Audio: play one shot " + colour + "_f", LastSound());
			var found = items.Where(i => i.ItemColor == colour).ToList();
			// Every item of the named colour is highlighted with FindSpriteLight, and there are at
			// least two of them.
			Assert.True(found.Count >= 2 && found.All(i => i.animation.IsPlaying("FindSpriteLight")));
			Host.Tap(items.First(i => i.ItemColor != colour).gameObject);
			Assert.Equal("Audio: play one shot bad", LastSound());
			// Finding the whole set gives one point, a burst of 20 bubbles, a "good" sound, one
			// praise sound, and a new colour.
			foreach (var item in found) Host.Tap(item.gameObject);
			Assert.True(Said("good") && Host.Logged("Particles: Bubbles emits 20"));
			Assert.Equal(round, ScoreController.TotalCount());
			Assert.NotEqual(colour, board.CurrentGameColor);
			Assert.Equal(round, Host.Log.Count(l => l.StartsWith("Audio: play one shot nice_")));
			// Waits for the board to refill before the next round is checked.
			Host.Seconds(1.4f);
		}
	}

	[Fact]
	public void AfterItsMinuteTheFindGameShowsTheScoreBoardThatRevealsWhatWasFoundAndOffersToPlayAgain()
	{
		PlayerPrefs.SetInt("timer", 1);
		FindScene();
		FindScoreScene();
		Host.Start("FindGame");
		Host.Seconds(1.1f);
		var colour = FindGeneratorController.Instance.CurrentGameColor;
		foreach (var item in All<FindGameItem>().Where(i => i.ItemColor == colour).ToList()) Host.Tap(item.gameObject);
		// At 59.6 s since start the score scene has not loaded, and by 60.2 s it has.
		Host.Seconds(58.5f);
		Assert.Equal(0, Loads("FindScore"));
		Host.Seconds(0.6f);
		Assert.Equal(1, Loads("FindScore"));
		Host.Seconds(0.5f);
		var score = GameObject.Find("Score").transform;
		// One point gives 21 children: the board's 20 plus one piece, and the piece is child 20.
		Assert.Equal(21, score.childCount);
		Assert.Equal("find_" + colour, Sprite(score.GetChild(20)));
		Assert.True(score.GetChild(20).gameObject.activeSelf);
		Host.Seconds(1.2f);
		var splash = All<EndLevelSplashController>().Single();
		// The splash invites a new game, and tapping its collider reloads FindGame through
		// restartLevelName.
		Assert.Equal("Touch to play again", splash.text.text);
		Host.Tap(splash.splashCollider.gameObject);
		Host.Seconds(1.2f);
		Assert.Equal(2, Loads("FindGame"));
	}

	[Fact]
	public void ScoreBoardWidensPastTwentyPiecesAndRevealsThemInRowsColourByColour()
	{
		FindScoreScene();
		// The totals are static, so they are cleared first and again at the end, leaving no points
		// for other tests.
		ScoreController.ScoreClear();
		ScoreController.total[(int)Colors.re] = 10;
		ScoreController.total[(int)Colors.yl] = 8;
		ScoreController.total[(int)Colors.bl] = 5;
		Host.Start("FindScore");
		Host.Seconds(1);
		var score = GameObject.Find("Score").transform;
		// 23 pieces give 48 children, so the pieces start at child 25 and the board holds 25
		// children of its own.
		var pieces = Enumerable.Range(25, 23).Select(score.GetChild).ToList();
		Assert.Equal(48, score.childCount);
		// Pieces follow colour order and repeat as many times as the colour's total: 10 re, 8 yl,
		// then 5 bl.
		Assert.Equal(Enumerable.Repeat("find_re", 10).Concat(Enumerable.Repeat("find_yl", 8)).Concat(Enumerable.Repeat("find_bl", 5)), pieces.Select(Sprite));
		int shown = pieces.Count(p => p.gameObject.activeSelf);
		// After one second only part of them is shown, always a leading run, so they are revealed
		// one after another.
		Assert.InRange(shown, 5, 10);
		Assert.Equal(shown, pieces.TakeWhile(p => p.gameObject.activeSelf).Count());
		Host.Seconds(3.5f);
		Assert.All(pieces, p => Assert.True(p.gameObject.activeSelf));
		// With the board scaled 2 × 1.5, the first piece sits at (−0.8, 0.6) and the last at (0,
		// −0.6), both at z = −5.
		Assert.Equal(new Vector3(-0.8f, 0.6f, -5), pieces[0].position);
		Assert.Equal(new Vector3(0, -0.6f, -5), pieces[22].position);
		Assert.Single(All<EndLevelSplashController>());
		ScoreController.ScoreClear();
	}

	/// <summary>
	/// The six paint buttons, in the order their x positions and spray emitters are laid out.
	/// </summary>
	static readonly string[] Paints = { "re", "yl", "gr", "bl", "wh", "bk" };

	/// <summary>
	/// Half-scale sprite placed at x along its parent; used for the locomotive, the wagons and
	/// their colour lines.
	/// </summary>
	static tk2dSprite Part(string name, Transform parent, float x)
	{
		var sprite = Make<tk2dSprite>(name, parent);
		sprite.transform.localPosition = new Vector3(x, 0, 0);
		sprite.scale = new Vector3(0.5f, 0.5f, 1);
		return sprite;
	}

	static ColoringTrainController ColoringScene()
	{
		// Clips for each paint, each colouring colour's two sounds, and the round-end sound.
		Clips(0.5f, Paints.Select(c => c + "_s").Concat(GameColors.coloringColors.SelectMany(c => new[] { c.SoundColor, c.SoundPaint })).Concat(new[] { "finish" }).ToArray());
		var item = Host.Prefab(() => Make("Item", null, typeof(tk2dSprite), typeof(BoxCollider), typeof(Animation), typeof(ColoringGameItem)));
		var piece = Host.Prefab(() => Make<tk2dSprite>("Piece").gameObject);
		var splash = SplashPrefab();
		Host.Scene("ColoringGame", () =>
		{
			Camera10();
			Camera.main.gameObject.AddComponent<CameraController>();
			var train = Make<ColoringTrainController>("Train");
			train.transform.position = new Vector3(0, 0.3f, 0);
			train.locomotive = Part("Loco", train.transform, 0).gameObject.AddComponent<ColoringLocoController>();
			train.locomotive.gameObject.AddComponent<BoxCollider>();
			train.locomotive.wheels = new[] { Make<Animation>("LocoWheels", train.locomotive.transform).gameObject };
			train.wagons = Enumerable.Range(0, 3).Select(i =>
			{
				// Wagons stand behind the locomotive at x = −0.55, −1.1 and −1.65, and each gets
				// wheels, a spark emitter and a colour line.
				var wagon = Part("Wagon" + i, train.transform, -0.55f * (i + 1)).gameObject.AddComponent<ColoringWagonController>();
				wagon.wheels = new[] { Make<Animation>("Wheels" + i, wagon.transform).gameObject };
				wagon.particle = Make("Sparks" + i, wagon.transform, typeof(ParticleEmitter), typeof(ParticleAnimator)).GetComponent<ParticleEmitter>();
				wagon.colorLine = Part("Line" + i, wagon.transform, 0);
				return wagon;
			}).ToArray();
			train.itemTemplate = item;
			train.timer = Make<ColoringTimer>("Timer");
			// The board is a child of a Score object; the round-end test checks that this parent
			// moves with the camera.
			var board = train.scoreBoard = Make<ColoringScoreController>("ScoreBoard", new GameObject("Score").transform);
			board.enabled = false;
			board.templateScore = board.scoreParticle = piece;
			board.endLevelSplash = splash;
			board.spriteName = "paint_{0}";
			// Repeat messages the train with SayCurrentItemColor; the round-end test expects it
			// hidden afterwards.
			train.repeatButton = Button("Repeat", new Vector3(1.2f, 0.8f, 0), train.gameObject, "SayCurrentItemColor").gameObject;
			var buttons = train.buttons = Make<ColoringButtonsController>("Buttons");
			buttons.train = train;
			buttons.coloringButtons = Paints.Select((c, i) =>
			{
				// The button itself sends nothing. Its first child is the marker that Marked
				// reads, so the marker has to be created first.
				var button = Button("Paint_" + c, new Vector3(0.4f * i - 1, -0.85f, 0), null, "", buttons.transform);
				Size(button, 0.3f, 0.3f);
				Make("Marker_" + c, button.transform).SetActive(false);
				return button.gameObject.AddComponent<tk2dSprite>();
			}).ToArray();
			buttons.emitters = Paints.Select(c =>
			{
				var emitter = Make<tk2dButton>("Spray_" + c, buttons.transform);
				Make<tk2dSprite>("Can", emitter.transform);
				Make<ParticleSystem>("Spray", emitter.transform);
				return emitter.gameObject;
			}).ToArray();
		});
		Host.Start("ColoringGame");
		return All<ColoringTrainController>().Single();
	}

	/// <summary>
	/// Names of the active markers in Paints order, which are the colours the current picture
	/// needs.
	/// </summary>
	static string[] Marked() => GameObject.Find("Buttons").GetComponent<ColoringButtonsController>().coloringButtons
		.Select(b => b.transform.GetChild(0).gameObject).Where(m => m.activeSelf).Select(m => m.name).ToArray();

	// Holds the marked colour buttons, one finger each, until the wagon's picture is done.
	static void Paint(ColoringTrainController train)
	{
		// Touches start at each marked button, with finger ids 0, 1 and so on in marker order.
		var item = train.CurrentItem;
		var points = Marked().Select(m => Host.ScreenPoint(GameObject.Find(m).transform.parent.gameObject)).ToArray();
		Func<TouchPhase, Touch[]> touches = phase => points.Select((p, i) => new Touch { fingerId = i, position = p, phase = phase }).ToArray();
		// An empty frame first makes Began a fresh press rather than a continuation of the last
		// hold.
		Host.Touches();
		Host.Frame();
		Host.Touches(touches(TouchPhase.Began));
		Host.Frame();
		Host.Touches(touches(TouchPhase.Stationary));
		// Holds for at most 10 s, until the train moves on to another picture.
		Until(() => train.CurrentItem != item, 10);
		Host.Touches(touches(TouchPhase.Ended));
		Host.Frame();
		Host.Touches();
	}

	[Fact]
	public void TrainStopsAtEachWagonSaysTheColourAndHoldingTheMarkedColoursPaintsThePicture()
	{
		// Full version, so colouring happens only when the player holds the paints.
		SetStatic(typeof(PurchaseManager), "_isFullVersion", true);
		var train = ColoringScene();
		Assert.True(Until(() => train.CurrentItem != null, 5));
		var item = train.CurrentItem;
		var colour = item.RightItemColor;
		Assert.True(Said(colour.SoundPaint));
		// The markers shown are exactly the parts of the target colour.
		Assert.Equal(colour.ColorParts.Select(p => "Marker_" + p), Marked());
		Paint(train);
		// Painting plays the first part's "_s" clip and then the colour's own sound, and the
		// picture takes the target RGB.
		Assert.True(Said(colour.ColorParts[0] + "_s") && Said(colour.SoundColor));
		Assert.Equal((Color)colour.ColorRGB, item.GetComponent<tk2dSprite>().color);
		Assert.Equal(1, ColoringScoreController.total[item.RightColorIndex]);
		// The first picture belongs to wagon 0, whose sparks burst 20.
		Assert.True(Host.Logged("Particles: Sparks0 emits 20"));

		Assert.True(Until(() => train.CurrentItem != null, 5));
		var mixed = train.CurrentItem;
		// The second picture needs two paints held together.
		Assert.Equal(2, Marked().Length);
		Paint(train);
		Assert.Equal((Color)mixed.RightItemColor.ColorRGB, mixed.GetComponent<tk2dSprite>().color);
		Assert.Equal(2, ColoringScoreController.TotalCount());
	}

	[Fact]
	public void ForThoseWhoHaveNotBoughtTheGameAColourIsSprayedByItselfAfterSevenSeconds()
	{
		var train = ColoringScene();
		Assert.True(Until(() => train.CurrentItem != null, 5));
		var sprite = train.CurrentItem.GetComponent<tk2dSprite>();
		var start = sprite.color;
		// Advances to 6.9 s of game time regardless of how long the picture took to arrive, then
		// checks the colour again one second later.
		Host.Seconds(6.9f - Time.time);
		Assert.Equal(start, sprite.color);
		Host.Seconds(1);
		Assert.NotEqual(start, sprite.color);
		// The automatic colouring also sprays: some emitter has given off particles.
		Assert.True(All<ParticleSystem>().Sum(p => p.emitted) > 0);
	}

	[Fact]
	public void WhenTheMinuteIsUpTheRoundEndsOnTheScoreBoardWithAPieceForEachPaintedPicture()
	{
		SetStatic(typeof(PurchaseManager), "_isFullVersion", true);
		PlayerPrefs.SetInt("timer", 1);
		var train = ColoringScene();
		// Paints each picture as it arrives until the board is enabled, giving up at 150 s of game
		// time.
		while (!train.scoreBoard.enabled && Time.time < 150)
		{
			if (train.CurrentItem != null) Paint(train);
			else Host.Frame();
		}
		Assert.True(train.scoreBoard.enabled && Time.time > 60);
		Assert.True(Said("finish"));
		Assert.False(train.repeatButton.activeSelf);
		// The camera and the board's parent both move one screen width plus 0.9 to the right,
		// compared to three decimals.
		float x = HelpersEx.GetScreenSize(1).width + 0.9f;
		Assert.Equal(x, Camera.main.transform.position.x, 3);
		Assert.Equal(x, train.scoreBoard.transform.parent.position.x, 3);
		int painted = ColoringScoreController.TotalCount();
		// A minute of painting gets through at least nine pictures.
		Assert.True(painted >= 9);
		// About 0.14 s per piece plus 1.5 s leaves time for every piece to be revealed.
		Host.Seconds(painted * 0.14f + 1.5f);
		var board = train.scoreBoard.transform;
		// Pieces follow the board's 20 own children.
		var pieces = Enumerable.Range(20, board.childCount - 20).Select(board.GetChild).ToList();
		Assert.True(pieces.All(p => p.gameObject.activeSelf));
		// Pieces are grouped by coloringColors order, each colour repeated as many times as it was
		// painted.
		var colours = GameColors.coloringColors.SelectMany((c, i) => Enumerable.Repeat((Color)c.ColorRGB, ColoringScoreController.total[i]));
		Assert.Equal(colours, pieces.Select(p => p.GetComponent<tk2dSprite>().color));
		Assert.Single(All<EndLevelSplashController>());
	}

	[Fact]
	public void PaintingMixesTwoHeldColoursAndSnapsToTheTargetOnlyWithinReach()
	{
		int done = 0;
		// Makes a picture starting at the given RGB with the target colour index; its callback
		// counts completions in done.
		Func<byte, byte, byte, int, tk2dSprite> picture = (r, g, b, target) =>
		{
			var item = Make("Item", null, typeof(tk2dSprite), typeof(BoxCollider)).AddComponent<ColoringGameItem>();
			item.Init(new Color32(r, g, b, 255), target, () => done++);
			return item.GetComponent<tk2dSprite>();
		};
		var brown = picture(127, 127, 127, 7);
		var red = picture(240, 15, 62, 0);
		var blue = picture(15, 15, 240, 0);
		// Starting close to Red, this picture snaps to the target on the first frame, which is the
		// only completion so far.
		var near = picture(235, 20, 20, 0);
		Host.Frame();
		Assert.Equal(1, done);
		Assert.Equal((Color)GameColors.Red, near.color);

		Action<tk2dSprite, int[]> press = (sprite, parts) => sprite.GetComponent<ColoringGameItem>().AddColor(parts.ToList());
		press(red, new[] { 0 });
		// Blue is pressed with red paint twice but starts too far away to complete.
		press(blue, new[] { 0 });
		press(blue, new[] { 0 });
		Assert.Equal(1, done);
		// One red press moved red's blue channel from 62 to somewhere in 55–58.
		Assert.InRange(((Color32)red.color).b, 55, 58);
		int presses = 1;
		// presses counts the press above too and is incremented after each loop press, so it ends
		// as the total number of red presses, three or four.
		for (; presses < 6 && done == 1; presses++) press(red, new[] { 0 });
		Assert.Equal(2, done);
		Assert.InRange(presses, 3, 4);
		Assert.Equal((Color)GameColors.Red, red.color);

		// Holding paints 0 and 2 together brings grey 127, 127, 127 to Brown within 60 presses.
		for (int i = 0; i < 60 && done == 2; i++) press(brown, new[] { 0, 2 });
		Assert.Equal(3, done);
		Assert.Equal((Color)GameColors.Brown, brown.color);
	}
}
