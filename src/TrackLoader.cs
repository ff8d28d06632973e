/*
 * Singleton for the track selection screen and the track scenes. SetTrackNum marks one 1-based
 * track as selected, and Update eases each background image toward white or clear and each button
 * toward 1.25 or unit scale. ChangeTrack unloads whichever of build scenes 1 to 3 are loaded and
 * additively loads the selected one, running one change at a time. SetTrackNum needs Start to have
 * run, since Start allocates the target arrays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using UnityEngine.SceneManagement;

public class TrackLoader : SingletonMonoBehaviour<TrackLoader>
{
    [SerializeField] int _trackNum = 1;
    [SerializeField] Image[] _trackBackgroundImages;
    [SerializeField] Button[] _trackButtons;
    [SerializeField] float _fadeSpeed = 5f;

    RectTransform[] _trackButtonRectTrans;

    [SerializeField] Button[] _otherButtons;

    Color[] _targetColors;
    Vector3[] _targetScales;
    /// <summary>
    /// Shared loop counter reused by every loop in this class.
    /// </summary>
    int _incrementNum;

    [SerializeField] GameObject _waitingText;

    public void SetTrackNum(int value)
    {
        _trackNum = value;

        // For example, SetTrackNum(2) makes index 1 white at 1.25 scale and all others clear at
        // unit scale; a value outside 1 to Length selects none.
        for (_incrementNum = 0; _incrementNum < _targetColors.Length; _incrementNum++)
        {
            if (_trackNum == _incrementNum + 1)
            {
                _targetColors[_incrementNum] = Color.white;
            }
            else
            {
                _targetColors[_incrementNum] = Color.clear;
            }
        }
        for (_incrementNum = 0; _incrementNum < _targetScales.Length; _incrementNum++)
        {
            if (_trackNum == _incrementNum + 1)
            {
                _targetScales[_incrementNum] = Vector3.one * 1.25f;
            }
            else
            {
                _targetScales[_incrementNum] = Vector3.one;
            }
        }
    }

    void Start()
    {
        _targetColors = new Color[_trackBackgroundImages.Length];
        for (_incrementNum = 0; _incrementNum < _targetColors.Length; _incrementNum++)
        {
            _targetColors[_incrementNum] = Color.clear;
        }

        _trackButtonRectTrans = new RectTransform[_trackButtons.Length];
        for (_incrementNum = 0; _incrementNum < _trackButtonRectTrans.Length; _incrementNum++)
        {
            _trackButtonRectTrans[_incrementNum] = _trackButtons[_incrementNum].GetComponent<RectTransform>();
        }

        // Scales are stored per cached RectTransform, so _targetScales matches _trackButtons in
        // length.
        _targetScales = new Vector3[_trackButtonRectTrans.Length];
        for (_incrementNum = 0; _incrementNum < _targetScales.Length; _incrementNum++)
        {
            _targetScales[_incrementNum] = Vector3.one;
        }
    }

    void Update()
    {
        for (_incrementNum = 0; _incrementNum < _trackBackgroundImages.Length; _incrementNum++)
        {
            // Lerping by _fadeSpeed * deltaTime moves a fixed fraction of the remaining gap each
            // frame: 5 × 0.02 closes 10%, giving an easing curve rather than a fixed duration.
            _trackBackgroundImages[_incrementNum].color = Color.Lerp(_trackBackgroundImages[_incrementNum].color,
                _targetColors[_incrementNum], _fadeSpeed * Time.deltaTime);
        }
        for (_incrementNum = 0; _incrementNum < _trackButtonRectTrans.Length; _incrementNum++)
        {
            _trackButtonRectTrans[_incrementNum].localScale = Vector3.Lerp(_trackButtonRectTrans[_incrementNum].localScale,
                _targetScales[_incrementNum], _fadeSpeed * Time.deltaTime);
        }
    }

    IEnumerator changeTrackEnum;

    public void ChangeTrack()
    {
        // A non-null enumerator means a change is running; it is cleared only at the end of
        // ChangeTrackEnum.
        if (changeTrackEnum != null)
            return;

        changeTrackEnum = ChangeTrackEnum();
        StartCoroutine(changeTrackEnum);
    }

    public void DeleteAllScenes()
    {
        // Unloads build indices 1 to 3 synchronously, without waiting and without touching
        // changeTrackEnum.
        for (_incrementNum = 1; _incrementNum < 4; _incrementNum++)
        {
            if (SceneManager.GetSceneByBuildIndex(_incrementNum).isLoaded)
            {
                SceneManager.UnloadScene(_incrementNum);
            }
        }
    }

    public IEnumerator ChangeTrackEnum()
    {
        // The loops count in locals: Update reuses _incrementNum while this waits.
        for (int i = 1; i < 4; i++)
        {
            if (SceneManager.GetSceneByBuildIndex(i).isLoaded)
            {
                // Each unload is awaited before the next one begins.
                yield return SceneManager.UnloadSceneAsync(i);
            }
        }

        for (int i = 1; i < 4; i++)
        {
            // For example, with _trackNum 2 and scene 1 loaded, scene 1 is unloaded and then scene
            // 2 is added; a _trackNum outside 1 to 3 only unloads.
            if (_trackNum == i)
            {
                if (!SceneManager.GetSceneByBuildIndex(i).isLoaded)
                {
                    yield return SceneManager.LoadSceneAsync(i, LoadSceneMode.Additive);
                }
            }
        }
        changeTrackEnum = null;
    }

    public void SetSearchingText(bool state)
    {
        _waitingText.SetActive(state);
    }
}
