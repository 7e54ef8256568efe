using UnityEngine;

/// <summary>
/// The invite tab's ticket count (MedalType.Ticket, set from the server at login and by rewards).
/// </summary>
public class InviteTicketPanel : MonoBehaviour
{
    public UILabel ticketCountLabel;

    public void InitTickeCount()
    {
        ticketCountLabel.text = MedalManager.GetInstance().Medal[(int)MedalType.Ticket].ToString();
    }
}
