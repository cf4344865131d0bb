/*
 * Runs the car store: swipes slide a carousel of cars, the centred car is enlarged and shows a
 * play or buy button, and buying spends coins and saves ownership.
 */
using UnityEngine;
using UnityEngine.UI;

public class Store : MonoBehaviour {

	public Transform container;
	public Transform[] cars;
	public float dist;
	public float dampTime = 0.15f;
	private Vector3 velocity = Vector3.zero;

	public GameObject buyButton;
	public GameObject playButton;
	public Text priceText;

	public Shader grayscale;
	public AudioSource purchaseSound;
	public AudioSource swipeSound;

	public AchievementController achievements;
	public void Start(){
		// Setting both indexes equal makes the first PrepareCar shrink and then enlarge the same
		// car.
		selected = lastSelected = Data.s.selected;

		for (int i = 0 ; i < cars.Length ; i++) {
			// A price of 0 means the car is owned, and cars still for sale are drawn with the
			// grayscale shader; cars and Data.s.cars share the same index.
			if (Data.s.cars[i].price != 0) {
				cars[i].GetComponent<Renderer>().material.shader = grayscale;
			}
		}

		PrepareCar();
	}

	private float x;
	private int selected;
	private int lastSelected;

	public Text carName;
	public string[] carNames;

	void Update () {
		// Each frame slides the container so the selected car is centred, at x = -dist * selected.
		container.localPosition = Vector3.SmoothDamp(container.localPosition, new Vector3(-dist * selected ,0,0), ref velocity, dampTime);
			
		if (Input.touches.Length != 0) {
			
			
			if (Input.touches[0].phase == TouchPhase.Began) {
				x = Input.touches[0].position.x;
			}
			if (Input.touches[0].phase == TouchPhase.Moved) {

				// A swipe of more than 35 pixels to the left moves to the next car and one to the
				// right moves to the previous one, both kept within the array bounds.
				if (x - Input.touches[0].position.x > 35) {
					x = Input.touches[0].position.x;
					if (selected < cars.Length - 1) {
						selected += 1;

						if (Data.s.sound) {
							swipeSound.volume = 0;
							swipeSound.Stop();
							swipeSound.Play();
							swipeSound.volume = 1;
						}

						PrepareCar();
					}

				}
				
				if (x - Input.touches[0].position.x < -35) {
					x = Input.touches[0].position.x;

					if (selected > 0) {
						selected -= 1;

						if (Data.s.sound) {
							swipeSound.Play();
						}

						PrepareCar();
					}
				}


			}		

							
		}
	}

	public void PrepareCar(){

		// Shrinks the car that was selected before and enlarges the new one, then records it for
		// the next change.
		cars[lastSelected].GetComponent<Animation>().Play("Small");
		cars[selected].GetComponent<Animation>().Play("Big");
		lastSelected = selected;

		carName.text = carNames[selected]; 
		if (Data.s.cars[selected].price == 0) {
			playButton.SetActive(true);
			buyButton.SetActive(false);
			// Only an owned car is stored as the selection.
			Data.s.selected = selected;

		}else{

			playButton.SetActive(false);
			buyButton.SetActive(true);

			priceText.text = Data.s.cars[selected].price.ToString();

			// Shifts the price text by 17 for each digit after the first, e.g. "250" gives 17*2 -
			// 80 = -46.
			float x = 17 * (priceText.text.Length - 1) - 80;

			priceText.rectTransform.anchoredPosition = new Vector2(x,4);
		}
	}

	public void Buy(){

		if (Data.s.coins >= Data.s.cars[selected].price) {

			Data.s.coins -= Data.s.cars[selected].price;

			// Setting the price to 0 marks the car as owned, which PrepareCar and Start both
			// check.
			Data.s.cars[selected].price = 0;

			achievements.CheckBuy(selected);

			playButton.SetActive(true);
			buyButton.SetActive(false);
			Data.s.selected = selected;

			Data.Save();

			// Replaces the grayscale shader so the bought car shows in colour.
			cars[selected].GetComponent<Renderer>().material.shader = Shader.Find("Mobile/Diffuse");

			cars[selected].GetComponent<Animation>().Play("OnBuy");

			purchaseSound.Play();

			Data.Save();
		}

	}

}
