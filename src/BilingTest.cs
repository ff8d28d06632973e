/*
 * Exposes a public method that asks the billing manager to re-verify every stored payment id.
 */
using UnityEngine;
using AssemblyCSharp;

public class BilingTest : MonoBehaviour 
{
	public void Validate()
	{
		SingletonMonoBehaviour<BillingManager>.Instance.VerifyProducts();
	}
}
