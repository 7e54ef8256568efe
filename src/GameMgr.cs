using UnityEngine;

/// <summary>
/// Singleton that carries the chosen game mode from the lobby into the game scene. The first
/// instance becomes self and survives scene loads; a later copy destroys itself.
/// </summary>
public class GameMgr : MonoBehaviour
{
    public static GameMgr self = null;

    public GameType gameType = GameType.None;
    /// <summary>
    /// None for a normal game; Match only while a match against another player's deal is played.
    /// </summary>
    public GameSubType gameSubType = GameSubType.None;

    void Awake()
    {
        if (self == null)
        {
            self = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(this);
            Destroy(gameObject);
        }
    }
}
