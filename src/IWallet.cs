/*
 * Anything that can be given gold as a whole-number count.
 */
namespace AssemblyCSharp
{
    public interface IWallet
    {
        void AddGold(int count);
    }
}
