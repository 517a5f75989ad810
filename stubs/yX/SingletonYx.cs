// Stand-in for the maker's yX library: its SingletonYx shares the one instance per type with
// jalriNor.Cs.SingletonYx, whichever namespace asks.
namespace yX.Cs
{
    public class SingletonYx<T> : jalriNor.Cs.SingletonYx<T> where T : new() { }
}
