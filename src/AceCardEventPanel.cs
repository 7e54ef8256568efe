/*
 * Shows a short text built from the ace's suit symbol and its score in a label, then plays the
 * panel's own animation clip.
 */
using UnityEngine;
using System.Text;

public class AceCardEventPanel : MonoBehaviour 
{
	public UILabel aceCardDescLabel;
	
	StringBuilder sb = new StringBuilder();
	string[] suitSpecialLetters = new string[4] {"♠", "♥", "◆", "♣"};
	
	public void PlayAceCardOpenEvent(CardSuit suit, int aceScore)
	{
		// The builder is reused on every call, so it is emptied first to drop the text from the
		// previous ace.
		sb.Remove(0, sb.Length);
		// The suit's integer value minus one indexes the symbol table, so a suit value of 1 picks
		// ♠; the score is wrapped in an NGUI color tag.
		sb.AppendFormat("{0}에이스 카드 {1}+ {2}[-]점", suitSpecialLetters[(int)suit - 1], "[FFEE00]", aceScore);
		aceCardDescLabel.text = sb.ToString();
		
		animation.Play("AceCardEventPanel");
	}
}
