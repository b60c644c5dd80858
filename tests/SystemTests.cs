/*
 * End-to-end tests that each start a new in-process run of the program through Session, drive it
 * with typed commands such as open, tap, wait, enter, hit and drag, and check what it printed, the
 * numbers on its state line, and members read by reflection. The program's types come from
 * Session's own load context, so every check goes through the small reflection helpers at the end:
 * Get walks dotted member paths, Set writes one member, Run and Generic call methods, New builds
 * objects, and Listen and Send go through the program's EventSystem singleton. Waits advance the
 * program's clock, so the order and length of the commands in each test are part of what it
 * checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Reflection;
using Xunit;

namespace Tests
{
    // Jobs J19–J26 and the rules they rest on.
    public class SystemTests
    {
        [Fact]
        public void J19_OtherScreens()
        {
            // Each test builds its own Session, so no static state or saved file carries over from
            // another test.
            var game = new Session();
            // Loading: the mask fades in over args[0] s; CloseSelf fades it out, then closes.
            game.Do("open LoadingPanel 0.5", "wait 0.25");
            // Panel returns null once a panel has left the open list, which is how the closing
            // checks below work.
            object loading = Panel(game, "LoadingPanel");
            // At 0.25 s of a 0.5 s fade the alpha should be about half; the 0.3–0.7 range leaves
            // room for easing and frame steps.
            Assert.InRange(F(loading, "m_ImgMask.color.a"), 0.3f, 0.7f);
            // By now 0.65 s have passed, more than the 0.5 s fade, so the mask should be fully
            // opaque.
            game.Do("wait 0.4");
            Assert.Equal(1f, F(loading, "m_ImgMask.color.a"), 2);
            // The fade time goes in as 0.3f because Run matches an argument only if its boxed type
            // fits the parameter; a plain 0.3 would box as a double.
            Run(loading, "CloseSelf", 0.3f);
            // The 0.6 s wait covers the 0.3 s fade-out plus the close.
            game.Do("wait 0.6");
            Assert.Null(Panel(game, "LoadingPanel"));

            game.Do("open IAPPanel");
            Run(Panel(game, "IAPPanel"), "ChangeToggle", 2);
            // The toggles are read through Array.GetValue because their element type is loaded in
            // the session's context and has no compile-time name here.
            Assert.True((bool)Get(((Array)Get(Panel(game, "IAPPanel"), "m_Toggles")).GetValue(2), "isOn"));
            game.Do("tap IAPPanel m_BtnCloseUI");
            Assert.Null(Panel(game, "IAPPanel"));

            // Shop: closes with the cancel sound, and on the managed back.
            Assert.Contains("Sound: Effect_cancel", game.Do("open ShopPanel", "wait 0.3", "tap ShopPanel m_BtnClose", "wait 0.3"));
            Assert.Null(Panel(game, "ShopPanel"));
            game.Do("open ShopPanel", "wait 0.3");
            // A string event name is turned into its EventID number by Key; no arguments are sent.
            Send(game, "OnBack");
            game.Do("wait 0.3");
            Assert.Null(Panel(game, "ShopPanel"));

            // Guide words: text from the language table, the arrow at the found node plus its offset.
            object finder = New(game, "Ixberex.UINodeFinder", "MainPanel/m_GameModel/m_BtnStart");
            // Placing the found node at (100, 200) makes the arrow's position predictable: node
            // plus the "10,20" offset passed below gives (110, 220).
            Set(Run(finder, "FindNode"), "position", V3(game, 100f, 200f, 0f));
            Type uiid = game.Type("SydaTia.Game.UIID");
            // OpenPanel is generic, so Generic closes it over the UIID type; its third argument is
            // the panel's string parameters, with the finder passed among them as an object.
            Generic(game.Static("Ixberex.UIMgr", "S"), "OpenPanel", uiid, Enum.Parse(uiid, "GuideWordsPanel"), null,
                new object[] { "", "guide_shoot", "0,300", "true", finder, "0,0,90", "10,20" });
            object guide = Panel(game, "GuideWordsPanel");
            // The guide_shoot key resolves through the language table to this text.
            Assert.Equal("Drag back and let go to shoot the ball!", Get(guide, "m_TxtWords.text"));
            // The get button is shown and the arrow-ops part is hidden for this set of panel
            // arguments.
            Assert.True(On(guide, "m_BtnGet") && !On(guide, "m_TrsArrowOps"));
            Assert.Equal(110f, F(guide, "m_TrsArrow.position.x"), 3);
            Assert.Equal(220f, F(guide, "m_TrsArrow.position.y"), 3);

            game.Do("open MaskPanel", "wait 0.5");
            // After 0.5 s the shared mask has faded to its resting alpha of 0.8.
            Assert.Equal(0.8f, F(Panel(game, "MaskPanel"), "m_BgImage.color.a"), 2);
        }

        [Fact]
        public void J20_CoinsAndGems()
        {
            var game = new Session();
            var sent = new List<string>();
            foreach (string evt in new[] { "MoneyNotEnough", "OnCoinsAdd", "OnGemAdd" })
            {
                // The foreach variable is fresh for each pass, so every handler tags its entries
                // with its own event name; p[0] is the first value sent with the event.
                Listen(game, Key(game, evt), (k, p) => sent.Add(evt + " " + p[0]));
            }
            // Running on the PlayerInfoMgr Type calls its static methods; amounts go in as
            // BigInteger because that is the parameter type Run must match.
            Func<string, long, bool> add = (m, n) => (bool)Run(game.Type("SydaTia.Game.PlayerInfoMgr"), m, new BigInteger(n));
            // Spending 1 with no coins fails, returns false and sends MoneyNotEnough with 0.
            Assert.False(add("AddCoins", -1));
            // 100 in, then 30 out, leaves 70 coins; the two OnCoinsAdd events carry True for the
            // gain and False for the spend.
            Assert.True(add("AddCoins", 100) && add("AddCoins", -30));
            Assert.False(add("AddGems", -1));
            Assert.True(add("AddGems", 5));
            Assert.Equal(70, game.State("coins"));
            Assert.Equal(5, game.State("gems"));
            // The whole event order is checked: gems report MoneyNotEnough with 1, where coins
            // report 0.
            Assert.Equal(new[] { "MoneyNotEnough 0", "OnCoinsAdd True", "OnCoinsAdd False", "MoneyNotEnough 1", "OnGemAdd 5" }, sent);

            // With infinityMaster set, a spend of 1000 that the 70 coins cannot cover still
            // succeeds and the balance does not move.
            Set(Data(game), "infinityMaster", true);
            Assert.True(add("AddCoins", -1000));
            Assert.Equal(70, game.State("coins"));
        }

        [Fact]
        public void J21_SaveAndResume()
        {
            var game = new Session();
            string file = Path.Combine(game.DataFolder, "GameData.json");
            Type player = game.Type("SydaTia.Game.PlayerInfoMgr");
            // Five hole entries, each given 1.5 s to settle, finish the first chapter; the
            // reopened session later reports grade 1.
            game.Do("tap MainPanel m_BtnStart", "wait 0.5");
            for (int i = 0; i < 5; i++)
            {
                game.Do("enter Hole", "wait 1.5");
            }
            Run(player, "AddCoins", new BigInteger(1500));
            // The second argument is passed as false; after reloading, the state line reports ball
            // 2.
            Run(Get(Data(game), "ballData"), "SetBallId", 2, false);
            game.Do("blur");
            // The coin count is stored as a quoted string in the JSON file, hence the search for
            // "1500" with quotes.
            Assert.Contains("\"1500\"", File.ReadAllText(file));
            // Dirty data waits for the 60 s timer.
            Run(player, "AddCoins", new BigInteger(5));
            // AddCoins alone does not write the file, so 1505 is absent until the next save.
            Assert.DoesNotContain("\"1505\"", File.ReadAllText(file));
            // 61 s is just past the 60 s autosave timer.
            game.Do("wait 61");
            Assert.Contains("\"1505\"", File.ReadAllText(file));

            // Back within a minute: nothing; after three minutes away: the off-time interstitial.
            Func<int, string> stamp = m => ((long)(DateTime.Now.AddMinutes(-m) - new DateTime(1970, 1, 1)).TotalMilliseconds).ToString();
            Run(Data(game), "SetLastPlayTime", stamp(0));
            Assert.DoesNotContain("OffTimeInter", game.Do("pause", "resume"));
            Run(Data(game), "SetLastPlayTime", stamp(3));
            Assert.Contains("Ad interstitial OffTimeInter", game.Do("pause", "resume"));
            // Each resume restarts the play-time timer instead of adding one: it and the autosave.
            Assert.Equal(2, ((IList)Get(game.Static("Ixberex.Timer", "S"), "m_Items")).Count);

            // A second Session on the same folder has new statics, so grade, coins and ball can
            // only come from the saved file.
            var again = new Session(game.DataFolder);
            Assert.Equal(new[] { 1, 1505, 2 }, new[] { again.State("grade"), again.State("coins"), again.State("ball") });
        }

        [Fact]
        public void J22_WallsAndFloor()
        {
            var game = new Session();
            game.Do("tap MainPanel m_BtnStart", "wait 0.5");
            // BallBase is read once; the same object is checked after the gateway and the wall
            // hits below.
            object ball = Get(game.Static("SydaTia.Game.LevelMgr", "S"), "BallBase");
            string log = game.Do("hit Wall");
            Assert.Contains("Vibrate", log);
            Assert.Contains("Sound: Effect_Wall", log);
            // Find returns null for objects not active in the scene, so this checks that the hit
            // put the p_Correct object there.
            Assert.NotNull(Find(game, "p_Correct"));
            object wall = Find(game, "Wall", "SydaTia.Game.WallBase");
            Assert.Equal(0.6f, F(wall, "m_WallMat.color.g"), 2);

            // A death wall costs a life; the red setter makes a wall deadly, the green one safe again.
            game.Do("hit DeathWall");
            // One death wall leaves health at 2.
            Assert.Equal(2, game.State("health"));
            // After SetRedColor a plain hit costs a life; after SetGreenColor the next one does
            // not, so health ends at 1.
            Run(wall, "SetRedColor");
            game.Do("hit Wall");
            Run(wall, "SetGreenColor");
            game.Do("hit Wall");
            Assert.Equal(1, game.State("health"));

            game.Do("enter GatewayA");
            object door = Get(Find(game, "GatewayB", "SydaTia.Game.GatewayWall"), "m_DoorRoot");
            // Entering GatewayA puts the ball at GatewayB's door on the x axis.
            Assert.Equal(F(door, "position.x"), F(ball, "transform.position.x"), 3);

            // In flight: a plain wall turns the ball back; a bounce wall (×2) adds its extra impulse.
            game.Do("key R", "drag 540 1000 540 700");
            float speed = F(ball, "m_RigidBody.velocity.magnitude");
            game.Do("hit Wall");
            // A plain wall turns the ball back without changing its speed.
            Assert.Equal(speed, F(ball, "m_RigidBody.velocity.magnitude"), 2);
            game.Do("hit BounceWall");
            // The bounce wall's extra impulse is twice the incoming speed, so the speed becomes 1
            // + 2 = 3 times what it was.
            Assert.Equal(3 * speed, F(ball, "m_RigidBody.velocity.magnitude"), 2);
            game.Do("hit FlyWall");
            // A FlyWall is gone from the scene after one hit.
            Assert.Null(Find(game, "FlyWall"));

            // The floor rests blue, flashes red and back once per entry; an entry during a flash starts none.
            object floor = Find(game, "Floor", "SydaTia.Game.FloorTrigger");
            // The first colour is the resting one (blue) and the second the flash (red); Color is
            // built by New with four floats.
            Run(floor, "SetColor", New(game, "UnityEngine.Color", 0f, 0f, 1f, 1f), New(game, "UnityEngine.Color", 1f, 0f, 0f, 1f));
            Assert.Equal(1f, F(floor, "m_SpriteRenderer.color.b"));
            game.Do("enter Floor", "wait 0.1");
            // 0.1 s into a flash the red channel is high.
            Assert.InRange(F(floor, "m_SpriteRenderer.color.r"), 0.7f, 1f);
            // This entry comes during the first flash and starts no new one, so at 0.25 s the
            // floor is back to blue.
            game.Do("enter Floor", "wait 0.15");
            Assert.InRange(F(floor, "m_SpriteRenderer.color.r"), 0f, 0.1f);
            Assert.InRange(F(floor, "m_SpriteRenderer.color.b"), 0.9f, 1f);
        }

        [Fact]
        public void J23_CameraRig()
        {
            var game = new Session();
            object cam = game.Static("SydaTia.Game.GameCamMgr", "S");
            object shaker = Get(cam, "m_Shaker");
            // Part with a null parent creates a plain root object named Target.
            object target = Part(game, null, "Target");
            Set(Get(target, "transform"), "position", V3(game, 1f, 0f, 2f));
            Run(cam, "AddCamTarget", Get(target, "transform"));
            Run(cam, "SetFollowState", true);
            game.Do("wait 0.1");
            // The followed camera position keeps z at 0 although the target sits at z 2.
            Assert.Equal(0f, F(cam, "camPosition.z"), 2);

            // One sustained shake, retuned to the new strength rather than stacked; a one-off comes and goes.
            Run(cam, "StartShakeCam", 0.5f, 5f, 0.1f);
            Run(cam, "StartShakeCam", 0.2f, 4f, 0.1f);
            // The second start retunes the one sustained shake to magnitude 0.2 instead of adding
            // another.
            Assert.Equal(0.2f, F(cam, "m_ShakeInstance.Magnitude"));
            Run(cam, "ShakeExtraOnce", 0.5f, 5f, 0.1f);
            // The sustained shake and the one-off make two instances.
            Assert.Equal(2, ((IList)Get(shaker, "m_Instances")).Count);
            game.Do("wait 0.3");
            Assert.NotEqual(0f, F(shaker, "transform.localPosition.magnitude"));
            // After 0.3 s the one-off has ended and only the sustained shake remains, still moving
            // the shaker.
            Assert.Single((IList)Get(shaker, "m_Instances"));
            Run(cam, "StopShakeCam", 0.1f);
            game.Do("wait 0.3");
            // StopShakeCam fades out over 0.1 s, so after 0.3 s the shaker is back at its rest
            // position.
            Assert.Equal(0f, F(shaker, "transform.localPosition.magnitude"), 3);

            // Zoom is relative to the base size 8.
            Run(cam, "SmoothCam", 0.5f, 0.3f);
            game.Do("wait 0.4");
            // A factor of 0.5 on the base size 8 gives 4, reached since the 0.4 s wait outlasts
            // the 0.3 s change.
            Assert.Equal(4f, F(cam, "gameplayCamera.orthographicSize"), 2);
            Run(cam, "SwitchPostEff", false);
            Assert.False((bool)Get(cam, "m_PostCamEff.enabled"));
        }

        [Fact]
        public void J24_DemoScene()
        {
            var game = new Session();
            Assert.Contains("demo: Mover, Sucker, Stopper", game.Do("demo"));
            object mover = Find(game, "Mover", "SydaTia.Demo.TestMove");
            Func<string, float> at = axis => F(mover, "transform.position." + axis);
            // A pull back flings it forward; the stopper resets it on any entry, and so does R.
            game.Do("drag 540 1000 540 700", "wait 0.2");
            // The mover starts at z -3, so a pull back must carry it forward past -2.
            Assert.True(at("z") > -2f);
            game.Do("enter Stopper");
            Assert.Equal(-3f, at("z"), 3);
            game.Do("drag 540 1000 540 700", "wait 0.2", "key R");
            Assert.Equal(-3f, at("z"), 3);
            Set(Get(mover, "transform"), "position", V3(game, 20f, 1f, -3f));
            game.Do("wait 0.05");
            // Placed at height 1, out at x 20, it is at y 0.35 after 0.05 s.
            Assert.Equal(0.35f, at("y"), 3);

            // At rest it resets itself.
            game.Do("drag 540 1000 540 700", "wait 0.6");
            // Zeroing the velocity after the throw leaves the mover at rest, and the following
            // wait lets it reset itself to z -3.
            Set(Get(mover, "rigidbody"), "velocity", V3(game, 0f, 0f, 0f));
            game.Do("wait 0.7");
            Assert.Equal(-3f, at("z"), 3);
        }

        [Fact]
        public void J25_GuideSteps()
        {
            var game = new Session();
            int finished = 0;
            Action<object> done = c => finished++;
            // Builds an Action of the program's AbstractGuideCommand from the lambda's closure and
            // method; CreateDelegate accepts the lambda's object parameter for that reference
            // type.
            Delegate onFinished = Delegate.CreateDelegate(typeof(Action<>).MakeGenericType(game.Type("Ixberex.AbstractGuideCommand")), done.Target, done.Method);
            object touch = New(game, "SydaTia.Game.ScreenTouchCommand");
            object box = New(game, "SydaTia.Game.FasterBoxCommand");
            foreach (object step in new[] { touch, box })
            {
                // Each step gets the same counting callback before Start, so finished counts steps
                // of both kinds.
                Set(step, "onFinished", onFinished);
                Run(step, "Start");
            }
            game.Do("wait 0.2");
            // Neither step finishes by itself within 0.2 s.
            Assert.Equal(0, finished);
            // A zero-length drag at one point counts as a touch.
            game.Do("drag 100 100 100 100");
            Assert.True((bool)Get(touch, "isFinished"));
            var listeners = (Delegate)game.Static("HedgehogTeam.EasyTouch.EasyTouch", "s_TouchStart");
            // The finished touch step is no longer among EasyTouch's touch-start listeners.
            Assert.DoesNotContain(touch, listeners.GetInvocationList().Select(x => x.Target));

            Assert.False((bool)Get(box, "isFinished"));
            // The box step finishes only through FinishStep; both steps calling back make the
            // count 2.
            Run(box, "FinishStep");
            Assert.True((bool)Get(box, "isFinished"));
            Assert.Equal(2, finished);
        }

        [Fact]
        public void J26_SmallParts()
        {
            var game = new Session();
            game.Do("tap MainPanel m_BtnStart", "wait 0.5");
            object red = Part(game, null, "Red", "SydaTia.Game.RedPoint");
            // The badge image is made a child of its red point and wired into m_RedPoint by hand.
            Set(red, "m_RedPoint", Part(game, red, "Badge", "UnityEngine.UI.Image"));
            object simple = Part(game, null, "Simple", "SydaTia.Game.SimpleRedPoint");
            Set(simple, "m_RedPoint", Part(game, simple, "Badge", "UnityEngine.UI.Image"));
            Set(simple, "m_TxtCount", Part(game, simple, "Count", "UnityEngine.UI.Text"));

            // RedPoint: shown as its checker says, asked again on either event.
            bool show = true;
            // The checker reads the captured show, so flipping show changes its answer on the next
            // check.
            Func<bool> check = () => show;
            Type evt = game.Type("SydaTia.Game.EventID");
            // StartChecker is generic over EventID and takes the two events and the checker, built
            // as a RedPointChecker delegate.
            Generic(red, "StartChecker", evt, Enum.Parse(evt, "OnCoinsAdd"), Enum.Parse(evt, "OnGemAdd"),
                Delegate.CreateDelegate(game.Type("SydaTia.Game.RedPoint+RedPointChecker"), check.Target, check.Method));
            // The checker is asked at once, so the badge shows before any event is sent.
            Assert.True(On(red, "m_RedPoint"));
            show = false;
            // Sending OnGemAdd asks the checker again, which now says hide.
            Send(game, "OnGemAdd", "1");
            Assert.False(On(red, "m_RedPoint"));

            Run(simple, "SetState", 3);
            // A count of 3 shows the badge and writes "3"; a count of 0 hides both the badge and
            // the count text.
            Assert.True(On(simple, "m_RedPoint") && (string)Get(simple, "m_TxtCount.text") == "3");
            Run(simple, "SetState", 0);
            Assert.False(On(simple, "m_RedPoint") || On(simple, "m_TxtCount"));

            // UICenterHelper: texts of 80 and 120 px with a gap of 20 centre on 0.
            object one = Part(game, null, "One", "UnityEngine.UI.Text");
            object two = Part(game, null, "Two", "UnityEngine.UI.Text");
            Set(one, "text", "abcd");
            Set(two, "text", "abcdef");
            // The static helper lays the two texts out in one row with the 20 px gap; the expected
            // x values follow from the 80 and 120 px widths.
            Run(game.Type("SydaTia.Game.UICenterHelper"), "CenterTextWithText", one, two, 20f);
            Assert.Equal(-70f, F(one, "transform.localPosition.x"), 3);
            Assert.Equal(-10f, F(two, "transform.localPosition.x"), 3);

            // TimeCreater: cycles of base ±5%; Alloe fires within 0.1 s; a new base counts from the next cycle.
            object timer = New(game, "SydaTia.Game.TimeCreater", 10f);
            // A base of 10 gives a first cycle between 9.5 and 10.5.
            Assert.InRange(F(timer, "m_CalcTimer"), 9.5f, 10.5f);
            Run(timer, "ResetCreateTime", 2f);
            Run(timer, "Alloe");
            // The 0.11 s tick passes Alloe's 0.1 s window, so the timer fires and starts its next
            // cycle from the new base 2, between 1.9 and 2.1.
            Run(timer, "Tick", 0.11f);
            Assert.InRange(F(timer, "m_CalcTimer"), 1.9f, 2.1f);

            // The level's ShapeSetter scales to 1.5 on -cos(t) (origin below 0), and back when it goes.
            object shape = Find(game, "Shape", "SydaTia.Game.ShapeSetter");
            game.Do("wait 3");
            // The scale is 1 + 0.5 × max(0, −cos t); with m_Timer at 3, −cos 3 ≈ 0.99 gives about
            // 1.495, and any t with cos t ≥ 0 gives 1.
            Assert.Equal(1 + 0.5 * Math.Max(0, -Math.Cos(F(shape, "m_Timer"))), F(shape, "transform.localScale.x"), 3);
            // The transform is kept because the component itself is destroyed next.
            object shaped = Get(shape, "transform");
            // Destroy is the static UnityEngine.Object method, with a delay of 0.
            Run(game.Type("UnityEngine.Object"), "Destroy", shape, 0f);
            game.Do("wait 0.1");
            Assert.Equal(1f, F(shaped, "localScale.x"), 3);

            // GamingPanel's bubble fades in with its line and hides 3 s later, or on a tap.
            object wheel = Get(Panel(game, "GamingPanel"), "m_WheelDes");
            // The static m_DesIndex picks which preset line the bubble is expected to show.
            object line = ((IList)Get(wheel, "m_PreDeses"))[(int)game.Static("SydaTia.Game.WheelDesCtrller", "m_DesIndex")];
            Run(wheel, "ShowDes");
            game.Do("wait 0.4");
            Assert.True(On(wheel, "m_ImgBg") && line.Equals(Get(wheel, "m_TxtDes.text")));
            // 3.5 s more is past the 3 s display, so the bubble is hidden.
            game.Do("wait 3.5");
            Assert.False(On(wheel, "m_ImgBg"));
            Run(wheel, "ShowDes");
            // The args array holds one null, the pointer event data, so OnPointerDown gets a null
            // argument rather than Run getting no argument array.
            Run(wheel, "OnPointerDown", new object[] { null });
            game.Do("wait 0.4");
            Assert.False(On(wheel, "m_ImgBg"));

            // The box guide fades in over 0.5 s, holds 2 s, fades out over 0.8 s.
            object love = Get(Panel(game, "WorldUIPanel"), "m_BoxGuide");
            Run(love, "Show");
            game.Do("wait 0.6");
            // 0.6 s is past the 0.5 s fade-in, so the word is fully shown.
            Assert.Equal(1f, F(love, "m_TxtWord.color.a"), 2);
            game.Do("wait 3");
            // 3.6 s in all is past 0.5 + 2 + 0.8 = 3.3 s, so the arrow has faded out.
            Assert.Equal(0f, F(love, "m_ImgArrow.color.a"), 2);

            // The level's recorder puts Role and Ground on its spots; a PosUpdater beside it finds it.
            object recorder = Get(game.Static("SydaTia.Game.LevelMgr", "S"), "levelRecorder");
            object role = Part(game, null, "Role");
            object ground = Part(game, null, "Ground");
            // The new Role and Ground objects are moved by ResetAllPosInfo to z -3 and z 4.
            Run(recorder, "ResetAllPosInfo");
            Assert.Equal(-3f, F(role, "transform.position.z"), 3);
            Assert.Equal(4f, F(ground, "transform.position.z"), 3);
            // PosUpdater has no namespace; added on the recorder's own object, it finds that
            // recorder as levelMonoRecorder.
            Assert.Same(recorder, Get(Run(Get(recorder, "gameObject"), "AddComponent", game.Type("PosUpdater")), "levelMonoRecorder"));

            // HandlerMgr: one shared handler a class name; the ticket handler opens the reward panel.
            object handlers = game.Static("SydaTia.Game.HandlerMgr", "S");
            object ticket = Run(handlers, "GetHandlerByName", "TicketHandler");
            // Asking twice by the same class name gives the same handler instance.
            Assert.Same(ticket, Run(handlers, "GetHandlerByName", "TicketHandler"));
            // The handler gets 300 and an empty argument array, and opening the reward panel is
            // the visible result.
            Run(ticket, "handler", 300, new object[0]);
            Assert.NotNull(Panel(game, "RewardPanel"));
        }

        [Fact]
        public void MaterialMgr_FloorChangesOnEachChapterPass()
        {
            var game = new Session();
            game.Do("tap MainPanel m_BtnStart", "wait 0.5");
            // The level floor is found by its clone name and read through its CentripetalChecker
            // component.
            object ground = Find(game, "p_Ground(Clone)", "SydaTia.Game.CentripetalChecker");
            var seen = new List<string>();
            for (int i = 1; i <= 15; i++)
            {
                game.Do("enter Hole", "wait 1.5");
                // A floor material is sampled after every fifth hole, the end of each chapter;
                // fifteen holes reach grade 3.
                if (i % 5 == 0)
                {
                    seen.Add((string)Get(ground, "Renderer.material.name"));
                }
            }
            Assert.Equal(3, game.State("grade"));
            Assert.All(seen, name => Assert.StartsWith("Mat_Floor_", name));
            object mgr = game.Static("SydaTia.Game.MaterialMgr", "S");
            // Thirty random picks are appended after the chapter floors.
            for (int i = 0; i < 30; i++)
            {
                seen.Add((string)Get(Run(mgr, "GetRandomMat"), "name"));
            }
            // Every neighbouring pair in the list differs, including the last chapter floor and
            // the first random pick.
            for (int i = 1; i < seen.Count; i++)
            {
                Assert.NotEqual(seen[i - 1], seen[i]);
            }
        }

        [Fact]
        public void EffectControl_CallbacksFollowThePool()
        {
            var game = new Session();
            object fx = game.Static("SydaTia.Game.EffectControl", "S");
            object at = V3(game, 0f, 0f, 0f);
            int calls = 0;
            Action callback = () => calls++;
            string[] plays = { "PlayBingoEffect", "PlayBingoEffectBig", "PlayShowHeartEffect" };
            // Pooled: each calls back once its particle system has played, and goes back to its pool.
            foreach (string play in plays)
            {
                // Each effect is played at the origin with the shared counting callback.
                Run(fx, play, at, callback);
            }
            game.Do("wait 0.2");
            Assert.Equal(0, calls);
            game.Do("wait 0.8");
            // None have called back at 0.2 s, and all three have by 1 s.
            Assert.Equal(3, calls);
            // Find sees only active objects, so this checks the effect went back to its pool
            // inactive.
            Assert.Null(Find(game, "p_SoftPunchHeavy"));

            // With their pools gone they return without calling back.
            object pools = Get(game.Static("Ixberex.GameObjectPoolMgr", "S"), "m_Pools");
            foreach (string name in new[] { "p_SoftPunchHeavy", "Whoosh-in", "show_heart", "Eff_DiamondBigGet" })
            {
                // Removes each pool by name from the pool dictionary; Run takes the one-argument
                // Remove.
                Run(pools, "Remove", name);
            }
            foreach (string play in plays)
            {
                Run(fx, play, at, callback);
            }
            game.Do("wait 1");
            // With the pools gone, none of the three calls back, so calls stays 3.
            Assert.Equal(3, calls);
            // Only the coin fly calls back without its effect, so its caller goes on.
            Run(fx, "PlayGetBigCoinsEffect", Get(fx, "transform"), at, at, callback, 0.5f);
            // The coin fly calls back at once, within the Run call, without any wait.
            Assert.Equal(4, calls);
        }

        [Fact]
        public void Tables_ReadTheirConfigRows()
        {
            var game = new Session();
            Type levels = game.Type("SydaTia.Game.TDLevelTable");
            Func<int[]> chapter = () => ((IEnumerable)Run(levels, "GetLevelsByChapter")).Cast<int>().ToArray();
            // With no grades stored, the chapter is levels 1 to 5.
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, chapter());
            Assert.Equal(2, game.Static("SydaTia.Game.Define", "MAX_LEVEL_GRADE"));
            var grades = (IList)Get(Data(game), "levelData.grades");
            // One stored grade moves the chapter to levels 6 to 10, and changing that entry to 9
            // moves it to 11 to 15.
            grades.Add(1);
            Assert.Equal(new[] { 6, 7, 8, 9, 10 }, chapter());
            grades[0] = 9;
            Assert.Equal(new[] { 11, 12, 13, 14, 15 }, chapter());
            Assert.Equal("p_Level_12", Get(Run(levels, "GetData", 12), "prefabName"));

            Func<string, string, IEnumerable<object>> column = (table, field) =>
                ((IList)game.Static("SydaTia.Game." + table, "dataList")).Cast<object>().Select(row => Get(row, field));
            // The boxed ints compare by value, so object[] works against the read column.
            Assert.Equal(new object[] { 0, 2, 3, 5, 0, 0 }, column("TDBallTable", "unlockNeed"));
            // ;-separated lists; an empty cell gives an empty list.
            Assert.Equal(new[] { 10, 30 }, (IEnumerable<int>)column("TDWheelTable", "LstWheelCount").ElementAt(3));
            Assert.Equal(new[] { 2, 2, 5 }, (IEnumerable<int>)column("TDWheelTable", "LstWheelWeights").ElementAt(5));
            // The first row's empty cell gives an empty list rather than null.
            Assert.Empty((IEnumerable<int>)column("TDWheelTable", "LstWheelCount").First());

            Type consts = game.Type("Ixberex.TDConstTable"), words = game.Type("Ixberex.TDLanguageTable");
            // An unknown const key gives an empty string.
            Assert.Equal(new object[] { "Effect_cancel", "" }, new[] { Run(consts, "QueryString", "SOUND_CANCEL"), Run(consts, "QueryString", "NO_SUCH") });
            // An unknown language key gives the key itself.
            Assert.Equal(new object[] { "Hit the box to win a new ball!", "no_such_key" }, new[] { Run(words, "Get", "guide_box"), Run(words, "Get", "no_such_key") });
        }

        [Fact]
        public void Framework_PanelsAndEvents()
        {
            var game = new Session();
            // An open panel opened again only comes to the front: its mask does not fade in again.
            game.Do("open LoadingPanel 0.1", "wait 0.3", "open SettingPanel", "open LoadingPanel 5");
            Assert.Equal(1f, F(Panel(game, "LoadingPanel"), "m_ImgMask.color.a"), 2);
            // Panels runs back to front, so this is the frontmost panel not flagged isTopPanel.
            Assert.Equal("LoadingPanel", Get(Panels(game).Last(p => !(bool)Get(p, "isTopPanel")), "name"));
            Run(Panel(game, "LoadingPanel"), "CloseSelfPanel");

            // The back key asks the top panel first; the shared mask closes with its last owner.
            int settingId = (int)Get(Panel(game, "SettingPanel"), "uiID");
            game.Do("open RedeemPanel", "wait 0.3", "key Escape", "wait 0.3");
            Assert.Null(Panel(game, "RedeemPanel"));
            Assert.NotNull(Panel(game, "SettingPanel"));
            // The mask remains while SettingPanel, another of its owners, is still open.
            Assert.NotNull(Panel(game, "MaskPanel"));
            game.Do("key Escape", "wait 0.3");
            Assert.Null(Panel(game, "SettingPanel"));
            Assert.Null(Panel(game, "MaskPanel"));

            // SettingPanel's events went with it, though its OnClose calls no base.
            var handlers = (IDictionary)Get(game.Static("Ixberex.EventSystem", "S"), "m_Handlers");
            // The list for OnManagedBack is empty, and sending it again must not reach the closed
            // panel.
            Assert.Empty((IList)handlers[Key(game, "OnManagedBack")]);
            Send(game, "OnManagedBack", settingId);

            // EventSystem, on a key of its own: a second registration is ignored; Send survives a
            // handler that unregisters itself.
            var calls = new List<string>();
            Delegate leaver = null;
            // Stayer is registered once and then a second time as the same delegate; only one
            // "stay" appears per send.
            Delegate stayer = Listen(game, 4242, (k, p) => calls.Add("stay"));
            Listen(game, 4242, null, stayer);
            // leaver is assigned before any send, so the lambda's captured variable holds the
            // delegate when it unregisters itself.
            leaver = Listen(game, 4242, (k, p) =>
            {
                calls.Add("leave");
                Run(game.Static("Ixberex.EventSystem", "S"), "UnRegister", k, leaver);
            });
            Listen(game, 4242, (k, p) => calls.Add("last"));
            Send(game, 4242);
            Send(game, 4242);
            // The first send runs all three handlers even though one leaves mid-send; the second
            // runs only stay and last.
            Assert.Equal(new[] { "stay", "leave", "last", "stay", "last" }, calls);
        }

        // Reflection on the session's own types.
        private const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

        // A dotted path of members; a Type starts from its statics.
        private static object Get(object o, string path)
        {
            // Each dotted segment is read in turn, e.g. "m_ImgMask.color.a" goes field, then
            // colour, then alpha; on a Type the segment is a static property, else a static field.
            foreach (string m in path.Split('.'))
            {
                // Without FlattenHierarchy, statics on a Type are found only where declared;
                // instances go through Session.Get, which walks base types.
                o = o is Type t ? t.GetProperty(m, All)?.GetValue(null) ?? t.GetField(m, All).GetValue(null) : Session.Get(o, m);
            }
            return o;
        }

        /// <summary>
        /// Convert.ToSingle lets int or double members be compared as floats too.
        /// </summary>
        private static float F(object o, string path) => Convert.ToSingle(Get(o, path));

        /// <summary>
        /// activeSelf is the object's own flag, not whether its parents are active.
        /// </summary>
        private static bool On(object o, string path) => (bool)Get(o, path + ".gameObject.activeSelf");

        private static void Set(object o, string member, object value)
        {
            // Only the runtime type is searched, so private members declared on a base class are
            // not found.
            PropertyInfo property = o.GetType().GetProperty(member, All);
            if (property != null)
            {
                property.SetValue(o, value);
                return;
            }
            o.GetType().GetField(member, All).SetValue(o, value);
        }

        // The non-generic method whose parameters take the args; on a Type, a static one.
        private static object Run(object o, string method, params object[] args)
        {
            // The search climbs the base types; a name that never matches ends in an exception
            // once the chain runs out.
            for (Type t = o as Type ?? o.GetType(); ; t = t.BaseType)
            {
                // A null argument fits any parameter; otherwise the boxed argument must be an
                // instance of the parameter type, so an int 2 does not match a float parameter.
                MethodInfo info = t.GetMethods(All | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == method && !m.IsGenericMethod
                    && m.GetParameters().Length == args.Length
                    && m.GetParameters().Select((p, i) => args[i] == null || p.ParameterType.IsInstanceOfType(args[i])).All(ok => ok));
                if (info != null)
                {
                    // Exceptions from the called method arrive wrapped in
                    // TargetInvocationException.
                    return info.Invoke(o is Type ? null : o, args);
                }
            }
        }

        private static object Generic(object o, string method, Type argument, params object[] args)
            => o.GetType().GetMethods().First(m => m.Name == method && m.IsGenericMethod && m.GetParameters().Length == args.Length)
                .MakeGenericMethod(argument).Invoke(o, args);

        private static object New(Session game, string type, params object[] args)
            => Activator.CreateInstance(game.Type(type), args);

        private static object V3(Session game, float x, float y, float z) => New(game, "UnityEngine.Vector3", x, y, z);

        private static object Data(Session game)
            => Get(game.Type("Ixberex.DataClassHandler`1").MakeGenericType(game.Type("SydaTia.Game.GameData")), "data");

        private static int Key(Session game, string evt) => (int)Enum.Parse(game.Type("SydaTia.Game.EventID"), evt);

        private static void Send(Session game, object evt, params object[] args)
        {
            // An int key passes through as is and a string is parsed as an EventID name; the args
            // go as one object array argument.
            Run(game.Static("Ixberex.EventSystem", "S"), "Send", evt as int? ?? Key(game, (string)evt), args);
        }

        // Registers the handler as an OnEvent (or one already made) and gives that back.
        private static Delegate Listen(Session game, int key, Action<int, object[]> handler, Delegate made = null)
        {
            // The handler is turned into the program's OnEvent delegate; passing an already made
            // delegate lets the same instance be registered twice.
            made = made ?? Delegate.CreateDelegate(game.Type("Ixberex.OnEvent"), handler.Target, handler.Method);
            Run(game.Static("Ixberex.EventSystem", "S"), "Register", key, made);
            return made;
        }

        // The open panels, back to front.
        private static List<object> Panels(Session game)
            => ((IEnumerable)Run(game.Static("Ixberex.UIMgr", "S"), "GetOpenPanels")).Cast<object>().ToList();

        private static object Panel(Session game, string name)
            => Panels(game).FirstOrDefault(p => (string)Get(p, "name") == name);

        // An active scene object by name (or its component of that type), or null.
        private static object Find(Session game, string name, string type = null)
        {
            // GameObject.Find returns null for inactive objects.
            object go = Run(game.Type("UnityEngine.GameObject"), "Find", name);
            return type == null ? go : Run(go, "GetComponent", game.Type(type));
        }

        // A new object, under parent's if given, with a component of the type (which it gives back).
        private static object Part(Session game, object parent, string name, string type = null)
        {
            // Parenting keeps local values, since SetParent gets false for keeping world position.
            object go = New(game, "UnityEngine.GameObject", name);
            if (parent != null)
            {
                Run(Get(go, "transform"), "SetParent", Get(parent, "transform"), false);
            }
            // AddComponent returns the new component, which the callers wire up.
            return type == null ? go : Run(go, "AddComponent", game.Type(type));
        }
    }
}
