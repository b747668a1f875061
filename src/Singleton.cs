/*
 * Two singleton bases. Singleton<T> builds its instance on first access, and SingletonMono<T>
 * records whichever component of that type last ran Awake.
 */
using UnityEngine;

public class Singleton<T>
{
    private static readonly object lockRoot = new object();

    private static T instance;

    public static T GetInstance
    {
        get
        {
            if (Singleton<T>.instance == null)
            {
                lock (Singleton<T>.lockRoot)
                {
                    // The second null check inside the lock keeps two threads from both
                    // constructing. Passing true lets CreateInstance reach private constructors.
                    if (Singleton<T>.instance == null)
                    {
                        //实例化T
                        Singleton<T>.instance = (T)System.Activator.CreateInstance(typeof(T), true);
                    }
                }
            }
            return Singleton<T>.instance;
        }
    }
}

public class SingletonMono<T> : MonoBehaviour where T:MonoBehaviour
{
    private static T instace;

    public static T GetInstance
    {
        get
        {
            return instace;
        }
    }

    /// <summary>
    /// GetInstance stays null until Awake runs, and a later object overwrites the earlier one.
    /// </summary>
    private void Awake()
    {
        instace = this as T;
    }
}
