/*
 * Drives the road game's scripts through the stub engine, one scene or feature per test. Each test
 * builds a scene with the Scene helpers from the host, steps frames or sends trigger messages by
 * hand, and checks positions, saved coins and tags. The constructor clears every object and every
 * static flag the scripts share. Parallel running is switched off, because all tests share the
 * engine's static lists, the input, the network flags and one save file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;
using static Scene;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty scene and a new game.
public class GameTests {
	/// <summary>
	/// One frame at 30 fps, the same step Finger and Frames use.
	/// </summary>
	const float dt = 1 / 30f;

	public GameTests() {
		// Loading any level destroys every object the last test left in the scene.
		Application.LoadLevel("");
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "RoadGameTests");
		// Deleting the save makes Data.Load start a new game: zero coins and only the first car
		// owned.
		File.Delete(Path.Combine(Application.persistentDataPath, "save.xml"));
		Data.Load();
		Input.touches = new Touch[0];
		// These statics outlive a scene, so a multiplayer or crossroad flag from one test would
		// change the next.
		Network.isServer = Player.multiplayer = Segment.lastWasCrossRoad = Segment.lastWasParked = false;
		Advertisement.result = ShowResult.Finished;
	}

	static GameObject[] Pieces() => GameObject.FindGameObjectsWithTag("Segment");
	/// <summary>
	/// A bare tagged trigger target with no Rigidbody. It stands in for a tram or a remote car in
	/// hand-sent OnTriggerEnter messages.
	/// </summary>
	static BoxCollider Tagged(string tag) {
		GameObject g = Obj(tag);
		g.tag = tag;
		return g.AddComponent<BoxCollider>();
	}

	[Fact]
	public void SavedGameReloadsFromTheFileOrStartsNew() {
		Assert.Equal(new[] { 0, 250, 500, 1000, 2000 }, Data.s.cars.Select(c => c.price));
		Assert.Equal((0, 0, true), (Data.s.coins, Data.s.selected, Data.s.sound));
		Data.s.coins = 7; Data.s.cars[2].price = 0; Data.s.selected = 2; Data.s.sound = false;
		Data.Save();
		Data.Load();
		// Save and Load round-trip every field, including a car bought by setting its price to
		// zero.
		Assert.Equal((7, 0, 2, false), (Data.s.coins, Data.s.cars[2].price, Data.s.selected, Data.s.sound));
	}

	[Fact]
	public void HeldFingerDrivesToMaxSpeedOnlyWhenTheCarCanMove() {
		Player p = Game();
		p.canMove = false;
		Finger(500, TouchPhase.Began);
		Frames(1);
		Assert.Equal(0, p.transform.position.z);
		p.canMove = true;
		Frames(3);
		Assert.InRange(p.GetComponent<Rigidbody>().velocity.z, 20, 21);
		// Three seconds near a top speed of 20 covers well over 40 units.
		Assert.True(p.transform.position.z > 40);
		Assert.InRange(p.GetComponent<AudioSource>().pitch, 1.95f, 2.05f);
	}

	[Fact]
	public void DragsChangeLaneOnceTheCarMoves() {
		Player p = Game();
		var steer = p.GetComponent<Animation>();
		Finger(500, TouchPhase.Began);
		Finger(400);
		// The lanes asserted here are ±3.55, and the steer animation is checked by clip name.
		Assert.Equal(3.55f, p.lane);
		Finger(400);
		Assert.Equal(-3.55f, p.lane);
		Assert.True(steer.IsPlaying("SteerLeft"));
		Frames(2);
		Assert.InRange(p.transform.position.x, -3.56f, -3.5f);
		Finger(460);
		Assert.Equal(3.55f, p.lane);
		Assert.True(steer.IsPlaying("SteerRight"));
	}

	[Fact]
	public void TutorialEndsAfterTapThenSwipeLeftThenRight() {
		Player p = Game();
		Finger(500, TouchPhase.Began);
		Tutorial t = p.tutorial;
		Assert.False(t.tap.gameObject.activeSelf);
		Assert.True(t.swipe.gameObject.activeSelf);
		Frames(1);
		Finger(560);
		Assert.True(p.tutorial != null);
		Finger(500);
		Finger(560);
		Assert.True(p.tutorial == null);
		Finger(500);
		Assert.Equal(-3.55f, p.lane);
	}

	[Theory, InlineData(false), InlineData(true)]
	public void EachEnteredPieceBuildsOneMeetingIt(bool multiplayer) {
		Network.isServer = multiplayer;
		Random.seed = 1;
		var car = Game().GetComponent<BoxCollider>();
		GameObject piece = Pieces()[0], last = piece;
		for (int i = 0; i < 30; i++) {
			piece.SendMessage("OnTriggerEnter", car);
			GameObject next = Pieces().Single(g => g.transform.position.z > piece.transform.position.z);
			Segment a = piece.GetComponent<Segment>(), b = next.GetComponent<Segment>();
			// Each new piece's near edge meets the entered piece's far edge. A Road at z 0 of
			// length 10 ends at 5, so a next CrossRoad of length 14 must be centred at 12.
			Assert.Equal(a.transform.position.z + a.length / 2, b.transform.position.z - b.length / 2, 3);
			Assert.False(piece.name.StartsWith("Cross") && next.name.StartsWith("Cross"));
			// Crossroads keep their car spawners only in single player.
			if (next.name.StartsWith("Cross")) Assert.Equal(!multiplayer, b.transform.FindChild("CarSpawnLeft") != null);
			last = piece;
			piece = next;
		}
		Assert.Contains(Pieces(), g => g.name.StartsWith("Cross"));
		// Entering the previous piece again builds nothing. The count stays at 31: the first piece
		// plus the 30 built.
		last.SendMessage("OnTriggerEnter", car);
		Assert.Equal(31, Pieces().Length);
		// A remote car's entry builds nothing, and afterwards the piece has no trigger box left.
		piece.SendMessage("OnTriggerEnter", Tagged("MultiplayerCar"));
		Assert.Equal(31, Pieces().Length);
		Assert.Null(piece.GetComponent<BoxCollider>());
	}

	[Theory, InlineData(false), InlineData(true)]
	public void PiecesGetAHouseGrassAndParkedCarsInSinglePlayer(bool server) {
		Game();
		Transform road = Pieces()[0].GetComponent<Segment>().road;
		Network.isServer = server;
		Random.seed = 1;
		// Pieces are set 100 apart so none overlap, and half a second of frames runs their Start.
		var pieces = Enumerable.Range(1, 30).Select(i => (Transform)Object.Instantiate(road, new Vector3(0, 0, 100 * i), Quaternion.identity)).ToList();
		Frames(0.5f);
		var parked = new List<Transform>();
		foreach (Transform t in pieces) {
			var kids = t.Cast<Transform>().ToList();
			Segment s = t.GetComponent<Segment>();
			Assert.Equal(s.housePos.position, kids.Single(k => k.gameObject.name.StartsWith("Houses/h (")).position);
			var grass = kids.Where(k => k.gameObject.name == "Grass(Clone)").Select(k => k.position).ToList();
			// The distinct grass positions plus the ambient spots still listed on the piece always
			// add up to 3.
			Assert.Equal(3, grass.Distinct().Count() + s.ambientPos.Count);
			parked.AddRange(kids.Where(k => k.gameObject.name == "ParkedCar(Clone)"));
		}
		// Parked cars appear only when this peer is not the server. Each one is disabled and has
		// lost its ToDestroy child.
		Assert.Equal(server, parked.Count == 0);
		Assert.All(parked, c => Assert.True(!c.GetComponent<Car>().enabled && c.FindChild("ToDestroy") == null));
	}

	[Fact]
	public void PlayerRemovesTheWholePiece() {
		Player p = Game();
		GameObject piece = Pieces()[0], destroyer = piece.transform.FindChild("Destroyer").gameObject;
		// A tram reaching the destroyer leaves the piece. The player's car removes the piece
		// together with its destroyer.
		destroyer.SendMessage("OnTriggerEnter", Tagged("Tram"));
		Assert.True(piece != null);
		destroyer.SendMessage("OnTriggerEnter", p.GetComponent<BoxCollider>());
		Assert.True(piece == null && destroyer == null);
	}

	[Fact]
	public void CoinGoesToThePlayerAndAwayFromOthers() {
		Player p = Game();
		Transform bolt = Pieces()[0].GetComponent<Segment>().bolt;
		var coin = (Transform)Object.Instantiate(bolt, Vector3.zero, Quaternion.identity);
		coin.gameObject.SendMessage("OnTriggerEnter", p.GetComponent<BoxCollider>());
		Assert.Equal(1, Data.s.coins);
		Assert.True(GameObject.Find("MenuMoney").GetComponent<Animation>().isPlaying && coin.GetComponent<AudioSource>().isPlaying);
		Assert.Null(coin.GetComponent<MeshRenderer>());
		Assert.Null(coin.GetComponent<BoxCollider>());
		coin = (Transform)Object.Instantiate(bolt, Vector3.zero, Quaternion.identity);
		coin.gameObject.SendMessage("OnTriggerEnter", Tagged("MultiplayerCar"));
		// A remote car only destroys the coin, with no coin counted.
		Assert.True(coin == null);
	}

	[Fact]
	public void TramsComeEverySevenToElevenSecondsAndDrive() {
		Game();
		Transform tramRoad = Pieces()[0].GetComponent<Segment>().tramRoad;
		// The start piece is removed, so the only spawner belongs to the tram road at z 500.
		Object.Destroy(Pieces()[0]);
		Object.Instantiate(tramRoad, new Vector3(0, 0, 500), Quaternion.identity);
		var times = new List<float>();
		for (float t = 0; t < 15; t += dt) {
			int n = GameObject.FindGameObjectsWithTag("Tram").Length;
			Engine.Frame(dt);
			if (GameObject.FindGameObjectsWithTag("Tram").Length > n) times.Add(t);
		}
		// The first tram comes within 1–3 s and the next 7–11 s later. Moving off z 500 shows the
		// tram drives.
		Assert.InRange(times[0], 0.9f, 3.1f);
		Assert.InRange(times[1] - times[0], 6.9f, 11.1f);
		Assert.NotEqual(500, GameObject.FindGameObjectWithTag("Tram").transform.position.z);
	}

	[Fact]
	public void ShopSwipesThroughTheCarsAndShowsPrices() {
		Store store = Shop();
		Engine.Frame(dt);
		// Cars not yet owned are drawn with the grayscale shader, the owned first one is not.
		Assert.Equal(new[] { false, true, true, true, true }, store.cars.Select(c => c.GetComponent<Renderer>().material.shader == store.grayscale));
		Finger(500, TouchPhase.Began);
		Finger(460);
		Assert.Equal(("Taxi", "250", true, -46f), (store.carName.text, store.priceText.text, store.buyButton.activeSelf, store.priceText.rectTransform.anchoredPosition.x));
		// Dragging further left past the fifth car stays on Bus, and dragging back right stops at
		// Hatch.
		for (int i = 0; i < 5; i++) Finger(420 - 40 * i);
		Assert.Equal("Bus", store.carName.text);
		for (int i = 0; i < 6; i++) Finger(300 + 40 * i);
		Assert.Equal("Hatch", store.carName.text);
		Assert.True(store.playButton.activeSelf);
	}

	[Fact]
	public void BuyingTakesTheCoinsOnlyWhenThereAreEnough() {
		Store store = Shop();
		Engine.Frame(dt);
		Finger(500, TouchPhase.Began);
		Finger(460);
		Data.s.coins = 249;
		store.Buy();
		Assert.Equal((249, 250), (Data.s.coins, Data.s.cars[1].price));
		Data.s.coins = 300;
		store.Buy();
		Assert.True(store.playButton.activeSelf);
		Assert.Equal(100, Social.reported["car_Taxi"]);
		Data.Load();
		// Buying at 300 coins leaves 300 - 250 = 50. The car is saved as owned and selected.
		Assert.Equal((50, 0, 1), (Data.s.coins, Data.s.cars[1].price, Data.s.selected));
	}

	[Fact]
	public void GiftGivesTwentyFiveCoinsAndItsUICoinsPlayThenGo() {
		RectTransform canvas = UI<RectTransform>("Canvas");
		Add<GiftEffect>("Gift").giftMoney = GiftMoney();
		Engine.Frame(dt);
		// Reloading proves the gift's 25 coins were saved, not just counted.
		Data.Load();
		Assert.Equal(25, Data.s.coins);
		Transform gift = canvas.FindChild("GiftMoney(Clone)");
		Frames(3.1f);
		Assert.True(gift.GetComponent<AudioSource>().isPlaying);
		Assert.All(gift.Cast<Transform>().Where(k => k.gameObject.name == "UIBolt"), k => Assert.True(k.GetComponent<Animation>().isPlaying));
		Frames(2.1f);
		Assert.Null(gift.FindChild("UIBolt"));
	}

	[Fact]
	public void OnlyAFinishedVideoGivesTwentyCoins() {
		Game();
		var ads = Add<VideoAds>("VideoAds");
		ads.button = Obj("VideoButton");
		ads.giftMoney = GiftMoney();
		// The ad is not ready before the first frame. After one frame runs Start, Check shows the
		// button.
		Advertisement.ready = false;
		ads.Check();
		Assert.False(ads.button.activeSelf);
		Engine.Frame(dt);
		ads.Check();
		Assert.True(ads.button.activeSelf);
		foreach (ShowResult r in new[] { ShowResult.Skipped, ShowResult.Failed }) {
			Advertisement.result = r;
			ads.ShowVideo();
		}
		Assert.Equal(0, Data.s.coins);
		Advertisement.result = ShowResult.Finished;
		ads.ShowVideo();
		Assert.False(ads.button.activeSelf);
		Assert.Equal("20", GameObject.Find("Canvas").transform.FindChild("GiftMoney(Clone)").FindChild("Money").GetComponent<Text>().text);
		Data.Load();
		Assert.Equal(20, Data.s.coins);
	}

	[Fact]
	public void RemoteCarIsMarkedAndFollowsTheLocalOne() {
		Network.isServer = Player.multiplayer = true;
		Player local = Game();
		var remote = (GameObject)Object.Instantiate(local.gameObject, new Vector3(0, 0, -20), Quaternion.identity);
		// The clone acts as the other peer's car. The local car's RPCs reach it, and it retags
		// itself as MultiplayerCar.
		remote.GetComponent<NetworkView>().isMine = false;
		Finger(500, TouchPhase.Began);
		Assert.Equal(("MultiplayerCar", 9), (remote.tag, remote.layer));
		Assert.Null(remote.GetComponent<AudioSource>());
		Frames(2);
		// After two seconds the remote car trails the local one by less than one unit.
		Assert.InRange(remote.transform.position.z - local.transform.position.z, -1, 0);
	}

	[Fact]
	public void FinishTrailFlattensTheWheelTrails() {
		Player p = Game();
		p.gameObject.SendMessage("FinishTrail");
		Assert.All(p.wheelTrails, t => Assert.Equal((0f, 0f), (t.startWidth, t.endWidth)));
	}

	[Fact]
	public void SplashLoadsTheGame() {
		Add<SplashScene>("Splash").Go();
		Assert.Equal("Game", Application.loadedLevelName);
	}

	[Fact]
	public void FadeToOpaqueLoadsTheGameAndHidesTheImage() {
		var fade = Add<Fade>("Fade");
		fade.image = UI<Image>("Black");
		fade.FaideIn();
		Frames(3);
		Assert.Equal("Game", Application.loadedLevelName);
		Assert.False(fade.image.gameObject.activeSelf);
	}
}
