/*
 * Shows one entry in a tank selection list. When its type matches the selected tank, it highlights
 * the entry with the podium and the on sprite, and it shows a lock while the tank is not owned.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class TankCell
{
    [SerializeField]
    private int _tankType = 0;
    [SerializeField]
    private string _name = "Some tank";

    [SerializeField]
    private GameObject _lockImage;
    [SerializeField]
    private GameObject _podium;
    [SerializeField]
    private Image _targetImage;
    [SerializeField]
    private Sprite _onSprite;
    [SerializeField]
    private Sprite _offSprite;

    public int GetTypeOfTank()
    {
        return _tankType;
    }

    public void Refresh(int actualTankType, bool isOwned)
    {
        // The podium and the sprite follow the same type comparison, so an entry shows as selected
        // only when it matches actualTankType.
        _podium.SetActive(_tankType == actualTankType);
        // The lock image is shown while the tank is not owned.
        _lockImage.SetActive(!isOwned);
        _targetImage.sprite = _tankType == actualTankType ? _onSprite : _offSprite;
    }
}
