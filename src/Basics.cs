using UnityEngine;
using DG.Tweening;

/// <summary>
/// Basics usage example
/// </summary>
public class Basics : MonoBehaviour
{
    public Transform cubeA;
    public Transform cubeB;

    void Start()
    {
        // Usually you want to do this at the start of your project
        DOTween.Init(false, true, LogBehaviour.ErrorsOnly);

        // SetRelative makes the target an offset from the current position; -1 with Yoyo moves
        // back and forth forever.
        cubeA.DOMove(new Vector3(-2, 2, 0), 1).SetRelative().SetLoops(-1, LoopType.Yoyo);

        DOTween.To(() => cubeB.position, x => cubeB.position = x, new Vector3(-2, 2, 0), 1).SetRelative().SetLoops(-1, LoopType.Yoyo);
    }
}
