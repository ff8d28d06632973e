/*
 * Keeps the music and sound on/off states, shows the matching off indicator objects and fades four
 * AudioMixer parameters toward targets of 0 or -80 dB. The toggles save to Settings, while the Set
 * methods, used at Start, only apply a state. Update eases each parameter every frame and switches
 * between menu and race music whenever the HUD canvas is shown or hidden.
 */
using UnityEngine;
using UnityEngine.Audio;

public class SoundManager : SingletonMonoBehaviour<SoundManager>
{
    [SerializeField] private AudioMixer _audioMixer;
    [SerializeField] private float _speedOfChangeMusic;

    [SerializeField] private GameObject[] _soundOff;
    [SerializeField] private GameObject[] _musicOff;
    [SerializeField] private float _volumeOfAllMusic;
    [SerializeField] private float _volumeOfMenuMusic;
    [SerializeField] private float _volumeOfRaceMusic;
    [SerializeField] private float _volumeOfSounds;
    private float _bufferFloat;
    private float _speed;
    private bool _musicState = true;
    private bool _soundState = true;
    /// <summary>
    /// Starts false, so a HUD canvas that is active on the first frame triggers OnRace(true), while
    /// an inactive one leaves the menu and race targets at their inspector values until it first
    /// turns on.
    /// </summary>
    private bool _onRaceStateOld;

    [SerializeField] private GameObject _HUDCanvas;

    private void Start()
    {
        SetMusic(Settings.GetIsMusicOn());
        SetSound(Settings.GetIsSoundOn());
    }

    public void MusicChange()
    {
        _musicState = !_musicState;
        Settings.SetIsMusicOn(_musicState);
        
        for (int i = 0; i < _musicOff.Length; i++)
        {
            _musicOff[i].SetActive(!_musicState);
        }

        if (_musicState)
        {
            _volumeOfAllMusic = 0;
        }
        else
        {
            _volumeOfAllMusic = -80;
        }
    }

    public void SetMusic(bool state)
    {
        _musicState = state;
        for (int i = 0; i < _musicOff.Length; i++)
        {
            _musicOff[i].SetActive(!_musicState);
        }

        if (_musicState)
        {
            _volumeOfAllMusic = 0;
        }
        else
        {
            _volumeOfAllMusic = -80;
        }
    }

    public void SoundChange()
    {
        _soundState = !_soundState;
        Settings.SetIsSoundOn(_soundState);
        
        for (int i = 0; i < _soundOff.Length; i++)
        {
            _soundOff[i].SetActive(!_soundState);
        }

        if (_soundState)
        {
            _volumeOfSounds = 0;
        }
        else
        {
            _volumeOfSounds = -80;
        }
    }

    public void SetSound(bool state)
    {
        _soundState = state;
        for (int i = 0; i < _soundOff.Length; i++)
        {
            _soundOff[i].SetActive(!_soundState);
        }

        if (_soundState)
        {
            _volumeOfSounds = 0;
        }
        else
        {
            _volumeOfSounds = -80;
        }
    }

    public void OnRace(bool state)
    {
        if (state)
        {
            _volumeOfMenuMusic = -80;
            _volumeOfRaceMusic = 0;
        }
        else
        {
            _volumeOfMenuMusic = 0;
            _volumeOfRaceMusic = -80;
        }
    }

    private void Update()
    {
        // Unscaled time keeps the fades running when Time.timeScale is 0. Each frame Lerp closes a
        // fraction of the remaining gap, e.g. a rate of 5 at 0.02 s per frame closes 10% of it;
        // Mathf.Lerp clamps t at 1, so a large rate snaps straight to the target.
        _speed = Time.unscaledDeltaTime * _speedOfChangeMusic;
        
        // Each parameter is read back from the mixer first, so the fade continues from the mixer's
        // current value.
        _audioMixer.GetFloat("AllMusic", out _bufferFloat);
        _audioMixer.SetFloat("AllMusic", Mathf.Lerp(_bufferFloat, _volumeOfAllMusic, _speed));
        _audioMixer.GetFloat("MenuMusicLevel", out _bufferFloat);
        _audioMixer.SetFloat("MenuMusicLevel", Mathf.Lerp(_bufferFloat, _volumeOfMenuMusic, _speed));
        _audioMixer.GetFloat("RaceMusicLevel", out _bufferFloat);
        _audioMixer.SetFloat("RaceMusicLevel", Mathf.Lerp(_bufferFloat, _volumeOfRaceMusic, _speed));
        _audioMixer.GetFloat("SoundLevel", out _bufferFloat);
        _audioMixer.SetFloat("SoundLevel", Mathf.Lerp(_bufferFloat, _volumeOfSounds, _speed));

        if (_onRaceStateOld != _HUDCanvas.activeSelf)
        {
            _onRaceStateOld = _HUDCanvas.activeSelf;
            OnRace(_onRaceStateOld);
        }
    }
}
