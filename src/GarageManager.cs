/*
 * Drives the garage screen, where the player buys tanks and raises stat levels with gold or by
 * watching ads. Every purchase or change of tank writes through StatsManager and then calls
 * Refresh, which reloads the saved stats and redraws the buttons, tank cells and stat rows for the
 * tank TankManager holds as the player's. At the end of each Refresh one stat that is not yet full
 * is picked and made to flash through a coroutine; AddValueSome later raises the ad level of that
 * flashing stat. _fading and _oldStatMain hold the running flash and its stat between calls.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class GarageManager : MonoBehaviour
{
    [SerializeField]
    private StatMain[] _stats;
    [SerializeField]
    private TankCell[] _tanks;
    [SerializeField]
    private Buttons _buttons;
    private StatsManager _statsManager;
    private TankManager _tankManager;
    [SerializeField]
    private StatMain _oldStatMain;
    /// <summary>
    /// Handle of the running flash coroutine, kept so the next Refresh can stop it before it starts
    /// another one.
    /// </summary>
    private IEnumerator _fading;

    private void Awake()
    {
        _statsManager = StatsManager.Instance;
        _tankManager = TankManager.Instance;
        
        for (int i = 0; i < _stats.Length; i++)
        {
            _stats[i].SetStat();
        }
    }

	private void OnEnable ()
	{
        Refresh();
        // The first Refresh loads the saved stats, so tank 0 is marked owned on fresh data before
        // the save; the second Refresh redraws the screen with that flag set.
        _statsManager.SetActive(0, true);
        _statsManager.SaveStats();
        Refresh();
    }

    private void Refresh()
    {
        _statsManager.LoadStats();

        int tankType = _tankManager.GetPlayerTank();

        // Both flags are passed negated, so true means the tank is not owned, or is not unlocked
        // by an ad.
        _buttons.Refresh(!_statsManager.GetActive(tankType), !_statsManager.GetActiveAdd(tankType), _statsManager.GetTankCost(tankType));

        for (int i = 0; i < _tanks.Length; i++)
        {
            _tanks[i].Refresh(tankType, _statsManager.GetActive(_tanks[i].GetTypeOfTank()));
        }

        for (int i = 0; i < _stats.Length; i++)
        {
            StatType statType = _stats[i].GetStatType();
            int statValue = _statsManager.GetValue(tankType, statType);
            int statValueAdd = _statsManager.GetValueAdd(tankType, statType);
            string cost = _statsManager.GetCost(tankType, statType);
            _stats[i].Refresh(statValue, statValueAdd, cost, !_statsManager.GetActive(tankType), _statsManager.GetMaxValue(tankType, statType));
        }

        // Runs last, after every stat row is updated, so that IsFull and GetAdCells see the new
        // values.
        GetRandomNum();
    }

    public void AddValue(int statNum)
    {
        StatType statType = (StatType)statNum;

        // Stays 0 when no stat row has this type, which makes the upgrade free; if several rows
        // match, the cost of the last one is used.
        int cost = 0;

        for (int i = 0; i < _stats.Length; i++)
        {
            if (_stats[i].GetStatType() == statType)
            {
                cost = _stats[i].GetCost();

                // Gold is checked before the max level, so a full stat with too little gold still
                // opens menu 6.
                if (!Wallet.CanBuy(cost))
                {
                    MenuManager.Instance.ShowMenu(6);
                    return;
                }
            }
        }

        int tankType = _tankManager.GetPlayerTank();
        int statValue = _statsManager.GetValue(tankType, statType);
        int maxStatValue = _statsManager.GetMaxValue(tankType, statType);

        if (statValue < maxStatValue)
        {
            Wallet.Buy(cost);
            _statsManager.SetValue(tankType, statType, statValue + 1);
            _statsManager.SaveStats();
            Refresh();
        }
    }

    public void AddValueAd (int statNum)
    {
        StatType statType = (StatType)statNum;

        int tankType = _tankManager.GetPlayerTank();
        int statValue = _statsManager.GetValueAdd(tankType, statType);
        int maxStatValue = _statsManager.GetMaxValue(tankType, statType);

        if (statValue < maxStatValue)
        {
            _statsManager.SetValueAdd(tankType, statType, statValue + 1);
            _statsManager.SaveStats();
            // Clearing this stops the next flash cleanup from turning off this stat's flash.
            _oldStatMain = null;
            Refresh();
        }
    }

    public void AddValueSome ()
    {
        // Acts only while a flash is running, because Fading is the only code that sets this field
        // to a stat.
        if (_oldStatMain == null) return;
        AddValueAd((int)_oldStatMain.GetStatType());
    }

    public void ClearAll()
    {
        _statsManager.ResetStats();
        Refresh();
    }

    public void ClearAds()
    {
        _statsManager.ResetAds();
        Refresh();
    }

    public void ChangeTank(int newTankType)
    {
        _tankManager.SetPlayerTank((byte)newTankType);
        Refresh();
    }

    public void BuyTank()
    {
        if (!Wallet.CanBuy(_buttons.GetTankCost()))
        {
            MenuManager.Instance.ShowMenu(6);
            return;
        }

        int currentTank = _tankManager.GetPlayerTank();
        _statsManager.SetActive(currentTank, true);
        // The tank is marked owned and saved before the gold is taken.
        _statsManager.SaveStats();

        Wallet.Buy(_buttons.GetTankCost());

        Refresh();
    }

    public void WatchTank()
    {
        int currentTank = _tankManager.GetPlayerTank();
        _statsManager.SetActiveAdd(currentTank, true);
        _statsManager.SaveStats();

        Refresh();
    }

    private void GetRandomNum()
    {
        int countOfAds = 0;
        int actualTank = _tankManager.GetPlayerTank();
        List<StatMain> forRandom = new List<StatMain>();
        for (int i = 0; i < _stats.Length; i++)
        {
            if (!_stats[i].IsFull(actualTank))
            {
                forRandom.Add(_stats[i]);
            }
            countOfAds += _stats[i].GetAdCells();
        }

		if (forRandom.Count == 0) 
		{
            if (_fading != null)
            {
                StopCoroutine(_fading);
                _fading = null;
                if (_oldStatMain != null)
                {
                    _oldStatMain.SetFlash(false, actualTank);
                    _oldStatMain = null;
                }
            }
            return;
		}

        // The seed depends only on the day of the month, the tank type and the number of ad cells.
        // The same stat is therefore picked on every refresh until one of these changes. For
        // example, day 15, tank 2 and 3 ad cells give seed 33; for tank 0 only the ad count
        // matters.
        System.Random rand = new System.Random((DateTime.Now.Day * actualTank) + countOfAds);

        int num = rand.Next(0, forRandom.Count);

        if (_fading != null)
        {
            StopCoroutine(_fading);
            _fading = null;
            if (_oldStatMain != null)
            {
                _oldStatMain.SetFlash(false, actualTank);
                _oldStatMain = null;
            }
        }

        // The flash runs only for a tank the player owns.
        if (_statsManager.GetActive(actualTank))
        {
            _fading = Fading(forRandom[num], actualTank);
            StartCoroutine(_fading);
        }
    }

    private IEnumerator Fading(StatMain stat, int actualTank)
    {
        bool flash = true;
        _oldStatMain = stat;
        while (true)
        {
            // Toggles the highlight on and off every 0.2 s until the coroutine is stopped.
            yield return new WaitForSeconds(0.2f);
            stat.SetFlash(flash, actualTank);
            flash = !flash;
        }
    }
}
