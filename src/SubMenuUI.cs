using UnityEngine;

/// <summary>
/// The lobby's pop-up root that IabManager keeps a reference to; the pop-ups themselves are opened
/// through SubMenuManager.
/// </summary>
public class SubMenuUI : MonoBehaviour
{
}
