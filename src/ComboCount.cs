using UnityEngine;

/// <summary>
/// Shows the TimeAttack combo count (2 to 4) while the combo gauge runs.
/// </summary>
public class ComboCount : MonoBehaviour
{
    public UILabel countLabel;

    public void SetComboCount(int count)
    {
        countLabel.text = count.ToString();
    }
}
