using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>Jobs J01–J09 and the LevelMgr, BallBase and off-time rules they rest on.</summary>
    public class PlayTests
    {
        private static readonly float[] Spawn = { 0f, 0.35f, -3f };

        [Fact]
        public void J01_StartTheGame()
        {
            var game = new Session();
            Assert.Equal(45, (int)game.Static("UnityEngine.Application", "targetFrameRate"));
            Assert.Equal(0, (int)game.Static("UnityEngine.QualitySettings", "vSyncCount"));
            Assert.Equal("Linear", game.Static("DG.Tweening.DOTween", "defaultEaseType").ToString());
            Assert.Contains("Music: BMG", game.Log);

            string screen = game.Do("screen").Replace("\r", "");
            Assert.StartsWith("> screen\n[QuickRemoveADPanel]", screen);
            Assert.Contains("[WorldUIPanel]", screen);
            Assert.Contains("text m_TxtLevel: Lvl 0", screen);

            // Wheel ids, the chapter's five levels, ground, box and the parked ball.
            Assert.Equal(8, ((IList)Session.Get(game.Static("SydaTia.Game.WheelMgr", "S"), "lstWheelIds")).Count);
            Assert.Equal(5, ((IList)Session.Get(LevelMgr(game), "m_LstLevelIds")).Count);
            Assert.NotNull(Obj(game, "p_Ground"));
            Assert.Equal(-5000f, Pos(Obj(game, "p_BoxPrize"))[0]);
            Assert.Equal(5000f, Pos(Ball(game))[0]);

            // The skin list: the four balls that are not hidden.
            Assert.Equal(4, Regex.Matches(game.Do("tap MainPanel m_BtnSkin", "screen"), "cell ").Count);
        }

        [Fact]
        public void J02_MenuTogglesAndShare()
        {
            var game = new Session();
            object audio = game.Static("Ixberex.AudioMgr", "S");
            game.Do("toggle MainPanel m_ToggleSound off");
            Assert.False((bool)Session.Get(audio, "isSoundEnable"));
            Assert.False((bool)Session.Get(audio, "isMusicEnable"));

            string share = game.Do("tap MainPanel m_BtnShare");
            Assert.Contains("Share: Such a Game! https://play.google.com/store/apps/details?id=sportgame.calory.golf.whoosh", share);
            Assert.DoesNotContain("Sound:", share);

            Assert.Contains("Music: BMG", game.Do("toggle MainPanel m_ToggleSound on"));
            Assert.True((bool)Session.Get(audio, "isSoundEnable"));

            // Vibrate off: saved 0, a wall hit does not buzz; back on: saved 1, it does.
            game.Do("toggle MainPanel m_ToggleVibrate off");
            Assert.Equal(0, BuzzState(game));
            string hit = game.Do("tap MainPanel m_BtnStart", "wait 0.5", "hit Wall");
            Assert.Contains("Sound: Effect_Wall", hit);
            Assert.DoesNotContain("Vibrate", hit);

            game.Do("tap GamingPanel m_BtnBack", "wait 0.5", "toggle MainPanel m_ToggleVibrate on");
            Assert.Equal(1, BuzzState(game));
            Assert.Contains("Vibrate", game.Do("tap MainPanel m_BtnStart", "wait 0.5", "hit Wall"));
        }

        [Fact]
        public void J03_StartALevel()
        {
            var game = new Session();
            string log = game.Do("tap MainPanel m_BtnStart", "wait 0.5");
            Assert.Contains("Ad banner show GamingBanner", log);
            Assert.Contains("Analytics: StartGamingLevel p_Level_1", log);

            string screen = game.Do("screen");
            Assert.DoesNotContain("[MainPanel]", screen);
            Assert.Contains("text m_TxtCurLvl: 0", screen);
            Assert.Contains("text m_TxtNextLvl: 1", screen);
            Assert.Equal(5, Regex.Matches(screen, @"toggle m_TogglesProgress\[\d\] off").Count);
            Assert.Equal(3, Lives(screen));
            Assert.Equal(Spawn, Pos(Ball(game)));
        }

        [Fact]
        public void J04_AimAndShoot()
        {
            var game = Play();
            object quick = game.Static("SydaTia.Game.QuickRemoveADPanel", "S");
            float noAdX = Vec(((Array)Session.Get(quick, "m_OriginPos")).GetValue(0))[0];

            // A pull up the screen sends the ball down the board (-z), away from the hole.
            Assert.Contains("Sound: Effect_Shoot", game.Do("drag 540 1000 540 1189"));
            Assert.Equal("Running", BallState(game));
            float[] velocity = Velocity(game);
            Assert.True(velocity[0] == 0f && velocity[2] < 0f);

            // The aim line ran from the ball along the drag: 6 units at a full pull, here 189/672.
            Array line = (Array)Session.Get(Session.Get(game.Static("SydaTia.Game.EffectControl", "S"), "m_LineDirection"), "m_Positions");
            Assert.Equal(-2.9f, Vec(line.GetValue(0))[2], 3);
            Assert.Equal(-3f - 6f * 189f / 672f - 0.1f, Vec(line.GetValue(1))[2], 3);

            // Lives hidden, quick buttons slid away.
            Assert.Equal(0, Lives(game.Do("wait 0.4", "screen")));
            object noAd = Session.Get(Session.Get(quick, "m_NoADBtn"), "transform");
            Assert.Equal(noAdX - 200f, Vec(Session.Get(noAd, "anchoredPosition"))[0], 3);

            // Aiming only from Idle: a drag in flight neither shoots nor changes the course.
            Assert.DoesNotContain("Effect_Shoot", game.Do("drag 540 1000 900 1000"));
            Assert.Equal(velocity, Velocity(game));
        }

        [Fact]
        public void J05_SinkTheBall()
        {
            var game = Play();
            object target = Obj(game, "Target");
            float[] hole = Pos(target);

            // The first step in reach raises the hole to the ball's height (no floor holds the ball
            // up here, so it sinks under it); then 1.8 away on the level, one pull of 2.0 lands it
            // 0.2 from the hole.
            SetPos(game, Ball(game), hole[0], 0.35f, hole[2] - 1.8f);
            game.Do("wait 0.02");
            Assert.Equal(0.35f, Pos(target)[1], 3);
            SetPos(game, Ball(game), hole[0], 0.35f, hole[2] - 1.8f);
            Assert.Contains("Sound: Effect_Snap", game.Do("wait 0.05"));

            // The 1.5 s spin, then the level completes.
            game.Do("wait 1.2");
            Assert.Equal(0, game.State("progress"));
            Assert.Contains("Analytics: StartGamingLevel p_Level_2", game.Do("wait 0.4"));
            Assert.Equal(1, game.State("progress"));
            Assert.Equal(3, game.State("health"));
            Assert.Contains("toggle m_TogglesProgress[0] on", game.Do("screen"));
            Assert.Equal(Spawn, Pos(Ball(game)));

            // Caught late in a shot's 4 s run: the shot ends there, so no reset and no life lost.
            game.Do("drag 540 1000 729 1000", "wait 3.4");
            SetPos(game, Ball(game), hole[0], 0.35f, hole[2] - 1.8f);
            game.Do("wait 0.02");
            SetPos(game, Ball(game), hole[0], 0.35f, hole[2] - 1.8f);
            Assert.DoesNotContain("sfx_dead", game.Do("wait 1.7"));
            Assert.Equal(2, game.State("progress"));
            Assert.Equal(3, game.State("health"));
        }

        [Fact]
        public void J06_MissAndLoseLives()
        {
            var game = Play();

            // A death wall: back at the spawn, one life less.
            SetPos(game, Ball(game), 2f, 0.35f, 0f);
            Assert.Contains("Sound: sfx_dead", Hit(game, 1));
            Assert.Equal(2, game.State("health"));
            Assert.Equal(Spawn, Pos(Ball(game)));
            Assert.Equal(2, Lives(game.Do("wait 0.4", "screen")));

            // A shot sideways runs its 4 s, then the ball comes back half a second later.
            game.Do("drag 540 1000 729 1000", "wait 3.9");
            Assert.Equal(2, game.State("health"));
            game.Do("wait 0.8");
            Assert.Equal(1, game.State("health"));
            Assert.Equal(Spawn, Pos(Ball(game)));
        }

        [Fact]
        public void J07_PassAChapter()
        {
            var game = Play();
            object ground = Obj(game, "p_Ground");
            object checker = ground.GetType().GetMethod("GetComponent", new[] { typeof(Type) }).Invoke(ground, new object[] { game.Type("SydaTia.Game.CentripetalChecker") });
            object floor = Session.Get(checker, "Renderer");
            Assert.DoesNotContain("Mat_Floor", (string)Session.Get(Session.Get(floor, "material"), "name"));

            Sink(game, 5);
            Assert.Equal(1, game.State("grade"));
            Assert.Equal(0, game.State("progress"));
            Assert.Equal(1, game.State("chances"));
            Assert.StartsWith("Mat_Floor", (string)Session.Get(Session.Get(floor, "material"), "name"));
            Assert.Contains("text m_TxtCurLvl: 1", game.Do("screen"));
        }

        [Fact]
        public void J08_PrizeBox()
        {
            var game = Play();
            Sink(game, 8);

            // Third level of chapter 1: the box sits on the hole, the guide shown once.
            Assert.Equal(new[] { 0f, 0f, 4f }, Pos(Obj(game, "p_BoxPrize")));
            Assert.Equal(1, (int)game.Call("UnityEngine.PlayerPrefs", "GetInt", "ShowBoxGuide", 0));

            game.Do("enter p_BoxPrize", "wait 0.6");
            Assert.Contains("[LevelBoxPrizePanel]", game.Do("screen"));
            Assert.Contains("Ad reward LackOfMoneyReward LevelBoxPrizePanel", game.Do("tap LevelBoxPrizePanel m_BtnDouble", "wait 0.5"));
            Assert.Equal(4, game.State("ball"));
            Assert.DoesNotContain("[LevelBoxPrizePanel]", game.Do("screen"));
        }

        [Fact]
        public void J09_SkipALevel()
        {
            var game = Play();
            Sink(game, 6);
            Hit(game, 3);
            Assert.Contains("[SkipPanel]", game.Do("wait 0.3", "screen"));
            Assert.Equal(3, (int)Session.Get(LevelMgr(game), "m_HealthCount"));

            // The ad counts the level as complete and resets the damage count.
            Assert.Contains("Ad reward LevelReward SkipPanel", game.Do("tap SkipPanel m_BtnSkip", "wait 0.5"));
            Assert.Equal(2, game.State("progress"));
            Assert.Equal(0, (int)Session.Get(LevelMgr(game), "m_HealthCount"));

            // Out of lives again, closed instead (shown after 1.5 s): the chapter restarts.
            for (int i = 0; i < 3 && !game.Do("screen").Contains("[SkipPanel]"); i++)
            {
                game.Do("hit DeathWall", "wait 0.3");
            }
            Assert.Contains("m_BtnClose is hidden", game.Do("tap SkipPanel m_BtnClose"));
            game.Do("wait 1.5", "tap SkipPanel m_BtnClose", "wait 0.5");
            Assert.Equal(0, game.State("progress"));
            Assert.Equal(3, game.State("health"));
            Assert.DoesNotContain("[SkipPanel]", game.Do("screen"));
        }

        [Fact]
        public void LevelMgr_HealthCarriesThroughAChapterOfHoles()
        {
            var game = new Session();
            Set(game.Static("Ixberex.DataAnalysisMgr", "S"), "isNonOrganic", true);
            game.Do("tap MainPanel m_BtnStart", "wait 0.5", "hit DeathWall");

            // BingoChecker: sound and effects, the body locked 0.2 s after entry, then the level completes.
            string enter = game.Do("enter Hole", "wait 0.1");
            Assert.Contains("Sound: sfx_hole", enter);
            Assert.DoesNotContain("sfx_levelup", enter);
            Assert.False((bool)Session.Get(Body(game), "isKinematic"));
            game.Do("wait 0.2");
            Assert.True((bool)Session.Get(Body(game), "isKinematic"));
            game.Do("wait 1.2");
            Assert.Equal(1, game.State("progress"));
            Assert.Equal(2, game.State("health"));

            Sink(game, 3);
            Assert.Equal(4, game.State("progress"));
            Assert.Equal(2, game.State("health"));

            // The fifth: GamingPanel's hooray, then the chapter passes with full health; a
            // non-organic install gets the bonus panel in place of a wheel chance.
            Assert.Contains("Sound: sfx_levelup", Sink(game, 1));
            Assert.Equal(1, game.State("grade"));
            Assert.Equal(0, game.State("progress"));
            Assert.Equal(3, game.State("health"));
            Assert.Equal(0, game.State("chances"));
            Assert.Contains("[LevelBonusPanel]", game.Do("screen"));
        }

        [Fact]
        public void LevelMgr_EverySixthHitForcesAnInterstitial()
        {
            // The third hit fails the chapter; the count goes on across the restart.
            var game = Play();
            Assert.DoesNotContain("Ad interstitial", Hit(game, 5));
            Assert.Contains("Ad interstitial InterDamage", Hit(game, 1));
            Assert.DoesNotContain("Ad interstitial", Hit(game, 5));
            Assert.Contains("Ad interstitial InterDamage", Hit(game, 1));

            // Bought no-ads: none.
            var paid = new Session();
            Session.Invoke(paid.Static("Ixberex.PurchaseMgr", "S"), "SetPaidForTest", true);
            Assert.Contains("Purchase p1: paid", paid.Do("tap QuickRemoveADPanel m_NoADBtn", "tap MainPanel m_BtnStart", "wait 0.5"));
            string six = Hit(paid, 6);
            Assert.Contains("sfx_dead", six);
            Assert.DoesNotContain("Ad interstitial", six);
        }

        [Fact]
        public void LevelMgr_PrizeBoxOnEveryThirdQualifyingFinish()
        {
            var game = Play();
            object box = Obj(game, "p_BoxPrize");

            // Grade 0: the third level brings no box.
            Sink(game, 3);
            Assert.Equal(-5000f, Pos(box)[0]);
            Sink(game, 2);

            // Grades 1 to 4: shown on the first, not the next two, then again; the next level hides it.
            var shown = new bool[4];
            for (int chapter = 0; chapter < 4; chapter++)
            {
                Sink(game, 3);
                shown[chapter] = Pos(box)[0] != -5000f;
                Sink(game, 1);
                Assert.Equal(-5000f, Pos(box)[0]);
                Sink(game, 1);
            }
            Assert.Equal(new[] { true, false, false, true }, shown);
        }

        [Fact]
        public void LevelMgr_NoLivesLeftRestartsTheChapterOrOffersASkip()
        {
            var game = Play();
            Sink(game, 1);
            Assert.Contains("Analytics: StartGamingLevel p_Level_1", Hit(game, 3));
            Assert.Equal(0, game.State("progress"));
            Assert.Equal(3, game.State("health"));
            Assert.DoesNotContain("[SkipPanel]", game.Do("wait 0.3", "screen"));

            // Grade 1 with no reward ready: the chapter restarts as well.
            Sink(game, 6);
            Set(game.Static("Ixberex.AdsMgr", "S"), "rewardReady", false);
            Hit(game, 3);
            Assert.Equal(1, game.State("grade"));
            Assert.Equal(0, game.State("progress"));
            Assert.Equal(3, game.State("health"));
            Assert.DoesNotContain("[SkipPanel]", game.Do("wait 0.3", "screen"));
        }

        [Fact]
        public void BallBase_ImpulseCancelAndRunEnd()
        {
            var game = Play();

            // 189 px right on a 1080 px screen: 189 / 378 × 50 = 25, to the left.
            game.Do("drag 540 1000 729 1000");
            Assert.Equal(new[] { -25f, 0f, 0f }, Velocity(game));

            // A long drag clamps to 50; screen y becomes world z, both opposite to the drag.
            game.Do("key R", "drag 540 1000 100 200");
            float[] v = Velocity(game);
            Assert.Equal(50f, (float)Math.Sqrt(v[0] * v[0] + v[2] * v[2]), 3);
            Assert.True(v[0] > 0f && v[2] > 0f && v[1] == 0f);

            // A release within 48 px cancels: no shot, Idle, lives shown again.
            Assert.DoesNotContain("Effect_Shoot", game.Do("key R", "drag 540 1000 570 1030"));
            Assert.Equal("Idle", BallState(game));
            Assert.Equal(3, Lives(game.Do("wait 0.4", "screen")));

            // At rest right after launch: not ended before 0.5 s, reset (a life less) 0.5 s after that.
            game.Do("drag 540 1000 729 1000");
            Set(Body(game), "velocity", Activator.CreateInstance(game.Type("UnityEngine.Vector3"), 0f, 0f, 0f));
            game.Do("wait 0.4");
            Assert.Equal("Running", BallState(game));
            game.Do("wait 0.4");
            Assert.Equal(3, game.State("health"));
            game.Do("wait 0.4");
            Assert.Equal(2, game.State("health"));
            Assert.Equal("Idle", BallState(game));
        }

        [Fact]
        public void GameplayMgr_ResumeAfterTwoMinutesPlaysTheOffTimeInterstitial()
        {
            var game = new Session();
            Type handler = game.Type("Ixberex.DataClassHandler`1").MakeGenericType(game.Type("SydaTia.Game.GameData"));
            object data = handler.GetProperty("data").GetValue(null);

            Set(data, "lastPlayTimeString", Stamp(-3));
            Assert.Contains("Ad interstitial OffTimeInter", game.Do("pause", "resume"));
            Set(data, "lastPlayTimeString", Stamp(-1));
            Assert.DoesNotContain("Ad interstitial", game.Do("pause", "resume"));
            Set(data, "lastPlayTimeString", "0");
            Assert.DoesNotContain("Ad interstitial", game.Do("pause", "resume"));
        }

        // ---- helpers: play steps, and reflection on the program's objects ----

        private static Session Play()
        {
            var game = new Session();
            game.Do("tap MainPanel m_BtnStart", "wait 0.5");
            return game;
        }

        /// <summary>The ball enters the level's hole (BingoChecker) and the level completes, so many times.</summary>
        private static string Sink(Session game, int times) => game.Do(Enumerable.Repeat(new[] { "enter Hole", "wait 1.5" }, times).SelectMany(x => x).ToArray());

        private static string Hit(Session game, int times) => game.Do(Enumerable.Repeat("hit DeathWall", times).ToArray());

        private static object LevelMgr(Session game) => game.Static("SydaTia.Game.LevelMgr", "S");

        private static object Ball(Session game) => Session.Get(LevelMgr(game), "BallBase");

        private static string BallState(Session game) => Session.Get(Ball(game), "currentState").ToString();

        private static object Body(Session game) => Session.Get(Ball(game), "m_RigidBody");

        private static float[] Velocity(Session game) => Vec(Session.Get(Body(game), "velocity"));

        /// <summary>A play-time stamp as the game saves it (local milliseconds since 1970), minutes from now.</summary>
        private static string Stamp(int minutes) => ((long)(DateTime.Now.AddMinutes(minutes) - new DateTime(1970, 1, 1)).TotalMilliseconds).ToString();

        private static int BuzzState(Session game) => (int)game.Call("UnityEngine.PlayerPrefs", "GetInt", "BuzzState", -1);

        private static int Lives(string screen) => Regex.Matches(screen, @"m_ObjLifes\[").Count;

        private static void Set(object target, string member, object value)
        {
            const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            PropertyInfo property = target.GetType().GetProperty(member, all);
            if (property != null)
            {
                property.SetValue(target, value);
            }
            else
            {
                target.GetType().GetField(member, all).SetValue(target, value);
            }
        }

        /// <summary>The live scene object of that name, as `hit` and `enter` find it.</summary>
        private static object Obj(Session game, string name)
        {
            var objects = ((IEnumerable)game.Static("UnityEngine.EngineHost", "SceneObjects")).Cast<object>();
            return objects.Last(o => ((string)Session.Get(o, "name")).Replace("(Clone)", "") == name && (bool)Session.Get(o, "activeInHierarchy"));
        }

        /// <summary>A Vector3 (or Vector2) as its coordinates.</summary>
        private static float[] Vec(object v) => new[] { "x", "y", "z" }.Where(a => v.GetType().GetField(a) != null).Select(a => (float)Session.Get(v, a)).ToArray();

        private static float[] Pos(object component) => Vec(Session.Get(Session.Get(component, "transform"), "position"));

        private static void SetPos(Session game, object component, float x, float y, float z)
        {
            Set(Session.Get(component, "transform"), "position", Activator.CreateInstance(game.Type("UnityEngine.Vector3"), x, y, z));
        }
    }
}
