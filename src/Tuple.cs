/*
 * A two-item immutable pair, built through its constructor or the static Create helper, which
 * infers both type arguments.
 */
using System;

public class Tuple<T,U>
{
    public Tuple(T item1, U item2)
    {
        Item1 = item1;
        Item2 = item2;
    }

    public T Item1 { get; private set; }
    public U Item2 { get; private set; }  
}

public static class Tuple // End result: Tuple.Create(item1, item2);
{
    public static Tuple<T, U> Create<T, U>(T item1, U item2)
    {
        return new Tuple<T, U>(item1, item2);
    }
}
