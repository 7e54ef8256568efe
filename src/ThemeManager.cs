/*
 * One persistent instance maps the saved theme choices to card material resource paths and to
 * background materials. A missing PlayerPrefs key reads 0 and selects the first entry.
 */
using UnityEngine;

public class ThemeManager : MonoBehaviour 
{
	private static ThemeManager _instance;
	
	public Material[] CardThemeMaterial;
	public Material[] BgThemeMaterial;
	
	private string[] CardMaterialString = { "Model/Materials/Card_General", "Model/Materials/Card_Dark", "Model/Materials/Card_Light" };
	private string[] CardBackMaterialString = { "Model/Materials/card_back", "Model/Materials/Card_Dark_Back", "Model/Materials/Card_Light_Back" };
	
	public static ThemeManager GetInstance()
	{
		return _instance;
	}
	
	// Use this for initialization
	void Awake () 
	{
		if(_instance == null)
		{
			_instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(this);
			Destroy(gameObject);
		}
	}
	
	public string GetCardThemeMaterialString()
	{
		// CardTheme indexes both path arrays, so 0 to 2 are the only values they cover.
		return CardMaterialString[ PlayerPrefs.GetInt("CardTheme") ];
	}
	
	public string GetCardBackThemeMaterialString()
	{
		return CardBackMaterialString[PlayerPrefs.GetInt("CardTheme")];
	}
	
	public Material GetBgThemeMaterial()
	{
		// BgTheme indexes the array set in the inspector, which must hold an entry for each saved
		// value.
		return BgThemeMaterial[PlayerPrefs.GetInt("BgTheme")];
	}
}
