// Stand-in for Loom, the helper that hands work from other threads to Unity's main thread:
// QueueOnMainThread runs the action on the next Update of a hidden "[Loom]" component.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Loom
{
    private static readonly object s_Lock = new object();
    private static readonly List<Action> s_Queue = new List<Action>();
    private static Runner s_Runner;

    public static void QueueOnMainThread(Action action)
    {
        lock (s_Lock)
        {
            s_Queue.Add(action);
        }
        if (s_Runner == null)
        {
            s_Runner = new GameObject("[Loom]").AddComponent<Runner>();
        }
    }

    private class Runner : MonoBehaviour
    {
        private void Update()
        {
            Action[] actions;
            lock (s_Lock)
            {
                actions = s_Queue.ToArray();
                s_Queue.Clear();
            }
            // Actions queued while these run wait for the next Update.
            foreach (Action action in actions)
            {
                action();
            }
        }
    }
}
