using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example the way a player does (fresh PlayerPrefs, a fresh engine) and arranges a
/// table through the game's own Deck and Card objects. Online tests start at the intro, signed in
/// to one server stand-in (each test on a week of the server's clock of its own).
/// </summary>
static class Play
{
    /// <summary>
    /// A local port nothing listens on: requests fail at once, as with no network.
    /// </summary>
    public static readonly string DeadServer = "http://127.0.0.1:" + FreePort() + "/";

    /// <summary>
    /// The game server stand-in the online tests sign in to, one for the whole run: ConnectionInfo
    /// reads SS_SERVER_URL once per process, so its address is read here, before any test runs.
    /// </summary>
    public static readonly GameServer Server = StartServer();

    public static string Prefs;

    private static int week;

    /// <summary>
    /// "intro ..." signs in to the server stand-in (or the server given); every other start has
    /// the dead server.
    /// </summary>
    public static string Start(string args, string server = null)
    {
        if (Prefs != null)
        {
            File.Delete(Prefs);
        }
        Prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        Environment.SetEnvironmentVariable("UNITY_PREFS", Prefs);
        Environment.SetEnvironmentVariable("SS_SERVER_URL", args.StartsWith("intro") ? server ?? ServerUrl : DeadServer);
        UnityHost.Reset();
        // Missions count themselves in a static across the process; a fresh player starts at 0.
        typeof(Mission).GetField("MissionCount", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
        Example.Start(args.Split(' '));
        return Example.Do("show");
    }

    public static string Do(string command)
    {
        return Example.Do(command);
    }

    public static GameWorld World
    {
        get { return GameObject.FindWithTag("GameWorld").GetComponent<GameWorld>(); }
    }

    public static T Get<T>(string name) where T : Component
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    /// <summary>
    /// The card named as the screen names it ("7H", "JK"), wherever it is.
    /// </summary>
    public static Card Find(string name)
    {
        foreach (CardModel model in World.CardShapes)
        {
            if (model != null && Example.Name(model.Card) == name)
            {
                return model.Card;
            }
        }
        throw new ArgumentException("no card " + name);
    }

    /// <summary>
    /// The column the card lies in.
    /// </summary>
    public static int Col(string name)
    {
        return World.rowDecks.IndexOf(Find(name).Deck);
    }

    /// <summary>
    /// Lays column c out bottom to top with the named cards, "(5S)" face-down, taken from wherever
    /// they are; its other cards go onto the stock. Then the cards are placed and the columns'
    /// drag flags worked out as after a move.
    /// </summary>
    public static void Column(int c, params string[] cards)
    {
        GameWorld world = World;
        Deck row = world.rowDecks[c];
        while (row.Cards.Count > 0)
        {
            Card card = row.Cards[0];
            card.Deck = world.Dealer.Deck;
            card.Visible = card.Enabled = card.IsDragable = false;
        }
        foreach (string spec in cards)
        {
            bool up = !spec.StartsWith("(");
            Card card = Find(spec.Trim('(', ')'));
            card.Deck = row;
            card.Visible = up;
            card.Enabled = up;
            card.IsDragable = up;
            card.IsSwap = false;
        }
        Place();
    }

    /// <summary>
    /// The run of one suit from the high number down to the low one, e.g. Run('S', 13, 2).
    /// </summary>
    public static string[] Run(char suit, int high, int low)
    {
        string[] cards = new string[high - low + 1];
        for (int i = 0; i < cards.Length; i++)
        {
            cards[i] = "A23456789TJQK"[high - i - 1].ToString() + suit;
        }
        return cards;
    }

    /// <summary>
    /// Puts every card model where its deck shows it, and works out the drag flags.
    /// </summary>
    public static void Place()
    {
        GameWorld world = World;
        foreach (Deck row in world.rowDecks)
        {
            DeckModel model = world.GetDeckShape(row);
            model.CardPosReadjust();
            model.UpdateCardShapes();
            model.childModelObj.SetActive(row.Cards.Count == 0);
            model.collider.enabled = row.Cards.Count == 0;
        }
        world.Dealer.UpdateCardShapes();
        if (world.Dealer.Deck.TopCard != null)
        {
            world.Dealer.Deck.TopCard.Enabled = true;
        }
        typeof(GameWorld).GetMethod("CalculateDragableCards", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(world, null);
    }

    /// <summary>
    /// The screen's line that starts with the prefix ("stock:", "label TurnLabel:"), or null.
    /// </summary>
    public static string Line(string screen, string prefix)
    {
        foreach (string line in screen.Split('\n'))
        {
            if (line.StartsWith(prefix, StringComparison.Ordinal))
            {
                return line;
            }
        }
        return null;
    }

    /// <summary>
    /// The seven column lines of the screen.
    /// </summary>
    public static string Table(string screen)
    {
        return screen.Substring(screen.IndexOf("c0:"), screen.IndexOf("stock:") - screen.IndexOf("c0:"));
    }

    /// <summary>
    /// A new device: a native state file where nobody signed in yet.
    /// </summary>
    public static string Device()
    {
        return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
    }

    /// <summary>
    /// Signs the Kakao user in at the intro on that device (a new one by default), through the
    /// terms when they show, and returns the lobby's screen.
    /// </summary>
    public static string SignIn(string user, string device = null)
    {
        Start("intro " + user + " " + (device ?? Device()));
        if (Do("seconds 3").Contains("check ClauseCheckBox"))
        {
            Do("check ClauseCheckBox");
            Do("check InfoCheckBox");
            Do("click IntroMode OnClauseConfirmBtnClick");
        }
        return Do("click IntroMode OnKakaoLoginBtnClick");
    }

    /// <summary>
    /// In a game just started: after the deal, lays out the four suits from the king down to the
    /// two and three aces, plays the moves that stack them all, then confirms the results' pop-ups
    /// (registering that total-rank name, or anonymously) up to the exit; returns every screen.
    /// </summary>
    public static string Win(string rankName = null)
    {
        Do("seconds 3");
        Column(0, Run('S', 13, 2));
        Column(1, Run('H', 13, 2));
        Column(2, Run('D', 13, 2));
        Column(3, Run('C', 13, 2));
        Column(4, "AS");
        Column(5, "AH");
        Column(6, "AD");
        Do("drag 4 0 0");
        Do("drag 5 0 1");
        Do("drag 6 0 2");
        Do("deal");
        Do("drag 0 0 3");
        string screen = Do("seconds 15");
        StringBuilder all = new StringBuilder(screen);
        for (int i = 0; i < 30 && !screen.Contains("ResultUI OnResultExitBtnDown"); i++)
        {
            if (screen.Contains("ResultUI OnTotalRankRegConfirmBtnClick") && rankName != null)
            {
                Do("click ResultUI OnTotalRankCheckBoxClickByNewName");
                Do("check NewNameCheckBox");
                Do("type NameEditBox " + rankName);
            }
            string[] buttons = { "ResultUI OnOverRankConfirmBtnClick", "ResultUI OnTotalRankRegConfirmBtnClick", "MissionRewardPanel OnCloseBtnClick", "ResultUI OnMatchPanelCloseBtnClick" };
            string command = "seconds 1";
            foreach (string button in buttons)
            {
                if (screen.Contains(button))
                {
                    command = "click " + button;
                }
            }
            screen = Do(command);
            all.Append('\n').Append(screen);
        }
        return all.ToString();
    }

    /// <summary>
    /// After a game won with Win, sends the server, as that game's replay, the record of a won game
    /// whose four runs mix colours: the deal puts a king on column 0 and the other cards in the
    /// stock and the columns in the order they are taken, each from the top; each move lays one on
    /// column 0 and, but for an ace, reveals it there.
    /// </summary>
    public static void SaveMixedRunsReplay(RankType type, int score)
    {
        List<int> order = new List<int>();
        for (int r = 0; r < 4; r++)
        {
            for (int n = 13; n >= 1; n--)
            {
                order.Add(((13 - n) % 2 == 0 ? r : new[] { 1, 0, 3, 2 }[r]) * 13 + n);
            }
        }
        int[] deal = new int[52];
        deal[51] = order[0];
        for (int t = 1; t <= 24; t++)
        {
            deal[24 - t] = order[t];
        }
        int next = 25;
        for (int c = 1; c < 7; c++)
        {
            for (int row = c; row >= 0; row--)
            {
                // Row r of the deal gives one card to each column from r on, from the stock's end.
                int drawn = c - row;
                for (int r = 0; r < row; r++)
                {
                    drawn += 7 - r;
                }
                deal[51 - drawn] = order[next++];
            }
        }
        ReplayMode replay = ReplayMode.GetInstance();
        replay.ResetReplay();
        replay.dealerCardList.AddRange(deal);
        foreach (int card in order.GetRange(1, 51))
        {
            replay.moveIndex.Add(card);
            replay.arrivalDeckIndex.Add(1);
            if (card % 13 != 1)
            {
                replay.moveIndex.Add(0);
                replay.arrivalDeckIndex.Add(1);
            }
        }
        RankManager.GetInstance().RequestReplaySave(type, score);
        Do("show");
    }

    /// <summary>
    /// The text of the last label of that name on the screen(s).
    /// </summary>
    public static string Label(string screen, string name)
    {
        int at = screen.LastIndexOf("label " + name + ": ");
        if (at < 0)
        {
            throw new ArgumentException("no label " + name);
        }
        at += name.Length + 8;
        return screen.Substring(at, screen.IndexOf('\n', at) - at);
    }

    /// <summary>
    /// The click name ("RankBigItem(Clone)#2") of the first list row on the screen showing that text.
    /// </summary>
    public static string Row(string screen, string text)
    {
        foreach (string line in screen.Split('\n'))
        {
            if (line.StartsWith("row ") && line.Contains(text))
            {
                return line.Substring(4, line.IndexOf(':') - 4);
            }
        }
        throw new ArgumentException("no row showing " + text);
    }

    /// <summary>
    /// Moves the server's clock on to a week of the test's own (a week after the last one), so
    /// that the rankings hold only the test's scores; coins waiting to recharge are full again.
    /// </summary>
    public static void NewWeek()
    {
        week += 7;
        Day(0);
    }

    /// <summary>
    /// Sets the server's clock that many days from the test's week (-1: yesterday).
    /// </summary>
    public static void Day(int shift)
    {
        int days = week + shift;
        GameServer.Clock = delegate { return DateTime.Now.AddDays(days); };
    }

    public static string ServerUrl
    {
        get { return "http://127.0.0.1:" + Server.Port + "/"; }
    }

    private static GameServer StartServer()
    {
        GameServer server = GameServer.Start(0);
        Environment.SetEnvironmentVariable("SS_SERVER_URL", "http://127.0.0.1:" + server.Port + "/");
        RuntimeHelpers.RunClassConstructor(typeof(ConnectionInfo).TypeHandle);
        return server;
    }

    private static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
