/*
 * Sets this object's material to the background theme material from ThemeManager when it starts.
 */
using UnityEngine;

public class TerrainObj : MonoBehaviour {

	void Start () 
	{
		gameObject.renderer.material = ThemeManager.GetInstance().GetBgThemeMaterial();
	}
}
