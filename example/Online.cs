using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// The example's part in the online scenes (the intro and the lobby, and the games started from
/// the lobby): it starts at the intro with the native stand-in installed, lets the frames run on
/// while the game's requests to the server are out (as they would while a player waits), ticks
/// checkboxes, types into inputs, calls a public method with arguments, and shows the lobby's
/// balances and the list rows.
/// </summary>
public static class Online
{
    /// <summary>
    /// The list rows the screen prints as one line each (the clones of the lobby's row prefabs).
    /// </summary>
    private static readonly Type[] rowTypes =
    {
        typeof(IndividualBigDataItem), typeof(IndividualBigItem), typeof(IndividualItem), typeof(LastWeekIndicator),
        typeof(RankBigItem), typeof(RankItem), typeof(TotalRankBigItem), typeof(TotalRankItem), typeof(AppFriendItem), typeof(FriendItem),
        typeof(MailItem), typeof(MailReceiveItem),
    };

    /// <summary>
    /// "intro [user-id [device-state-file]]": the native side signs that Kakao user in (the users
    /// file's current one by default) and keeps the device's state in that file
    /// (native_state.json in the working folder by default); the intro scene loads.
    /// </summary>
    public static void Start(string[] args)
    {
        // The REST clients' asynchronous calls wait on pool threads; enough of them at hand lets
        // each answer come in milliseconds, as on the device, instead of after the pool grows.
        ThreadPool.SetMinThreads(32, 32);
        Requests.Watch();
        NativeActivity.Install(args.Length > 2 ? args[2] : null, args.Length > 1 ? args[1] : null);
        IntroScene.Register();
        LobbyScene.Register();
        UnityHost.LoadScene(IntroScene.Name);
        UnityHost.Step(1);
    }

    /// <summary>
    /// After a command: frames run on, each a few real milliseconds long, until no request is out,
    /// none has started for some 30 ms (a request with a body starts a little after the call that
    /// sends it) and none has ended for 100 ms (its answer's callback runs a little after it).
    /// </summary>
    public static void Settle()
    {
        Stopwatch clock = Stopwatch.StartNew();
        int quiet = 0;
        long seen = Requests.Started;
        while ((quiet < 15 || Requests.MillisecondsSinceLast < 100) && clock.ElapsedMilliseconds < 20000)
        {
            UnityHost.Step(1);
            Thread.Sleep(2);
            if (Requests.InFlight > 0 || Requests.Started != seen)
            {
                seen = Requests.Started;
                quiet = 0;
            }
            else
            {
                quiet++;
            }
        }
    }

    /// <summary>
    /// The k-th active object of that name ("name#k", k from 1), or null.
    /// </summary>
    public static GameObject Find(string name)
    {
        int k = 1;
        int hash = name.IndexOf('#');
        if (hash >= 0)
        {
            k = int.Parse(name.Substring(hash + 1));
            name = name.Substring(0, hash);
        }
        foreach (GameObject go in SceneRoots.Active())
        {
            if (go.name == name && --k == 0)
            {
                return go;
            }
        }
        return null;
    }

    /// <summary>
    /// Calls a public method of the object's scripts with the arguments typed (numbers, words,
    /// true/false, enum names), as a call no screen reaches is made; a coroutine it returns runs.
    /// </summary>
    public static string Call(GameObject target, string method, string[] args)
    {
        foreach (MonoBehaviour script in target.GetComponentsInChildren<MonoBehaviour>())
        {
            if (script.gameObject != target)
            {
                continue;
            }
            foreach (MethodInfo m in script.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (m.Name != method || ps.Length != args.Length)
                {
                    continue;
                }
                object[] values = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++)
                {
                    Type type = ps[i].ParameterType;
                    values[i] = type.IsEnum ? Enum.Parse(type, args[i], true) : Convert.ChangeType(args[i], type, CultureInfo.InvariantCulture);
                }
                object result = m.Invoke(script, values);
                if (result is System.Collections.IEnumerator)
                {
                    script.StartCoroutine((System.Collections.IEnumerator)result);
                }
                return null;
            }
        }
        return "no public method " + method + " with " + args.Length + " arguments on " + target.name;
    }

    /// <summary>
    /// Ticks or unticks a checkbox and sends the message its tick sends.
    /// </summary>
    public static string Check(string name)
    {
        GameObject go = Find(name);
        UICheckbox box = go == null ? null : go.GetComponent<UICheckbox>();
        if (box == null)
        {
            return "no active checkbox " + name;
        }
        box.isChecked = !box.isChecked;
        string message;
        if (SceneParts.Checkboxes.TryGetValue(go, out message))
        {
            string[] w = message.Split(' ');
            GameObject.Find(w[0]).SendMessage(w[1]);
        }
        UnityHost.Step(1);
        return null;
    }

    /// <summary>
    /// Types the text into an input field (replacing what it held).
    /// </summary>
    public static string Type(string name, string text)
    {
        GameObject go = Find(name);
        UIInput input = go == null ? null : go.GetComponent<UIInput>();
        if (input == null)
        {
            return "no active input " + name;
        }
        input.text = text;
        return null;
    }

    /// <summary>
    /// In the lobby, a line of what the player's managers hold (the lobby's bar): the league the
    /// tabs show, each league's level and exp (as ExpManager keeps them), medals, coin slots and the
    /// recharge countdown, jewels and tickets; then the notices and the rewards waiting to be shown
    /// (the sign-in keeps them; ResultUI shows the rewards after a league reward). Then what the
    /// device did (a page opened, the app quit), a line for each active list row and each active
    /// checkbox.
    /// </summary>
    public static void Lines(StringBuilder sb)
    {
        if (Application.loadedLevelName == LobbyScene.Name)
        {
            MedalManager medals = MedalManager.GetInstance();
            sb.Append("lobby: ").Append(GameMgr.self.gameType == GameType.HighScore ? "HighScore" : "TimeAttack");
            sb.Append(" | HS Lv. ").Append(PlayerPrefs.GetInt("HS_Level")).Append(" exp ").Append(PlayerPrefs.GetInt("HS_Exp"));
            sb.Append(" | TA Lv. ").Append(PlayerPrefs.GetInt("TA_Level")).Append(" exp ").Append(PlayerPrefs.GetInt("TA_Exp"));
            sb.Append(" | gold ").Append(medals.Medal[(int)MedalType.Gold]).Append(" silver ").Append(medals.Medal[(int)MedalType.Silver]);
            sb.Append(" bronze ").Append(medals.Medal[(int)MedalType.Bronze]).Append(" coin ").Append(medals.Medal[(int)MedalType.Coin]);
            sb.Append('/').Append(medals.MedalSlotCount);
            if (medals.isRemainTime)
            {
                sb.Append(" (next coin in ").Append(medals.RemainTimeSecond / 60).Append(':').Append((medals.RemainTimeSecond % 60).ToString("00")).Append(')');
            }
            sb.Append(" | jewel ").Append(medals.Medal[(int)MedalType.Jewel]).Append(" ticket ").Append(medals.Medal[(int)MedalType.Ticket]).Append('\n');
            ConnectionInfo connection = ConnectionInfo.GetInstance();
            foreach (NoticeObject notice in connection.noticesList)
            {
                sb.Append("notice ").Append(notice.idx).Append(": ").Append(notice.subject).Append(" - ").Append(notice.memo).Append('\n');
            }
            if (connection.GetConnectionRewardCount() > 0)
            {
                sb.Append("rewards waiting: ").Append(connection.GetConnectionRewardCount()).Append(" (first: ").Append(connection.GetConnectionReward().title).Append(")\n");
            }
        }
        foreach (string line in UnityHost.Log.ToArray())
        {
            if (line.StartsWith("open url ", StringComparison.Ordinal))
            {
                sb.Append("device: opened ").Append(line.Substring(9)).Append('\n');
            }
        }
        if (UnityHost.QuitRequested)
        {
            sb.Append("device: the app quit\n");
        }
        Dictionary<string, int> counts = new Dictionary<string, int>();
        foreach (GameObject go in SceneRoots.Active())
        {
            if (IsRow(go))
            {
                int k;
                counts.TryGetValue(go.name, out k);
                counts[go.name] = ++k;
                sb.Append("row ").Append(go.name).Append('#').Append(k).Append(':').Append(RowText(go)).Append('\n');
            }
            UICheckbox box = go.GetComponent<UICheckbox>();
            if (box != null)
            {
                sb.Append("check ").Append(go.name).Append(": ").Append(box.isChecked ? "on" : "off").Append('\n');
            }
        }
    }

    /// <summary>
    /// True for an object inside a list row (its labels show on the row's line).
    /// </summary>
    public static bool InRow(GameObject go)
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            if (IsRow(t.gameObject))
            {
                return true;
            }
        }
        return false;
    }

    private static bool IsRow(GameObject go)
    {
        foreach (Type type in rowTypes)
        {
            if (go.GetComponent(type) != null)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The row's active labels, its picture (the texture's file) and its active buttons with the
    /// message each sends to the row.
    /// </summary>
    private static string RowText(GameObject row)
    {
        StringBuilder sb = new StringBuilder();
        foreach (UILabel label in row.GetComponentsInChildren<UILabel>())
        {
            if (label.gameObject.activeInHierarchy && label.text.Length > 0)
            {
                sb.Append(' ').Append(label.text.Replace('\n', ' ')).Append(" |");
            }
        }
        foreach (UITexture picture in row.GetComponentsInChildren<UITexture>())
        {
            if (picture.gameObject.activeInHierarchy && picture.mainTexture != null)
            {
                sb.Append(" picture ").Append(System.IO.Path.GetFileName(picture.mainTexture.name)).Append(" |");
            }
        }
        foreach (UIButton button in row.GetComponentsInChildren<UIButton>())
        {
            string method;
            if (button.gameObject.activeInHierarchy && SceneParts.RowButtons.TryGetValue(button.name, out method))
            {
                sb.Append(" [").Append(method).Append(']');
            }
        }
        return sb.ToString().TrimEnd('|', ' ');
    }
}

/// <summary>
/// Counts the HTTP requests the game has out, as the runtime's HTTP diagnostics report them.
/// </summary>
public sealed class Requests : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
{
    private static long inFlight;
    private static long started;
    private static long last;
    private static IDisposable subscription;

    public static long InFlight
    {
        get { return Interlocked.Read(ref inFlight); }
    }

    public static long Started
    {
        get { return Interlocked.Read(ref started); }
    }

    /// <summary>
    /// Real time since a request last started or ended.
    /// </summary>
    public static long MillisecondsSinceLast
    {
        get { return (Stopwatch.GetTimestamp() - Interlocked.Read(ref last)) * 1000 / Stopwatch.Frequency; }
    }

    public static void Watch()
    {
        if (subscription == null)
        {
            subscription = DiagnosticListener.AllListeners.Subscribe(new Requests());
        }
    }

    public void OnNext(DiagnosticListener listener)
    {
        if (listener.Name == "HttpHandlerDiagnosticListener")
        {
            listener.Subscribe(this);
        }
    }

    public void OnNext(KeyValuePair<string, object> e)
    {
        if (e.Key.StartsWith("System.Net.Http.HttpRequestOut.", StringComparison.Ordinal))
        {
            Interlocked.Exchange(ref last, Stopwatch.GetTimestamp());
        }
        if (e.Key == "System.Net.Http.HttpRequestOut.Start")
        {
            Interlocked.Increment(ref started);
            Interlocked.Increment(ref inFlight);
        }
        else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
        {
            Interlocked.Decrement(ref inFlight);
        }
    }

    public void OnCompleted()
    {
    }

    public void OnError(Exception error)
    {
    }
}
