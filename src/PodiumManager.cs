/*
 * Runs the tank podium screen. It shows the chosen tank, turns it by finger drag, and sells tanks
 * and stat upgrades for gold or for rewarded ads. Each Stat row reads its levels from
 * StatsManager, draws blue cells for bought levels and green cells for ad levels, and prices the
 * next level. Every purchase writes to StatsManager, saves, and calls ChangeTank, which reloads
 * all rows and rebuilds the list of stats that are not yet full. Update also calls ChangeTank
 * every frame, and ad upgrades arrive through AdvertiseService.OnRewardRecieved while the
 * component is enabled.
 */
using System;
using System.Collections.Generic;
using Core;
using Advertise;
using UnityEngine;
using UnityEngine.UI;

public class PodiumManager : MonoBehaviour {
    [SerializeField] private GameObject[] _locks;
    /// <summary>
    /// One model per tank index. ChangeTank shows only the one at _actualTank, and each model needs
    /// a Podium_Rot child for rotation.
    /// </summary>
    [SerializeField] private GameObject[] _tanks;
    private Transform[] _rotations;
    [SerializeField] private float _rotationSpeed;
    [SerializeField] private float _rotationSens;
    /// <summary>
    /// Serialized start index, and also the tank that every purchase and ad reward applies to.
    /// </summary>
    [SerializeField] private int _actualTank;
    private float _targetAngle;
    private Vector3 _newAngle;
    /// <summary>
    /// Set by OnFingerDown and OnFingerUp; while true, Update follows horizontal mouse movement.
    /// </summary>
    [SerializeField] bool _isFingerDown;
    [SerializeField] private Stat[] _stats;
    [SerializeField] private Text _tankCostText;
    [SerializeField] private GameObject _startRaceWindow;
    [SerializeField] private GameObject _startRaceForWatchWindow;
    [SerializeField] private GameObject _startRaceAfterWatchingBtn;

    /// <summary>
    /// Index into _notFullStats of the stat an ad reward upgrades. This private field is never
    /// assigned in the class, so it stays 0 and the first not-full stat in _stats order is chosen.
    /// </summary>
    private int _actualAddState;
    /// <summary>
    /// Rebuilt by every ChangeTank call; holds the rows whose bought plus ad levels are below their
    /// maximum.
    /// </summary>
    private List<Stat> _notFullStats;
    private Image _targetImage;
    /// <summary>
    /// Totals of GetValueSum and GetMaxValue over all rows, recomputed in ChangeTank.
    /// </summary>
    private int _fullCells, _maxCells;

    /// <summary>
    /// One upgrade row. _value counts levels bought with gold, _valueAdd counts levels granted by
    /// ads, and _maxValue is the cap; StartSettings loads all three from StatsManager for the
    /// current tank. These cached values go stale after BuyStat or GetStatForWatch until
    /// StartSettings runs again.
    /// </summary>
    [Serializable]
    public class Stat {
        [SerializeField] private String _name;
        [SerializeField] private StatType _type;
        [SerializeField] private int _cost;
        [SerializeField] private Text _costText;

        private int _maxValue;
        private int _value;
        private int _valueAdd;
        private int _valueSum;

        /// <summary>
        /// Each cell object must have children named Cell_Blue and Cell_Green, which StartSettings
        /// finds by name.
        /// </summary>
        [SerializeField] private GameObject[] _cellsEmpty;
        private GameObject[] _cellsBlue;
        private GameObject[] _cellsGreen;

        [SerializeField] private Button _costButton;

        public StatType StatType => _type;

        /// <summary>
        /// Only bought levels count against the cap here, so ad levels do not block a gold
        /// purchase. When Wallet.Buy returns false, menu 6 opens and StatsManager is left
        /// untouched.
        /// </summary>
        public bool BuyStat(int tankNum) {
            if (_value >= _maxValue)
                return false;

            if (!Wallet.Buy(_cost)) {
                MenuManager.Instance.ShowMenu(6);
                return false;
            }


            switch (_type) {
                case StatType.Control:
                    break;
                case StatType.Speed:
                    break;
                case StatType.Axeleration:
                    break;
                case StatType.Damage:
                    break;
                case StatType.Health:
                    break;
                default:
                    Debug.Log("Something wrong :(");
                    break;
            }
            // Writes the new level based on the cached _value. The field itself is not updated, so
            // callers reload it through StartSettings.
            StatsManager.Instance.SetValue(tankNum, _type, _value + 1);
            StatsManager.Instance.SaveStats();

            return true;
        }

        /// <summary>
        /// The price doubles with each bought level, starting from a base that depends on the type:
        /// Control 500, Speed 400, all others 600. For example, Speed at _value 2 costs 400×2×2 =
        /// 1600. A _value outside 0 to 4 keeps the previous _cost.
        /// </summary>
        public void ResetCost() {

            switch (_type) {
                case StatType.Control:
                    if (_value == 0)
                        _cost = 500;
                    else if (_value == 1)
                        _cost = 1000;
                    else if (_value == 2)
                        _cost = 2000;
                    else if (_value == 3)
                        _cost = 4000;
                    else if (_value == 4)
                        _cost = 8000;
                    break;
                case StatType.Speed:
                    if (_value == 0)
                        _cost = 400;
                    else if (_value == 1)
                        _cost = 800;
                    else if (_value == 2)
                        _cost = 1600;
                    else if (_value == 3)
                        _cost = 3200;
                    else if (_value == 4)
                        _cost = 6400;
                    break;
                case StatType.Axeleration:
                    if (_value == 0)
                        _cost = 600;
                    else if (_value == 1)
                        _cost = 1200;
                    else if (_value == 2)
                        _cost = 2400;
                    else if (_value == 3)
                        _cost = 4800;
                    else if (_value == 4)
                        _cost = 9600;
                    break;
                case StatType.Damage:
                    if (_value == 0)
                        _cost = 600;
                    else if (_value == 1)
                        _cost = 1200;
                    else if (_value == 2)
                        _cost = 2400;
                    else if (_value == 3)
                        _cost = 4800;
                    else if (_value == 4)
                        _cost = 9600;
                    break;
                case StatType.Health:
                    if (_value == 0)
                        _cost = 600;
                    else if (_value == 1)
                        _cost = 1200;
                    else if (_value == 2)
                        _cost = 2400;
                    else if (_value == 3)
                        _cost = 4800;
                    else if (_value == 4)
                        _cost = 9600;
                    break;
                default:
                    Debug.Log("Something wrong :(");
                    break;
            }

            // The label shows MAX once bought levels alone reach the cap.
            if (_value < _maxValue)
                _costText.text = _cost.ToString();
            else
                _costText.text = "MAX";
        }

        /// <summary>
        /// Stores _valueAdd + 1 from the cache without checking the cap; WatchStat only calls it on
        /// rows taken from _notFullStats.
        /// </summary>
        public void GetStatForWatch(int tankNum) {
            StatsManager.Instance.SetValueAdd(tankNum, _type, _valueAdd + 1);
            StatsManager.Instance.SaveStats();
        }

        /// <summary>
        /// Reads the three levels for tankNum and redraws the cells. For example, _value 2,
        /// _valueAdd 1 and _maxValue 4 give blue cells 0 to 2, a green cell at 3, and cells 0 to 4
        /// visible. Cell 0's blue child is shown whenever _value is 0 or more.
        /// </summary>
        public void StartSettings(int tankNum) {
            _value = StatsManager.Instance.GetValue(tankNum, _type);
            _valueAdd = StatsManager.Instance.GetValueAdd(tankNum, _type);
            _maxValue = StatsManager.Instance.GetMaxValue(tankNum, _type);
            _valueSum = _value + _valueAdd;
            _cellsBlue = new GameObject[_cellsEmpty.Length];
            _cellsGreen = new GameObject[_cellsEmpty.Length];

            for (int i = 0; i < _cellsEmpty.Length; i++) {
                _cellsBlue[i] = _cellsEmpty[i].transform.Find("Cell_Blue").gameObject;
                _cellsBlue[i].SetActive((_value >= i));

                _cellsGreen[i] = _cellsEmpty[i].transform.Find("Cell_Green").gameObject;
                // Resetting the colour to white clears any alpha left by FadeOfGreenCell on each
                // redraw.
                _cellsGreen[i].GetComponent<Image>().color = Color.white;
                _cellsGreen[i].SetActive((_value < i && !(_valueSum < i)));

                _cellsEmpty[i].SetActive((_maxValue >= i));
            }
        }

        /// <summary>
        /// Previews the next green cell, at index _valueSum + 1, and shows it only while a rewarded
        /// video is loaded. StartSettings must have run first, and that index must lie inside the
        /// cell array.
        /// </summary>
        public Image SetAdd() {
            if (AdvertiseService.Instance.IsRewardVideoLoaded)
                _cellsGreen[_valueSum + 1].SetActive(true);

            return _cellsGreen[_valueSum + 1].GetComponent<Image>();
        }

        /// <summary>
        /// Recomputed from the fields rather than read from _valueSum; both hold the same value
        /// after StartSettings.
        /// </summary>
        public int GetValueSum() {
            return _value + _valueAdd;
        }

        public int GetMaxValue() {
            return _maxValue;
        }
    }

    /// <summary>
    /// ChangeTank runs before the stat is read, so GetValueSum already includes the level just
    /// bought; the max event fires when that sum reaches the cap.
    /// </summary>
    public void BuyStat(int statNum) {
        if (!_stats[statNum].BuyStat(_actualTank))
            return;

        ChangeTank(_actualTank);
        var statType = _stats[statNum].StatType;
        var statSum = _stats[statNum].GetValueSum();
        var statSumMax = _stats[statNum].GetMaxValue();

        EventManager.Instance.RaiseUpgradeParam(statType.ToString(), _actualTank.ToString());
        if (statSum == statSumMax)
            EventManager.Instance.RaiseUpgradeParamToMax(statType.ToString(), _actualTank.ToString());
    }

    /// <summary>
    /// Called from OnRewardRecievedHandler when an Upgrade reward arrives; returns early when every
    /// row is full.
    /// </summary>
    public void WatchStat() {
        if (_notFullStats.Count == 0)
            return;

        EventManager.Instance.RaiseWatchAdsForUpgrade(
            _notFullStats[_actualAddState].StatType.ToString(),
            _actualTank.ToString());
        _notFullStats[_actualAddState].GetStatForWatch(_actualTank);
        
        // The stat row is refreshed only by ChangeTank below, so the level just granted is added.
        var statSum = _notFullStats[_actualAddState].GetValueSum() + 1;
        var statSumMax = _notFullStats[_actualAddState].GetMaxValue();

        if (statSum == statSumMax)
            EventManager.Instance.RaiseWatchAdsFormMaxUpgrade(
                _notFullStats[_actualAddState].StatType.ToString(),
                _actualTank.ToString());

        ChangeTank(_actualTank);
    }

    /// <summary>
    /// Finds each tank's Podium_Rot before Update indexes _rotations. The ChangeTank call builds
    /// _notFullStats, which WatchStat needs.
    /// </summary>
    void OnEnable() {

        _rotations = new Transform[_tanks.Length];
        for (int i = 0; i < _rotations.Length; i++)
            _rotations[i] = _tanks[i].transform.Find("Podium_Rot");

        ChangeTank(_actualTank);
        AdvertiseService.Instance.OnRewardRecieved += OnRewardRecievedHandler;
    }

    void OnDisable() {
        AdvertiseService.Instance.OnRewardRecieved -= OnRewardRecievedHandler;
    }

    /// <summary>
    /// Deletes every PlayerPrefs key, not only stats, including the rate-us answer that
    /// RateUsUIController stores there.
    /// </summary>
    public void ResetStats() {
        PlayerPrefs.DeleteAll();
    }

    /// <summary>
    /// The price depends on the tank index: tank 2 costs 15000 and tank 1 costs 25000, and any
    /// other index buys nothing. Lack of gold opens menu 6, the same as for stats.
    /// </summary>
    public void BuyTank() {
        if (_actualTank == 2) {
            if (Wallet.Buy(15000)) {
                SetTankOwned();
                EventManager.Instance.RaiseOnBuyTank(_actualTank.ToString());
            } else {
                MenuManager.Instance.ShowMenu(6);
            }
        } else if (_actualTank == 1) {
            if (Wallet.Buy(25000)) {
                SetTankOwned();
                EventManager.Instance.RaiseOnBuyTank(_actualTank.ToString());
            } else
                MenuManager.Instance.ShowMenu(6);
        }

        ChangeTank(_actualTank);
    }

    /// <summary>
    /// Matches the BuyTank prices; for any other index the label keeps its previous text.
    /// </summary>
    public void ResetTankCost() {
        if (_actualTank == 2)
            _tankCostText.text = "15000";
        else if (_actualTank == 1)
            _tankCostText.text = "25000";
    }

    private void SetTankOwned() {
        StatsManager.Instance.SetActive(_actualTank, true);
        StatsManager.Instance.SaveStats();
    }

    /// <summary>
    /// Grants the tank through the ad flag, with no gold check or cost.
    /// </summary>
    public void BuyTankForWatch() {
        EventManager.Instance.RaiseWatchAdsForTank(_actualTank.ToString());
        StatsManager.Instance.SetActiveAdd(_actualTank, true);
        StatsManager.Instance.SaveStats();
        ChangeTank(_actualTank);
    }

    /// <summary>
    /// num must be a valid index into _tanks, because Update reads _rotations[_actualTank] on the
    /// next frame.
    /// </summary>
    public void ChangeTank(int num) {

        _actualTank = num;

        for (int i = 0; i < _tanks.Length; i++)
            _tanks[i].SetActive(i == num);
        
        // Update calls ChangeTank every frame, so the rotation target resets to 125 each frame and
        // a released tank eases back to that angle.
        _targetAngle = 125;

        for (int i = 0; i < _stats.Length; i++) {
            _stats[i].StartSettings(_actualTank);
            _stats[i].ResetCost();
        }

        _fullCells = 0;
        _maxCells = 0;

        _notFullStats = new List<Stat>();
        for (int i = 0; i < _stats.Length; i++) {
            if (_stats[i].GetValueSum() < _stats[i].GetMaxValue())
                _notFullStats.Add(_stats[i]);

            _fullCells += _stats[i].GetValueSum();
            _maxCells += _stats[i].GetMaxValue();
        }

        _targetImage = null;

        ResetTankCost();
    }

    // Update is called once per frame
    void Update() {

        // While dragging, the target becomes the current angle plus horizontal mouse movement
        // times _rotationSens.
        if (_isFingerDown) 
            _targetAngle = _rotations[_actualTank].localEulerAngles.z + Input.GetAxis("Mouse X") * _rotationSens;

        // Moves a fraction _rotationSpeed * deltaTime of the way toward the target; for example, z
        // 100, target 125 and fraction 0.2 give 105. The x and y of _newAngle stay 0.
        _newAngle.z = Mathf.LerpAngle(_rotations[_actualTank].localEulerAngles.z, _targetAngle, _rotationSpeed * Time.deltaTime);
        _rotations[_actualTank].localRotation = Quaternion.Euler(_newAngle);


        // Reloads every row from StatsManager each frame, which keeps labels and cells in step
        // with saved values.
        ChangeTank(_actualTank);

        if (_targetImage != null) {
            FadeOfGreenCell();
        }
    }

    public void FadeOfGreenCell() { 
        Color color = _targetImage.color;        
        // Alpha follows sin(10t), one full cycle about every 0.63 seconds, and is below zero for
        // half of each cycle.
        color.a = Mathf.Sin(Time.time*10);
        _targetImage.color = color;
    }

    public void OnFingerDown() {
        _isFingerDown = true;
    }

    public void OnFingerUp() {
        _isFingerDown = false;
    }

    void OnRewardRecievedHandler(AdvertiseService.RewardType reward) {
        // Other reward types are ignored here.
        if (reward == AdvertiseService.RewardType.Upgrade)
        {
            WatchStat();
        }
    }
}
