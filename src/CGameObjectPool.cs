using System;
using System.Collections.Generic;

/// <summary>
/// A pool of reusable objects. It starts with count objects from createFn; pop hands one out and
/// creates a new one when the pool is empty; push takes one back.
/// </summary>
public class CGameObjectPool<T> where T : class
{
    private Stack<T> pool = new Stack<T>();
    private Func<T> createFn;

    public CGameObjectPool(int count, Func<T> createFn)
    {
        this.createFn = createFn;

        for (int i = 0; i < count; i++)
        {
            pool.Push(createFn());
        }
    }

    public T pop()
    {
        if (pool.Count > 0)
        {
            return pool.Pop();
        }

        return createFn();
    }

    public void push(T obj)
    {
        pool.Push(obj);
    }
}
