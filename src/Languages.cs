/*
 * Switches UI text between English and Russian by matching each listed Text's current string
 * against fixed phrases and replacing it. Start switches to Russian when the saved Rus flag is 1.
 * The static instance lets other scripts call either method later.
 */
using UnityEngine;
using UnityEngine.UI;

public class Languages : MonoBehaviour {

	[Tooltip("Put all text script containing gameobjects here")]
	public Text[] alltexts;

	public static Languages instance;

	// Use this for initialization
	void Awake () {
		instance = this;	
	}

	 void Start () {
		if (PlayerPrefs.GetInt("Rus") == 1)
		{
			ChangeToRus();		
		}
	}
	/// <summary>
	/// Matching is exact and case-sensitive. Each text is checked against every phrase in turn, and
	/// a Russian replacement cannot match any later English check.
	/// </summary>
	public void ChangeToRus()
	{
		foreach (Text txt in alltexts)
		{
			if (txt.text == "Loading...")
			{
				txt.text = "Загрузка...";
			}
			if (txt.text == "Warriors")
			{
				txt.text = "Воины";
			}
			if (txt.text == "Language")
			{
				txt.text = "Язык";
			}
			if (txt.text == "Missions")
			{
				txt.text = "Миссии";
			}
			if (txt.text == "Sandbox")
			{
				txt.text = "Песочница";
			}
			if (txt.text == "More")
			{
				txt.text = "больше";
			}
			if (txt.text == "Volume")
			{
				txt.text = "Громкость";
			}
			if (txt.text == "Settings")
			{
				txt.text = "Настройки";
			}
			if (txt.text == "STORE")
			{
				txt.text = "Магазин";
			}
			if (txt.text == "Tutorial")
			{
				txt.text = "Обучение";
			}
			if (txt.text == "Pause")
			{
				txt.text = "Пауза";
			}
			if (txt.text == "Your money and troops limit")
			{
				txt.text = "Ваши деньги и войска";
			}
			if (txt.text == "You can see whole battle field by moving joystick")
			{
				txt.text = "Используйте джостик, что бы перемешаться по полю боя";
			}
			if (txt.text == "Select troops")
			{
				txt.text = "Выберите войско";
			}
			if (txt.text == "Place troops on battlefield")
			{
				txt.text = "Поместите войска на поле боя";
			}
			if (txt.text == "Press fight button when you are ready")
			{
				txt.text = "Нажмите В Бой, как будете готовы";
			}
			if (txt.text == "See how fight goes by moving and rotating camera")
			{
				txt.text = "Наблюдайте за битвой перемещая и вращая камеру";
			}
			if (txt.text == "Add some troops first!")
			{
				txt.text = "Сначала расставьте войска!";
			}
			if (txt.text == "Battle Won!")
			{
				txt.text = "Победа!";
			}
			if (txt.text == "Battle lost!")
			{
				txt.text = "Поражение!";
			}
			if (txt.text == "Humans Won!")
			{
				txt.text = "Победа Людей!";
			}
			if (txt.text == "Orcs Won!")
			{
				txt.text = "Победа Орков!";
			}
		}
	}
	/// <summary>
	/// Reverses only nine phrases, the menu texts. Tutorial, pause and result texts stay Russian
	/// after switching back.
	/// </summary>
	public void ChangeToEng()
	{
		foreach (Text txt in alltexts)
		{
			if (txt.text == "Загрузка...")
			{
				txt.text = "Loading...";
			}
			if (txt.text == "Миссии")
			{
				txt.text = "Missions";
			}
			if (txt.text == "Песочница")
			{
				txt.text = "Sandbox";
			}
			if (txt.text == "больше")
			{
				txt.text = "More";
			}
			if (txt.text == "Громкость")
			{
				txt.text = "Volume";
			}
			if (txt.text == "Настройки")
			{
				txt.text = "Settings";
			}
			if (txt.text == "Магазин")
			{
				txt.text = "STORE";
			}
			if (txt.text == "Язык")
			{
				txt.text = "Language";
			}
			if (txt.text == "Воины")
			{
				txt.text = "Warriors";
			}
		}
	}
	// Update is called once per frame
	void Update () {
		
	}
}
