using UnityEngine;
using DG.Tweening;

/// <summary>
/// Sequence example
/// </summary>
public class Sequences : MonoBehaviour
{
    public Transform target;

    void Start()
    {
        // Create a sequence
        Sequence s = DOTween.Sequence();

        // Add a movement tween at the beginning
        s.Append(target.DOMoveY(2, 1));

        // Rotate at the same time as the first movement (s.Join appends the tween to the previous one)
        s.Join(target.DORotate(new Vector3(0, 135, 0), 1));

        // Then a scale tween
        s.Append(target.DOScaleY(0.2f, 1));
        // Move right across the whole sequence duration
        s.Insert(0, target.DOMoveX(4, s.Duration()).SetRelative());

        // Loop the whole sequence 4 times
        s.SetLoops(4, LoopType.Yoyo);
    }
}
