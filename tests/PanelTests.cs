/*
 * Plays the game through a Session by feeding it scripted commands such as tap, wait, drag, open
 * and key, then reads panels, data tables and saved state from the program's objects by
 * reflection. Each test builds its own Session; some build a second Session on the first one's
 * DataFolder to check what a restart reads back. The helpers find open panels through UIMgr's
 * GetOpenPanels, read tables from each table class's static dataList, and hook listeners onto the
 * EventSystem service so that event sends can be counted. The later tests call manager and data
 * methods directly to check their rules without the UI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Xunit;
using static Tests.Session;

namespace Tests
{
    /// <summary>Jobs J10–J18 and the rules they rest on.</summary>
    public class PanelTests
    {
        /// <summary>
        /// Matches on the runtime type's simple name and returns the first hit, or null when no
        /// such panel is open; the tests use that null to check that a panel has closed.
        /// </summary>
        private static object Panel(Session game, string name)
        {
            return List(Invoke(game.Static("Ixberex.UIMgr", "S"), "GetOpenPanels")).FirstOrDefault(p => p.GetType().Name == name);
        }

        /// <summary>
        /// Copies the items into a new list, so the caller keeps a snapshot even if the source
        /// changes later.
        /// </summary>
        private static List<object> List(object items) => ((IEnumerable)items).Cast<object>().ToList();

        /// <summary>
        /// Table classes live in SydaTia.Game, so the name "TDWheelTable" reads
        /// SydaTia.Game.TDWheelTable.dataList.
        /// </summary>
        private static List<object> Table(Session game, string name) => List(game.Static("SydaTia.Game." + name, "dataList"));

        /// <summary>
        /// Reads the text property of the component stored in the named field, for example a Text
        /// behind m_TxtReward.
        /// </summary>
        private static string Text(object owner, string field) => (string)Get(Get(owner, field), "text");

        /// <summary>
        /// Convert.ToInt32 accepts any numeric or convertible value that Get returns, not only an
        /// int.
        /// </summary>
        private static int Int(object owner, string member) => Convert.ToInt32(Get(owner, member));

        /// <summary>
        /// In the RectTransform stub, anchoredPosition.x is the local x.
        /// </summary>
        private static float X(object rect) => Convert.ToSingle(Get(Get(rect, "anchoredPosition"), "x"));

        /// <summary>
        /// GetField with the default binding finds public fields only; a private name gives null,
        /// so SetValue throws.
        /// </summary>
        private static void Set(object target, string field, object value) => target.GetType().GetField(field).SetValue(target, value);

        private static object Data(Session game) => game.Static("SydaTia.Game.PlayerInfoMgr", "data");

        private static object Service(Session game, string name) => game.Static("Ixberex." + name, "S");

        private static object Mgr(Session game, string name) => game.Static("SydaTia.Game." + name, "S");

        /// <summary>
        /// Keeps the text before the first space and drops a leading plus, so a label such as "+150
        /// x" gives 150.
        /// </summary>
        private static int Reward(object panel) => int.Parse(Text(panel, "m_TxtReward").Split(' ')[0].TrimStart('+'));

        /// <summary>
        /// The amount goes in as a BigInteger, and the bool result tells whether the change was
        /// accepted.
        /// </summary>
        private static bool Pay(Session game, string method, int amount) => (bool)game.Call("SydaTia.Game.PlayerInfoMgr", method, new BigInteger(amount));

        /// <summary>
        /// Each active scene object is asked for the component through GetComponent(Type), and
        /// objects without one are dropped. The order follows SceneObjects, and J12 relies on it
        /// matching the table rows.
        /// </summary>
        private static List<object> Live(Session game, string typeName)
        {
            Type type = game.Type("SydaTia.Game." + typeName);
            return List(game.Static("UnityEngine.EngineHost", "SceneObjects"))
                .Where(go => (bool)Get(go, "activeInHierarchy"))
                .Select(go => go.GetType().GetMethod("GetComponent", new[] { typeof(Type) }).Invoke(go, new object[] { type }))
                .Where(c => c != null).ToList();
        }

        /// <summary>Records the arguments of each send of an EventID.</summary>
        private static List<object[]> Listen(Session game, string eventName)
        {
            // The list is returned empty and fills as sends arrive. Nothing here unregisters the
            // listener, so it keeps counting for the rest of the Session.
            List<object[]> seen = new List<object[]>();
            Type onEvent = game.Type("Ixberex.OnEvent");
            // The key is ignored; only the parameter array is kept.
            Action<int, object[]> record = (key, param) => seen.Add(param);
            object events = Service(game, "EventSystem");
            // Register is looked up by its (int, OnEvent) signature. The delegate is rebuilt from
            // the lambda's target and method, so OnEvent must take an int and an object array.
            events.GetType().GetMethod("Register", new[] { typeof(int), onEvent }).Invoke(events,
                new object[] { EventKey(game, eventName), Delegate.CreateDelegate(onEvent, record.Target, record.Method) });
            return seen;
        }

        /// <summary>
        /// Enum.Parse throws when the name is not an EventID member; the test then sends or
        /// registers with the member's integer value.
        /// </summary>
        private static int EventKey(Session game, string name) => Convert.ToInt32(Enum.Parse(game.Type("SydaTia.Game.EventID"), name));

        /// <summary>
        /// Five levels make a chapter, so five sinks pass it. Each sink drags to shoot, moves the
        /// ball into the Hole, and waits 1.5 s for the level to complete.
        /// </summary>
        private static void PassChapter(Session game)
        {
            for (int i = 0; i < 5; i++)
            {
                game.Do("drag 540 1000 540 700", "wait 0.3", "enter Hole", "wait 1.5");
            }
        }

        /// <summary>The RewardPanel's amount is one id's; the wheel rests at 2160 - id·45 - 22.5.</summary>
        private static void AssertWheelPaid(Session game, object wheel)
        {
            int amount = Reward(Panel(game, "RewardPanel"));
            // Single throws unless exactly one table row has this amount, so the wheel amounts
            // must be unique.
            int id = Int(Table(game, "TDWheelTable").Single(r => Int(r, "amount") == amount), "id");
            float z = Convert.ToSingle(Get(Get(Get(wheel, "m_BgTrans"), "eulerAngles"), "z"));
            // C# % keeps the sign of the dividend, so adding 540 before the second % keeps the
            // value positive, and subtracting 180 gives an offset in [-180, 180). Example: id 3
            // expects 2160 - 135 - 22.5 = 2002.5; a reading of 202.5 gives ((-1800 % 360) + 540) %
            // 360 - 180 = 0.
            float off = ((z - (2160f - id * 45f - 22.5f)) % 360f + 540f) % 360f - 180f;
            Assert.True(Math.Abs(off) < 0.5f, "wheel at " + z + " for id " + id);
        }

        [Fact]
        public void J10_SpinTheWheel()
        {
            var game = new Session();
            game.Do("tap MainPanel m_BtnStart", "wait 0.5");
            PassChapter(game);
            // Passing the chapter grants exactly one wheel chance.
            Assert.Equal(1, game.State("chances"));

            // The free chance pays for the first spin, with no ad.
            game.Do("tap GamingPanel m_BtnWheel", "wait 0.3");
            object wheel = Panel(game, "WheelPanel");
            Assert.Equal("FREE x1", Text(wheel, "m_TxtDraw"));
            // Do returns the log text of the commands, so the absence of an ad entry shows the
            // chance paid.
            Assert.DoesNotContain("Ad reward", game.Do("tap WheelPanel m_BtnDraw", "wait 5"));
            Assert.Equal(0, game.State("chances"));
            AssertWheelPaid(game, wheel);

            // No chance left: a rewarded ad pays for the next.
            game.Do("wait 1", "tap RewardPanel m_BtnClaim", "wait 1");
            Assert.Contains("Ad reward LevelReward WheelPanel", game.Do("tap WheelPanel m_BtnDraw", "wait 5"));
            AssertWheelPaid(game, wheel);
        }

        [Fact]
        public void J11_CollectAReward()
        {
            var game = new Session();
            game.Do("tap MainPanel m_BtnStart", "tap GamingPanel m_BtnWheel", "wait 0.3", "tap WheelPanel m_BtnDraw", "wait 5");
            // No chapter has been passed here, and gems start at zero, so after the claim they
            // equal this amount.
            int amount = Reward(Panel(game, "RewardPanel"));

            game.Do("wait 1", "tap RewardPanel m_BtnClaim", "wait 1");
            Assert.Null(Panel(game, "RewardPanel"));
            Assert.Equal(amount, game.State("gems"));
            // The wheel's ticket count shows it once the tickets have flown.
            Assert.Equal("x" + amount, Text(Panel(game, "WheelPanel"), "m_TxtScore"));
        }

        [Fact]
        public void J12_RedeemCards()
        {
            var game = new Session();
            game.Do("tap MainPanel m_BtnStart", "tap GamingPanel m_BtnWheel", "wait 0.3", "tap WheelPanel m_BtnTicket", "wait 0.3");

            List<object> rows = Table(game, "TDCardsTable");
            List<object> cards = Live(game, "CardPrefab");
            // The "#,0" format adds group separators, so 1500 shows as "1,500" with a comma
            // separator. Comparing whole sequences checks both the count and the order of the
            // cards against the rows.
            Assert.Equal(rows.Select(r => Int(r, "needTikcets").ToString("#,0")), cards.Select(c => Text(c, "m_TxtCost")));
            // Each card's sprite name must equal its row's icon.
            Assert.Equal(rows.Select(r => Get(r, "icon")), cards.Select(c => Get(Get(Get(c, "m_ImgCard"), "sprite"), "name")));

            game.Do("tap RedeemPanel m_BtnClose", "wait 0.3");
            Assert.Null(Panel(game, "RedeemPanel"));
            // Escape closes only the top panel: the RedeemPanel goes and the WheelPanel beneath
            // stays.
            game.Do("tap WheelPanel m_BtnTicket", "wait 0.3", "key Escape", "wait 0.3");
            Assert.Null(Panel(game, "RedeemPanel"));
            Assert.NotNull(Panel(game, "WheelPanel"));
        }

        [Fact]
        public void J13_ChooseABallSkin()
        {
            var game = new Session();
            // Melon needs two rewarded ads; each counts toward "k/n".
            game.Do("tap MainPanel m_BtnSkin", "tap MainPanel 1.m_BtnAd", "wait 0.1");
            Assert.Contains("text m_TxtProgress: 1/2", game.Do("screen"));
            // While the ball is still locked, its Start button is hidden, and a tap only reports
            // that.
            Assert.Contains("is hidden", game.Do("tap MainPanel 1.m_BtnStart"));
            game.Do("tap MainPanel 1.m_BtnAd", "wait 0.1");

            // Unlocked: Start selects it; the ball and the hole skin are rebuilt.
            game.Do("tap MainPanel 1.m_BtnStart", "wait 0.1");
            Assert.Equal(1, game.State("ball"));
            // The rebuilt objects are named after the chosen id, so ball 1 gives names that start
            // p_Ball_1 and p_Target_1.
            Assert.StartsWith("p_Ball_1", (string)Get(Get(Mgr(game, "LevelMgr"), "BallBase"), "name"));
            object hole = Live(game, "TargetBase").Single();
            Assert.StartsWith("p_Target_1", (string)Get(Get(hole, "m_ObjModel"), "name"));

            // The cells refresh: Melon is the selected one, Classic can be chosen again.
            Assert.Contains("is hidden", game.Do("tap MainPanel 1.m_BtnStart"));
            game.Do("tap MainPanel 0.m_BtnStart");
            Assert.Equal(0, game.State("ball"));
        }

        [Fact]
        public void J14_LevelBonus()
        {
            var game = new Session();
            // The flag is set before the chapter is passed, so the chapter end gives the bonus
            // panel in place of a chance, and chances stay 0 until the double.
            Set(Service(game, "DataAnalysisMgr"), "isNonOrganic", true);
            game.Do("tap MainPanel m_BtnStart", "wait 0.5");
            PassChapter(game);

            Assert.Equal("+1 Time", Text(Panel(game, "LevelBonusPanel"), "m_TxtReward"));
            Assert.Equal(0, game.State("chances"));
            game.Do("tap LevelBonusPanel m_BtnDouble", "wait 0.5");
            // The ad-doubled bonus gives three chances, not one.
            Assert.Equal(3, game.State("chances"));
            Assert.Null(Panel(game, "LevelBonusPanel"));
        }

        [Fact]
        public void J15_QuickPanel()
        {
            var game = new Session();
            // The quick panel is already open at startup, with no command needed.
            object quick = Panel(game, "QuickRemoveADPanel");

            // Billing answers unpaid: no-ads stays off and its button stays.
            Assert.Contains("Purchase p1: unpaid", game.Do("tap QuickRemoveADPanel m_NoADBtn", "wait 0.2"));
            Assert.False((bool)Get(Service(game, "AdsMgr"), "isNoAdsMode"));
            // While the install counts as organic, the bonus button stays hidden.
            Assert.Contains("is hidden", game.Do("tap QuickRemoveADPanel m_BonusBtn"));

            Set(Service(game, "DataAnalysisMgr"), "isNonOrganic", true);
            object noAd = Get(Get(quick, "m_NoADBtn"), "transform");
            object bonus = Get(Get(quick, "m_BonusBtn"), "transform");
            // The origins are read before the aim, to compare against both after the slide and
            // after the return.
            float noAdX = X(noAd), bonusX = X(bonus);

            // Aiming slides both out, each from its own origin; the ball's reset brings them back.
            game.Do("tap MainPanel m_BtnStart", "wait 0.5", "drag 540 1000 540 700", "wait 0.5");
            // The 2 is the number of decimal places compared.
            Assert.Equal(noAdX - 200, X(noAd), 2);
            Assert.Equal(bonusX + 200, X(bonus), 2);
            // R resets the ball, and the reset slides the buttons back.
            game.Do("key R", "wait 0.5");
            Assert.Equal(noAdX, X(noAd), 2);
            Assert.Equal(bonusX, X(bonus), 2);

            // Non-organic: the wheel button is shown and opens the wheel.
            game.Do("tap QuickRemoveADPanel m_BonusBtn", "wait 0.3");
            Assert.NotNull(Panel(game, "WheelPanel"));
        }

        [Fact]
        public void J16_Settings()
        {
            var game = new Session();
            game.Do("open SettingPanel", "wait 0.3", "toggle SettingPanel m_ToggleBGM off", "toggle SettingPanel m_ToggleSound off");
            Assert.Contains("Share: ", game.Do("tap SettingPanel m_BtnShare"));

            // Each way of closing is tried on a freshly opened panel.
            foreach (string close in new[] { "tap SettingPanel m_BtnClose", "tap SettingPanel m_BtnCloseMask", "key Escape" })
            {
                game.Do("open SettingPanel", "wait 0.3", close, "wait 0.3");
                Assert.Null(Panel(game, "SettingPanel"));
            }

            // A back button's OnBack names the top panel; the settings hide on their own id.
            game.Do("open TopPanel", "open SettingPanel", "wait 0.3", "tap TopPanel m_BtnBack", "wait 0.3");
            Assert.Null(Panel(game, "SettingPanel"));

            // Saved: after a restart no music plays and both toggles show off.
            var again = new Session(game.DataFolder);
            // Log holds the new Session's startup output, where the music would have been
            // reported.
            Assert.DoesNotContain("Music: ", again.Log);
            string screen = again.Do("open SettingPanel", "wait 0.3", "screen");
            Assert.Contains("toggle m_ToggleBGM off", screen);
            Assert.Contains("toggle m_ToggleSound off", screen);
        }

        [Fact]
        public void J17_DailySignIn()
        {
            var game = new Session();
            game.Do("open SignPanel", "wait 0.3");
            // Day 2 cannot be claimed before day 1.
            Assert.Contains("is disabled", game.Do("tap SignPanel m_Signs.1.m_GetButton"));

            Assert.Contains("Sign day 1", game.Do("tap SignPanel m_Signs.0.m_GetButton", "wait 0.3"));
            Assert.Null(Panel(game, "SignPanel"));

            game.Do("open SignPanel", "wait 0.3");
            // Once claimed, day 1's button is disabled even after the panel is reopened.
            Assert.Contains("is disabled", game.Do("tap SignPanel m_Signs.0.m_GetButton"));
        }

        [Fact]
        public void J18_CoinBar()
        {
            var game = new Session();
            game.Do("open TopPanel", "wait 0.3");
            object top = Panel(game, "TopPanel");
            Assert.Equal("0", Text(top, "m_TxtCoins"));

            // Nothing in the game sends OnCoinsFly; the test does: target, coins, delay.
            object events = Service(game, "EventSystem");
            // Send is found by its (int, object[]) signature, and the parameters travel as one
            // object array.
            events.GetType().GetMethod("Send", new[] { typeof(int), typeof(object[]) })
                .Invoke(events, new object[] { EventKey(game, "OnCoinsFly"), new object[] { "0,0,0", 1500, 0.2f } });
            // The coins come when the fly lands, not before.
            game.Do("wait 0.3");
            // At 0.3 s the 0.2 s delay has passed, but the fly has not landed, so no coins yet.
            Assert.Equal(0, game.State("coins"));
            game.Do("wait 1.5");
            Assert.Equal(1500, game.State("coins"));
            // 1500 is shown shortened as "1.5K".
            Assert.Equal("1.5K", Text(top, "m_TxtCoins"));

            List<object[]> back = Listen(game, "OnBack");
            game.Do("tap TopPanel m_BtnBack");
            // One back tap sends OnBack exactly once.
            Assert.Single(back);

            // Infinity coins show as such.
            Set(Data(game), "infinityMaster", true);
            // The blur comes between the change and the restart, and the restarted Session then
            // reads infinityMaster as true.
            game.Do("blur");
            var again = new Session(game.DataFolder);
            again.Do("open TopPanel", "wait 0.3");
            Assert.Equal("Infinity", Text(Panel(again, "TopPanel"), "m_TxtCoins"));
        }

        [Fact]
        public void WheelMgr_ForcedAndWeightedPicks()
        {
            var game = new Session();
            object mgr = Mgr(game, "WheelMgr");
            object wheel = Get(Data(game), "wheelData");
            List<object> rows = Table(game, "TDWheelTable");
            // Only rows with checkMethod "0" or "1" can be forced; "0" counts in totalMaxCoinCount
            // and "1" in totalMaxScoreCount.
            var counters = new Dictionary<string, string> { { "0", "totalMaxCoinCount" }, { "1", "totalMaxScoreCount" } };
            List<object> forced = rows.Where(r => counters.ContainsKey((string)Get(r, "checkMethod"))).ToList();
            Assert.NotEmpty(forced);
            foreach (object row in forced)
            {
                string counter = counters[(string)Get(row, "checkMethod")];
                // LstWheelCount holds the spin totals at which this row is forced.
                List<int> at = (List<int>)Get(row, "LstWheelCount");
                // Both counters are reset for each row, so one row's wins do not cap the next
                // row's.
                Set(wheel, "totalMaxCoinCount", 0);
                Set(wheel, "totalMaxScoreCount", 0);
                // The loop stops at rewardCount or at the end of the entries, whichever is
                // smaller.
                for (int i = 0; i < Math.Min(Int(row, "rewardCount"), at.Count); i++)
                {
                    // The spin that brings the total to an entry is forced, beating the weights;
                    // the next total is no entry: a plain draw, nothing counted.
                    Set(wheel, "totalWheelCount", at[i] - 1);
                    Assert.Equal(Int(row, "id"), (int)Invoke(mgr, "GetRandamRewardId"));
                    Invoke(mgr, "GetRandamRewardId");
                    Assert.Equal(i + 1, Int(wheel, counter));
                }
                // After rewardCount forced wins an entry forces no more.
                Set(wheel, counter, Int(row, "rewardCount"));
                // With the counter already at rewardCount, the first entry is reached again, and
                // the counter must not grow.
                Set(wheel, "totalWheelCount", at[0] - 1);
                Invoke(mgr, "GetRandamRewardId");
                Assert.Equal(Int(row, "rewardCount"), Int(wheel, counter));
            }

            // Past every entry only the chosen weight column decides: every id with weight comes
            // up, a zero-weight id never does.
            Set(wheel, "totalWheelCount", 1000);
            // The number of columns is taken from the first row.
            for (int column = 0; column < ((List<int>)Get(rows[0], "LstWheelWeights")).Count; column++)
            {
                Set(wheel, "weight", column);
                var live = new HashSet<int>(rows.Where(r => ((List<int>)Get(r, "LstWheelWeights"))[column] > 0).Select(r => Int(r, "id")));
                var drawn = new HashSet<int>();
                // 3000 draws are taken as enough to hit every id with a weight above zero in the
                // chosen column.
                for (int i = 0; i < 3000; i++)
                {
                    drawn.Add((int)Invoke(mgr, "GetRandamRewardId"));
                }
                Assert.Equal(live, drawn);
                // Each column must leave at least one id at zero weight, so the equality really
                // tests exclusion.
                Assert.True(live.Count < rows.Count);
            }
        }

        [Fact]
        public void BallData_And_WheelData_Rules()
        {
            var game = new Session();
            object balls = Get(Data(game), "ballData");
            List<object> table = Table(game, "TDBallTable");
            // Hidden ids keep table order; the loop expects them to be offered in that order, then
            // -1 once all are unlocked.
            List<int> hidden = table.Where(b => (bool)Get(b, "hidden")).Select(b => Int(b, "id")).ToList();
            Func<List<int>> shown = () => List(Invoke(balls, "GetShowBalls")).Select(b => Int(b, "id")).ToList();

            // Hidden balls stay out of the list until unlocked; then the next one is offered.
            Assert.NotEmpty(hidden);
            foreach (int id in hidden)
            {
                Assert.DoesNotContain(id, shown());
                Assert.Equal(id, (int)Invoke(balls, "GetHiddenBallToUnlock"));
                Invoke(balls, "UnlockHiddenBall", id);
                Assert.Contains(id, shown());
            }
            Assert.Equal(-1, (int)Invoke(balls, "GetHiddenBallToUnlock"));

            // Rewarded ads unlock a ball at its table's unlockNeed, not before.
            object paid = table.First(b => Int(b, "unlockNeed") > 1);
            int ball = Int(paid, "id");
            Func<bool> unlocked = () => List(Get(balls, "unlockInfos")).Any(b => Int(b, "id") == ball && (bool)Get(b, "unlock"));
            for (int i = 1; i < Int(paid, "unlockNeed"); i++)
            {
                Invoke(balls, "AddBallUnlockCount", ball);
                Assert.False(unlocked());
            }
            Invoke(balls, "AddBallUnlockCount", ball);
            Assert.True(unlocked());

            // Selecting sends OnBallChange with the show flag.
            List<object[]> changes = Listen(game, "OnBallChange");
            // The second argument is the show flag, which arrives as the event's first parameter.
            Invoke(balls, "SetBallId", ball, false);
            Assert.Equal(ball, game.State("ball"));
            Assert.Equal(false, Assert.Single(changes)[0]);

            // Wheel chances: below zero is refused, unchanged and unannounced; each change and
            // each check announces the count.
            object wheel = Get(Data(game), "wheelData");
            List<object[]> told = Listen(game, "WheelChanceChanged");
            // At zero chances, -1 would go below zero, so the call returns false.
            Assert.False((bool)Invoke(wheel, "AddChance", -1));
            Assert.Equal(0, game.State("chances"));
            Assert.Empty(told);
            Assert.True((bool)Invoke(wheel, "AddChance", 2));
            Assert.True((bool)Invoke(wheel, "AddChance", -1));
            Invoke(wheel, "CheckWheelChance");
            Assert.Equal(1, game.State("chances"));
            // Adding 2 gives 2, adding -1 gives 1, and the check reports 1 again.
            Assert.Equal(new[] { 2, 1, 1 }, told.Select(p => Convert.ToInt32(p[0])));
        }

        [Fact]
        public void RewardPanel_And_LevelBonusPanel_PayOnce()
        {
            var game = new Session();
            // The wheel panel below takes the flying tickets.
            game.Do("tap MainPanel m_BtnStart", "tap GamingPanel m_BtnWheel", "wait 0.3");

            // The ad pays ×3 up to 200, ×2 above; a close after it adds nothing.
            string taps = game.Do("open RewardPanel 200", "wait 0.3", "tap RewardPanel m_BtnDouble", "tap RewardPanel m_BtnClose", "wait 0.5");
            // No "no open panel" in the output shows that the close still reached the open panel,
            // so paying only once is really tested.
            Assert.DoesNotContain("no open panel", taps);
            Assert.Equal(600, game.State("gems"));
            Assert.Null(Panel(game, "RewardPanel"));
            // 201 is above 200, so ×2 gives 402.
            game.Do("open RewardPanel 201", "wait 0.3", "tap RewardPanel m_BtnDouble", "wait 0.5");
            Assert.Equal(600 + 402, game.State("gems"));

            // A claim first: the ad after it pays nothing. The back key claims.
            taps = game.Do("open RewardPanel 150", "wait 1.1", "tap RewardPanel m_BtnClaim", "tap RewardPanel m_BtnDouble", "wait 0.5");
            Assert.Contains("Ad reward LackOfMoneyReward RewardPanel", taps);
            Assert.Equal(1002 + 150, game.State("gems"));
            game.Do("open RewardPanel 50", "wait 0.3", "key Escape", "wait 0.5");
            // Escape pays the plain 50.
            Assert.Equal(1152 + 50, game.State("gems"));
            Assert.Null(Panel(game, "RewardPanel"));

            // The bonus: claim 1 chance, ad 3, back 1; only the first grant counts.
            taps = game.Do("open LevelBonusPanel", "wait 1.1", "tap LevelBonusPanel m_BtnClaim", "tap LevelBonusPanel m_BtnDouble", "wait 0.5");
            Assert.Contains("Ad reward LackOfMoneyReward LevelBonusPanel", taps);
            // The claim gives 1 chance; the ad afterwards adds none.
            Assert.Equal(1, game.State("chances"));
            taps = game.Do("open LevelBonusPanel", "wait 0.3", "tap LevelBonusPanel m_BtnDouble", "tap LevelBonusPanel m_BtnClose", "wait 0.5");
            Assert.DoesNotContain("no open panel", taps);
            // Ad first gives 3 chances; the close after it adds none, so 1 + 3.
            Assert.Equal(1 + 3, game.State("chances"));
            game.Do("open LevelBonusPanel", "wait 0.3", "key Escape", "wait 0.5");
            // Escape claims the plain 1 chance, so 4 + 1.
            Assert.Equal(4 + 1, game.State("chances"));
            Assert.Null(Panel(game, "LevelBonusPanel"));
        }

        [Fact]
        public void PlayerInfoMgr_Balances()
        {
            var game = new Session();
            List<object[]> refused = Listen(game, "MoneyNotEnough");
            List<object[]> coins = Listen(game, "OnCoinsAdd");
            List<object[]> gems = Listen(game, "OnGemAdd");

            // A spend past the balance is refused and leaves it: 0 for coins, 1 for gems.
            Assert.True(Pay(game, "AddCoins", 50));
            // The coin add event carries true as its first parameter.
            Assert.Equal(true, Assert.Single(coins)[0]);
            // Spending 80 from a balance of 50 is refused, and the balance stays 50.
            Assert.False(Pay(game, "AddCoins", -80));
            Assert.Equal(50, game.State("coins"));
            Assert.False(Pay(game, "AddGems", -1));
            Assert.Equal(0, game.State("gems"));
            // MoneyNotEnough carries the currency as its first parameter: 0 for coins, then 1 for
            // gems.
            Assert.Equal(new[] { 0, 1 }, refused.Select(p => Convert.ToInt32(p[0])));
            Assert.True(Pay(game, "AddGems", 30));
            Assert.Equal(30, game.State("gems"));
            // The gem event carries the new balance, read as a string.
            Assert.Equal("30", Assert.Single(gems)[0].ToString());

            // Infinity: coins never move and every call succeeds.
            Set(Data(game), "infinityMaster", true);
            // With infinityMaster set, a spend of 1000 from 50 succeeds, and so does a gain of
            // 500, yet the balance stays 50.
            Assert.True(Pay(game, "AddCoins", -1000));
            Assert.True(Pay(game, "AddCoins", 500));
            Assert.Equal(50, game.State("coins"));
        }
    }
}
