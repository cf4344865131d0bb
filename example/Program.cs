// The host: builds the scenes' objects as the Unity scenes would hold them, feeds touches and runs frames.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Scene;

public static class Scene {

	public static GameObject Obj(string name, Transform parent = null) {
		var g = new GameObject(name);
		if (parent != null) g.transform.parent = parent;
		return g;
	}
	public static T Add<T>(string name, Transform parent = null) where T : Component, new() => Obj(name, parent).AddComponent<T>();
	/// <summary>
	/// Prefabs start inactive, so Update, FindGameObjectsWithTag and the trigger tests all skip
	/// them. The stub's Instantiate then activates each clone.
	/// </summary>
	public static GameObject Prefab(string name) { GameObject g = Obj(name); g.SetActive(false); return g; }
	public static void Box(GameObject g, float x, float y, float z, bool trigger) {
		var b = g.AddComponent<BoxCollider>();
		b.size = new Vector3(x, y, z);
		b.isTrigger = trigger;
	}
	public static Transform Place(string name, Transform parent, float x, float z) {
		Transform t = Obj(name, parent).transform;
		t.localPosition = new Vector3(x, 0, z);
		return t;
	}
	/// <summary>
	/// UI objects get a RectTransform before the component. In the stub this replaces the plain
	/// Transform, so Text.rectTransform's cast succeeds.
	/// </summary>
	public static T UI<T>(string name, Transform parent = null) where T : Component, new() {
		GameObject g = Obj(name, parent);
		g.AddComponent<RectTransform>();
		return g.AddComponent<T>();
	}

	// A road piece prefab: a trigger over it, the decoration places, and a destroyer one length ahead.
	public static Segment Piece(string name, float length) {
		GameObject g = Prefab(name);
		g.tag = "Segment";
		var s = g.AddComponent<Segment>();
		s.length = length;
		s.spawnAmbient = true;
		Box(g, 10, 4, length, true);
		s.housePos = Place("HousePos", g.transform, -9, 0);
		s.ambientPos = Enumerable.Range(0, 3).Select(i => Place("AmbientPos", g.transform, 8, 3 * i - 3)).ToList();
		s.streetAmbientPos = new[] { Place("StreetPos", g.transform, 6, 0) };
		Transform d = Place("Destroyer", g.transform, 0, length);
		d.gameObject.AddComponent<SegmentDestroyer>();
		Box(d.gameObject, 10, 4, 1, true);
		return s;
	}

	// The Game scene's road, car and tutorial; returns the player.
	public static Player Game() {
		GameObject coin = Prefab("Bolt");
		coin.AddComponent<RoadBolt>();
		Box(coin, 1, 2, 1, true);
		coin.AddComponent<MeshRenderer>();
		coin.AddComponent<AudioSource>();
		// The ToDestroy child lets the tests check that parked cars lose it once they are placed
		// on a piece.
		GameObject parked = Prefab("ParkedCar");
		parked.AddComponent<Car>();
		Obj("ToDestroy", parked.transform);
		// The tram drives forward at speed 8 and carries the "Tram" tag, which the tram test
		// counts.
		var tram = Prefab("Tram").AddComponent<Car>();
		tram.speed = 8;
		tram.gameObject.tag = "Tram";

		// Two sets of templates, each naming the other's: a field naming its own prefab would point at
		// the clone, as in Unity.
		var sets = new Segment[2][];
		for (int k = 0; k < 2; k++) {
			sets[k] = new[] { Piece("Road", 10), Piece("CrossRoad", 14), Piece("River", 12), Piece("TramRoad", 12) };
			Obj("CarSpawnLeft", sets[k][1].transform);
			Obj("CarSpawnRight", sets[k][1].transform);
			// Only TramRoad pieces get a tram spawner, at local x 12, and it shares the one tram
			// prefab.
			Place("TramSpawner", sets[k][3].transform, 12, 0).gameObject.AddComponent<TramSpawner>().tram = tram.transform;
		}
		Transform[] grass = { Prefab("Grass").transform }, street = { Prefab("Lamp").transform };
		for (int k = 0; k < 2; k++)
			foreach (Segment s in sets[k]) {
				Segment[] other = sets[1 - k];
				// These lengths must match the lengths passed to Piece above, or new pieces would
				// not meet the old ones edge to edge.
				s.roadLength = 10; s.crossLength = 14; s.riverLength = 12; s.tramLength = 12;
				s.road = other[0].transform; s.crossRoad = other[1].transform; s.river = other[2].transform; s.tramRoad = other[3].transform;
				s.bolt = coin.transform;
				s.cars = new[] { parked.transform };
				s.grassAmbient = grass;
				s.streetAmbient = street;
			}
		// Only one piece is live at the start: a Road clone centred at the origin. All later
		// pieces come from entering triggers.
		UnityEngine.Object.Instantiate(sets[0][0].gameObject, Vector3.zero, Quaternion.identity);

		GameObject car = Obj("Car");
		car.tag = "Player";
		car.transform.rotation = Quaternion.Euler(0, 180, 0);
		// Mass 100 scales down any AddForce in the stub Rigidbody (velocity += force / mass * dt).
		car.AddComponent<Rigidbody>().mass = 100;
		Box(car, 2, 2, 4, false);
		car.AddComponent<AudioSource>();
		car.AddComponent<Animation>();
		car.AddComponent<NetworkView>();
		var player = car.AddComponent<Player>();
		player.maxSpeed = 20;
		player.canMove = true;
		// Two trail renderers, one per wheel. FinishTrail flattens both.
		player.wheelTrails = new[] { Add<TrailRenderer>("WheelLeft", car.transform), Add<TrailRenderer>("WheelRight", car.transform) };

		var tutorial = Add<Tutorial>("Tutorial");
		tutorial.tap = Obj("Tap", tutorial.transform).transform;
		tutorial.swipe = Obj("Swipe", tutorial.transform).transform;
		// The swipe hint starts hidden. The first tap hides Tap and shows Swipe, as the tutorial
		// test asserts.
		tutorial.swipe.gameObject.SetActive(false);
		// The UI objects are looked up under an object named "Canvas". The video test, for
		// example, finds the gift's clone beneath it.
		UI<RectTransform>("Canvas");
		Add<Animation>("MenuMoney");
		return player;
	}

	// The car shop over the saved game's five cars.
	public static Store Shop() {
		var store = Add<Store>("Store");
		store.container = Obj("Container").transform;
		store.dist = 5;
		store.carNames = new[] { "Hatch", "Taxi", "Van", "Sport", "Bus" };
		store.cars = store.carNames.Select((n, i) => Place(n, store.container, 5 * i, 0)).ToArray();
		foreach (Transform c in store.cars) { c.gameObject.AddComponent<MeshRenderer>(); c.gameObject.AddComponent<Animation>(); }
		store.buyButton = Obj("Buy");
		store.playButton = Obj("Play");
		store.priceText = UI<Text>("Price");
		store.carName = UI<Text>("CarName");
		store.grayscale = Shader.Find("Grayscale");
		store.purchaseSound = Add<AudioSource>("PurchaseSound");
		store.swipeSound = Add<AudioSource>("SwipeSound");
		store.achievements = Add<AchievementController>("Achievements");
		store.achievements.ids = store.carNames.Select(n => "car_" + n).ToArray();
		return store;
	}

	// The UI prefab of the gift: a sound, the "Money" label and coins that fly off.
	public static Transform GiftMoney() {
		GameObject g = Prefab("GiftMoney");
		var rt = g.AddComponent<RectTransform>();
		g.AddComponent<AudioSource>();
		UI<Text>("Money", rt);
		for (int i = 0; i < 3; i++) UI<UIBolt>("UIBolt", rt).gameObject.AddComponent<Animation>();
		return rt;
	}

	// A finger at x for one frame.
	public static void Finger(float x, TouchPhase phase = TouchPhase.Moved) {
		// Exactly one touch, always at height 800, held for exactly one frame.
		Input.touches = new[] { new Touch { phase = phase, position = new Vector2(x, 800) } };
		Engine.Frame(1 / 30f);
	}
	/// <summary>
	/// Steps 1/30 s frames until the sum reaches the seconds asked, so 1 second is about 30 frames.
	/// </summary>
	public static void Frames(float seconds) { for (float t = 0; t < seconds; t += 1 / 30f) Engine.Frame(1 / 30f); }
}

public static class Program {
	public static void Main() {
		// The first use of Data.s loads the save file, or starts a new game if there is none.
		Console.WriteLine("Coins at start: " + Data.s.coins);

		// Go loads the "Game" level. In the stub this destroys every object, so Game() below
		// builds on an empty scene.
		Add<SplashScene>("Splash").Go();
		Console.WriteLine("Splash: loaded " + Application.loadedLevelName);

		Player player = Game();
		var rb = player.GetComponent<Rigidbody>();
		var pieces = new HashSet<GameObject>();
		int coins = Data.s.coins;
		// A tap that stays down, a swipe left at 3 s and a swipe right at 6 s, over 9 s.
		for (int frame = 0; frame < 270; frame++) {
			// The x stays at 500 for frames 0–89, 380 for frames 90–179 and 500 again from 180 on.
			// Each 90 frames is 3 s at 30 fps. Only frame 0 is Began.
			Finger(frame < 90 || frame >= 180 ? 500 : 380, frame == 0 ? TouchPhase.Began : TouchPhase.Moved);
			// Diffing the live "Segment" objects against the last frame prints each piece built or
			// removed once.
			var now = new HashSet<GameObject>(GameObject.FindGameObjectsWithTag("Segment"));
			foreach (GameObject g in now.Except(pieces)) Console.WriteLine($"Built {g.name} at z {g.transform.position.z}");
			foreach (GameObject g in pieces.Except(now)) Console.WriteLine($"Removed {g.name} at z {g.transform.position.z}");
			pieces = now;
			// The assignment inside the interpolation updates the remembered count, so each pickup
			// prints once.
			if (Data.s.coins != coins) Console.WriteLine($"Coin picked up: {coins = Data.s.coins} coins");
			// Frame 29 falls at the end of each second, so a status line prints once per second.
			if (frame % 30 == 29) Console.WriteLine($"Car at z {player.transform.position.z:0.0}, x {player.transform.position.x:0.00}, speed {rb.velocity.z:0.0}, lane {player.lane}");
		}
		// The finger is lifted so the shop does not see the drive's last touch.
		Input.touches = new Touch[0];

		// The shop is built in the same scene, on top of the game objects. One frame runs its
		// Start before the swipe.
		Store store = Shop();
		Engine.Frame(1 / 30f);
		Finger(500, TouchPhase.Began);
		// A 50-pixel drag left moves to the next car. The tests show a 40-pixel drag from 500
		// already selects Taxi.
		Finger(450);
		Input.touches = new Touch[0];
		Console.WriteLine($"Shop: {store.carName.text}, price {store.priceText.text}");
		store.Buy();
		Console.WriteLine($"Bought: {store.playButton.activeSelf}, coins {Data.s.coins}");

		// The chained assignment gives the gift and the video the same GiftMoney prefab.
		var ads = Add<VideoAds>("VideoAds");
		ads.button = Obj("VideoButton");
		Add<GiftEffect>("Gift").giftMoney = ads.giftMoney = GiftMoney();
		// This frame runs the Start methods of the gift and the ads. The gift test shows Start
		// adding 25 coins.
		Engine.Frame(1 / 30f);
		Console.WriteLine("Gift: coins " + Data.s.coins);
		ads.Check();
		Console.WriteLine("Video: ad ready " + ads.button.activeSelf);
		// Advertisement.result is still Finished here, so the stub calls back with Finished at
		// once. The test shows this pays 20 coins.
		ads.ShowVideo();
		Console.WriteLine("Video watched: coins " + Data.s.coins);

		var fade = Add<Fade>("Fade");
		fade.image = UI<Image>("Black");
		fade.FaideIn();
		while (fade.image.gameObject.activeSelf) Engine.Frame(1 / 30f);
		Console.WriteLine("Fade: loaded " + Application.loadedLevelName);
	}
}
