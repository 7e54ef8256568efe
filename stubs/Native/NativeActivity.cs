// Stand-in for the Android side of the game: the Unity activity (UnityPlayer.currentActivity) with its
// Kakao sign-in plug-in and its in-app-billing plug-in. It answers the calls that AndroidManager sends
// through the engine stand-in's AndroidJavaObject (UnityHost.Java) and calls back by name with
// UnityHost.UnitySendMessage, as the Java side's UnityPlayer.UnitySendMessage does (next frame, one
// string). The Kakao users come from kakao_users.json beside this file; what the device keeps between
// runs (who signed in, the gkey, the calls taken) is kept in a small JSON state file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class NativeActivity
{
    /// <summary>
    /// What the device keeps between runs.
    /// </summary>
    public class State
    {
        /// <summary>The Kakao user signed in on this device; KakaoLoginCheck answers from it.</summary>
        public string signed_in_user;
        /// <summary>The last key handed over by OnGkeySetting.</summary>
        public string gkey;
        /// <summary>Set by KakaoGameBlockUser (the account waits to leave).</summary>
        public bool game_blocked;
        /// <summary>How many IsRootingFlag checks were asked for.</summary>
        public int rooting_checks;
        /// <summary>How many SendPaymentInfo calls followed a purchase the server accepted.</summary>
        public int payments_sent;
        /// <summary>Calls of names nothing here answers, as "name(arg, ...)".</summary>
        public List<string> other_calls = new List<string>();
    }

    /// <summary>
    /// When set, the next KakaoLoginBtnClick fails: IntroMode.KakaoLoginError and nothing else.
    /// </summary>
    public static bool FailNextLogin;

    /// <summary>
    /// The device's state, as last saved.
    /// </summary>
    public static State Kept { get; private set; }

    private static readonly object gate = new object();
    private static string statePath;
    private static string folder;
    private static string userId;
    private static JArray users;

    /// <summary>
    /// Becomes the activity that UnityHost.Java reaches. The state file defaults to
    /// native_state.json in the working folder; the user who signs in defaults to the users file's
    /// "current".
    /// </summary>
    public static void Install(string stateFile = null, string signInUserId = null)
    {
        lock (gate)
        {
            folder = FindFolder();
            JObject data = JObject.Parse(File.ReadAllText(Path.Combine(folder, "kakao_users.json")));
            users = (JArray)data["users"];
            userId = signInUserId ?? (string)data["current"];
            statePath = Path.GetFullPath(stateFile ?? "native_state.json");
            Kept = File.Exists(statePath) ? JsonConvert.DeserializeObject<State>(File.ReadAllText(statePath)) : new State();
            FailNextLogin = false;
        }
        UnityHost.Java = Answer;
    }

    /// <summary>
    /// The billing plug-in's answer to a purchase the store charged: IabManager.OnJewelIabSuccess with
    /// "orderId^purchaseData^signature^gemCount". Returns the purchase data, the receipt the game
    /// server checks.
    /// </summary>
    public static string CompletePaidPurchase(int gemCount)
    {
        string token = Guid.NewGuid().ToString("N");
        string orderId = "GPA." + token.Substring(0, 20);
        string purchaseData = new JObject
        {
            { "orderId", orderId },
            { "productId", "jewel_" + gemCount },
            { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
            { "purchaseState", 0 },
            { "purchaseToken", token },
        }.ToString(Formatting.None);
        // The store signs the purchase data with its key; with no store here, a digest stands in.
        string signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(purchaseData)));
        UnityHost.UnitySendMessage("IabManager", "OnJewelIabSuccess", orderId + "^" + purchaseData + "^" + signature + "^" + gemCount);
        return purchaseData;
    }

    private static object Answer(string target, string method, object[] args)
    {
        if (target != "currentActivity")
        {
            return null;
        }
        lock (gate)
        {
            switch (method)
            {
                case "KakaoLoginCheck":
                    UnityHost.UnitySendMessage("IntroMode", "AutoLogin", Kept.signed_in_user == userId ? "true" : "false");
                    break;
                case "KakaoLoginBtnClick":
                    SignIn();
                    break;
                case "LoadLocalUserInfo":
                    SendUser();
                    break;
                case "OnGkeySetting":
                    Kept.gkey = args.Length > 0 ? Convert.ToString(args[0]) : null;
                    break;
                case "KakaoInviteBtnClick":
                    UnityHost.UnitySendMessage("KakaoManager", "KakaoTicketInviteComplete", "");
                    break;
                case "KakaoGameBlockUser":
                    Kept.game_blocked = true;
                    break;
                case "IsRootingFlag":
                    Kept.rooting_checks++;
                    break;
                case "SendPaymentInfo":
                    Kept.payments_sent++;
                    break;
                default:
                    Kept.other_calls.Add(method + "(" + string.Join(", ", Array.ConvertAll(args, Convert.ToString)) + ")");
                    break;
            }
            File.WriteAllText(statePath, JsonConvert.SerializeObject(Kept, Formatting.Indented));
        }
        return null;
    }

    /// <summary>
    /// Signs the device's user in, then sends what the intro needs (SendUser).
    /// </summary>
    private static void SignIn()
    {
        if (FailNextLogin)
        {
            FailNextLogin = false;
            UnityHost.UnitySendMessage("IntroMode", "KakaoLoginError", "login failed");
            return;
        }
        Kept.signed_in_user = userId;
        UnityHost.UnitySendMessage("IntroMode", "KakaoLoginComplete", "");
        SendUser();
    }

    /// <summary>
    /// Sends the device user's profile and what follows it, in the order the intro needs it: the
    /// profile before the access token (the server login sends its ids) and before the app friends
    /// (their id list ends with it); the intro's texts and the friends before the app friends,
    /// which lead to the lobby load. The sign-in and a reload of the profile both send it.
    /// </summary>
    private static void SendUser()
    {
        JArray friends = new JArray();
        JArray appFriends = new JArray();
        foreach (JObject user in users)
        {
            if ((string)user["user_id"] != userId)
            {
                ((bool)user["app_user"] ? appFriends : friends).Add(Profile(user));
            }
        }
        UnityHost.UnitySendMessage("KakaoManager", "GetLocalUserInfo", Profile(User(userId)).ToString(Formatting.None));
        UnityHost.UnitySendMessage("IntroMode", "LoadingKakaoLocalUserInfo", "");
        UnityHost.UnitySendMessage("KakaoManager", "GetAccessToken", Convert.ToBase64String(RandomNumberGenerator.GetBytes(24)));
        UnityHost.UnitySendMessage("IntroMode", "LoadingKakaoFriendList", "");
        UnityHost.UnitySendMessage("KakaoManager", "GetFriendList", friends.ToString(Formatting.None));
        UnityHost.UnitySendMessage("KakaoManager", "GetAppFriendList", appFriends.ToString(Formatting.None));
    }

    private static JObject User(string id)
    {
        foreach (JObject user in users)
        {
            if ((string)user["user_id"] == id)
            {
                return user;
            }
        }
        throw new ArgumentException("no Kakao user " + id + " in kakao_users.json");
    }

    /// <summary>
    /// A user in the shape KakaoUserInfoJson reads, the picture as a file:// URL.
    /// </summary>
    private static JObject Profile(JObject user)
    {
        string picture = (string)user["profile_image_url"];
        return new JObject
        {
            { "user_id", user["user_id"] },
            { "nickname", user["nickname"] },
            { "profile_image_url", picture == "" ? "" : new Uri(Path.Combine(folder, picture)).AbsoluteUri },
            { "message_blocked", user["message_blocked"] },
            { "hashed_talk_user_id", user["hashed_talk_user_id"] },
        };
    }

    /// <summary>
    /// The folder of kakao_users.json: stubs/Native above the program's folder or the working folder,
    /// else the folder this file was built from.
    /// </summary>
    private static string FindFolder([CallerFilePath] string source = null)
    {
        foreach (string start in new string[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
        {
            for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "stubs", "Native");
                if (File.Exists(Path.Combine(candidate, "kakao_users.json")))
                {
                    return candidate;
                }
            }
        }
        return Path.GetDirectoryName(source);
    }
}
