using UnityEngine;

/// <summary>
/// Bridge to the Android side: calls a Java method by name on the Unity activity, whose plug-ins
/// (Kakao sign-in, billing) answer and call back by name. A persistent singleton.
/// </summary>
public class AndroidManager : MonoBehaviour
{
    private static AndroidManager _instance;

    public static AndroidManager GetInstance()
    {
        return _instance;
    }

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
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
