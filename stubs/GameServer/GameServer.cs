// Stand-in for the game's REST server (the server behind "SS/rest/..." that ConnectionInfo,
// RankManager and IabManager call), which can't be had here. It answers those calls with JSON in
// the shapes of src/ModelManager.cs and keeps accounts, scores, medal requests, replays and
// matches in memory, so every answer follows from what was sent before.
// Run: dotnet run --project stubs/GameServer -- 5080   (listens on http://127.0.0.1:5080/)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

/// <summary>
/// The game server stand-in. Start(port) runs it on 127.0.0.1; Main does so for the port given as
/// the first argument.
/// </summary>
public class GameServer : IDisposable
{
    /// <summary>
    /// The version sent as ver_and (and ver, ver_ios) at login. The client compares it with
    /// ClientEnum.ANDROID_VERSION: a higher major or minor number forces an update, a higher patch
    /// number advises one. Taken from SS_SERVER_VERSION, "1.0.0" when unset.
    /// </summary>
    public static string Version { get; set; } = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SS_SERVER_VERSION"))
        ? "1.0.0" : Environment.GetEnvironmentVariable("SS_SERVER_VERSION");

    /// <summary>
    /// The server's clock (local time, as the client's days and Sunday-to-Saturday weeks are).
    /// </summary>
    public static Func<DateTime> Clock { get; set; } = () => DateTime.Now;

    const int StartGold = 1, StartSilver = 2, StartBronze = 3, StartCoin = 5, StartJewel = 0, StartTicket = 0;
    const int StartSlots = 5, ChargeMinutes = 20, DailyMaxRequest = 1, WeeklyMaxRequest = 1, SlotPrice = 10;
    static readonly string[] Leagues = { "highscore", "timeattack" };
    static readonly string[] Medals = { "gold", "silver", "bronze", "coin" };
    static readonly HashSet<string> paidReceipts = new HashSet<string>();

    class Account
    {
        public string Uid, Otp, Key, RankName = "";
        public RSA Rsa;
        public int Gold = StartGold, Silver = StartSilver, Bronze = StartBronze, Coin = StartCoin, Jewel = StartJewel, Ticket = StartTicket;
        public int Slots = StartSlots, ExpTime, ExpHigh;
        public DateTime? ChargeFrom;
        public bool Deny, Left;
        public List<int> Missions = new List<int>();
        public HashSet<string> Rewards = new HashSet<string>();
        public List<object> EventRewards = new List<object>();
        public HashSet<string> ReadNotices = new HashSet<string>();
    }

    class Score
    {
        public string Uid, League, RankName, Times;
        public int Value, Lv;
        public DateTime At;
    }

    class Gift
    {
        public int Idx, Qty;
        public string From, To, Profile, Medal, League, Cycle;
        public DateTime At;
        public DateTime? AcceptedAt;
        public bool Read;
    }

    class Match
    {
        public int Idx, TargetScore;
        public int? ChallengerScore;
        public string Challenger, League, Target, RankName, Times;
        public bool Shown;
    }

    class Notice
    {
        public string Idx, Subject, Memo, ViewType, Date;
    }

    record Reply(int Status, string Type, string Body);

    readonly object gate = new object();
    readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
    readonly Dictionary<string, Account> byOtp = new Dictionary<string, Account>();
    readonly List<Score> scores = new List<Score>();
    readonly List<Gift> gifts = new List<Gift>();
    readonly List<Match> matches = new List<Match>();
    readonly List<Notice> notices = new List<Notice>();
    readonly Dictionary<string, List<List<int>>> replays = new Dictionary<string, List<List<int>>>();
    readonly string gkey = Token();
    int nextIdx = 1;
    WebApplication app;

    /// <summary>
    /// The port it listens on (the one picked by the system when started with 0).
    /// </summary>
    public int Port { get; private set; }

    public static void Main(string[] args)
    {
        GameServer server = Start(args.Length > 0 ? int.Parse(args[0]) : 5080);
        Console.WriteLine("Game server stand-in on http://127.0.0.1:" + server.Port + "/ (version " + Version + ")");
        server.app.WaitForShutdown();
        server.Stop();
    }

    /// <summary>
    /// Starts a server on 127.0.0.1 at the port (0 for a free one) and returns once it listens.
    /// </summary>
    public static GameServer Start(int port)
    {
        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, port));
        GameServer server = new GameServer();
        server.app = builder.Build();
        server.app.Run(server.Handle);
        server.app.StartAsync().GetAwaiter().GetResult();
        server.Port = new Uri(server.app.Urls.First()).Port;
        return server;
    }

    /// <summary>
    /// Stops listening; a later call does nothing.
    /// </summary>
    public void Stop()
    {
        if (app == null)
        {
            return;
        }
        app.StopAsync().GetAwaiter().GetResult();
        app.DisposeAsync().AsTask().GetAwaiter().GetResult();
        app = null;
    }

    public void Dispose()
    {
        Stop();
    }

    /// <summary>
    /// Marks a store receipt (the Android purchase data or the iOS receipt) as paid, as the store
    /// would. Only in-process code can call it; a purchase call with an unmarked receipt fails.
    /// </summary>
    public static void MarkPaid(string receipt)
    {
        lock (paidReceipts)
        {
            paidReceipts.Add(receipt);
        }
    }

    /// <summary>
    /// Posts a notice that every account gets at login until it reads it.
    /// </summary>
    public void AddNotice(string subject, string memo, string viewType)
    {
        lock (gate)
        {
            notices.Add(new Notice { Idx = (nextIdx++).ToString(), Subject = subject, Memo = memo, ViewType = viewType, Date = Text(Clock()) });
        }
    }

    /// <summary>
    /// Gives a user an event reward: the amounts are added at once and the reward is listed in
    /// event_reward at that user's next login.
    /// </summary>
    public void AddEventReward(string userId, string subject, string memo, int jewel, int gold, int silver, int bronze, int coin, int ticket)
    {
        lock (gate)
        {
            Account a = Find(userId);
            a.Jewel += jewel; a.Gold += gold; a.Silver += silver; a.Bronze += bronze; a.Coin += coin; a.Ticket += ticket;
            a.EventRewards.Add(RewardEntry(subject, memo, jewel, gold, silver, bronze, coin, ticket));
        }
    }

    async Task Handle(HttpContext ctx)
    {
        string path = (ctx.Request.Path.Value ?? "").Trim('/');
        Dictionary<string, string> form = new Dictionary<string, string>();
        foreach (KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> q in ctx.Request.Query)
        {
            form[q.Key] = q.Value.ToString();
        }
        string body = "";
        if (ctx.Request.HasFormContentType)
        {
            IFormCollection f = await ctx.Request.ReadFormAsync();
            foreach (KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> p in f)
            {
                form[p.Key] = p.Value.ToString();
            }
        }
        else
        {
            body = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
        }
        Reply reply;
        if (!path.StartsWith("SS/rest/"))
        {
            reply = new Reply(404, null, null);
        }
        else
        {
            lock (gate)
            {
                reply = Route(ctx.Request.Method, path.Substring(8).Split('/'), form, body);
            }
        }
        ctx.Response.StatusCode = reply.Status;
        if (!string.IsNullOrEmpty(reply.Body))
        {
            ctx.Response.ContentType = reply.Type;
            await ctx.Response.WriteAsync(reply.Body);
        }
    }

    Reply Route(string method, string[] s, Dictionary<string, string> f, string body)
    {
        string[] a;
        if (Is(method, s, "POST account/login/*/*/*", out a)) return Login(a[0]);
        if (Is(method, s, "GET score/v2/wholetopscore", out a)) return TotalRank();
        if (Is(method, s, "GET score/*", out a)) return OwnScores(a[0]);
        if (Is(method, s, "GET account/load/*/*/*", out a)) return ReplayLoad(a[0], a[1], a[2]);

        // Every other call names the account by the otp that login gave (the @ segment).
        string[] withOtp =
        {
            "POST score/friends/v2/@", "PUT score/v3/*/@", "PUT account/save/*/@/*", "GET account/load/vs/@/v2/*/*/*",
            "GET account/inquiry/vs/@/*/*/*", "PUT community/gift/@/want/*", "PUT community/gift/@/accept/*",
            "PUT community/gift/@/accept", "PUT account/@/message/read", "PUT score/@/balance", "POST bill/@/jewel/balance",
            "PUT event/*/@/*", "PUT account/leave/@", "PUT account/@/request/deny", "PUT account/mission/reward/@/*/*",
            "PUT community/@/invite/*", "PUT event/@/reviewer", "GET account/@/notice/read/*", "POST bill/@/purchase/android",
            "POST bill/@/purchase/ios", "POST bill/ingameshop/purchase/medal/@", "PUT bill/ingameshop/purchase/extendslot/@/*/*",
        };
        foreach (string pattern in withOtp)
        {
            if (!Is(method, s, pattern, out a))
            {
                continue;
            }
            Account me;
            if (!byOtp.TryGetValue(s[Array.IndexOf(pattern.Split(' ')[1].Split('/'), "@")], out me))
            {
                return pattern.StartsWith("GET account/load/vs") ? new Reply(403, null, null) : Fail("ILLEGAL_ACCESS", "unknown otp", 403);
            }
            Recharge(me);
            switch (pattern)
            {
                case "POST score/friends/v2/@": return FriendRanks(me, body);
                case "PUT score/v3/*/@": return PutScore(me, a[0], f);
                case "PUT account/save/*/@/*": return ReplaySave(me, a[0], a[1], body);
                case "GET account/load/vs/@/v2/*/*/*": return MatchLoad(a[0], a[1], a[2]);
                case "GET account/inquiry/vs/@/*/*/*": return MatchInquiry(me, a[0], a[1], a[2]);
                case "PUT community/gift/@/want/*": return MedalRequest(me, a[0], f);
                case "PUT community/gift/@/accept/*": return MedalAccept(me, a[0]);
                case "PUT community/gift/@/accept": return MedalAccept(me, null);
                case "PUT account/@/message/read": return MessageRead(me);
                case "PUT score/@/balance": return Balance(me, f);
                case "POST bill/@/jewel/balance": return JewelSpend(me, f);
                case "PUT event/*/@/*": return LeagueReward(me, a[0], a[1]);
                case "PUT account/leave/@": me.Left = true; return Ok(me, false);
                case "PUT account/@/request/deny": me.Deny = !me.Deny; return Ok(me, true);
                case "PUT account/mission/reward/@/*/*": return MissionReward(me, a[0], a[1]);
                case "PUT community/@/invite/*": return Invite(me, a[0]);
                case "PUT event/@/reviewer": return Review(me);
                case "GET account/@/notice/read/*": return NoticeRead(me, a[0]);
                case "POST bill/@/purchase/android":
                case "POST bill/@/purchase/ios": return Purchase(me, f);
                case "POST bill/ingameshop/purchase/medal/@": return MedalPurchase(me, f);
                default: return SlotExtend(me, a[0], a[1]);
            }
        }
        return Fail("ILLEGAL_ACCESS", "unknown call " + method + " " + string.Join("/", s), 404);
    }

    /// <summary>
    /// Matches "METHOD seg/seg/*" against the path segments: each * (returned in args) and @ (the
    /// otp) takes one segment.
    /// </summary>
    static bool Is(string method, string[] s, string pattern, out string[] args)
    {
        args = null;
        string[] p = pattern.Split(' ');
        string[] ps = p[1].Split('/');
        if (method != p[0] || ps.Length != s.Length)
        {
            return false;
        }
        List<string> found = new List<string>();
        for (int i = 0; i < ps.Length; i++)
        {
            if (ps[i] == "*")
            {
                found.Add(s[i]);
            }
            else if (ps[i] != "@" && ps[i] != s[i])
            {
                return false;
            }
        }
        args = found.ToArray();
        return true;
    }

    // ---- account ----

    Reply Login(string uid)
    {
        Account a = Find(uid);
        if (a.Left)
        {
            return Fail("ACCOUNT_LEAVE_WAIT", "account is waiting to leave");
        }
        if (a.Otp != null)
        {
            byOtp.Remove(a.Otp);
        }
        a.Otp = Token();
        a.Key = Token();
        byOtp[a.Otp] = a;
        a.Rsa?.Dispose();
        a.Rsa = RSA.Create(1024);
        RSAParameters key = a.Rsa.ExportParameters(false);
        Recharge(a);

        List<object> rewards = a.EventRewards.ToList();
        a.EventRewards.Clear();
        List<object> challenges = new List<object>();
        foreach (Match m in matches.Where(m => m.Target == a.Uid && m.ChallengerScore != null && !m.Shown))
        {
            m.Shown = true;
            challenges.Add(new { league = m.League, score = m.TargetScore, challenger_score = m.ChallengerScore.Value,
                result = m.ChallengerScore.Value > m.TargetScore ? "LOSE" : "WIN", times = m.Times, rankname = m.RankName });
        }
        return Json(new
        {
            result = "SUCCESS", message = "", secure_key = a.Key, otp = a.Otp,
            ver = Version, ver_ios = Version, ver_and = Version,
            mission_id = (a.Missions.Count + 1).ToString(), mission_status = a.Missions,
            auto_charge_slot = a.Slots.ToString(),
            gold = a.Gold.ToString(), silver = a.Silver.ToString(), bronze = a.Bronze.ToString(), coin = a.Coin.ToString(),
            jewel = a.Jewel.ToString(), ticket = a.Ticket.ToString(),
            exp_time = a.ExpTime.ToString(), exp_high = a.ExpHigh.ToString(),
            remain_times_second = Remain(a).ToString(), charge_times_minute = ChargeMinutes.ToString(),
            is_request_deny = a.Deny ? "1" : "0",
            gift_req_list = gifts.Where(g => g.To == a.Uid && g.AcceptedAt == null).Select(g => (object)new
            {
                idx = g.Idx.ToString(), req_kakao_id = g.From, req_profilename = g.Profile, medal = g.Medal,
                qty = g.Qty.ToString(), req_datetime = Text(g.At)
            }).ToList(),
            gift_received_list = Received(a).Select(g => (object)new
            {
                req_datetime = Text(g.At), res_kakao_id = g.To, medal = g.Medal, qty = g.Qty.ToString(),
                cycle = g.Cycle, accept_date = Text(g.AcceptedAt.Value)
            }).ToList(),
            event_reward = rewards,
            notices = notices.Where(n => !a.ReadNotices.Contains(n.Idx)).Select(n => (object)new
            {
                idx = n.Idx, subject = n.Subject, memo = n.Memo, view_type = n.ViewType, regdata = n.Date
            }).ToList(),
            challenges = challenges,
            exponent = Convert.ToBase64String(key.Exponent), modulus = Convert.ToBase64String(key.Modulus),
            gkey = gkey,
        });
    }

    Reply MessageRead(Account me)
    {
        foreach (Gift g in Received(me))
        {
            g.Read = true;
        }
        return Ok(me, false);
    }

    Reply NoticeRead(Account me, string idx)
    {
        if (!notices.Any(n => n.Idx == idx))
        {
            return Fail("ILLEGAL_ACCESS", "no such notice");
        }
        me.ReadNotices.Add(idx);
        return Ok(me, false);
    }

    // ---- scores and rankings ----

    Reply PutScore(Account me, string league, Dictionary<string, string> f)
    {
        int value, exp;
        try
        {
            value = int.Parse(Decrypt(me, Str(f, "score")));
            exp = int.Parse(Decrypt(me, Str(f, "exp")));
        }
        catch (Exception)
        {
            return Fail("ILLEGAL_ACCESS", "score or exp does not decrypt");
        }
        if (!Leagues.Contains(league) || value < 0 || exp < 0)
        {
            return Fail("ILLEGAL_ACCESS", "bad league or value");
        }
        Spend(me, f);
        me.RankName = Str(f, "rankname");
        if (league == "timeattack") me.ExpTime += exp; else me.ExpHigh += exp;
        scores.Add(new Score { Uid = me.Uid, League = league, Value = value, Lv = Int(f, "lv"), RankName = me.RankName, Times = Str(f, "times"), At = Clock() });
        Match m = matches.FirstOrDefault(x => x.Idx == Int(f, "vs_idx") && x.Challenger == me.Uid && x.League == league && x.ChallengerScore == null);
        if (m != null)
        {
            m.ChallengerScore = value;
            m.RankName = me.RankName;
            m.Times = Str(f, "times");
        }
        return Json(Record(me));
    }

    Reply OwnScores(string uid)
    {
        DateTime now = Clock();
        Func<string, List<object>> list = league => scores.Where(x => x.Uid == uid && x.League == league)
            .OrderByDescending(x => x.Value).Take(20)
            .Select(x => (object)new { score = x.Value.ToString(), elapsed_minutes = ((int)(now - x.At).TotalMinutes).ToString(), lv = x.Lv.ToString() })
            .ToList();
        Account a;
        accounts.TryGetValue(uid, out a);
        return Json(new
        {
            result = "SUCCESS", message = "", rank_name = a == null ? "" : a.RankName,
            timeattack = list("timeattack"), highscore = list("highscore"), league_scores = new List<object>()
        });
    }

    Reply FriendRanks(Account me, string body)
    {
        List<string> ids;
        try
        {
            ids = JsonSerializer.Deserialize<List<string>>(body).Distinct().ToList();
        }
        catch (Exception)
        {
            return Fail("ILLEGAL_ACCESS", "body must be a JSON array of user ids", 400);
        }
        DateTime today = Clock().Date;
        DateTime week = today.AddDays(-(int)today.DayOfWeek);
        Func<string, DateTime, DateTime, List<object>> best = (league, from, to) => Best(league, from, to)
            .Where(x => ids.Contains(x.Uid)).Select(x => (object)new { uid = x.Uid, score = x.Value.ToString(), lv = x.Lv }).ToList();
        Func<string, string, DateTime, List<object>> used = (league, cycle, from) => ids.Where(id => id != me.Uid)
            .Select(id => (object)new
            {
                uid = id,
                current = gifts.Count(g => g.From == me.Uid && g.To == id && g.League == league && g.Cycle == cycle && g.At >= from).ToString()
            }).ToList();
        List<object> none = new List<object>();
        object noState = new { timeattack = none, highscore = none };
        List<object> reply = new List<object>();
        foreach (string league in new[] { "timeattack", "highscore" })
        {
            reply.Add(Board(league, best(league, today, today.AddDays(1)), best(league, today.AddDays(-1), today),
                best(league, week, week.AddDays(7)), best(league, week.AddDays(-7), week), none, 0, noState, 0, noState));
        }
        List<object> assets = ids.Select(id =>
        {
            Account a;
            accounts.TryGetValue(id, out a);
            return (object)new
            {
                uid = id, request_deny = a != null && a.Deny ? "1" : "0",
                clear_cnt_highscore = scores.Count(x => x.Uid == id && x.League == "highscore").ToString(),
                clear_cnt_timeattack = scores.Count(x => x.Uid == id && x.League == "timeattack").ToString(),
                total_score_highscore = scores.Where(x => x.Uid == id && x.League == "highscore").Sum(x => (long)x.Value).ToString(),
                total_score_timeattack = scores.Where(x => x.Uid == id && x.League == "timeattack").Sum(x => (long)x.Value).ToString(),
                win_highscore_challenge = matches.Count(m => m.Challenger == id && m.League == "highscore" && m.ChallengerScore > m.TargetScore).ToString(),
                win_timeattack_challenge = matches.Count(m => m.Challenger == id && m.League == "timeattack" && m.ChallengerScore > m.TargetScore).ToString(),
                win_highscore_defense = matches.Count(m => m.Target == id && m.League == "highscore" && m.ChallengerScore <= m.TargetScore).ToString(),
                win_timeattack_defense = matches.Count(m => m.Target == id && m.League == "timeattack" && m.ChallengerScore <= m.TargetScore).ToString(),
            };
        }).ToList();
        reply.Add(Board("", none, none, none, none, assets, 0, noState, 0, noState));
        reply.Add(Board("", none, none, none, none, none,
            DailyMaxRequest, new { timeattack = used("timeattack", "day", today), highscore = used("highscore", "day", today) },
            WeeklyMaxRequest, new { timeattack = used("timeattack", "week", week), highscore = used("highscore", "week", week) }));
        return Json(reply);
    }

    static object Board(string league, List<object> today, List<object> yesterday, List<object> thisweek, List<object> lastweek,
        List<object> assets, int dailyMax, object dailyState, int weeklyMax, object weeklyState)
    {
        return new
        {
            league, today, yesterday, thisweek, lastweek, friend_assets = assets,
            daily_max_request = dailyMax, daily_request_state = dailyState, weekly_max_request = weeklyMax, weekly_request_state = weeklyState
        };
    }

    /// <summary>
    /// Each user's best score of a league submitted in [from, to), highest first.
    /// </summary>
    List<Score> Best(string league, DateTime from, DateTime to)
    {
        return scores.Where(x => x.League == league && x.At >= from && x.At < to)
            .GroupBy(x => x.Uid).Select(g => g.OrderByDescending(x => x.Value).First())
            .OrderByDescending(x => x.Value).ToList();
    }

    /// <summary>
    /// The total ranking: every user's best of this week (Sunday to Saturday, the period the lobby
    /// shows), at most 100 a league; lastrank is the user's place a week before.
    /// </summary>
    Reply TotalRank()
    {
        DateTime today = Clock().Date;
        DateTime week = today.AddDays(-(int)today.DayOfWeek);
        List<object> reply = new List<object>();
        foreach (string league in new[] { "timeattack", "highscore" })
        {
            List<Score> last = Best(league, week.AddDays(-7), week);
            List<Score> board = Best(league, week, week.AddDays(7)).Take(100).ToList();
            reply.Add(new
            {
                league,
                total = board.Select((x, i) => (object)new
                {
                    uid = x.Uid, rank = (i + 1).ToString(), score = x.Value.ToString(), name = x.RankName, date = Text(x.At),
                    lv = x.Lv.ToString(), times = x.Times, lastrank = (last.FindIndex(y => y.Uid == x.Uid) + 1).ToString()
                }).ToList()
            });
        }
        return Json(reply);
    }

    // ---- replays and matches ----

    Reply ReplaySave(Account me, string league, string score, string body)
    {
        List<List<int>> lists;
        try
        {
            lists = JsonSerializer.Deserialize<List<List<int>>>(body);
        }
        catch (Exception)
        {
            lists = null;
        }
        if (lists == null || lists.Count != 3 || lists.Any(l => l == null) || !Leagues.Contains(league))
        {
            return Fail("ILLEGAL_ACCESS", "body must be three JSON int lists", 400);
        }
        replays[me.Uid + "/" + league + "/" + score] = lists;
        return Ok(me, false);
    }

    Reply ReplayLoad(string league, string uid, string score)
    {
        List<List<int>> lists;
        if (!replays.TryGetValue(uid + "/" + league + "/" + score, out lists))
        {
            return new Reply(404, null, null);
        }
        return Json(lists);
    }

    /// <summary>
    /// The opponent's replay as "[..][..][..]" text, which ReplayMode.ParseMatchData splits; 204
    /// when that user saved none for that score.
    /// </summary>
    Reply MatchLoad(string league, string uid, string score)
    {
        List<List<int>> lists;
        if (!replays.TryGetValue(uid + "/" + league + "/" + score, out lists))
        {
            return new Reply(204, null, null);
        }
        return new Reply(200, "text/plain; charset=utf-8", string.Concat(lists.Select(l => "[" + string.Join(",", l) + "]")));
    }

    /// <summary>
    /// cnt: how often this player already played that opponent's score; idx: the match the next
    /// score submission names as vs_idx.
    /// </summary>
    Reply MatchInquiry(Account me, string league, string uid, string score)
    {
        int target;
        if (!Leagues.Contains(league) || !int.TryParse(score, out target))
        {
            return Fail("ILLEGAL_ACCESS", "bad league or score");
        }
        Func<Match, bool> same = m => m.Challenger == me.Uid && m.League == league && m.Target == uid && m.TargetScore == target;
        Match open = matches.FirstOrDefault(m => same(m) && m.ChallengerScore == null);
        if (open == null)
        {
            open = new Match { Idx = nextIdx++, Challenger = me.Uid, League = league, Target = uid, TargetScore = target };
            matches.Add(open);
        }
        return Json(new { result = "SUCCESS", message = "", cnt = matches.Count(m => same(m) && m.ChallengerScore != null).ToString(), idx = open.Idx.ToString() });
    }

    // ---- medal requests ----

    Reply MedalRequest(Account me, string target, Dictionary<string, string> f)
    {
        string medal = Str(f, "medal"), league = Str(f, "league_name"), cycle = Str(f, "cycle");
        int qty = Int(f, "qty");
        if (!Medals.Contains(medal) || !Leagues.Contains(league) || (cycle != "day" && cycle != "week") || qty <= 0 || target == me.Uid)
        {
            return Fail("ILLEGAL_ACCESS", "bad medal request");
        }
        Account friend;
        if (accounts.TryGetValue(target, out friend) && friend.Deny)
        {
            return Fail("ERROR_OCCURED", "친구가 메달 조르기를 거부했습니다.");
        }
        DateTime today = Clock().Date;
        DateTime from = cycle == "day" ? today : today.AddDays(-(int)today.DayOfWeek);
        int used = gifts.Count(g => g.From == me.Uid && g.To == target && g.League == league && g.Cycle == cycle && g.At >= from);
        if (used >= (cycle == "day" ? DailyMaxRequest : WeeklyMaxRequest))
        {
            return Fail("ALREADY_EXISTS", "이미 메달을 조른 친구입니다.");
        }
        gifts.Add(new Gift
        {
            Idx = nextIdx++, From = me.Uid, To = target, Profile = Str(f, "profilename"), Medal = medal, Qty = qty,
            League = league, Cycle = cycle, At = Clock()
        });
        return Ok(me, true);
    }

    /// <summary>
    /// Accepts one request to this account (or all of them): the medal goes to the requester's
    /// balance and received list. The giver's balance is left as it is.
    /// </summary>
    Reply MedalAccept(Account me, string idx)
    {
        List<Gift> waiting = gifts.Where(g => g.To == me.Uid && g.AcceptedAt == null && (idx == null || g.Idx.ToString() == idx)).ToList();
        if (idx != null && waiting.Count == 0)
        {
            return Fail("ILLEGAL_ACCESS", "no such request");
        }
        foreach (Gift g in waiting)
        {
            g.AcceptedAt = Clock();
            Account from = Find(g.From);
            Recharge(from);
            if (g.Medal == "gold") from.Gold += g.Qty;
            else if (g.Medal == "silver") from.Silver += g.Qty;
            else if (g.Medal == "bronze") from.Bronze += g.Qty;
            else from.Coin += g.Qty;
            Recharge(from);
        }
        return Ok(me, true);
    }

    IEnumerable<Gift> Received(Account a)
    {
        return gifts.Where(g => g.From == a.Uid && g.AcceptedAt != null && !g.Read).ToList();
    }

    // ---- balances and purchases ----

    Reply Balance(Account me, Dictionary<string, string> f)
    {
        Spend(me, f);
        return Json(Record(me));
    }

    Reply JewelSpend(Account me, Dictionary<string, string> f)
    {
        int jewel = Int(f, "jewel");
        if (jewel <= 0 || jewel > me.Jewel)
        {
            return Fail("NOT_ENOUGH_JEWEL", "jewel balance is " + me.Jewel);
        }
        me.Jewel -= jewel;
        me.Key = Token();
        return Json(new { result = "SUCCESS", message = "", secure_key = me.Key, jewel = me.Jewel.ToString() });
    }

    /// <summary>
    /// Credits the jewels sent only for a receipt that MarkPaid marked; each receipt once.
    /// </summary>
    Reply Purchase(Account me, Dictionary<string, string> f)
    {
        string receipt = Str(f, "receipt");
        int jewel = Int(f, "jewel");
        lock (paidReceipts)
        {
            if (jewel <= 0 || !paidReceipts.Remove(receipt))
            {
                return Fail("ILLEGAL_ACCESS", "receipt is not paid");
            }
        }
        me.Jewel += jewel;
        return Json(Record(me));
    }

    Reply MedalPurchase(Account me, Dictionary<string, string> f)
    {
        int jewel = Int(f, "jewel"), gold = Int(f, "gold"), silver = Int(f, "silver"), bronze = Int(f, "bronze"), coin = Int(f, "coin");
        if (jewel <= 0 || gold < 0 || silver < 0 || bronze < 0 || coin < 0)
        {
            return Fail("ILLEGAL_ACCESS", "bad purchase");
        }
        if (jewel > me.Jewel)
        {
            return Fail("NOT_ENOUGH_JEWEL", "jewel balance is " + me.Jewel);
        }
        me.Jewel -= jewel;
        me.Gold += gold; me.Silver += silver; me.Bronze += bronze; me.Coin += coin;
        Recharge(me);
        return Json(Record(me));
    }

    Reply SlotExtend(Account me, string from, string to)
    {
        if (from != me.Slots.ToString() || to != (me.Slots + 1).ToString())
        {
            return Fail("ILLEGAL_ACCESS", "slot count is " + me.Slots);
        }
        if (me.Jewel < SlotPrice)
        {
            return Fail("NOT_ENOUGH_JEWEL", "a slot costs " + SlotPrice + " jewels");
        }
        me.Jewel -= SlotPrice;
        me.Slots++;
        me.Coin = Math.Max(me.Coin, me.Slots);
        Recharge(me);
        me.Key = Token();
        return Json(new { result = "SUCCESS", message = "", secure_key = me.Key, jewel = me.Jewel.ToString(), auto_charge_slot = me.Slots.ToString() });
    }

    /// <summary>
    /// Takes the medals named in the form off the balance (never below 0: the client only spends
    /// what it shows, and its pending deductions are capped to the balance at login).
    /// </summary>
    void Spend(Account a, Dictionary<string, string> f)
    {
        a.Gold = Math.Max(0, a.Gold - Math.Max(0, Int(f, "gold")));
        a.Silver = Math.Max(0, a.Silver - Math.Max(0, Int(f, "silver")));
        a.Bronze = Math.Max(0, a.Bronze - Math.Max(0, Int(f, "bronze")));
        a.Coin = Math.Max(0, a.Coin - Math.Max(0, Int(f, "coin")));
        Recharge(a);
    }

    /// <summary>
    /// Coins refill one every ChargeMinutes while below the slot count, counted from when they
    /// fell below it.
    /// </summary>
    static void Recharge(Account a)
    {
        DateTime now = Clock();
        if (a.Coin >= a.Slots)
        {
            a.ChargeFrom = null;
            return;
        }
        if (a.ChargeFrom == null)
        {
            a.ChargeFrom = now;
            return;
        }
        TimeSpan step = TimeSpan.FromMinutes(ChargeMinutes);
        int n = (int)((now - a.ChargeFrom.Value).Ticks / step.Ticks);
        a.Coin = Math.Min(a.Slots, a.Coin + n);
        a.ChargeFrom = a.Coin >= a.Slots ? null : a.ChargeFrom.Value + TimeSpan.FromTicks(step.Ticks * n);
    }

    static int Remain(Account a)
    {
        return a.ChargeFrom == null ? 0 : Math.Max(1, (int)Math.Ceiling((a.ChargeFrom.Value.AddMinutes(ChargeMinutes) - Clock()).TotalSeconds));
    }

    // ---- rewards: each once per account and key, then ALREADY_EXISTS ----

    Reply LeagueReward(Account me, string league, string name)
    {
        int jewel = name == "master" ? 10 : name == "half_master" ? 5 : 0;
        int gold = name == "top_record_renewal" ? 1 : 0;
        if (!Leagues.Contains(league) || jewel + gold == 0)
        {
            return Fail("ILLEGAL_ACCESS", "no such reward", 200, true);
        }
        return Reward(me, league + "/" + name, "리그 보상", league + " " + name, jewel, gold, 0);
    }

    Reply MissionReward(Account me, string mission, string count)
    {
        int index, stars;
        if (!int.TryParse(mission, out index) || !int.TryParse(count, out stars) || index < 1 || stars < 1)
        {
            return Fail("ILLEGAL_ACCESS", "bad mission reward", 200, true);
        }
        // The client sends the star count as the jewel count (ConnectionInfo.AddMissionReward).
        if (index <= me.Missions.Count && me.Missions[index - 1] >= stars)
        {
            return Fail("ALREADY_EXISTS", "이미 받은 미션 보상입니다.", 200, true);
        }
        while (me.Missions.Count < index)
        {
            me.Missions.Add(0);
        }
        me.Missions[index - 1] = stars;
        return Reward(me, "mission/" + index + "/" + stars, "미션 보상", "mission " + index, stars, 0, 0);
    }

    Reply Invite(Account me, string inviteId)
    {
        return Reward(me, "invite/" + inviteId, "초대 보상", "invite " + inviteId, 0, 0, 1);
    }

    Reply Review(Account me)
    {
        return Reward(me, "reviewer", "리뷰 보상", "review", 5, 0, 0);
    }

    Reply Reward(Account me, string key, string subject, string memo, int jewel, int gold, int ticket)
    {
        if (!me.Rewards.Add(key))
        {
            return Fail("ALREADY_EXISTS", "이미 받은 보상입니다.", 200, true);
        }
        me.Jewel += jewel;
        me.Gold += gold;
        me.Ticket += ticket;
        me.Key = Token();
        Dictionary<string, object> reply = new Dictionary<string, object>
        {
            ["result"] = "SUCCESS", ["message"] = "", ["secure_key"] = me.Key, ["jewel"] = me.Jewel.ToString(), ["ticket"] = me.Ticket.ToString(),
            ["gold"] = me.Gold.ToString(), ["silver"] = me.Silver.ToString(), ["bronze"] = me.Bronze.ToString(),
            ["event_reward"] = new List<object> { RewardEntry(subject, memo, jewel, gold, 0, 0, 0, ticket) }
        };
        if (key.StartsWith("invite/"))
        {
            reply.Remove("jewel"); // TicketInviteObject has no jewel
        }
        return Json(reply);
    }

    static object RewardEntry(string subject, string memo, int jewel, int gold, int silver, int bronze, int coin, int ticket)
    {
        return new { type = 0, subject, memo, reward = new { jewel, gold, silver, bronze, coin, ticket } };
    }

    // ---- helpers ----

    Account Find(string uid)
    {
        Account a;
        if (!accounts.TryGetValue(uid, out a))
        {
            accounts[uid] = a = new Account { Uid = uid };
        }
        return a;
    }

    /// <summary>
    /// The balance reply (ResponsePlayerScoreRecord) with a fresh secure_key.
    /// </summary>
    static object Record(Account a)
    {
        a.Key = Token();
        return new
        {
            result = "SUCCESS", message = "", secure_key = a.Key, gold = a.Gold.ToString(), silver = a.Silver.ToString(),
            bronze = a.Bronze.ToString(), coin = a.Coin.ToString(), jewel = a.Jewel.ToString(), remain_times_second = Remain(a).ToString()
        };
    }

    static Reply Ok(Account a, bool rotate)
    {
        if (rotate)
        {
            a.Key = Token();
        }
        return Json(new { result = "SUCCESS", message = "", secure_key = a.Key });
    }

    /// <summary>
    /// A refusal; reward replies keep their (empty) event_reward list.
    /// </summary>
    static Reply Fail(string result, string message, int status = 200, bool reward = false)
    {
        return reward ? Json(new { result, message, event_reward = new List<object>() }, status) : Json(new { result, message }, status);
    }

    static Reply Json(object o, int status = 200)
    {
        return new Reply(status, "application/json; charset=utf-8", JsonSerializer.Serialize(o));
    }

    static string Decrypt(Account a, string base64)
    {
        return Encoding.UTF8.GetString(a.Rsa.Decrypt(Convert.FromBase64String(base64), RSAEncryptionPadding.Pkcs1));
    }

    static string Token()
    {
        return Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
    }

    static string Text(DateTime t)
    {
        return t.ToString("yyyy-MM-dd HH:mm:ss");
    }

    static string Str(Dictionary<string, string> f, string name)
    {
        string v;
        return f.TryGetValue(name, out v) ? v : "";
    }

    static int Int(Dictionary<string, string> f, string name)
    {
        int v;
        return int.TryParse(Str(f, name), out v) ? v : 0;
    }
}
