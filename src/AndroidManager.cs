using UnityEngine;

/// <summary>
/// Bridge to the Android side: calls a Java method by name on the Unity activity, whose plug-ins
/// (Kakao sign-in, billing) answer and call back by name. A persistent singleton; GetInstance makes
/// one when no scene holds it, because every game calls it from GameMainUI.Awake.
/// </summary>
public class AndroidManager : MonoBehaviour
{
    private static AndroidManager _instance;

    public static AndroidManager GetInstance()
    {
        if (_instance == null)
        {
            GameObject obj = new GameObject("AndroidManager");
            _instance = obj.AddComponent<AndroidManager>();
            DontDestroyOnLoad(obj);
        }

        return _instance;
    }

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (_instance != this)
        {
            Destroy(this);
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Calls the activity's method of that name with the arguments, e.g. CallJavaFunc("OnGkeySetting", gkey).
    /// </summary>
    public void CallJavaFunc(string funcName, params object[] args)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                activity.Call(funcName, args);
            }
        }
    }
}
