/*
 * Destroys its GameObject once _destructTime seconds of scaled game time have passed after Start.
 */
using System.Collections;
using UnityEngine;

namespace Core
{
    public class AutoDestruct : MonoBehaviour
    {
        [SerializeField]
        private float _destructTime = 1f;

        private IEnumerator Start()
        {
            yield return new WaitForSeconds(_destructTime);
            Destroy(gameObject);
        }
    }
}
