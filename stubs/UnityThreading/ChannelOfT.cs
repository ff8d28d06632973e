// Stand-in for the UnityThreading plug-in: the typed channel that Channel derives from (nothing here sends through it).
namespace UnityThreading
{
    public class Channel<T>
    {
    }
}
