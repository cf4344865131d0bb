// The host: builds the scenes' objects as the Unity scenes would hold them, feeds touches and runs frames.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Scene {

	public static GameObject Obj(string name, Transform parent = null) {
		var g = new GameObject(name);
		if (parent != null) g.transform.parent = parent;
		return g;
	}
	public static T Add<T>(string name, Transform parent = null) where T : Component, new() { return Obj(name, parent).AddComponent<T>(); }
	public static GameObject Prefab(string name) { GameObject g = Obj(name); g.SetActive(false); return g; }
	public static BoxCollider Box(GameObject g, float x, float y, float z, bool trigger) {
		var b = g.AddComponent<BoxCollider>();
		b.size = new Vector3(x, y, z);
		b.isTrigger = trigger;
		return b;
	}
	public static Transform At(Transform t, float x, float z) { t.localPosition = new Vector3(x, 0, z); return t; }
	public static T UI<T>(string name, Transform parent = null) where T : Component, new() {
		GameObject g = Obj(name, parent);
		g.AddComponent<RectTransform>();
		return g.AddComponent<T>();
	}

	/// <summary>A road piece prefab: a trigger over it, the decoration places, and a destroyer one length ahead.</summary>
	public static Segment Piece(string name, float length) {
		GameObject g = Prefab(name);
		g.tag = "Segment";
		var s = g.AddComponent<Segment>();
		s.length = length;
		s.spawnAmbient = true;
		Box(g, 10, 4, length, true);
		s.housePos = At(Obj("HousePos", g.transform).transform, -9, 0);
		s.ambientPos = Enumerable.Range(0, 3).Select(i => At(Obj("AmbientPos", g.transform).transform, 8, 3 * i - 3)).ToList();
		s.streetAmbientPos = new[] { At(Obj("StreetPos", g.transform).transform, 6, 0), At(Obj("StreetPos", g.transform).transform, -6, 0) };
		var d = Add<SegmentDestroyer>("Destroyer", g.transform);
		At(d.transform, 0, length);
		Box(d.gameObject, 10, 4, 1, true);
		return s;
	}

	/// <summary>The Game scene's road, car and tutorial; returns the player.</summary>
	public static Player Game() {
		GameObject coin = Prefab("Bolt");
		coin.AddComponent<RoadBolt>();
		Box(coin, 1, 2, 1, true);
		coin.AddComponent<MeshRenderer>();
		coin.AddComponent<AudioSource>();
		GameObject parked = Prefab("ParkedCar");
		parked.AddComponent<Car>().speed = 6;
		Obj("ToDestroy", parked.transform);
		var tram = Prefab("Tram").AddComponent<Car>();
		tram.speed = 8;

		Segment road = Piece("Road", 10), cross = Piece("CrossRoad", 14), river = Piece("River", 12), tramRoad = Piece("TramRoad", 12);
		Obj("CarSpawnLeft", cross.transform);
		Obj("CarSpawnRight", cross.transform);
		Add<TramSpawner>("TramSpawner", tramRoad.transform).tram = tram.transform;
		At(tramRoad.transform.FindChild("TramSpawner"), 12, 0);
		Transform[] grass = { Prefab("Grass").transform }, street = { Prefab("Lamp").transform };
		foreach (Segment s in new[] { road, cross, river, tramRoad }) {
			s.roadLength = 10; s.crossLength = 14; s.riverLength = 12; s.tramLength = 12;
			s.road = road.transform; s.crossRoad = cross.transform; s.river = river.transform; s.tramRoad = tramRoad.transform;
			s.bolt = coin.transform;
			s.cars = new[] { parked.transform };
			s.grassAmbient = grass;
			s.streetAmbient = street;
		}
		UnityEngine.Object.Instantiate(road.gameObject, Vector3.zero, Quaternion.identity);

		GameObject car = Obj("Car");
		car.tag = "Player";
		car.transform.rotation = Quaternion.Euler(0, 180, 0);
		car.AddComponent<Rigidbody>().mass = 100;
		Box(car, 2, 2, 4, false);
		car.AddComponent<AudioSource>();
		car.AddComponent<Animation>();
		car.AddComponent<NetworkView>();
		var player = car.AddComponent<Player>();
		player.maxSpeed = 20;
		player.canMove = true;
		player.wheelTrails = new[] { Add<TrailRenderer>("WheelLeft", car.transform), Add<TrailRenderer>("WheelRight", car.transform) };

		var tutorial = Add<Tutorial>("Tutorial");
		tutorial.tap = Obj("Tap", tutorial.transform).transform;
		tutorial.swipe = Obj("Swipe", tutorial.transform).transform;
		tutorial.swipe.gameObject.SetActive(false);
		UI<RectTransform>("Canvas");
		Add<Animation>("MenuMoney");
		return player;
	}

	/// <summary>The car shop over the saved game's five cars.</summary>
	public static Store Shop() {
		var store = Add<Store>("Store");
		store.container = Obj("Container").transform;
		store.dist = 5;
		store.carNames = new[] { "Hatch", "Taxi", "Van", "Sport", "Bus" };
		store.cars = store.carNames.Select((n, i) => At(Obj(n, store.container).transform, 5 * i, 0)).ToArray();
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

	/// <summary>The UI prefab of the gift: a sound, the "Money" label and coins that fly off.</summary>
	public static Transform GiftMoney() {
		GameObject g = Prefab("GiftMoney");
		var rt = g.AddComponent<RectTransform>();
		g.AddComponent<AudioSource>();
		UI<Text>("Money", rt);
		for (int i = 0; i < 3; i++) {
			UI<UIBolt>("UIBolt", rt).gameObject.AddComponent<Animation>();
		}
		return rt;
	}

	public static void Touch(TouchPhase phase, float x) { Input.touches = new[] { new UnityEngine.Touch { phase = phase, position = new Vector2(x, 800) } }; }
	public static void Frames(float seconds) { for (float t = 0; t < seconds; t += 1 / 30f) Engine.Frame(1 / 30f); }
}

public static class Program {
	public static void Main() {
		Console.WriteLine("Coins at start: " + Data.s.coins);

		Scene.Add<SplashScene>("Splash").Go();
		Console.WriteLine("Splash: loaded " + Application.loadedLevelName);

		Player player = Scene.Game();
		var rb = player.GetComponent<Rigidbody>();
		var pieces = new HashSet<GameObject>();
		int coins = Data.s.coins;
		// A tap that stays down, a swipe left at 3 s and a swipe right at 6 s, over 9 s.
		for (int frame = 0; frame < 270; frame++) {
			Scene.Touch(frame == 0 ? TouchPhase.Began : TouchPhase.Moved, frame < 90 ? 500 : frame < 180 ? 380 : 500);
			Engine.Frame(1 / 30f);
			var now = new HashSet<GameObject>(GameObject.FindGameObjectsWithTag("Segment"));
			foreach (GameObject g in now.Except(pieces)) Console.WriteLine($"Built {g.name} at z {g.transform.position.z}");
			foreach (GameObject g in pieces.Except(now)) Console.WriteLine($"Removed {g.name} at z {g.transform.position.z}");
			pieces = now;
			if (Data.s.coins != coins) Console.WriteLine($"Coin picked up: {coins = Data.s.coins} coins");
			if (frame % 30 == 29) Console.WriteLine($"Car at z {player.transform.position.z:0.0}, x {player.transform.position.x:0.00}, speed {rb.velocity.z:0.0}, lane {player.lane}");
		}
		Input.touches = new UnityEngine.Touch[0];

		Store store = Scene.Shop();
		Engine.Frame(1 / 30f);
		Scene.Touch(TouchPhase.Began, 500);
		Engine.Frame(1 / 30f);
		Scene.Touch(TouchPhase.Moved, 450);
		Engine.Frame(1 / 30f);
		Input.touches = new UnityEngine.Touch[0];
		Console.WriteLine($"Shop: {store.carName.text}, price {store.priceText.text}");
		store.Buy();
		Console.WriteLine($"Bought: {store.playButton.activeSelf}, coins {Data.s.coins}");

		Scene.Add<GiftEffect>("Gift").giftMoney = Scene.GiftMoney();
		var ads = Scene.Add<VideoAds>("VideoAds");
		ads.button = Scene.Obj("VideoButton");
		ads.giftMoney = Scene.GiftMoney();
		Engine.Frame(1 / 30f);
		Console.WriteLine("Gift: coins " + Data.s.coins);
		ads.Check();
		Console.WriteLine("Video: ad ready " + ads.button.activeSelf);
		ads.ShowVideo();
		Console.WriteLine("Video watched: coins " + Data.s.coins);

		var fade = Scene.Add<Fade>("Fade");
		fade.image = Scene.UI<Image>("Black");
		fade.FaideIn();
		while (fade.image.gameObject.activeSelf) Engine.Frame(1 / 30f);
		Console.WriteLine("Fade: loaded " + Application.loadedLevelName);
	}
}
