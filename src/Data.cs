using UnityEngine;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// The saved game, read from the save file on first use and written by Save.
/// </summary>
public class Data {

	public int coins;
	/// <summary>
	/// A price of zero means the car is owned.
	/// </summary>
	public CarData[] cars;
	public int selected;
	public bool sound = true;

	private static Data data;
	public static Data s {
		get {
			if (data == null) {Load();}
			return data;
		}
	}

	static string file { get { return Path.Combine(Application.persistentDataPath, "save.xml"); } }

	public static void Load(){
		if (!File.Exists(file)) {
			// A new game: no coins and only the first car owned.
			data = new Data { cars = new CarData[5] };
			int[] prices = {0, 250, 500, 1000, 2000};
			for (int i = 0; i < prices.Length; i++) {
				data.cars[i] = new CarData { price = prices[i] };
			}
			return;
		}
		using (FileStream f = File.OpenRead(file)) {
			data = (Data)new XmlSerializer(typeof(Data)).Deserialize(f);
		}
	}

	public static void Save(){
		using (FileStream f = File.Create(file)) {
			new XmlSerializer(typeof(Data)).Serialize(f, s);
		}
	}
}

public class CarData {
	public int price;
}
