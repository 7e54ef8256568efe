using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Vectrosity;

/// <summary>
/// Does the Unity player's part: starts a scene, runs frames, turns commands into pointer input
/// and button messages, and prints what the screen shows. Start and Do are what a player (or a
/// test) uses; Main reads one command a line from standard input.
/// </summary>
public static class Example
{
    /// <summary>
    /// Seconds a command that starts an animation (deal, open, drag, click) runs on afterwards.
    /// </summary>
    public const float SettleSeconds = 0.9f;

    private const string Usage = "usage: intro [user-id [device-state-file]] | game highscore|timeattack | game mission [level]";

    private static readonly FieldInfo arrowLineField = typeof(GameWorld).GetField("arrowLine", BindingFlags.NonPublic | BindingFlags.Instance);
    private static int errorsShown;

    /// <summary>
    /// Started at the intro: commands let the frames run on while requests are out.
    /// </summary>
    private static bool online;

    public static void Main(string[] args)
    {
        try
        {
            Start(args);
        }
        catch (ArgumentException e)
        {
            Console.Error.WriteLine(e.Message);
            Environment.Exit(2);
        }
        Console.WriteLine(Do("show"));
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
            {
                continue;
            }
            Console.WriteLine("> " + line);
            Console.WriteLine(Do(line));
        }
    }

    /// <summary>
    /// Starts the player: "game MODE" loads the game scene with GameMgr holding that mode, as
    /// pressing Play on the game scene in the editor does, with no medal chosen (stars come only
    /// from a medal spent in the lobby or the in-game choice); a mission level (PlayerPrefs
    /// PlayMission) may follow Mission. The opening deal is run to its end.
    /// "intro [user-id [device-state-file]]" starts at the intro scene instead, with the native
    /// side installed (Online.Start).
    /// </summary>
    public static void Start(string[] args)
    {
        // The game's REST clients go to the server stand-in, never to the code's placeholder hosts.
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SS_SERVER_URL")))
        {
            Environment.SetEnvironmentVariable("SS_SERVER_URL", "http://127.0.0.1:5080/");
        }
        errorsShown = UnityHost.Errors.Count;
        GameScene.Register();
        string what = args.Length > 0 ? args[0] : "";
        online = what == "intro";
        switch (what)
        {
            case "game":
                StartGame(args);
                break;
            case "intro":
                Online.Start(args);
                break;
            default:
                throw new ArgumentException(Usage);
        }
    }

    private static void StartGame(string[] args)
    {
        GameType type;
        switch (args.Length > 1 ? args[1] : "")
        {
            case "highscore":
                type = GameType.HighScore;
                break;
            case "timeattack":
                type = GameType.TimeAttack;
                break;
            case "mission":
                type = GameType.Mission;
                break;
            default:
                throw new ArgumentException(Usage);
        }
        Managers.Build();
        GameMgr.self.gameType = type;
        GameMgr.self.gameSubType = GameSubType.None;
        if (type == GameType.Mission)
        {
            int level;
            if (args.Length > 2 && int.TryParse(args[2], out level))
            {
                PlayerPrefs.SetInt("PlayMission", level);
            }
            else if (PlayerPrefs.GetInt("PlayMission") < 1)
            {
                PlayerPrefs.SetInt("PlayMission", 1);
            }
        }
        // A player who never signed in has no level yet; the sign-in sets it from the server's
        // experience totals, which start at 0.
        if (PlayerPrefs.GetInt("HS_Level") == 0 && PlayerPrefs.GetInt("TA_Level") == 0)
        {
            ExpManager.GetInstance().InitLevel(0, 0);
        }
        UnityHost.LoadScene(GameScene.Name);
        UnityHost.Step(1);
        if (type != GameType.Mission)
        {
            for (int i = 0; i < 600 && World.GameState != GameState.Start; i++)
            {
                UnityHost.Step(1);
            }
        }
    }

    /// <summary>
    /// Runs one command and returns the screen after it: frames N, seconds S, deal, open C,
    /// drag C N D, click OBJECT[#k] METHOD [ARG...], check OBJECT, type OBJECT TEXT, key escape,
    /// show.
    /// </summary>
    public static string Do(string commandLine)
    {
        string[] w = commandLine.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        string note = null;
        try
        {
            note = Run(w);
        }
        catch (Exception e)
        {
            note = e.Message;
        }
        if (online)
        {
            Online.Settle();
        }
        string screen = Screen();
        return note == null ? screen : "! " + note + "\n" + screen;
    }

    private static string Run(string[] w)
    {
        switch (w.Length > 0 ? w[0] : "")
        {
            case "frames":
                UnityHost.Step(int.Parse(w[1]));
                return null;
            case "seconds":
                UnityHost.Seconds(float.Parse(w[1], CultureInfo.InvariantCulture));
                return null;
            case "deal":
                if (World.Dealer.Deck == null || World.Dealer.Deck.TopCard == null)
                {
                    return "the stock is empty";
                }
                Tap(Model(World.Dealer.Deck.TopCard).transform.position);
                return null;
            case "open":
                Tap(PressPoint(Row(w[1]), Row(w[1]).Cards.Count - 1));
                return null;
            case "drag":
                Drag(Row(w[1]), int.Parse(w[2]), Row(w[3]));
                return null;
            case "click":
                return Click(w[1], w[2], w.Skip(3).ToArray());
            case "check":
                return Online.Check(w[1]);
            case "type":
                return Online.Type(w[1], string.Join(" ", w.Skip(2)));
            case "key":
                if (w[1] != "escape")
                {
                    return "unknown key " + w[1];
                }
                UnityHost.KeyDown(KeyCode.Escape);
                UnityHost.Step(1);
                return null;
            case "show":
                return null;
            default:
                return "unknown command; commands: frames N, seconds S, deal, open C, drag C N D (C: a column or J, the joker), click OBJECT METHOD [ARG...], check OBJECT, type OBJECT TEXT, key escape, show";
        }
    }

    // ----- input -----

    private static GameWorld World
    {
        get { return GameObject.FindWithTag("GameWorld").GetComponent<GameWorld>(); }
    }

    private static Deck Row(string column)
    {
        // "J": the joker card's own deck, which a bought joker is dragged from.
        if (column == "J")
        {
            return World.JokerDeck.Deck;
        }
        int c = int.Parse(column);
        if (World.rowDecks == null || c < 0 || c >= World.rowDecks.Count)
        {
            throw new ArgumentException("no column " + column);
        }
        return World.rowDecks[c];
    }

    private static CardModel Model(Card card)
    {
        return World.GetCardShape(card);
    }

    /// <summary>
    /// Where card n of the deck shows: the middle of the strip the card above leaves uncovered,
    /// or the whole card when it is the top one.
    /// </summary>
    private static Vector3 PressPoint(Deck deck, int n)
    {
        if (n < 0 || n >= deck.Cards.Count)
        {
            throw new ArgumentException("no card " + n + " there");
        }
        Vector3 p = Model(deck.Cards[n]).transform.position;
        if (n < deck.Cards.Count - 1)
        {
            Vector3 above = Model(deck.Cards[n + 1]).transform.position;
            p.z += (above.z - p.z) / 2f - 0.7f;
        }
        return p;
    }

    private static Vector3 Screen(Vector3 world)
    {
        return Camera.main.WorldToScreenPoint(world);
    }

    private static void Tap(Vector3 world)
    {
        UnityHost.PointerDown(Screen(world));
        UnityHost.Step(1);
        UnityHost.PointerUp();
        UnityHost.Step(1);
        UnityHost.Seconds(SettleSeconds);
    }

    /// <summary>
    /// Presses card n of the deck, moves the pointer over the target column's top card (its base
    /// when empty) for a few frames, holds, and releases.
    /// </summary>
    private static void Drag(Deck from, int n, Deck to)
    {
        Vector3 start = PressPoint(from, n);
        Vector3 end = to.TopCard != null ? Model(to.TopCard).transform.position : World.GetDeckShape(to).transform.position;
        UnityHost.PointerDown(Screen(start));
        UnityHost.Step(1);
        for (int i = 1; i <= 12; i++)
        {
            UnityHost.PointerMove(Screen(Vector3.Lerp(start, end, i / 12f)));
            UnityHost.Step(1);
        }
        UnityHost.Step(4);
        UnityHost.PointerUp();
        UnityHost.Step(1);
        UnityHost.Seconds(SettleSeconds);
    }

    /// <summary>
    /// A button's click: its message sent by name to the k-th active object of that name
    /// ("name#k"). With arguments, the public method of that name is called with them.
    /// </summary>
    private static string Click(string name, string method, string[] args)
    {
        GameObject target = Online.Find(name);
        if (target == null)
        {
            return "no active object " + name;
        }
        if (args.Length > 0)
        {
            string note = Online.Call(target, method, args);
            if (note != null)
            {
                return note;
            }
        }
        else
        {
            target.SendMessage(method);
        }
        UnityHost.Seconds(SettleSeconds);
        return null;
    }

    // ----- the screen -----

    private static string Screen()
    {
        StringBuilder sb = new StringBuilder();
        GameObject worldObject = GameObject.FindWithTag("GameWorld");
        if (worldObject != null)
        {
            GameWorld world = worldObject.GetComponent<GameWorld>();
            sb.Append("mode: ").Append(GameMgr.self.gameType);
            if (GameMgr.self.gameType == GameType.Mission && MissionManager.Instance.Mission != null)
            {
                sb.Append(' ').Append(MissionManager.Instance.Mission.level);
            }
            sb.Append(", ").Append(world.GameState).Append(Time.timeScale == 0f ? ", paused" : "").Append('\n');
            TableLines(world, sb);
        }
        Online.Lines(sb);
        foreach (UILabel label in Labels())
        {
            sb.Append("label ").Append(label.name).Append(": ").Append(label.text.Replace('\n', ' ')).Append('\n');
        }
        List<string> buttons = new List<string>();
        foreach (KeyValuePair<GameObject, string> button in GameScene.Buttons)
        {
            if (button.Key != null && button.Key.activeInHierarchy)
            {
                buttons.Add(button.Value);
            }
        }
        sb.Append("buttons: ").Append(string.Join(" | ", buttons.ToArray())).Append('\n');
        if (errorsShown > UnityHost.Errors.Count)
        {
            errorsShown = 0;
        }
        for (; errorsShown < UnityHost.Errors.Count; errorsShown++)
        {
            sb.Append("error: ").Append(UnityHost.Errors[errorsShown].Split('\n')[0]).Append('\n');
        }
        return sb.ToString().TrimEnd('\n');
    }

    private static void TableLines(GameWorld world, StringBuilder sb)
    {
        if (world.rowDecks != null)
        {
            for (int i = 0; i < world.rowDecks.Count; i++)
            {
                sb.Append('c').Append(i).Append(':').Append(Cards(world, world.rowDecks[i])).Append('\n');
            }
        }
        sb.Append("stock: ").Append(world.Dealer.Deck == null ? "-" : world.Dealer.Deck.Cards.Count.ToString()).Append('\n');
        List<string> stacks = new List<string>();
        foreach (DeckModel stack in world.stackDeckModelList)
        {
            stacks.Add(stack.Deck == null || stack.Deck.TopCard == null ? "-" : Name(stack.Deck.TopCard) + " x" + stack.Deck.Cards.Count);
        }
        sb.Append("stacks: ").Append(string.Join(" | ", stacks.ToArray())).Append('\n');
        sb.Append("joker:").Append(world.JokerDeck.Deck == null || world.JokerDeck.Deck.Cards.Count == 0 ? " -" : Cards(world, world.JokerDeck.Deck)).Append('\n');
        sb.Append("score: ").Append(TotalScore()).Append('\n');
        if (GameMgr.self.gameType != GameType.Mission)
        {
            int stars = 0;
            foreach (UISprite star in world.uiManager.mainUI.MedalStarSprite)
            {
                stars += star.gameObject.activeInHierarchy ? 1 : 0;
            }
            sb.Append("stars: ").Append(stars).Append('\n');
        }
        TimeUI time = world.timeUI;
        if (time.gameObject.activeInHierarchy)
        {
            sb.Append("time: ").Append(Digit(time.tenMinuteSprite)).Append(Digit(time.oneMinuteSprite)).Append(':')
                .Append(Digit(time.tenSecondSprite)).Append(Digit(time.oneSecondSprite)).Append('\n');
        }
        if (world.comboGauge.gameObject.activeInHierarchy)
        {
            sb.Append("combo: gauge ").Append(world.comboGauge.sliderValue.ToString("0.00", CultureInfo.InvariantCulture));
            sb.Append(world.feverTimeObj.gameObject.activeInHierarchy ? ", fever" : "").Append('\n');
        }
        if (world.chanceCardUI.gameObject.activeInHierarchy)
        {
            foreach (CardModel model in world.CardShapes)
            {
                if (model.IsChanceCard())
                {
                    sb.Append("chance: ").Append(Name(model.Card)).Append('\n');
                }
            }
        }
        string hint = Hint(world);
        if (hint != null)
        {
            sb.Append("hint: ").Append(hint).Append('\n');
        }
    }

    private static string Cards(GameWorld world, Deck deck)
    {
        StringBuilder sb = new StringBuilder();
        foreach (Card card in deck.Cards)
        {
            string name = Name(card) + (world.GetCardShape(card).IsChanceCard() ? "*" : "");
            sb.Append(' ').Append(card.Visible ? name : "(" + name + ")");
        }
        return sb.ToString();
    }

    /// <summary>
    /// Rank (A, 2-9, T, J, Q, K) and suit (S, H, D, C); JK for the joker.
    /// </summary>
    public static string Name(Card card)
    {
        if (card.Rank == CardRank.Joker)
        {
            return "JK";
        }
        return "A23456789TJQK"[card.Number - 1].ToString() + "SHDC"[(int)card.Suit - 1];
    }

    /// <summary>
    /// The seven digit cells of the total as they show: each lit cell's texture row is a digit
    /// (row 10 is 0) or the minus (row 11).
    /// </summary>
    private static string TotalScore()
    {
        if (Score.self == null || Score.self.totalScoreScript == null)
        {
            return "-";
        }
        StringBuilder sb = new StringBuilder();
        foreach (GameObject cell in Score.self.totalScoreScript.childObjList)
        {
            if (cell.renderer.enabled)
            {
                float y = cell.renderer.materials[0].GetTextureOffset("_MainTex").y;
                int row = (int)Math.Round((1f - y) / 0.0909f);
                sb.Append(row == 11 ? '-' : row == 10 ? '0' : (char)('0' + row));
            }
        }
        return sb.Length == 0 ? "(blank)" : sb.ToString();
    }

    private static char Digit(UISprite sprite)
    {
        string name = sprite.spriteName;
        return name.Length == 0 ? '-' : name[name.Length - 1];
    }

    /// <summary>
    /// The hint on show: the arrow line between two columns, or the bouncing marker on a
    /// face-down card or on the stock.
    /// </summary>
    private static string Hint(GameWorld world)
    {
        VectorLine arrow = (VectorLine)arrowLineField.GetValue(world);
        if (arrow != null && arrow.isDrawn)
        {
            Vector2[] points = arrow.points2;
            return "arrow c" + Column(Camera.main.ScreenToWorldPoint(points[points.Length - 1]).x)
                + " -> c" + Column(Camera.main.ScreenToWorldPoint(points[0]).x);
        }
        if (world.HintObject.activeInHierarchy)
        {
            float x = world.HintObject.transform.position.x;
            return x > GameScene.RowPoint(6).x + 1f ? "marker on the stock" : "marker on c" + Column(x);
        }
        return null;
    }

    private static int Column(float x)
    {
        return Math.Max(0, Math.Min(6, (int)Math.Round((x - GameScene.RowPoint(0).x) / 1.5f)));
    }

    private static IEnumerable<UILabel> Labels()
    {
        foreach (GameObject go in SceneRoots.Active())
        {
            UILabel label = go.GetComponent<UILabel>();
            if (label != null && label.text.Length > 0 && !Online.InRow(go))
            {
                yield return label;
            }
        }
    }
}

/// <summary>
/// The root objects the example built (scene objects and managers), so the screen and the
/// clicks can walk what is active under them, as the player sees it.
/// </summary>
public static class SceneRoots
{
    private static readonly List<GameObject> roots = new List<GameObject>();

    public static void Add(GameObject go)
    {
        roots.Add(go);
    }

    /// <summary>
    /// Every active object under the roots still alive, depth first.
    /// </summary>
    public static IEnumerable<GameObject> Active()
    {
        roots.RemoveAll(delegate(GameObject go) { return go == null; });
        foreach (GameObject root in roots.ToArray())
        {
            foreach (GameObject go in Walk(root))
            {
                yield return go;
            }
        }
    }

    private static IEnumerable<GameObject> Walk(GameObject go)
    {
        if (!go.activeInHierarchy)
        {
            yield break;
        }
        yield return go;
        foreach (Transform child in go.transform)
        {
            foreach (GameObject below in Walk(child.gameObject))
            {
                yield return below;
            }
        }
    }
}
