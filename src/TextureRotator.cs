/*
 * Scrolls the material's main texture with a random velocity that is re-rolled every _changePeriod
 * seconds of level time.
 */
using UnityEngine;

public class TextureRotator : MonoBehaviour
{
    MeshRenderer _meshRend;

    [SerializeField]
    private float _changePeriod;
    [SerializeField]
    private float _maxSpeed;

    private float _timer;
    private Vector2 _newRotation;

    private void Start()
    {
        _meshRend = GetComponent<MeshRenderer>();
    }
    private void Update()
    {
        if (Time.timeSinceLevelLoad - _timer > _changePeriod)
        {
            _timer = Time.timeSinceLevelLoad;

            // Each axis gets its own speed in [-_maxSpeed, _maxSpeed]; until the first period
            // passes, the velocity is zero and the texture stays still.
            _newRotation.x = Random.Range(-_maxSpeed, _maxSpeed);
            _newRotation.y = Random.Range(-_maxSpeed, _maxSpeed);

        }
        // Scaling by deltaTime keeps the scroll speed independent of frame rate.
        _meshRend.material.SetTextureOffset("_MainTex", (_meshRend.material.GetTextureOffset("_MainTex") + _newRotation * Time.deltaTime));



    }
}
