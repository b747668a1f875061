/*
 * A pool singleton that Singleton<T> builds lazily through its private constructor.
 */
using UnityEngine;

public class ObjectPool : Singleton<ObjectPool>
{
    private ObjectPool()
    {
    }
    public void Push()
    {

    }

    public void Pop()
    {

    }
}
