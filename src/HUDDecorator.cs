/*
 * Keeps the in-race HUD and the race result panel up to date, and works out the gold the player
 * wins from the race. Frag, hit, coin and place counts go into UpdatePrize, which looks up the
 * rates in one of two RaceGold tables, chosen by IsTraining. GetGold later pays that prize into
 * the Wallet. The race timer starts at -5 so the same field counts down the start and then counts
 * race time. RestartGUI resets the counters between races.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Gold rates for one race mode: gold for each frag, hit and coin, plus a fixed bonus for each
/// finishing place.
/// </summary>
[Serializable]
public class RaceGold
{
    [SerializeField]
    public int FragsGold;

    [SerializeField]
    public int HitsGold;
    
    [SerializeField]
    public int CoinsGold;

    /// <summary>
    /// Keyed by place 1 to 4; any other place, including 0 after a reset, has no entry and adds
    /// nothing.
    /// </summary>
    public System.Collections.Generic.Dictionary<int, int> PlaceGold;

    public RaceGold(int fragsGold, int hitsGold, int coinsGold, System.Collections.Generic.Dictionary<int, int> placeGold)
    {
        FragsGold = fragsGold;
        HitsGold = hitsGold;
        CoinsGold = coinsGold;
        PlaceGold = placeGold;
    }
}

public class HUDDecorator : SingletonMonoBehaviour<HUDDecorator>
{
    private bool _isTraining;
    [SerializeField]
    private GameObject _noWiFi;
    [SerializeField]
    private GameObject _pause;
    [SerializeField]
    private RectTransform _healthBarRectTransform;
    [SerializeField]
    private Text _textTime;
    [SerializeField]
    private Text _finalTime;
    [SerializeField]
    private Text _finalRounds;
    [SerializeField]
    private Text _placeText;
    [SerializeField]
    private Text _startTimerText;
    [SerializeField]
    private GameObject _waitingWindow;
    [SerializeField]
    private GameObject _pingWindow;
    [SerializeField]
    private Text _fragsText;
    [SerializeField]
    private Text _accuracyText;
    [SerializeField]
    private Text _prizeText;
    [SerializeField]
    private GameObject[] _finalPlaceGO;
    [SerializeField]
    private GameObject[] _powerUpsBtns;
    private Vector3 _bufferVector3;
    private TimeSpan _timeSpan;
    /// <summary>
    /// Negative while the start countdown is running; SetTimeRace adds frame time until it passes
    /// zero.
    /// </summary>
    [SerializeField]
    private float _timeSinceRace = -5f;
    [SerializeField]
    private int _fragsNum;
    [SerializeField]
    private int _shootNum;
    [SerializeField]
    private int _hitsNum;
    [SerializeField]
    private int _accuracyNum;
    [SerializeField]
    private int _place;
    [SerializeField]
    private int _prize;
    [SerializeField]
    private int _coinsNum;
    private RaceGold _raceGoldTraining;
    private RaceGold _raceGoldMultiplayer;

    public bool IsTraining
    {
        get { return _isTraining; }
        set { _isTraining = value; }
    }
	
	public int GetInputType()
    {
        return PlayerPrefs.GetInt("InputType", 0);
    }

    public void SetInputType(int newType)
    {
        PlayerPrefs.SetInt("InputType", newType);
        MenuManager.Instance.ChangeControlGUI(newType);
    }

    private void Start()
    {
        // Training gives 80/60/40/20 gold for places 1 to 4, and multiplayer 220/165/110/55, with
        // the same frag, hit and coin rates.
        _raceGoldTraining = new RaceGold(10, 2, 1, new System.Collections.Generic.Dictionary<int, int> { { 1, 80 }, { 2, 60 }, { 3, 40 }, { 4, 20 } });
        _raceGoldMultiplayer = new RaceGold(10, 2, 1, new System.Collections.Generic.Dictionary<int, int> { { 1, 220 }, { 2, 165 }, { 3, 110 }, { 4, 55 } });

        MenuManager.Instance.ChangeControlGUI(PlayerPrefs.GetInt("InputType", 0));
    }

    public void SetActiveWaitWindow(bool state)
    {
        _waitingWindow.SetActive(state);
    }

    public void SetActivePingWindow(bool state)
    {
        _pingWindow.SetActive(state);
    }

    /// <summary>
    /// Сбрасывает данные об этой игре.
    /// </summary>
    public void RestartGUI()
    {
        // Only the frag and accuracy texts are reset here; the time and prize texts change on the
        // next SetTimeRace or UpdatePrize.
        _timeSinceRace = -5;
        _fragsNum = 0;
        _shootNum = 0;
        _hitsNum = 0;
        _accuracyNum = 0;
        _place = 0;
        _prize = 0;
        _coinsNum = 0;
        _fragsText.text = _fragsNum.ToString();
        _accuracyText.text = "0%";
    }

    /// <summary>
    /// Вывод нового бонуса на экран
    /// </summary>
    public void SetNewPowerUp(PUType powerUpType)
    {
        for (int i = 0; i < _powerUpsBtns.Length; i++)
        {
            // Shows only the button whose index equals the power-up's enum value; a value past the
            // array hides them all.
            _powerUpsBtns[i].SetActive((int)powerUpType == i);
        }
    }

    public float GetTimeSinceStartRace()
    {
        return _timeSinceRace;
    }

    /// <summary>
    /// Отображает текущее значение жизни танка.
    /// </summary>
    public void SetHealthBar(float value)
    {
        _bufferVector3 = _healthBarRectTransform.localScale;
        // Only the x scale changes, so the bar shrinks horizontally; values outside 0–1 are
        // clamped.
        _bufferVector3.x = Mathf.Clamp(value, 0, 1);
        _healthBarRectTransform.localScale = _bufferVector3;
    }

    /// <summary>
    /// Устанавливает прошедшее время гонки.
    /// </summary>
    public void SetTimeRace(float deltaTime)
    {
        _timeSinceRace += deltaTime;
        // Abs makes the countdown show as a positive time. For example, -4.25 s shows as 00:04:25,
        // where the last field is milliseconds divided by 10, that is hundredths.
        _timeSpan = TimeSpan.FromSeconds(Mathf.Abs(this._timeSinceRace));
        this._textTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", this._timeSpan.Minutes, this._timeSpan.Seconds, this._timeSpan.Milliseconds/10);
        this._finalTime.text = _textTime.text;
    }

    /// <summary>
    /// Устанавливает количество пройденных раундов для вывода в итоге гонки.
    /// </summary>
    public void SetFinalRounds(int value)
    {
        // 0 shows as "1/3" and 5 as "3/3".
        this._finalRounds.text = string.Format("{0}/3", Mathf.Clamp(value, 1, 3));
    }

    /// <summary>
    /// Выводит место, которое занимает танк игрока, в итогах заезда. Для этого он делает активной соответствующую плашку.
    /// </summary>
    public void SetPlace(int value)
    {
        for (int i = 0; i < this._finalPlaceGO.Length; i++)
        {
            // Place is 1-based: place 2 shows plaque 1, and place 0 hides them all.
            this._finalPlaceGO[i].SetActive(i == value - 1);
        }
        this._placeText.text = string.Format("{0}/4", value);

        _place = value;
        MenuManager.Instance.RacePlace = value;

        UpdatePrize();
    }

    public void AddFrags()
    {
        _fragsNum++;
        _fragsText.text = _fragsNum.ToString();

        UpdatePrize();
    }

    public void AddHits()
    {
        _hitsNum++;

        UpdatePrize();
    }

    public void AddCoins(int coins)
    {
        _coinsNum += coins;

        UpdatePrize();
    }

    public void AddShoots()
    {
        _shootNum++;
        if (_shootNum == 0)
        {
            _accuracyNum = 0;
            _accuracyText.text = "0%";
        }
        else
        {
            // Accuracy is recomputed only when a shot is fired, so a hit shows up in the text at
            // the next shot. For example, 3 hits in 4 shots gives 75%.
            _accuracyNum = Mathf.RoundToInt((float)_hitsNum / (float)_shootNum * 100);
            _accuracyText.text = _accuracyNum.ToString() + "%";
        }
    }

    /// <summary>
    /// Выводит на экран таймер перед началом заезда.
    /// </summary>
    public bool SetStartTimerText(float time, OnlineType onlineType)
    {
        // Only bot races draw the countdown. Trace with time -2.5: it becomes -1.5, the floor -2
        // shows "2" at font size |sin(-1.5π)|·200 = 200, and time becomes -0.5 before the return.
        // Once the first floor reaches 0 the text is "GO!", and from 1 up it is blank.
        if (onlineType == OnlineType.Bot)
        {
            time++;
            if (Mathf.Floor(time) >= 1f)
            {
                _startTimerText.text = string.Empty;
            }
            else
            {
                _startTimerText.text = Mathf.Abs(Mathf.Floor(time)).ToString();
                _startTimerText.fontSize = Mathf.FloorToInt(Mathf.Abs(Mathf.Sin(time * Mathf.PI) * 200));
                if (Mathf.Floor(time) >= 0)
                {
                    _startTimerText.text = "GO!";
                }
            }
            time++;
        }
        // True while the countdown has not yet reached the start; other modes use the time as
        // passed.
        return Mathf.Floor(time) <= 0f;
    }

    /// <summary>
    /// Активирует окошко об отключении Wi-Fi
    /// </summary>
    public void SetActiveNoWiFi(bool state)
    {
        // SetActive is called only when the state actually changes.
        if (_noWiFi.activeSelf != state)
        {
            _noWiFi.SetActive(state);
        }
    }

    public void SetActivePause(bool state)
    {
        if (_pause.activeSelf != state)
        {
            _pause.SetActive(state);
        }
    }

    public void UpdatePrize()
    {
        int placeGold;
        if (_isTraining)
        {
            // For example, training with 2 frags, 5 hits, place 1 and 3 coins gives 20 + 10 + 80 +
            // 3 = 113, shown as "+113".
            _raceGoldTraining.PlaceGold.TryGetValue(_place, out placeGold);
            _prize = _fragsNum * _raceGoldTraining.FragsGold + _hitsNum * _raceGoldTraining.HitsGold + placeGold + _coinsNum * _raceGoldTraining.CoinsGold;
        }
        else
        {
            _raceGoldMultiplayer.PlaceGold.TryGetValue(_place, out placeGold);
            _prize = _fragsNum * _raceGoldMultiplayer.FragsGold + _hitsNum * _raceGoldMultiplayer.HitsGold + placeGold + _coinsNum * _raceGoldMultiplayer.CoinsGold;
        }
        _prizeText.text = string.Format("+{0}", _prize);
    }

    public void GetGold()
    {
        // Pays the current prize, so each call adds it again.
        Wallet.AddGold(_prize);
    }
}
