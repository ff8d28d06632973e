/*
 * Shows either the owned-tank or the purchase button group, and either the normal or the ad-watch
 * start button, based on two lock flags. It also writes the tank price into a text field and reads
 * it back from there.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
[Serializable]
public class Buttons
{
    [SerializeField]
    private GameObject _buyedButtons;
    [SerializeField]
    private GameObject _nonBuyedButtons;
    [SerializeField]
    private Text _tankCostText;
    [SerializeField]
    private GameObject _startForWatchButton;
    [SerializeField]
    private GameObject _watchButton;

    public void Refresh(bool isLocked, bool isLockedAd, string tankCost)
    {
        _buyedButtons.SetActive(!isLocked);
        _nonBuyedButtons.SetActive(isLocked);
        _tankCostText.text = tankCost;
        _startForWatchButton.SetActive(!isLockedAd);
        _watchButton.SetActive(isLockedAd);
    }
    public int GetTankCost()
    {
        // Throws a FormatException if the shown text is not a plain integer, so Refresh must have
        // written a numeric cost first.
        return int.Parse(_tankCostText.text);
    }
}
