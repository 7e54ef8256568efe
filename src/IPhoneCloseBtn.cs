/*
 * Hides the object it is attached to when the scene starts.
 */
using UnityEngine;

public class IPhoneCloseBtn : MonoBehaviour
{
	void Start()
	{
		NGUITools.SetActive(gameObject, false);
	}
}
