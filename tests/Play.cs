using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example the way a player does (fresh PlayerPrefs, a fresh engine) and arranges a
/// table through the game's own Deck and Card objects.
/// </summary>
static class Play
{
    /// <summary>
    /// A local port nothing listens on: requests fail at once, as with no network.
    /// </summary>
    public static readonly string DeadServer = "http://127.0.0.1:" + FreePort() + "/";

    public static string Prefs;

    public static string Start(string args)
    {
        if (Prefs != null)
        {
            File.Delete(Prefs);
        }
        Prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        Environment.SetEnvironmentVariable("UNITY_PREFS", Prefs);
        Environment.SetEnvironmentVariable("SS_SERVER_URL", DeadServer);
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

    private static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
