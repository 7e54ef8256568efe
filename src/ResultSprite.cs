/*
 * Unity component whose Start and OnResultDown handlers have empty bodies.
 */
using UnityEngine;

public class ResultSprite : MonoBehaviour 
{
	void Start()
	{

	}

	void OnResultDown()
	{

	}
}
