// Jobs 4-7 and 11-17, and the rules they rest on: StatsManager, Wallet, EnergyManager and the
// store's purchases.
using System;
using System.Collections.Generic;
using System.Linq;
using Advertise;
using FyberPlugin;
using GameNotification.Concrete.Buttons;
using GameUI.RateUs;
using GameUI.Shop;
using Localization;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test starts from the empty engine that GameTest resets, so gold, stats and PlayerPrefs hold
/// only what the test sets. For example, the garage test counts on zero gold, so 1200 minus a 50
/// upgrade leaves 1150.
/// </summary>
public class MenuTests : GameTest
{
    /// <summary>
    /// Every StatType value, so the sums below add up a tank's ad bonus over all its stats, however
    /// many there are.
    /// </summary>
    private static readonly StatType[] StatTypes = (StatType[])Enum.GetValues(typeof(StatType));

    /// <summary>
    /// Counts the active objects under the row, and the row itself, whose name matches, so only the
    /// cells on show are counted.
    /// </summary>
    private static int Cells(string row, string part) =>
        Find(row).GetComponentsInChildren<Transform>().Count(t => t.name == part && t.gameObject.activeSelf);

    private static string Tooltip()
    {
        Transform tips = Find("Tooltips").transform;
        // The newest tooltip is the last child of Tooltips. includeInactive finds its Text even if
        // that object is hidden. With no child open the result is null, which the tooltip tests
        // use to mean closed.
        return tips.childCount == 0 ? null : tips.GetChild(tips.childCount - 1).GetComponentInChildren<Text>(true).text;
    }

    // The rewarded and interstitial ads come 11 s after the start.
    private static void WaitForAds()
    {
        // Called after Start has already run its own frames, so this wait adds to those.
        Frames(560);
    }

    [Fact]
    public void GaragePicksUpgradesBuysAndUnlocksTanks()
    {
        Start();
        // Menu 1 turns the Garage object on, as the menu test below checks.
        MenuManager.Instance.ShowMenu(1);
        GarageManager garage = Get<GarageManager>("Garage");
        StatsManager stats = StatsManager.Instance;
        Assert.True(On("Owned") && !On("NotOwned"));
        Assert.Equal("50", Text("StatSpeedCost"));
        // With no gold, AddValue opens the NoGold pop-up over the garage and leaves the level at
        // 0.
        garage.AddValue((int)StatType.Speed);
        Assert.True(On("NoGold") && On("Garage"));
        Assert.Equal(0, stats.GetValue(0, StatType.Speed));
        Wallet.AddGold(1200);
        garage.AddValue((int)StatType.Speed);
        // 1200 − 50 = 1150, and the next Speed level then costs 100.
        Assert.Equal(1150, Wallet.Gold);
        Assert.Equal("100", Text("StatSpeedCost"));
        Assert.Equal(2, Cells("StatSpeed", "Cell_Blue"));
        // The bought level is saved at once under state_<tank>_<stat>, the same key scheme the
        // StatsManager test reads for tank 2.
        Assert.Equal(1, PlayerPrefs.GetInt("state_0_1"));
        garage.ChangeTank(1);
        Assert.True(On("NotOwned") && On("Podium1") && !On("Podium0"));
        Assert.Equal("1000", Text("TankCost"));
        // The tank costs 1000, so 1150 − 1000 leaves 150, and tank 1 becomes active.
        garage.BuyTank();
        Assert.Equal(150, Wallet.Gold);
        Assert.True(On("Owned") && stats.GetActive(1));
        garage.ChangeTank(2);
        Assert.True(On("WatchTank") && !On("StartForWatch"));
        // Tank 2 is unlocked by watching rather than buying: WatchTank swaps the button to
        // StartForWatch and marks the tank active.
        garage.WatchTank();
        Assert.True(On("StartForWatch") && !On("WatchTank") && stats.GetActiveSum(2));
        // An owned tank flashes one stat that a watched ad upgrades.
        garage.ChangeTank(0);
        // The frames give the garage time to pick the stat it flashes. AddValueSome then adds
        // exactly one ad level to tank 0, shown as one green cell.
        Frames(15);
        garage.AddValueSome();
        Assert.Equal(1, StatTypes.Sum(t => stats.GetValueAdd(0, t)));
        Assert.Equal(1, Cells("Garage", "Cell_Green"));
        garage.ClearAds();
        Assert.Equal(0, StatTypes.Sum(t => stats.GetValueAdd(0, t)));
        // ClearAds removed only the ad level. ClearAll also drops bought levels and the ownership
        // of tank 1.
        garage.ClearAll();
        Assert.Equal(0, stats.GetValue(0, StatType.Speed));
        Assert.False(stats.GetActive(1));
        // A tank not owned flashes nothing, and the ad upgrade then upgrades nothing.
        garage.ChangeTank(1);
        garage.AddValueSome();
        Assert.Equal(0, StatTypes.Sum(t => stats.GetValueAdd(1, t)));
    }

    [Fact]
    public void PodiumShowsOneTankTurnsItAndSellsStatsTanksAndAdUpgrades()
    {
        Start();
        MenuManager.Instance.ShowMenu(2);
        PodiumManager podium = Get<PodiumManager>("Podium");
        Assert.True(On("PodiumTank0") && !On("PodiumTank1") && !On("PodiumTank2"));
        Transform turn = Find("PodiumTank0").transform.Find("Podium_Rot");
        Frames(100);
        // Left alone, the podium settles at 125 degrees about its local z axis.
        Assert.Equal(125f, turn.localEulerAngles.z, 0);
        podium.OnFingerDown();
        Input.SetAxis("Mouse X", -3f);
        Frames(20);
        podium.OnFingerUp();
        Input.SetAxis("Mouse X", 0f);
        // A drag of −3 on Mouse X for 20 frames turns it back into the 10–100 range.
        Assert.InRange(turn.localEulerAngles.z, 10f, 100f);
        Assert.Equal("400", Text("PStatSpeedCost"));
        Wallet.AddGold(400);
        // On the podium, Speed for tank 0 costs 400. Exactly that much gold buys one level, leaves
        // 0, and the next level costs 800.
        podium.BuyStat(1);
        Assert.Equal(0, Wallet.Gold);
        Assert.Equal("800", Text("PStatSpeedCost"));
        Assert.Equal(1, StatsManager.Instance.GetValue(0, StatType.Speed));
        podium.ChangeTank(2);
        Assert.Equal("15000", Text("PodiumTankCost"));
        podium.BuyTank();
        // Short of 15000, BuyTank opens NoGold and buys nothing. With exactly 15000 the tank is
        // bought and gold ends at 0.
        Assert.True(On("NoGold"));
        Wallet.AddGold(15000);
        podium.BuyTank();
        Assert.True(StatsManager.Instance.GetActive(2) && Wallet.Gold == 0);
        WaitForAds();
        Assert.True(Find("AdUpgrade").activeInHierarchy);
        // The Upgrade reward goes to tank 2, the tank on show since ChangeTank(2). It adds one ad
        // level, drawn as one green cell.
        Get<AdButton>("AdUpgrade").ShowRewarded((int)AdvertiseService.RewardType.Upgrade);
        Frames(1);
        Assert.Equal(1, StatTypes.Sum(t => StatsManager.Instance.GetValueAdd(2, t)));
        Assert.Equal(1, Cells("Podium", "Cell_Green"));
    }

    [Fact]
    public void EnergyRefillsWithTimeARaceSpendsItAndAnAdAddsSome()
    {
        Start(() =>
        {
            // Set before the first frames run: no energy, and a last real time 2000 s ago, so the
            // refill counted on start comes to 2000.
            Settings.SetEnergy(0f);
            Settings.SetRealTime(DateTime.UtcNow.AddSeconds(-2000));
        });
        // Real seconds pass while the test runs: the energy may have grown by one or two.
        Assert.InRange(Settings.GetEnergy(0f), 2000f, 2002f);
        // 2000 lights two of five cells, in line with the 900 a race costs below. The timer's
        // "11:" fits the 700 s left until 2700, where a third cell would light.
        Assert.Equal("True,True,False,False,False", string.Join(",", Enumerable.Range(1, 5).Select(i => On("EnergyCell" + i))));
        Assert.StartsWith("11:", Text("EnergyTime"));
        WaitForAds();
        float energy = Settings.GetEnergy(0f);
        Get<AdButton>("AdEnergy").ShowRewarded((int)AdvertiseService.RewardType.Energy);
        Frames(1);
        // The energy reward adds exactly 900, one race's cost.
        Assert.Equal(energy + 900f, Settings.GetEnergy(0f));
        Frames(50);
        // The cells catch up over the following frames and show a third.
        Assert.True(On("EnergyCell3"));
        energy = Settings.GetEnergy(0f);
        Get<TCPConnect>("TCPConnect").StartRaceOffline();
        // An offline race takes its 900 at once, before any frame runs.
        Assert.Equal(energy - 900f, Settings.GetEnergy(0f));
    }

    [Fact]
    public void NotEnoughEnergyRefusesARaceAndOpensMenu8()
    {
        Start(() =>
        {
            // 800 is below a race's 900, so both ways into a race are refused.
            Settings.SetEnergy(800f);
            Settings.SetRealTime(DateTime.UtcNow);
        });
        float energy = Settings.GetEnergy(0f);
        Get<TCPConnect>("TCPConnect").StartRaceOffline();
        Get<TCPConnect>("TCPConnect").SetupServer();
        Frames(5);
        Assert.True(On("NoEnergy") && On("MainMenu") && !On("HUDCanvas"));
        // The refusal costs nothing and spawns no tank. Only the NoEnergy window opens over the
        // main menu.
        Assert.Equal(energy, Settings.GetEnergy(0f));
        Assert.Empty(Tanks());
    }

    [Fact]
    public void GoldIsKeptAndShownAsItChanges()
    {
        // Set before Start, so the wallet loads 250 as the scene is built.
        PlayerPrefs.SetInt("Gold", 250);
        Start();
        Assert.Equal("250", Text("GoldText"));
        WalletBiling.Instance.AddGold(100);
        Assert.Equal("350", Text("GoldText"));
        // While the Gold object is inactive, its text misses the change. Turning it back on
        // refreshes the text to 300, and the new amount is already saved.
        Find("Gold").SetActive(false);
        Wallet.Buy(50);
        Assert.Equal("350", Text("GoldText"));
        Find("Gold").SetActive(true);
        Assert.Equal("300", Text("GoldText"));
        Assert.Equal(300, PlayerPrefs.GetInt("Gold"));
    }

    [Fact]
    public void WalletRefusesWhatItCannotPay()
    {
        // No Start here, because Wallet needs no scene. OnGoldChanged fires once per change that
        // happens, so the refused 101 adds nothing to the count.
        int changes = 0;
        Action count = () => changes++;
        Wallet.OnGoldChanged += count;
        Wallet.AddGold(100);
        Assert.False(Wallet.CanBuy(101) || Wallet.Buy(101));
        Assert.Equal(100, Wallet.Gold);
        Assert.Equal(1, changes);
        Assert.True(Wallet.Buy(100));
        Assert.Equal(0, Wallet.Gold);
        Assert.Equal(2, changes);
        // OnGoldChanged is static, so the handler is removed before the next test runs.
        Wallet.OnGoldChanged -= count;
    }

    [Fact]
    public void StatsManagerClampsValuesAndSavesThemUnderItsKeys()
    {
        Start();
        StatsManager stats = StatsManager.Instance;
        // 9 is clamped to the top level 5, which is saved as 5 and priced "Max". −3 is clamped to
        // 0.
        stats.SetValue(2, StatType.Speed, 9);
        stats.SaveStats();
        Assert.Equal(5, PlayerPrefs.GetInt("state_2_1"));
        Assert.Equal("Max", stats.GetCost(2, StatType.Speed));
        stats.SetValue(2, StatType.Speed, -3);
        Assert.Equal(0, stats.GetValue(2, StatType.Speed));
        stats.SetValue(2, StatType.Speed, 4);
        stats.SetValueAdd(2, StatType.Speed, 3);
        // Level 4 plus an ad bonus of 3 is capped at 5. The cost of 800 still follows the bought
        // level 4, not the sum.
        Assert.Equal(5, stats.GetValueSum(2, StatType.Speed));
        Assert.Equal("800", stats.GetCost(2, StatType.Speed));
        stats.SetActive(2, true);
        stats.SaveStats();
        // state_2 holds the active flag, state_2_1 the bought level and state_2_1_add the ad
        // bonus.
        Assert.Equal(new[] { 1, 4, 3 }, new[] { "state_2", "state_2_1", "state_2_1_add" }.Select(k => PlayerPrefs.GetInt(k)));
        stats.ResetAds();
        // After ResetAds, a reload brings back the flag and level 4 but an ad bonus of 0.
        stats.LoadStats();
        Assert.Equal(0, stats.GetValueAdd(2, StatType.Speed));
        Assert.True(stats.GetActive(2) && stats.GetValue(2, StatType.Speed) == 4);
        PlayerPrefs.SetInt("state_1_3", 42);
        // A saved 42 is clamped on load to the top level, 5.
        stats.LoadStats();
        Assert.Equal(5, stats.GetValue(1, StatType.Damage));
        stats.ResetStats();
        stats.LoadStats();
        Assert.False(stats.GetActive(2) || stats.GetValue(2, StatType.Speed) != 0);
        // An ad bonus set back to zero stays zero where the stat's minimum is above zero.
        stats.Tanks[2].Stats.Single(s => s.Type == StatType.Speed).MinValue = 1;
        stats.SetValueAdd(2, StatType.Speed, 2);
        stats.SetValueAdd(2, StatType.Speed, 0);
        Assert.Equal(0, stats.GetValueAdd(2, StatType.Speed));
    }

    [Fact]
    public void RewardedVideosPayAndAnInterstitialFollowsALongPause()
    {
        List<AdFormat> shown = new List<AdFormat>();
        Action<AdResult> seen = r => shown.Add(r.AdFormat);
        FyberCallback.AdFinished += seen;
        // Set to show an interstitial on start: it shows once the ads are in.
        Start(() => Host.Set(AdvertiseService.Instance, "_showOnStart", true));
        MenuManager.Instance.ShowMenu(3);
        Frames(1);
        // The coins button stays disabled until a rewarded video is loaded.
        Assert.False(Get<Button>("AdCoins").interactable);
        WaitForAds();
        Assert.Equal(new[] { AdFormat.INTERSTITIAL }, shown);
        // Another interstitial is loaded within 7 s.
        Frames(350);
        Assert.True(Get<Button>("AdCoins").interactable);
        Get<AdButton>("AdCoins").ShowRewarded((int)AdvertiseService.RewardType.CoinsByAD);
        Frames(1);
        // CoinsByAD pays 100 into a wallet that started at 0.
        Assert.Equal(100, Wallet.Gold);
        shown.Clear();
        EngineHost.SetApplicationPause(true);
        // A pause and resume with no real time between them shows nothing.
        EngineHost.SetApplicationPause(false);
        Assert.Empty(shown);
        // The real time of a long pause: 20 s.
        EngineHost.SetApplicationPause(true);
        // Backdating _pauseTime while paused makes the resume see a 20 s pause. The handler is
        // removed before the assert, so a failure does not leave it attached.
        Host.Set(AdvertiseService.Instance, "_pauseTime", DateTime.Now.AddSeconds(-20));
        EngineHost.SetApplicationPause(false);
        FyberCallback.AdFinished -= seen;
        Assert.Equal(new[] { AdFormat.INTERSTITIAL }, shown);
    }

    [Fact]
    public void CoinPacksAreListedAndAnUnpaidPurchasePaysNothing()
    {
        Start();
        MenuManager.Instance.ShowMenu(3);
        Assert.Equal("Handful of coins $0.99 500", Text("coins_500_name") + " " + Text("coins_500_price") + " " + Text("coins_500_count"));
        Assert.Equal("8000", Text("coins_8000_count"));
        List<UM_PurchaseResult> results = new List<UM_PurchaseResult>();
        UM_InAppPurchaseManager.Client.OnPurchaseFinished += results.Add;
        Get<ShopCoinsUIView>("coins_1200").BtnPurchase();
        // With no paid answer set, the purchase finishes for coins_1200 as unsuccessful, and no
        // gold is added.
        Frames(5);
        Assert.Equal("coins_1200", results.Single().product.id);
        Assert.False(results[0].isSuccess);
        Assert.Equal(0, Wallet.Gold);
    }

    [Fact]
    public void PaidPurchaseIsQueuedEncryptedForTheBillingServer()
    {
        Start();
        MenuManager.Instance.ShowMenu(3);
        // Makes the store report the next purchase as paid.
        UM_InAppPurchaseManager.Client.AnswerPaid(true);
        Get<ShopCoinsUIView>("coins_3000").BtnPurchase();
        Frames(5);
        // Nothing is paid before the billing server verifies; the pack is consumed.
        Assert.Equal(0, Wallet.Gold);
        Assert.DoesNotContain(UM_InAppPurchaseManager.InAppProducts, p => p.IsPurchased);
        // Pausing writes the billing queue to PlayerPrefs as a JSON list of frames. Each frame
        // ends in byte 10, and the bytes before it decrypt.
        EngineHost.SetApplicationPause(true);
        byte[] frame = JsonConvert.DeserializeObject<List<byte[]>>(PlayerPrefs.GetString("BillingMessageQueue")).Single();
        Assert.Equal(10, frame[frame.Length - 1]);
        byte[] message = Encrypt.DecryptCommand(frame.Take(frame.Length - 1).ToArray());
        // [1 purchase][email length 0][token length 0 32][token][product length][product][1][1 consumable]
        Assert.Equal(new byte[] { 1, 0, 0, 32 }, message.Take(4));
        // Skipping 36 bytes passes the 4 header bytes and the 32-byte token. The next 10 is the
        // length of coins_3000, followed by the flags 1 and 1.
        Assert.Equal(new byte[] { 10 }.Concat(System.Text.Encoding.UTF8.GetBytes("coins_3000")).Concat(new byte[] { 1, 1 }), message.Skip(36));
    }

    [Fact]
    public void RateUsAsksAfterAFirstPlaceUntilAnswered()
    {
        Start();
        RateUsUIListener listener = Get<RateUsUIListener>("WinWindow");
        HUDDecorator.Instance.SetPlace(2);
        listener.Show();
        Frames(60);
        // A second place shows no rating window. A first place shows it within 60 frames.
        Assert.False(On("RateUsWindow"));
        HUDDecorator.Instance.SetPlace(1);
        listener.Show();
        Frames(60);
        Assert.True(On("RateUsWindow"));
        Get<RateUsUIView>("RateUsWindow").Btn_Later();
        Assert.False(On("RateUsWindow"));
        // Later is saved and stops Show from opening the window. ShowByPass opens it whatever the
        // saved state.
        Assert.Equal((int)RateUsState.Later, PlayerPrefs.GetInt("RateUsWindowState"));
        listener.Show();
        Frames(60);
        Assert.False(On("RateUsWindow"));
        RateUsUIController.Instance.ShowByPass();
        Assert.True(On("RateUsWindow"));
        Get<RateUsUIView>("RateUsWindow").Btn_Yes();
        // Yes is saved and makes the window unavailable.
        Assert.False(On("RateUsWindow") || RateUsUIController.Instance.IsAvailable);
        Assert.Equal((int)RateUsState.Yes, PlayerPrefs.GetInt("RateUsWindowState"));
    }

    [Fact]
    public void LanguageIsKeptSetAndPickedFromTheDropdown()
    {
        // The saved language is read on start, so the first tooltip comes in that language.
        PlayerPrefs.SetString("dLang", "ru");
        Start();
        ShowInfoButton gold = Get<ShowInfoButton>("GoldInfo");
        gold.BtnShowInfo();
        Assert.StartsWith("Золото", Tooltip());
        LocalizationController localization = LocalizationController.Instance;
        localization.SetDropdown(Get<Dropdown>("LanguageDropdown"));
        localization.SetLanguageUI(0);
        localization.SetLanguage("de");
        // SetLanguageUI(0) takes the dropdown's first entry and saves "en". After the
        // SetLanguage("de") call the saved value is still "en", and the tooltip reads in English.
        Assert.Equal("en", PlayerPrefs.GetString("dLang"));
        gold.BtnShowInfo();
        Assert.StartsWith("Gold", Tooltip());
    }

    [Fact]
    public void TooltipsShowTheirTextOnceAndCloseOnAClickOrAfterTenSeconds()
    {
        Start();
        Get<ShowInfoButton>("GoldInfo").BtnShowInfo();
        Frames(1);
        Assert.StartsWith("Gold:", Tooltip());
        Assert.Single(Find("Tooltips").GetComponentsInChildren<Text>());
        Get<ShowInfoButton>("EnergyInfo").BtnShowInfo();
        Frames(1);
        // Only one tooltip is open at a time: the second replaces the first.
        Assert.Equal(1, Find("Tooltips").transform.childCount);
        Assert.StartsWith("Each race costs energy", Tooltip());
        Input.PressButton("Mouse0");
        // A press of Mouse0 closes it within two frames.
        Frames(2);
        Assert.Null(Tooltip());
        // A locked tank's info shows once, and picks the tank each time.
        MenuManager.Instance.ShowMenu(1);
        Get<TankInfoButton>("TankInfo1").BtnShowInfo();
        Frames(1);
        Assert.StartsWith("This tank is locked", Tooltip());
        // Pressing a locked tank's info also makes that tank the player's tank.
        Assert.Equal(1, TankManager.Instance.GetPlayerTank());
        Frames(500);
        Assert.Null(Tooltip());
        Get<GarageManager>("Garage").ChangeTank(0);
        Get<TankInfoButton>("TankInfo1").BtnShowInfo();
        Frames(1);
        // The second press on the same info opens no tooltip, yet still sets tank 1 after
        // ChangeTank(0).
        Assert.Null(Tooltip());
        Assert.Equal(1, TankManager.Instance.GetPlayerTank());
    }

    [Fact]
    public void MenusSwitchPopUpsStayOverAndTheInputTypePicksTheControls()
    {
        Start();
        MenuManager menus = MenuManager.Instance;
        menus.ShowMenu(1);
        Assert.True(On("Garage") && !On("MainMenu"));
        menus.ShowMenu(6);
        // Menu 6 is a pop-up, so the garage stays on under it. ShowMenu(0) then hides both.
        Assert.True(On("NoGold") && On("Garage"));
        menus.HideMenu(6);
        menus.ShowMenu(0);
        Assert.True(On("MainMenu") && !On("Garage") && !On("NoGold"));
        // Tilt controls are the default. SetInputType(1) swaps them for buttons.
        Assert.True(On("GyroGUI") && !On("ButtonGUI"));
        HUDDecorator.Instance.SetInputType(1);
        Assert.True(!On("GyroGUI") && On("ButtonGUI"));
        // With buttons a race steers by the horizontal axis, not by tilt.
        Get<TCPConnect>("TCPConnect").StartRaceOffline();
        Frames(340);
        Transform tank = Tanks()[0].transform;
        float heading = tank.eulerAngles.y;
        Input.SetAcceleration(new Vector3(1f, 0f, 0f));
        Frames(25);
        // Full tilt for 25 frames leaves the heading unchanged.
        Assert.Equal(heading, tank.eulerAngles.y, 0);
        Input.SetAxis("Horizontal", -1f);
        Frames(25);
        // Adding 360 before the modulo keeps a left turn positive across the wrap. For example, a
        // heading of 10 that becomes 350 gives (10 − 350 + 360) % 360 = 20.
        Assert.InRange((heading - tank.eulerAngles.y + 360f) % 360f, 5f, 90f);
    }

    [Fact]
    public void SoundSwitchesAreKeptAndTheMixerFadesToRaceMusic()
    {
        // Saved before Start, so the mixer comes up with sound muted.
        Settings.SetIsSoundOn(false);
        Start(null, 100);
        Func<string, float> level = name =>
        {
            float v;
            // Reads an exposed mixer parameter in decibels. Below −70 counts as silent, and above
            // −1 as full.
            MainScene.Mixer.GetFloat(name, out v);
            return v;
        };
        Assert.True(On("SoundOff") && !On("MusicOff"));
        Assert.True(level("SoundLevel") < -70f && level("AllMusic") > -1f);
        SoundManager.Instance.MusicChange();
        Frames(100);
        // MusicChange turns music off and saves the choice, and the AllMusic level falls below
        // −70.
        Assert.True(On("MusicOff") && !Settings.GetIsMusicOn());
        Assert.True(level("AllMusic") < -70f);
        Assert.True(level("MenuMusicLevel") > -1f && level("RaceMusicLevel") < -70f);
        MenuManager.Instance.ShowMenu(5);
        Frames(100);
        // Menu 5 fades the menu music out and the race music in over 100 frames.
        Assert.True(level("MenuMusicLevel") < -70f && level("RaceMusicLevel") > -10f);
    }
}
