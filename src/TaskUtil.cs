using System;
using System.Threading.Tasks;

/// <summary>
/// Converts seconds to milliseconds for Task.Delay. WaitSecondToDo awaits that delay, then invokes
/// a non-null action.
/// </summary>
public static class TaskUtil
{
    public static Task WaitSecond(float time)
    {
        return Task.Delay((int)(time * 1000f));
    }
    public static async void WaitSecondToDo(float time, Action action)
    {
        await WaitSecond(time);
        action?.Invoke();
    }
}
