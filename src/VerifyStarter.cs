/*
 * Starts a new Verify config check each time this object becomes enabled.
 */
using UnityEngine;

public class VerifyStarter : MonoBehaviour {

	void OnEnable ()
    {
        Verify.Instance.StartVerify();
	}
}
