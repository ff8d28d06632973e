/*
 * Keeps an energy store in Settings that regains one point per real second, even while the game is
 * closed. It shows the energy as filled cells with a countdown, and spends or grants fixed amounts
 * on request.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EnergyManager : SingletonMonoBehaviour<EnergyManager>
{
    [SerializeField]
    Text textTime;
    [SerializeField]
    GameObject[] fullCells;
    [SerializeField]
    float _saveRate = 1f;
    [SerializeField]
    float _maxEnergy = 4500;
    [SerializeField]
    float _raceEnergy = -900;
    [SerializeField]
    float _energyForAdd = 900;

    private TimeSpan _timeSpan;
    private float _energy;
    private float _timer;

    void Update()
    {
        textTime.text = string.Format("{0:D2}:{1:D2}", _timeSpan.Minutes, _timeSpan.Seconds);
        for (int i = 0; i < fullCells.Length; i++)
        {
            // Each cell stands for an equal share of the maximum; with five cells and a 4500
            // maximum, cell i lights at (i+1)*900.
            fullCells[i].SetActive(_energy >= (i + 1) * (_maxEnergy / fullCells.Length));
        }

        // Every _saveRate seconds the stored value is reloaded, advanced by the elapsed UTC
        // seconds, floored, clamped to [0, _maxEnergy], and saved with a new timestamp.
        if (Time.time - _timer > _saveRate)
        {
            _energy = Settings.GetEnergy(_maxEnergy);
            _energy += (float)(DateTime.UtcNow - Settings.GetRealTime()).TotalSeconds;
            _energy = Mathf.Clamp(Mathf.Floor(_energy), 0, _maxEnergy);

            Settings.SetRealTime(DateTime.UtcNow);
            Settings.SetEnergy(_energy);

            // Time until the next race-sized step: energy 1000 gives 900 - 100 = 800 s, shown as
            // 13:20, and a full 4500 gives 15:00.
            _timeSpan = TimeSpan.FromSeconds(Mathf.Abs(_raceEnergy) - _energy % Mathf.Abs(_raceEnergy));

            _timer = Time.time;
        }
    }

    public void AddEnergy()
    {
        // Added to the stored energy, which the first refresh may not have read yet.
        _energy = Settings.GetEnergy(_maxEnergy) + _energyForAdd;
        Settings.SetEnergy(_energy);
    }

    public bool SetEnergy()
    {
        // _raceEnergy is negative, so adding it subtracts the race cost; 899 fails, while 900
        // leaves 0 and saves it.
        if (_energy + _raceEnergy < 0)
            return false;
        else
        {
            _energy += _raceEnergy;
            Settings.SetEnergy(_energy);
            return true;
        }

    }
}
