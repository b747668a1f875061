using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the actions registered by name once a frame; FSM updates its current state through it.
/// </summary>
public class PublicMono : SingletonMono<PublicMono>
{
    private Dictionary<string, System.Action> updateActions = new Dictionary<string, System.Action>();

    public void AddUpdateAction(string name, System.Action action)
    {
        updateActions[name] = action;
    }

    void Update()
    {
        foreach (var action in new List<System.Action>(updateActions.Values))
        {
            action?.Invoke();
        }
    }
}
