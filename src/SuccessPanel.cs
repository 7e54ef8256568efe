/*
 * Shows a success message by putting the given text into its label.
 */
using UnityEngine;

public class SuccessPanel : MonoBehaviour 
{
	public UILabel successDescLabel;
	
	public void Init( string desc )
	{
		successDescLabel.text = desc;
	}
}
