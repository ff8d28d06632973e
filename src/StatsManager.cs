/*
 * Holds each tank's unlock flags and upgrade levels and stores them in PlayerPrefs. Every tank has
 * a base part (isActive, Value) and an add part (isActiveAdd, ValueAdd), and the Sum getters
 * combine the two. Saved keys are built from the tank's and stat's positions in the arrays, while
 * the getters and setters look entries up by TankType and StatType. Saving and resetting write
 * PlayerPrefs only; the in-memory Tanks change only through LoadStats or the setters.
 */
using System;
using UnityEngine;

public class StatsManager : SingletonMonoBehaviour<StatsManager>
{
    public TankStat[] Tanks;
    /// <summary>
    /// Key prefix, e.g. tank index 2 and stat index 1 give state_2, state_2_add, state_2_1 and
    /// state_2_1_add.
    /// </summary>
    private const string SAVE_STATE_NAME = "state_";

    public void SaveStats()
    {
        // Keys use array positions, so reordering Tanks or a tank's Stats makes saved values load
        // into other entries.
        for (int i = 0; i < Tanks.Length; i++)
        {
            PlayerPrefs.SetInt(SAVE_STATE_NAME + i, Tanks[i].isActive ? 1 : 0);
            PlayerPrefs.SetInt(SAVE_STATE_NAME + i + "_add", Tanks[i].isActiveAdd ? 1 : 0);

            for (int j = 0; j < Tanks[i].Stats.Length; j++)
            {
                PlayerPrefs.SetInt(SAVE_STATE_NAME + i + "_" + j, Tanks[i].Stats[j].Value);
                PlayerPrefs.SetInt(SAVE_STATE_NAME + i + "_" + j + "_add", Tanks[i].Stats[j].ValueAdd);
            }
        }
        Debug.Log("SaveDone");
    }

    /// <summary>
    /// Clears only the add part in PlayerPrefs, turning add flags off and add levels to zero; base
    /// unlocks and levels stay.
    /// </summary>
    public void ResetAds()
    {
        for (int i = 0; i < Tanks.Length; i++)
        {
            PlayerPrefs.SetInt(SAVE_STATE_NAME + i + "_add", 0);

            for (int j = 0; j < Tanks[i].Stats.Length; j++)
            {
                PlayerPrefs.SetInt(SAVE_STATE_NAME + i + "_" + j + "_add", 0);
            }
        }
    }

    /// <summary>
    /// Locks every tank, sets each level to its MinValue and clears the add part, all in
    /// PlayerPrefs.
    /// </summary>
    public void ResetStats()
    {
        for (int i = 0; i < Tanks.Length; i++)
        {
            PlayerPrefs.SetInt(SAVE_STATE_NAME + i, 0);
            PlayerPrefs.SetInt(SAVE_STATE_NAME + i + "_add", 0);
            for (int j = 0; j < Tanks[i].Stats.Length; j++)
            {
                PlayerPrefs.SetInt(SAVE_STATE_NAME + i + "_" + j, Tanks[i].Stats[j].MinValue);
                PlayerPrefs.SetInt(SAVE_STATE_NAME + i + "_" + j + "_add", 0);
            }
        }
    }

    public void LoadStats()
    {
        for (int i = 0; i < Tanks.Length; i++)
        {
            // Only a stored 1 counts as unlocked; a missing key reads as 0, which means locked.
            Tanks[i].isActive = PlayerPrefs.GetInt(SAVE_STATE_NAME + i, 0) == 1;
            Tanks[i].isActiveAdd = PlayerPrefs.GetInt(SAVE_STATE_NAME + i + "_add", 0) == 1;
            for (int j = 0; j < Tanks[i].Stats.Length; j++)
            {
                // A missing level key falls back to MinValue, the same value ResetStats writes.
                Tanks[i].Stats[j].Value = PlayerPrefs.GetInt(SAVE_STATE_NAME + i + "_" + j, Tanks[i].Stats[j].MinValue);
                Tanks[i].Stats[j].ValueAdd = PlayerPrefs.GetInt(SAVE_STATE_NAME + i + "_" + j + "_add", 0);
            }
        }
        Debug.Log("LoadDone");
    }

    /// <summary>
    /// The first tank with a matching TankType decides; false when none matches.
    /// </summary>
    public bool GetActive(int tankType)
    {
        for (int i = 0; i < Tanks.Length; i++)
        {
            if (Tanks[i].TankType == tankType)
            {
                return Tanks[i].isActive;
            }
        }
        return false;
    }

    /// <summary>
    /// Only the first tank with this TankType is changed; an unknown type changes nothing.
    /// </summary>
    public void SetActive(int tankType, bool value)
    {
        for (int i = 0; i < Tanks.Length; i++)
        {
            if (Tanks[i].TankType == tankType)
            {
                Tanks[i].isActive = value;
                break;
            }
        }
    }

    public bool GetActiveAdd(int tankType)
    {
        for (int i = 0; i < Tanks.Length; i++)
        {
            if (Tanks[i].TankType == tankType)
            {
                return Tanks[i].isActiveAdd;
            }
        }
        return false;
    }

    public void SetActiveAdd(int tankType, bool value)
    {
        for (int i = 0; i < Tanks.Length; i++)
        {
            if (Tanks[i].TankType == tankType)
            {
                Tanks[i].isActiveAdd = value;
                break;
            }
        }
    }

    /// <summary>
    /// The tank counts as available when either the base flag or the add flag is set.
    /// </summary>
    public bool GetActiveSum(int tankType)
    {
        for (int i = 0; i < Tanks.Length; i++)
        {
            if (Tanks[i].TankType == tankType)
            {
                return Tanks[i].isActive || Tanks[i].isActiveAdd;
            }
        }
        return false;
    }

    public int GetValue(int tankType, StatType statType)
    {
        for (int i = 0; i < Tanks.Length; i++)
        {
            if (Tanks[i].TankType == tankType)
            {
                for (int j = 0; j < Tanks[i].Stats.Length; j++)
                {
                    if (Tanks[i].Stats[j].Type == statType)
                    {
                        // Clamping on read keeps a loaded out-of-range level within
                        // MinValue..MaxValue; 0 is returned when the tank or stat is not found.
                        return Mathf.Clamp(Tanks[i].Stats[j].Value, Tanks[i].Stats[j].MinValue,
                            Tanks[i].Stats[j].MaxValue);
                    }
                }
            }
        }
        return 0;
    }

    public void SetValue(int tankType, StatType statType, int value)
    {
        for (int i = 0; i < Tanks.Length; i++)
        {
            if (Tanks[i].TankType == tankType)
            {
                for (int j = 0; j < Tanks[i].Stats.Length; j++)
                {
                    if (Tanks[i].Stats[j].Type == statType)
                    {
                        // Unlike the getters, this loop does not stop at the first match, so every
                        // entry with this tank and stat type gets the clamped value.
                        Tanks[i].Stats[j].Value = Mathf.Clamp(value, Tanks[i].Stats[j].MinValue,
                            Tanks[i].Stats[j].MaxValue);
                    }
                }
            }
        }
    }

    public int GetValueAdd(int tankType, StatType statType)
    {
        for (int i = 0; i < Tanks.Length; i++)
        {
            if (Tanks[i].TankType == tankType)
            {
                for (int j = 0; j < Tanks[i].Stats.Length; j++)
                {
                    if (Tanks[i].Stats[j].Type == statType)
                    {
                        // Returned unclamped: SetValueAdd clamps on write, but LoadStats does not.
                        return Tanks[i].Stats[j].ValueAdd;
                    }
                }
            }
        }
        return 0;
    }

    public void SetValueAdd(int tankType, StatType statType, int value)
    {
        for (int i = 0; i < Tanks.Length; i++)
        {
            if (Tanks[i].TankType == tankType)
            {
                for (int j = 0; j < Tanks[i].Stats.Length; j++)
                {
                    if (Tanks[i].Stats[j].Type == statType)
                    {
                        // ValueAdd is clamped between zero and MaxValue, so the add part alone
                        // never exceeds MaxValue.
                        Tanks[i].Stats[j].ValueAdd = Mathf.Clamp(value, 0, Tanks[i].Stats[j].MaxValue);
                    }
                }
            }
        }
    }

    public int GetValueSum(int tankType, StatType statType)
    {
        for (int i = 0; i < Tanks.Length; i++)
        {
            if (Tanks[i].TankType == tankType)
            {
                for (int j = 0; j < Tanks[i].Stats.Length; j++)
                {
                    if (Tanks[i].Stats[j].Type == statType)
                    {
                        // The sum is clamped, e.g. MinValue 0, MaxValue 5, Value 3 and ValueAdd 4
                        // give 7, returned as 5.
                        return Mathf.Clamp(Tanks[i].Stats[j].Value + Tanks[i].Stats[j].ValueAdd,
                            Tanks[i].Stats[j].MinValue, Tanks[i].Stats[j].MaxValue);
                    }
                }
            }
        }
        return 0;
    }

    public int GetMaxValue(int tankType, StatType statType)
    {
        for (int i = 0; i < Tanks.Length; i++)
        {
            if (Tanks[i].TankType == tankType)
            {
                for (int j = 0; j < Tanks[i].Stats.Length; j++)
                {
                    if (Tanks[i].Stats[j].Type == statType)
                    {
                        return Tanks[i].Stats[j].MaxValue;
                    }
                }
            }
        }
        return 0;
    }

    public int GetMinValue(int tankType, StatType statType)
    {
        for (int i = 0; i < Tanks.Length; i++)
        {
            if (Tanks[i].TankType == tankType)
            {
                for (int j = 0; j < Tanks[i].Stats.Length; j++)
                {
                    if (Tanks[i].Stats[j].Type == statType)
                    {
                        return Tanks[i].Stats[j].MinValue;
                    }
                }
            }
        }
        return 0;
    }

    public string GetCost(int tankType, StatType statType)
    {
        for (int i = 0; i < Tanks.Length; i++)
        {
            if (Tanks[i].TankType == tankType)
            {
                for (int j = 0; j < Tanks[i].Stats.Length; j++)
                {
                    if (Tanks[i].Stats[j].Type == statType)
                    {
                        // Costs are indexed by level, so StatCost needs an entry at every index up
                        // to MaxValue; the cost returned is for the next level, e.g. level 2 of 5
                        // returns StatCost[3].
                        int max = Tanks[i].Stats[j].MaxValue;
                        int now = Mathf.Clamp(Tanks[i].Stats[j].Value, Tanks[i].Stats[j].MinValue, Tanks[i].Stats[j].MaxValue);
                        if (now < max)
                        {
                            return Tanks[i].Stats[j].StatCost[now + 1].ToString();
                        }
                        // Max means no further upgrade; the :( below means the tank or stat was
                        // not found.
                        return "Max";
                    }
                }
            }
        }
        return ":(";
    }

    public string GetTankCost(int tankType)
    {
        for (int i = 0; i < Tanks.Length; i++)
        {
            if (Tanks[i].TankType == tankType)
            {
                // Returns the cost as text, or :( when no tank has this TankType.
                return Tanks[i].TankCost.ToString();
            }
        }
        return ":(";
    }
}
