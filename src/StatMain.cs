/*
 * Drives upgrade-stat rows: each StatMain finds its cost text, button and child cells under a row
 * object, then paints the cells from the counts passed to Refresh. StatCell switches one cell
 * between empty, filled, ad-marked and hidden by toggling its two child images, and remembers that
 * state. The count, IsFull and SetFlash methods read the remembered state back. SetStat must run
 * once before any other StatMain call, since it fills in the cost text, the button and the cell
 * list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StatCell
{
    private GameObject _parentCell;
    private GameObject _fullCell;
    private GameObject _adCell;

    private CellState _actualState;

    public StatCell(GameObject parentCell)
    {
        _parentCell = parentCell;
        // Both child objects must exist, or the lookup yields null and reading gameObject throws.
        _fullCell = _parentCell.transform.Find("Cell_Blue").gameObject;
        _adCell = _parentCell.transform.Find("Cell_Green").gameObject;
    }

    public void SetCell(CellState state)
    {
        switch (state)
        {
            case CellState.empty:
                _parentCell.SetActive(true);
                _fullCell.SetActive(false);
                _adCell.SetActive(false);
                break;
            case CellState.full:
                _parentCell.SetActive(true);
                _fullCell.SetActive(true);
                _adCell.SetActive(false);
                break;
            case CellState.ad:
                _parentCell.SetActive(true);
                _fullCell.SetActive(false);
                _adCell.SetActive(true);
                break;
            case CellState.noActive:
                _parentCell.SetActive(false);
                break;
            default:
                break;
        }
        // Stored for every state, including values the switch ignores.
        _actualState = state;
    }

    public CellState GetCellState()
    {
        return _actualState;
    }
}

[Serializable]
public class StatMain
{
    [SerializeField]
    private GameObject _parentStat;
    [SerializeField]
    private string _name = "Stat name";
    [SerializeField]
    private StatType _statType;

    private Button _button;
    private Text _costText;
    private List<StatCell> _statCells = new List<StatCell>();


    public int GetCost()
    {
        // Throws if the cost text is not an integer, so SetStat and a numeric Refresh must come
        // first.
        return int.Parse(_costText.text);
    }
    public StatType GetStatType()
    {
        return _statType;
    }

    public void SetStat()
    {
        _costText = _parentStat.GetComponentInChildren<Text>();
        _button = _parentStat.GetComponentInChildren<Button>();
        for (int i = 0; i < _parentStat.transform.childCount; i++)
        {
            // Only direct children named exactly "Cell" count, in hierarchy order, and that order
            // is the index used by Refresh and SetFlash.
            if (_parentStat.transform.GetChild(i).name == "Cell")
            {
                _statCells.Add(new StatCell(_parentStat.transform.GetChild(i).gameObject));
            }
        }
    }

    public void Refresh(int fullCells, int adCells, string cost, bool isLocked, int maxCells)
    {
        _costText.text = cost;
        // Upgrading is allowed only while below the maximum and not locked.
        _button.interactable = fullCells < maxCells && !isLocked;
        for (int i = 0; i < _statCells.Count; i++)
        {
            // The full test comes first and uses <=, so indices 0 through fullCells are full.
            // Example with six cells, fullCells 2, adCells 1, maxCells 4: indices 0-2 are full, 3
            // is ad, 4 is empty and 5 is hidden.
            if (i <= fullCells)
            {
                _statCells[i].SetCell(CellState.full);
            }
            else if (i > maxCells)
            {
                _statCells[i].SetCell(CellState.noActive);
            }
            else if (i > fullCells && i <= fullCells + adCells)
            {
                _statCells[i].SetCell(CellState.ad);
            }
            else
            {
                _statCells[i].SetCell(CellState.empty);
            }
        }
    }

    public bool IsFull(int tankType)
    {
        // True when the cell at the tank's maximum index is full, ad or hidden; GetMaxValue must
        // return an index inside the cell list.
        return _statCells[StatsManager.Instance.GetMaxValue(tankType, GetStatType())].GetCellState() != CellState.empty;
    }

    public int GetFullCells()
    {
        int count = 0;
        for (int i = 0; i < _statCells.Count; i++)
        {
            // Ad-marked cells count as filled here.
            if (_statCells[i].GetCellState() != CellState.empty && _statCells[i].GetCellState() != CellState.noActive)
                count++;
        }
        return count;

    }

    public int GetAdCells()
    {
        int count = 0;
        for (int i = 0; i < _statCells.Count; i++)
        {
            if (_statCells[i].GetCellState() == CellState.ad)
                count++;
        }
        return count;

    }

    public void SetFlash(bool state, int tankType)
    {
        // Turning the flash on marks the first empty cell as ad. Turning it off clears the highest
        // ad cell at or below the maximum index, so each call adds or removes at most one cell.
        if (state)
        {
            for (int i = 0; i < _statCells.Count; i++)
            {
                if (_statCells[i].GetCellState() == CellState.empty)
                {
                    _statCells[i].SetCell(CellState.ad);
                    break;
                }
            }
        }
        else
        {
            for (int i = StatsManager.Instance.GetMaxValue(tankType, _statType); i >= 0; i--)
            {
                if (_statCells[i].GetCellState() == CellState.ad)
                {
                    _statCells[i].SetCell(CellState.empty);
                    break;

                }
            }
        }
    }
}
