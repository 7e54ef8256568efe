/*
 * Sets the attached animation to loop, and shows a given count in a label.
 */
using UnityEngine;

public class DotInfoCount : MonoBehaviour
{
	public UILabel infoCountLabel;
	
	void Start() 
	{
		animation.wrapMode = WrapMode.Loop;
	}
	
	public void InitInfoCount(int count)
	{
		infoCountLabel.text = count.ToString();
	}
}
