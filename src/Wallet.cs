using System;
using UnityEngine;

/// <summary>
/// The player's gold, kept in PlayerPrefs. OnGoldChanged is raised after every change.
/// </summary>
public static class Wallet
{
    private const string GOLD_KEY = "Gold";

    public static event Action OnGoldChanged;

    public static int Gold
    {
        get { return PlayerPrefs.GetInt(GOLD_KEY, 0); }
        private set
        {
            PlayerPrefs.SetInt(GOLD_KEY, value);
            if (OnGoldChanged != null)
            {
                OnGoldChanged();
            }
        }
    }

    public static void AddGold(int value)
    {
        Gold += value;
    }

    public static bool CanBuy(int cost)
    {
        return Gold >= cost;
    }

    /// <summary>
    /// Takes the cost and returns true, or takes nothing and returns false when the gold is short.
    /// </summary>
    public static bool Buy(int cost)
    {
        if (!CanBuy(cost))
        {
            return false;
        }
        Gold -= cost;
        return true;
    }
}
