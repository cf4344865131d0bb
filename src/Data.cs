using UnityEngine;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

/// <summary>
/// The saved game, read from the save file on first use and written by Save.
/// </summary>
public class Data {

	public int coins;
	// A price of zero means the car is owned.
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
			data = new Data { cars = new[] {0, 250, 500, 1000, 2000}.Select(p => new CarData { price = p }).ToArray() };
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
