/*
 * Runs coroutines for code that has no MonoBehaviour of its own, through one hidden host component
 * that Init creates and keeps across scene loads.
 */
using UnityEngine;
using System.Collections;

public class CoroutinesInvoker : MonoBehaviour
{
    static CoroutinesInvoker instance;

    public static void Init()
    {
        // Repeat calls return early, so only one host object is ever created.
        if (instance != null)
            return;


        GameObject gob = new GameObject("coroutines_invoker");
        GameObject.DontDestroyOnLoad(gob);

        instance = gob.AddComponent<CoroutinesInvoker>();

    }

    public static void InvokeCoroutine(IEnumerator routine)
    {
        // Init must run first; the routine then runs on the shared host object.
        if (instance == null)
            throw new System.InvalidOperationException("Initialize CoroutinesInvoker first!");


        instance.StartCoroutine(routine);

    }
}
