namespace Dandara
{
    /// <summary>
    /// A random source that rumble listeners may own per thread (RumbleListener.Random); nothing draws from it yet.
    /// </summary>
    public class ThreadSafeRandom
    {
    }
}
