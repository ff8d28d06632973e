/*
 * Cooldown for a power-up button: each enable locks the Button and empties the Image fill, and
 * Update refills it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerUpBtn : MonoBehaviour {

    private Image _image;
    private Button _button;
    [SerializeField] private float _coulDownTime = 5;

	void OnEnable () {
        if (_image == null)
            _image = GetComponent<Image>();

        if (_button == null)
            _button = GetComponent<Button>();

        _button.interactable = false;
        _image.fillAmount = 0;
	}
	
	// Update is called once per frame
	void Update () {
        // With the default 5 seconds the fill grows 0.2 per second, so the button unlocks after
        // about 4.5 seconds.
        _image.fillAmount += Time.deltaTime/ _coulDownTime;
        if (_image.fillAmount >= 0.9f && !_button.interactable)
            _button.interactable = true;
	}
}
