using UnityEngine;

/// <summary>
/// The target marker on a tank. The rocket holder and a flying rocket keep it up by calling IsShow
/// every frame; it hides itself when no call has come for the given time.
/// </summary>
public class AimLookAt : MonoBehaviour
{
    [SerializeField]
    private GameObject _aimMarker;
    [SerializeField]
    private GameObject _lockMarker;
    private float _hideTime;

    /// <summary>
    /// locked is true while a fired rocket flies at this tank (its marker), false while a rocket is
    /// only held (the aim marker); showTime is how long the marker stays up without another call.
    /// </summary>
    public void IsShow(bool show, bool locked, float showTime)
    {
        _aimMarker.SetActive(show && !locked);
        _lockMarker.SetActive(show && locked);
        _hideTime = Time.time + showTime;
    }

    private void Update()
    {
        if (Time.time > _hideTime)
        {
            _aimMarker.SetActive(false);
            _lockMarker.SetActive(false);
        }
    }
}
