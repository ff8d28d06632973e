/*
 * Steps a material's texture offset to the right by a fixed length at a fixed interval, and after
 * five steps snaps it back to zero. This repeats for as long as the object is enabled.
 */
using UnityEngine;

public class OffsetMat_Scr : MonoBehaviour
{
    [SerializeField]
    int _materialNum;
    [SerializeField]
    float _timeBeiond;
    [SerializeField]
    float _offsetLength;

    // Counts from 1, so the first cycle has five shifts as every later one does.
    int incrementI = 1;
    MeshRenderer _meshRenderer;
    WaitForSeconds _waitForSenonds;

    void OnEnable()
    {
        _meshRenderer = GetComponent<MeshRenderer>();
        // Each enable starts a new coroutine, while incrementI keeps the count it had before.
        _waitForSenonds = new WaitForSeconds(_timeBeiond);
        StartCoroutine(SetOffset());
    }

    System.Collections.IEnumerator SetOffset()
    {
        while (true)
        {
            yield return _waitForSenonds;
            if (incrementI < 6)
                _meshRenderer.materials[_materialNum].SetTextureOffset("_MainTex", Vector2.right * (_meshRenderer.materials[_materialNum].GetTextureOffset("_MainTex").x + _offsetLength));
            else
            {
                // Set to 0 because the increment below turns it into 1, which restarts the count.
                incrementI = 0;
                _meshRenderer.materials[_materialNum].SetTextureOffset("_MainTex", Vector2.zero);
            }
            incrementI++;
        }
    }
}
