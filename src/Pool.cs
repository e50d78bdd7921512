/*
 * Recycles objects of type T. Release resets an item and stacks it; Fetch reuses the most recently
 * released item, or builds a new one when none are idle, then prepares it.
 */
using System;
using System.Collections.Generic;

public class Pool<T>
{
    private Stack<T> objects;
    private Func<T> acquirer;
    private Action<T> resetter;
    private Action<T> preparer;

    /// <summary>
    /// capacity only presizes the stack; more items can still be released into it.
    /// </summary>
    public Pool(Func<T> acquirer, Action<T> resetter, Action<T> preparer, int capacity = 64)
    {
        objects = new Stack<T>(capacity);

        this.acquirer = acquirer;
        this.resetter = resetter;
        this.preparer = preparer;
    }

    public int Count { get { return objects.Count; } }

    public T Fetch()
    {
        T item = objects.Count > 0 ? objects.Pop() : acquirer();
        preparer(item);

        return item;
    }

    public void Release(T item)
    {
        resetter(item);
        objects.Push(item);
    }
}
