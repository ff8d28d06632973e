// The start: the main scene as the editor would hold it (managers, menus, HUD, garage, podium, shop,
// tooltips, sound), built under an inactive root that is then activated.
using System;
using System.Collections.Generic;
using System.Linq;
using Advertise;
using Core.Configurations;
using Core.ContinuousEffects;
using GameNotification;
using GameNotification.Concrete;
using GameNotification.Concrete.Buttons;
using GameUI.Misc;
using GameUI.RateUs;
using GameUI.Shop;
using Localization;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;
using static Host;

public static class MainScene
{
    private static readonly StatType[] StatTypes = (StatType[])Enum.GetValues(typeof(StatType));

    public static void Build()
    {
        // The root stays inactive while everything is built, so no component added below it gets
        // Awake or OnEnable before all its references are set; activating it is the last step of
        // Build.
        GameObject root = Go("Main");
        root.SetActive(false);
        // The MainCamera tag is what Camera.main looks up.
        Go("Main Camera", root.transform, 0f, 5f, -10f).tag = "MainCamera";
        Transform managers = Go("Managers", root.transform).transform;
        Transform canvas = Go("Canvas", root.transform, ui: true).transform;

        // Menus, by the indices the scripts open: 4 is MenuID.WinWindow.
        GameObject main = Ui("MainMenu", canvas);
        GameObject garage = Ui("Garage", canvas, false);
        GameObject podium = Ui("Podium", canvas, false);
        GameObject shop = Ui("Shop", canvas, false);
        GameObject win = Ui("WinWindow", canvas, false);
        GameObject hud = Ui("HUDCanvas", canvas, false);
        GameObject noGold = Ui("NoGold", canvas, false);
        GameObject rateUs = Ui("RateUsWindow", canvas, false);
        GameObject noEnergy = Ui("NoEnergy", canvas, false);
        // The order of this array gives the menu indices: MainMenu 0, Garage 1, Podium 2, Shop 3,
        // WinWindow 4, HUDCanvas 5, NoGold 6, RateUsWindow 7, NoEnergy 8. Inserting or moving an
        // entry shifts every later index, including the 7 given to RateUsUIController.
        Add<MenuManager>(Go("MenuManager", managers),
            "_menuUnits", new[] { Menu(main), Menu(garage), Menu(podium), Menu(shop), Menu(win, true), Menu(hud),
                Menu(noGold, true), Menu(rateUs, true), Menu(noEnergy, true) },
            "GyroGUI", Ui("GyroGUI", hud.transform), "ButtonGUI", Ui("ButtonGUI", hud.transform));

        // Main menu: gold, energy, play and track buttons, sound and language.
        Transform m = main.transform;
        // The gold bar stays over every menu.
        Transform gold = Ui("Gold", canvas).transform;
        Add<GoldUIView>(gold.gameObject, "_label", Txt("GoldText", gold));
        // Finds GoldText by name, so it must come after the gold label above has created that
        // object.
        Add<ShowInfoButton>(Ui("GoldInfo", gold), "_bodyKey", "Tooltip.Gold", "_targetTrans", Find("GoldText").transform);
        Transform energy = Ui("EnergyPanel", m).transform;
        // Five cells, named EnergyCell1 to EnergyCell5.
        GameObject[] energyCells = Enumerable.Range(1, 5).Select(i => Ui("EnergyCell" + i, energy)).ToArray();
        Add<EnergyManager>(Go("Energy", managers), "textTime", Txt("EnergyTime", energy), "fullCells", energyCells);
        Add<ShowInfoButton>(Ui("EnergyInfo", energy), "_bodyKey", "Tooltip.Energy");
        Button playOnline = Btn("PlayOnline", m);
        Button[] trackButtons = Enumerable.Range(1, 3).Select(i => Btn("Track" + i, m)).ToArray();
        Image[] trackImages = Enumerable.Range(1, 3).Select(i => Img("Track" + i + "Bg", m)).ToArray();
        Add<TrackLoader>(Go("TrackLoader", managers), "_trackBackgroundImages", trackImages, "_trackButtons", trackButtons,
            "_otherButtons", new Button[0], "_waitingText", Ui("WaitingText", m, false));
        Add<TCPConnect>(Go("TCPConnect", managers));
        Dropdown languages = Ui("LanguageDropdown", m).AddComponent<Dropdown>();
        languages.options = new List<Dropdown.OptionData> { new Dropdown.OptionData("en"), new Dropdown.OptionData("ru") };
        Add<LocalizationController>(Go("Localization", managers));
        // Race music starts at -80, the same value passed as _volumeOfRaceMusic, while the menu
        // and overall levels start at 0.
        Mixer = new AudioMixer(new Dictionary<string, float> { { "AllMusic", 0f }, { "MenuMusicLevel", 0f }, { "RaceMusicLevel", -80f }, { "SoundLevel", 0f } });
        Add<SoundManager>(Go("Sound", managers), "_audioMixer", Mixer, "_speedOfChangeMusic", 2f, "_volumeOfRaceMusic", -80f,
            "_soundOff", new[] { Ui("SoundOff", m, false) }, "_musicOff", new[] { Ui("MusicOff", m, false) }, "_HUDCanvas", hud);

        // The config check and its windows.
        GameObject noInternet = Ui("NoInternetWindow", canvas, false);
        GameObject update = Ui("UpdateWindow", canvas, false);
        // The play button must already exist here, since it is the one button handed to Verify in
        // _nextButtons.
        Add<Verify>(Go("Verify", managers), "_version", "1.0",
            "_noInternetWindow", noInternet, "_noInternetMessage", Txt("NoInternetMessage", noInternet.transform),
            "_noInternetButtonText", Txt("NoInternetButtonText", noInternet.transform),
            "_updateWindow", update, "_updateMessage", Txt("UpdateMessage", update.transform),
            "_updateButtonText", Txt("UpdateButtonText", update.transform), "_nextButtons", new[] { playOnline });

        // Tanks, their stats (levels 0 to 5) and configs.
        Add<TankManager>(Go("TankManager", managers), "_tankPrefs", Prefabs.Tanks);
        // Tank 0 costs 0, tank 1 costs 1000 and tank 2 costs 600. These types are the same indices
        // as the three garage cells and Prefabs.Tanks.
        Add<StatsManager>(Go("StatsManager", managers), "Tanks", new[] { Stats(0, 0), Stats(1, 1000), Stats(2, 600) });
        Add<ConfigController>(Go("ConfigController", managers));
        Add<ContinuousEffectsController>(Go("Effects", managers));

        // Race HUD and the win window.
        Transform h = hud.transform;
        Transform pu = Ui("PowerUps", h).transform;
        // One inactive button per PUType, in the order of Enum.GetNames, named for example PU_
        // plus the member name.
        GameObject[] powerUps = Enum.GetNames(typeof(PUType)).Select(n => PowerUpButton("PU_" + n, pu)).ToArray();
        Transform w = win.transform;
        Add<HUDDecorator>(Go("HUD", managers), "_noWiFi", Ui("NoWiFi", h, false), "_pause", Ui("PauseWindow", h, false),
            "_healthBarRectTransform", Ui("HealthBar", h).transform, "_textTime", Txt("RaceTime", h), "_finalTime", Txt("FinalTime", w),
            "_finalRounds", Txt("FinalRounds", w), "_placeText", Txt("Place", h), "_startTimerText", Txt("StartTimer", h),
            "_waitingWindow", Ui("WaitingWindow", h, false), "_pingWindow", Ui("PingWindow", h, false),
            "_fragsText", Txt("Frags", h, "0"), "_accuracyText", Txt("Accuracy", h, "0%"), "_prizeText", Txt("Prize", w),
            "_finalPlaceGO", Enumerable.Range(1, 4).Select(i => Ui("Place" + i, w, false)).ToArray(), "_powerUpsBtns", powerUps);
        Add<RateUsUIListener>(win);
        Add<RateUsUIController>(Go("RateUsController", managers), "_menuID", 7);
        Add<RateUsUIView>(rateUs);

        // Garage: stat rows with six cells, the tank cells, buy and ad buttons, tooltips.
        Transform g = garage.transform;
        // StatTypes drives the garage rows, the tooltips below, the podium rows and the per-tank
        // stats, so all of them line up by stat type.
        StatMain[] stats = StatTypes.Select(t => Set(new StatMain(), "_parentStat", StatRow("Stat" + t, g, "Plus"),
            "_name", t.ToString(), "_statType", t)).ToArray();
        TankCell[] cells = Enumerable.Range(0, 3).Select(i =>
        {
            Transform c = Ui("TankCell" + i, g).transform;
            return Set(new TankCell(), "_tankType", i, "_name", "Tank " + i, "_lockImage", Ui("Lock" + i, c),
                "_podium", Ui("Podium" + i, c), "_targetImage", Img("TankImage" + i, c));
        }).ToArray();
        GameObject notOwned = Ui("NotOwned", g);
        Buttons buttons = Set(new Buttons(), "_buyedButtons", Ui("Owned", g), "_nonBuyedButtons", notOwned,
            "_tankCostText", Txt("TankCost", notOwned.transform), "_startForWatchButton", Ui("StartForWatch", g), "_watchButton", Ui("WatchTank", g));
        GarageManager garageManager = Add<GarageManager>(garage, "_stats", stats, "_tanks", cells, "_buttons", buttons);
        // Finds Podium0 to Podium2 by the names the tank cells gave them, so this has to follow
        // the cells.
        Add<TanksRotator>(Ui("GaragePodiums", g), "_podiumTrans", cells.Select((c, i) => Find("Podium" + i).transform).ToArray(),
            "_sens", 100f, "_stopSpeed", 5f);
        foreach (StatType t in StatTypes)
        {
            // The tooltip key reads Acceleration even though the stat member is named Axeleration.
            Add<ShowInfoButton>(Ui("Info" + t, g), "_bodyKey", "Tooltip." + (t == StatType.Axeleration ? "Acceleration" : t.ToString()));
        }
        // Starts at 1, so tank 0, the one that costs 0, gets no info button.
        for (int i = 1; i < 3; i++)
        {
            // Copied because a for loop shares one variable across iterations; without the copy,
            // every listener would see the final value 3.
            int tank = i;
            UnityEvent select = new UnityEvent();
            select.AddListener(() => garageManager.ChangeTank(tank));
            Add<TankInfoButton>(Ui("TankInfo" + i, g), "_tankID", i, "_category", "TankInfo" + i, "_showOneTime", true,
                "_bodyKey", "Tooltip.TankLocked", "_completeEvent", select);
        }

        // Podium: one tank shown at a time, its stat rows and price.
        Transform p = podium.transform;
        PodiumManager.Stat[] podiumStats = StatTypes.Select(t =>
        {
            GameObject row = StatRow("PStat" + t, p, "Buy");
            // The cost text and buy button are found by the names StatRow gives them. The cells
            // are filtered by the name Cell, which leaves out the cost text and the button and
            // keeps the six cells.
            return Set(new PodiumManager.Stat(), "_name", t.ToString(), "_type", t, "_costText", row.transform.Find("PStat" + t + "Cost").GetComponent<Text>(),
                "_cellsEmpty", Enumerable.Range(0, row.transform.childCount).Select(i => row.transform.GetChild(i).gameObject).Where(c => c.name == "Cell").ToArray(),
                "_costButton", row.transform.Find("PStat" + t + "Buy").GetComponent<Button>());
        }).ToArray();
        // Each podium tank gets a Podium_Rot child.
        Add<PodiumManager>(podium, "_locks", Enumerable.Range(0, 3).Select(i => Ui("PodiumLock" + i, p)).ToArray(),
            "_tanks", Enumerable.Range(0, 3).Select(i => { GameObject t = Go("PodiumTank" + i, p); Go("Podium_Rot", t.transform); return t; }).ToArray(),
            "_rotationSpeed", 5f, "_rotationSens", 10f, "_stats", podiumStats, "_tankCostText", Txt("PodiumTankCost", p),
            "_startRaceWindow", Ui("PodiumStart", p), "_startRaceForWatchWindow", Ui("PodiumStartForWatch", p),
            "_startRaceAfterWatchingBtn", Ui("PodiumAfterWatch", p));
        AdButton("AdUpgrade", p);

        // Shop: one view per coin pack of the store's list, and coins for an ad.
        foreach (UM_InAppProduct product in UM_InAppPurchaseManager.InAppProducts)
        {
            string id = product.id;
            Transform v = Ui(id, shop.transform).transform;
            Add<ShopCoinsUIView>(v.gameObject, "_labelName", Txt(id + "_name", v), "_labelPrice", Txt(id + "_price", v),
                "_imageItem", Img(id + "_icon", v), "_inappID", id, "_labelCount", Txt(id + "_count", v));
        }
        AdButton("AdCoins", shop.transform);
        AdButton("AdEnergy", noEnergy.transform);
        // Shade is looked up by name right after it is made, then given the Image.
        Add<DigustingScript>(Ui("Shade", canvas), "_window", noEnergy, "_image", Find("Shade").AddComponent<Image>());

        // Ads, store, tooltips.
        Add<AdvertiseService>(Go("Ads", managers));
        Add<WalletBiling>(Go("WalletBiling", managers));
        Add<InAppListener>(Go("InAppListener", managers));
        Add<BillingManager>(Go("Billing", managers));
        InfoNotificationUIController tooltips = Add<InfoNotificationUIController>(Go("InfoController", managers),
            "_container", Ui("Tooltips", canvas).transform);
        Add<ViewFactory>(Go("ViewFactory", managers), "_infoView", Prefabs.InfoView, "_infoController", tooltips);

        // The example scripts: the wheel and the two tweens.
        Transform ex = Go("Examples", root.transform, -300f, 0f, 0f).transform;
        GameObject wheel = Go("Wheel", ex);
        wheel.AddComponent<Rigidbody>().useGravity = false;
        Add<ExampleWheelController>(wheel, "acceleration", 20f, "motionVectorRenderer", Prefabs.Renderer(wheel, "WheelMotion"));
        Add<Basics>(Go("Basics", ex), "cubeA", Go("CubeA", ex).transform, "cubeB", Go("CubeB", ex, 3f).transform);
        Add<Sequences>(Go("Sequences", ex), "target", Go("SeqTarget", ex, 6f).transform);

        // Activation comes only after every component and reference is in place.
        root.SetActive(true);
    }

    public static AudioMixer Mixer;

    private static MenuManager.MenuUnit Menu(GameObject menu, bool popUp = false)
    {
        return Set(new MenuManager.MenuUnit(), "_name", menu.name, "_menuGO", menu, "_isPopUp", popUp);
    }

    /// <summary>
    /// Every stat runs from level 0 to 5. StatCost holds six costs, one per level, matching the six
    /// cells of a stat row.
    /// </summary>
    private static TankStat Stats(int type, int cost)
    {
        return new TankStat
        {
            TankType = type,
            TankCost = cost,
            Stats = StatTypes.Select(t => new TankStat.Stat { Type = t, MinValue = 0, MaxValue = 5, StatCost = new[] { 0, 50, 100, 200, 400, 800 } }).ToArray()
        };
    }

    // A row: its cost text, its button, then six cells with their blue and green parts.
    private static GameObject StatRow(string name, Transform parent, string button)
    {
        GameObject row = Ui(name, parent);
        Txt(name + "Cost", row.transform);
        Btn(name + button, row.transform);
        // Six cells per row. The cost text and button come first, so a row's first two children
        // are never cells.
        for (int i = 0; i < 6; i++)
        {
            Transform cell = Ui("Cell", row.transform).transform;
            Ui("Cell_Blue", cell);
            Img("Cell_Green", cell);
        }
        return row;
    }

    private static GameObject PowerUpButton(string name, Transform parent)
    {
        // Power-up buttons start inactive.
        GameObject b = Ui(name, parent, false);
        b.AddComponent<Image>();
        b.AddComponent<Button>();
        b.AddComponent<PowerUpBtn>();
        return b;
    }

    private static void AdButton(string name, Transform parent)
    {
        Button b = Btn(name, parent);
        Add<AdButton>(b.gameObject, "_checkRewardAvailability", true, "_button", b);
    }

    private static GameObject Ui(string name, Transform parent, bool active = true)
    {
        GameObject go = Go(name, parent, ui: true);
        go.SetActive(active);
        return go;
    }

    private static Text Txt(string name, Transform parent, string text = "")
    {
        Text t = Ui(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    private static Button Btn(string name, Transform parent)
    {
        GameObject b = Ui(name, parent);
        b.AddComponent<Image>();
        return b.AddComponent<Button>();
    }

    private static Image Img(string name, Transform parent)
    {
        return Ui(name, parent).AddComponent<Image>();
    }
}
