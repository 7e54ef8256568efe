using UnityEngine;

/// <summary>
/// Plays the one-shot effects by EffectType: a copy of effectPrefab[(int)type] is made at the
/// position and destroyed after effectLifeTime seconds. An empty slot plays nothing. One lives in
/// the game scene.
/// </summary>
public class EffectManager : MonoBehaviour
{
    private static EffectManager _instance;

    public GameObject[] effectPrefab = new GameObject[(int)EffectType.EffectCount];
    public float effectLifeTime = 2f;

    public static EffectManager GetInstance()
    {
        return _instance;
    }

    void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// Plays the effect where its prefab was placed.
    /// </summary>
    public void PlayEffect(EffectType type)
    {
        if (effectPrefab[(int)type] == null)
        {
            return;
        }

        PlayEffect(type, effectPrefab[(int)type].transform.position);
    }

    public void PlayEffect(EffectType type, Vector3 pos)
    {
        GameObject prefab = effectPrefab[(int)type];

        if (prefab == null)
        {
            return;
        }

        GameObject effect = Instantiate(prefab) as GameObject;
        effect.transform.position = pos;

        Destroy(effect, effectLifeTime);
    }
}
