/*
 * Forwards coin credits to the static Wallet as an IWallet singleton.
 */
using UnityEngine;

using AssemblyCSharp;

public class WalletBiling : SingletonMonoBehaviour<WalletBiling>, IWallet
{
    public void AddGold(int count)
    {
        Wallet.AddGold(count);
    }
}
