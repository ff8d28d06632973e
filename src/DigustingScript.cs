/*
 * Every frame, mirrors _window's own active flag (activeSelf, ignoring parents) onto the image.
 */
using UnityEngine;
using UnityEngine.UI;

public class DigustingScript : MonoBehaviour
{
	[SerializeField] GameObject _window;
	[SerializeField] Image _image;

	void Update ()
	{
		_image.enabled = _window.activeSelf;
	}
}
