using UnityEngine;

public static class InFOV
{
    /// <summary>
    /// True when the target lies ahead of self inside the cone whose cosine is minDot (1 is
    /// straight ahead, 0 is the side, -1 is everywhere).
    /// </summary>
    public static bool IsInFOV(Transform self, Transform target, float minDot)
    {
        Vector3 direction = (target.position - self.position).normalized;
        return Vector3.Dot(self.forward, direction) >= minDot;
    }

    public static bool IsInDistance(Transform self, Transform target, float distance)
    {
        return Vector3.Distance(self.position, target.position) <= distance;
    }
}
