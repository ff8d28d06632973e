// Jobs 1, 8, 9, 10 and 18, and the race rules they rest on.
using System;
using System.Linq;
using System.Reflection;
using Core.Configurations;
using Core.ContinuousEffects;
using UnityEngine;
using Xunit;

public class RaceTests : GameTest
{
    private static TrackManager Track => UnityEngine.Object.FindObjectOfType<TrackManager>();

    private static bool Near(Vector3 a, Vector3 b, float by = 0.01f) => (a - b).magnitude < by;

    private static int Prize() => int.Parse(Text("Prize").TrimStart('+'));

    private static bool Shown(PUType type) => On("PU_" + type);

    // Off the loop, out of the bots' way.
    private static readonly Vector3 Away = new Vector3(0f, 0f, -120f);

    // Rockets just fired by the tank parked Away.
    private static int Fired() => UnityEngine.Object.FindObjectsOfType<Rocket>().Count(r => (r.transform.position - Away).magnitude < 8f);

    // The bot 12 parked 25 m ahead of the parked player, both facing +z.
    private static TankMain Target(TankMain player)
    {
        TankMain bot = Tanks()[1];
        foreach (TankMain t in new[] { player, bot })
        {
            t.GetRigidBody().isKinematic = true;
            t.GetRigidBody().rotation = Quaternion.identity;
        }
        Carry(player, Away);
        Carry(bot, Away + new Vector3(0f, 0f, 25f), 10);
        return bot;
    }

    [Fact]
    public void OfflineRaceAgainstThreeBots()
    {
        Start();
        Get<TCPConnect>("TCPConnect").StartRaceOffline();
        Assert.Equal(3600f, Settings.GetEnergy(0f));
        Frames(100);
        Assert.True(On("HUDCanvas") && !On("MainMenu") && GameObject.Find("Track1") != null);
        TankMain[] tanks = Tanks();
        Assert.Equal("11 Player,12 Bot,13 Bot,14 Bot", string.Join(",", tanks.Select(t => t.GetServerID() + " " + t.GetOnlineType())));
        Assert.Matches("^[1-5]$", Text("StartTimer"));
        Transform[] targets = Enumerable.Range(2, 3).Select(Track.GetActualCheckPoint).ToArray();
        Frames(600);
        // The bots have passed their first checkpoints; the player drives, steers by tilt and shoots.
        Assert.All(Enumerable.Range(2, 3), k => Assert.NotEqual(targets[k - 2], Track.GetActualCheckPoint(k)));
        TankMain player = tanks[0];
        Assert.True(player.GetRigidBody().velocity.magnitude > 5f);
        float heading = player.transform.eulerAngles.y;
        Input.SetAcceleration(new Vector3(1f, 0f, 0f));
        Input.PressButton("Fire");
        Frames(25);
        Assert.InRange((player.transform.eulerAngles.y - heading + 360f) % 360f, 5f, 90f);
        Assert.NotEmpty(GameObject.FindGameObjectsWithTag("Bullet"));
        // Three laps through its own checkpoints win the race in first place.
        for (int i = 0; i < 60 && !On("WinWindow"); i++)
        {
            Carry(player, Track.GetActualCheckPoint(1).position);
        }
        Assert.True(On("WinWindow") && On("Place1"));
        Assert.Equal("3/3", Text("FinalRounds"));
        Assert.Equal("1/4", Text("Place"));
        int prize = Prize();
        Assert.True(prize >= 80);
        Get<HUDDecorator>("HUD").GetGold();
        Assert.Equal(prize, Wallet.Gold);
        Assert.Equal(prize.ToString(), Text("GoldText"));
        // A tank made again under its id takes the old one's place.
        TankManager.Instance.CreateTank(12, 0, OnlineType.Bot, 0, 0, 0, 0, 0);
        Frames(1);
        Assert.Equal(4, Tanks().Length);
        // A bot that backs away while turning backs slower than straight, as it drives forwards.
        TankMain bot = Tanks()[1];
        Host.Set(bot, "_isWin", true);
        Carry(bot, Away, 30);
        TankMover mover = (TankMover)typeof(TankMain).GetField("_mover", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(bot);
        Func<float, float> back = turn =>
        {
            bot.GetRigidBody().velocity = Vector3.zero;
            mover.Move(new Vector2(turn, -1f), true, 0.02f, bot.GameModel.Variables, bot.GameModel.Config.tankData);
            Frames(1);
            return -bot.transform.InverseTransformDirection(bot.GetRigidBody().velocity).z;
        };
        float straight = back(0f);
        Assert.InRange(back(1f), 0.1f * straight, 0.9f * straight);
    }

    [Fact]
    public void RaceHudShowsTimeHealthPlaceRoundsHitsCoinsAndPrize()
    {
        TankMain player = Race();
        Func<float> time = () => (float)TimeSpan.ParseExact(Text("RaceTime"), @"mm\:ss\:ff", null).TotalSeconds;
        float t0 = time();
        Frames(50);
        Assert.Equal(t0 + 1f, time(), 1);
        player.Damage(25f);
        Frames(1);
        Assert.Equal(0.75f, Find("HealthBar").transform.localScale.x, 2);
        int prize = Prize();
        Carry(player, Find("Coin_0").transform.position);
        Assert.Equal(prize + 1, Prize());
        for (int i = 0; i < 17; i++)
        {
            Carry(player, Track.GetActualCheckPoint(1).position);
        }
        Assert.Equal("2/3", Text("FinalRounds"));
        Assert.Equal("1/4", Text("Place"));
        // One shell that hits and finishes a bot: a hit (2) and a frag (10).
        TankMain bot = Target(player);
        bot.Damage(bot.GetArmor() - 10f);
        prize = Prize();
        Input.PressButton("Fire");
        Frames(30);
        Assert.Equal("1", Text("Frags"));
        Assert.Equal(prize + 12, Prize());
    }

    [Fact]
    public void HudPrizeAddsFragsHitsPlaceAndCoinsAtTheRaceTypesRatesAndShowsAccuracy()
    {
        Start();
        HUDDecorator hud = HUDDecorator.Instance;
        hud.IsTraining = true;
        hud.AddFrags();
        hud.AddFrags();
        for (int i = 0; i < 8; i++)
        {
            if (i < 3)
            {
                hud.AddHits();
            }
            hud.AddShoots();
        }
        Assert.Equal("38%", Text("Accuracy"));
        hud.AddCoins(3);
        Assert.Equal("+29", Text("Prize"));
        hud.SetPlace(2);
        Assert.Equal("+89", Text("Prize"));
        hud.IsTraining = false;
        hud.UpdatePrize();
        Assert.Equal("+194", Text("Prize"));
        hud.SetPlace(0);
        Assert.Equal("+29", Text("Prize"));
        hud.GetGold();
        Assert.Equal(29, Wallet.Gold);
        hud.RestartGUI();
        hud.UpdatePrize();
        Assert.Equal("+0 0% 0", Text("Prize") + " " + Text("Accuracy") + " " + Text("Frags"));
    }

    [Fact]
    public void PowerUpsArePickedUpAndUsed()
    {
        TankMain player = Race();
        TankMain bot = Tanks()[1];
        TankVariables variables = player.GameModel.Variables;
        // Pickups: a power-up by place, a healer, a puddle that slows for a second, a speed line
        // that boosts a tank coming from in front of it.
        Carry(player, Find("PowerUp_0").transform.position);
        Assert.False(Shown(PUType.Null));
        player.Damage(50f);
        Carry(player, Find("Healer_0").transform.position);
        Assert.Equal(70f, player.GetArmor());
        // A pickup taken comes back after its reborn time and can be taken again.
        Assert.False(On("Healer_0"));
        Carry(player, Away, 251);
        float before = player.GetArmor();
        Carry(player, Find("Healer_0").transform.position);
        Assert.Equal(before + 20f, player.GetArmor());
        // A puddle turns the tank faster for its second, then it turns as before.
        Func<float> turned = () =>
        {
            float heading = player.transform.eulerAngles.y;
            Input.SetAcceleration(new Vector3(1f, 0f, 0f));
            Frames(25);
            Input.SetAcceleration(Vector3.zero);
            player.GetRigidBody().angularVelocity = Vector3.zero;
            return (player.transform.eulerAngles.y - heading + 360f) % 360f;
        };
        Carry(player, Find("Puddle_2").transform.position);
        float inPuddle = turned();
        Frames(60);
        Carry(player, Away);
        Assert.True(inPuddle > turned() + 5f);
        Transform line = Find("SpeedLine_1").transform;
        Carry(player, line.position + line.forward * 1.5f);
        Assert.Equal(50000f, variables.AddSpeedMove);
        Frames(60);
        // Use: speed, jump, bomb, and a homing rocket at the first tank with its markers.
        Func<PUType, bool> use = type =>
        {
            player.SetPowerUp(type);
            Frames(15);
            Input.PressButton("PowerUp");
            Frames(2);
            return Shown(PUType.Null);
        };
        Assert.True(use(PUType.Speed));
        Assert.Equal(50000f, variables.AddSpeedMove);
        Assert.True(player.Visual.Boosters.All(b => b.activeSelf));
        Frames(110);
        Assert.Equal(0f, variables.AddSpeedMove);
        Assert.True(use(PUType.Jump) && player.GetRigidBody().velocity.y > 1f);
        Assert.True(use(PUType.Bomb));
        GameObject bomb = GameObject.Find("BombMain(Clone)");
        float armor = bot.GetArmor();
        Carry(bot, bomb.transform.position);
        Assert.Equal(armor - 40f, bot.GetArmor());
        Assert.True(bomb == null);
        Carry(bot, Track.GetActualCheckPoint(2).position);
        Carry(bot, Track.GetActualCheckPoint(2).position);
        Assert.Same(bot.GetAim(), Track.GetFirstTank());
        player.GetRigidBody().isKinematic = true;
        Carry(player, Away);
        bot.Health(100f);
        player.SetPowerUp(PUType.Rocket_NumberOne);
        Frames(15);
        Assert.True(bot.GetAim().transform.Find("AimMarker").gameObject.activeSelf);
        Input.PressButton("PowerUp");
        Frames(2);
        Assert.True(bot.GetAim().transform.Find("LockMarker").gameObject.activeSelf);
        Assert.Equal(1, Fired());
        armor = bot.GetArmor();
        // It climbs, dives at the tank and hits it.
        Assert.Contains(Enumerable.Range(0, 300), i => { Frames(1); return bot.GetArmor() < armor; });
    }

    [Fact]
    public void ShellsDamageTanksAndBarrelsAndADestroyedTankRespawns()
    {
        TankMain player = Race();
        TankMain bot = Target(player);
        Input.PressButton("Fire");
        Frames(30);
        Assert.Equal(80f, bot.GetArmor());
        // The accuracy shown counts the shell that just hit.
        Assert.Equal("100%", Text("Accuracy"));
        // A barrel in the bot's place takes two shells (40 health).
        GameObject barrel = Find("Barrel_0");
        barrel.transform.position = bot.transform.position;
        Carry(bot, new Vector3(0f, 0f, 60f));
        for (int i = 0; i < 2; i++)
        {
            Input.PressButton("Fire");
            Frames(30);
        }
        Assert.False(barrel.activeSelf);
        // Destroyed: a wreck, the tank hidden, then back at its checkpoint, whole and blinking.
        bot.Damage(100f);
        Frames(1);
        Assert.NotNull(GameObject.Find("TankWreck(Clone)"));
        Assert.True(bot.Visual.Meshes.All(m => !m.enabled));
        Frames(51);
        Transform dots = GameObject.Find("ReturnDots_1").transform;
        Assert.Contains(Enumerable.Range(0, dots.childCount), i => Near(dots.GetChild(i).position, bot.transform.position, 0.5f));
        Assert.Equal(bot.GetMaxArmor(), bot.GetArmor());
        bool[] blink = Enumerable.Range(0, 20).Select(i => { Frames(1); return bot.Visual.Meshes[0].enabled; }).ToArray();
        Assert.Contains(true, blink);
        Assert.Contains(false, blink);
        Frames(150);
        Assert.Null(GameObject.Find("TankWreck(Clone)"));
        // On a faster device, a press in a frame with no physics step counts too; each press once.
        float armor = player.GetArmor();
        Input.PressButton("Jump");
        EngineHost.RunFrame(0.01f);
        EngineHost.RunFrame(0.01f);
        Input.PressButton("Jump");
        Frames(3);
        Assert.Equal(armor - player.GetMaxArmor() / 5f, player.GetArmor());
    }

    [Fact]
    public void CalculateTrackRebuildsTheCheckpointLists()
    {
        Start();
        Get<TCPConnect>("TCPConnect").StartRaceOffline();
        Frames(5);
        TrackManager track = Track;
        Transform parent = GameObject.Find("CheckPoints").transform;
        Program.Click(track.gameObject, "CalculateTrack", null);
        Assert.Equal("TankPoints_0,TankPoints_1,TankPoints_2,TankPoints_3",
            string.Join(",", Enumerable.Range(0, parent.childCount).Select(i => parent.GetChild(i).name)));
        // The path round the loop from the start to the finish, each corner facing the next: its 17
        // corners and three checkpoints between each two.
        Transform points = parent.GetChild(0);
        Assert.Equal(65, points.childCount);
        Transform[] corners = Enumerable.Range(0, 17).Select(i => points.Find("CheckPoint_" + i)).ToArray();
        Assert.True(corners.Max(c => (c.position - corners[0].position).magnitude) > 60f);
        Assert.True(Near(GameObject.Find("FinishDot").transform.position, corners[16].position));
        Assert.All(Enumerable.Range(0, 16), i => Assert.True(Vector3.Dot(corners[i].forward, corners[i + 1].position - corners[i].position) > 0f));
        Transform first = points.GetChild(0);
        Assert.True(first.CompareTag("CheckPoint") && first.GetComponent<BoxCollider>().isTrigger);
        Assert.Equal(new Vector3(15f, 5f, 0.1f), first.GetComponent<BoxCollider>().size);
        Assert.True(Near(GameObject.Find("StartDot").transform.position, first.position));
        Transform dot = first.GetChild(0);
        Assert.True(Near(first.position + first.up * 2f + first.right * 4f, dot.position));
        Assert.Same(dot, track.GetActualCheckPoint(1));
        // The race is driven along them.
        Transform target = track.GetActualCheckPoint(2);
        Frames(600);
        Assert.NotSame(target, track.GetActualCheckPoint(2));
    }

    [Fact]
    public void TrackManagerCountsLapsPlacesAndWrapsAround()
    {
        Start();
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(1, UnityEngine.SceneManagement.LoadSceneMode.Additive);
        Frames(2);
        TrackManager track = Track;
        Transform first = track.GetActualCheckPoint(1);
        for (int i = 0; i < 15; i++)
        {
            track.RefreshCheckPoints(1, true);
        }
        Assert.Equal(1, track.GetMyRounds(1));
        Assert.Equal("ReturnDot_15", track.GetActualCheckPoint(1).name);
        // Passing the last checkpoint makes the first the next again, and counts a lap.
        Transform next = track.RefreshCheckPoints(1, true);
        Assert.Equal("CheckPoint_0", next.name);
        Assert.Same(first, track.GetActualCheckPoint(1));
        Assert.Equal(2, track.GetMyRounds(1));
        Assert.Equal("ReturnDot_0", track.RefreshCheckPoints(1, false).name);
        Assert.Equal(1, track.GetMyPlace(1));
        // Places: more checkpoints passed is ahead; equal counts share a place.
        track.RefreshCheckPoints(2, true);
        track.RefreshCheckPoints(3, true);
        Assert.Equal(new[] { 1, 3, 3, 4 }, Enumerable.Range(1, 4).Select(track.GetMyPlace));
        Assert.True(track.IsMyList(2, GameObject.Find("TankPoints_1").transform.GetChild(3)));
        Assert.False(track.IsMyList(1, GameObject.Find("TankPoints_1").transform.GetChild(3)));
    }

    [Fact]
    public void PowerUpGetterWeighsByPlace()
    {
        TankMain player = Race();
        PowerUpGetter getter = Find("PowerUp_0").GetComponent<PowerUpGetter>();
        Func<PUType[]> roll = () => Enumerable.Range(0, 300).Select(i =>
        {
            getter.Pickup(player);
            Frames(1);
            return Enum.GetValues(typeof(PUType)).Cast<PUType>().Single(Shown);
        }).ToArray();
        // First: no speed and no homing rocket; mostly jump, bomb and shield.
        for (int i = 0; i < 30; i++)
        {
            Track.RefreshCheckPoints(1, true);
        }
        PUType[] first = roll();
        Assert.DoesNotContain(PUType.Speed, first);
        Assert.DoesNotContain(PUType.Rocket_NumberOne, first);
        Assert.InRange(first.Count(t => t == PUType.Bomb || t == PUType.Shield), 150, 250);
        // Last: speed is the likeliest, and the homing rocket comes.
        for (int i = 0; i < 180; i++)
        {
            Track.RefreshCheckPoints(2 + i % 3, true);
        }
        PUType[] last = roll();
        Assert.InRange(last.Count(t => t == PUType.Speed), 45, 110);
        Assert.Contains(PUType.Rocket_NumberOne, last);
        Assert.True(last.Count(t => t == PUType.Speed) > last.Count(t => t == PUType.Bomb));
    }

    [Fact]
    public void ContinuousEffectsDropDuplicatesAndCompleteInOrder()
    {
        TankMain player = Race();
        Transform target = player.transform;
        ContinuousEffectsController effects = ContinuousEffectsController.Instance;
        IGameEffect[] mine =
        {
            ContinuousEffectsFactory.GetEffect(ContinuousEffectType.Shield, target, 0.5f),
            ContinuousEffectsFactory.GetEffect(ContinuousEffectType.Shield, target, 5f),
            ContinuousEffectsFactory.GetEffect(ContinuousEffectType.Speed, target, 0.5f),
            ContinuousEffectsFactory.GetEffect(ContinuousEffectType.Speed, Find("Barrel_0").transform, 0.5f)
        };
        // The bots' own power-ups go through the controller too: only these are logged.
        string log = "";
        Action<string, IGameEffect> note = (what, e) => log += mine.Contains(e) ? what + " " + Array.IndexOf(mine, e) + (what == "complete" ? " bubble " + player.Visual.Bubble.activeSelf : "") + ";" : "";
        effects.OnAddEffect = e => note("add", e);
        effects.OnCompleteEffect = e => note("complete", e);
        effects.OnRemoveEffect = e => note("remove", e);
        foreach (IGameEffect e in mine)
        {
            effects.AddEffect(e);
        }
        Assert.Single(effects.GetEffects(target.GetInstanceID(), ContinuousEffectType.Shield));
        Assert.Equal(2, effects.GetEffects(target.GetInstanceID()).Count);
        Assert.True(player.Visual.Bubble.activeSelf);
        Frames(30);
        // The duplicate's 5 s never counted: the bubble went with the first shield. Exit runs
        // before the completion event, the removal after it.
        Assert.False(player.Visual.Bubble.activeSelf);
        Assert.Equal("add 0;add 2;add 3;complete 0 bubble False;complete 2 bubble False;complete 3 bubble False;remove 0;remove 2;remove 3;", log);
        Assert.Empty(effects.GetEffects(target.GetInstanceID()));
    }

    [Fact]
    public void TankMainStepsTripleRocketsAndShieldBlocksDamage()
    {
        TankMain player = Race();
        player.GetRigidBody().isKinematic = true;
        Carry(player, Away);
        player.SetPowerUp(PUType.Rocket_3);
        string steps = "";
        for (int i = 0; i < 4; i++)
        {
            Frames(15);
            Input.PressButton("PowerUp");
            Frames(1);
            // A second press within 0.2 s takes nothing.
            Input.PressButton("PowerUp");
            Frames(1);
            steps += Enum.GetValues(typeof(PUType)).Cast<PUType>().Single(Shown) + " " + Fired() + ";";
        }
        Assert.Equal("Rocket_2 1;Rocket_1 1;Null 1;Null 0;", steps);
        player.SetPowerUp(PUType.Shield);
        Frames(15);
        Input.PressButton("PowerUp");
        Frames(1);
        player.Damage(50f);
        Assert.Equal(100f, player.GetArmor());
        Frames(250);
        player.Damage(50f);
        Assert.Equal(50f, player.GetArmor());
    }
}
