/*
 * Untyped channel: a Channel<object> with no members of its own.
 */
namespace UnityThreading { 
    public class Channel : Channel<object>
    {

    }
} 
