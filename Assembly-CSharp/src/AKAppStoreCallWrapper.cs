/*
 * A GameObject that survives scene loads and relays a single completion or abort message to its
 * stored delegates. It then destroys itself, so each instance handles exactly one result.
 */
using System;
using UnityEngine;

public class AKAppStoreCallWrapper : MonoBehaviour
{
    public Action Complete;
    public Action<string> Complete1;
    public Action<string> Aborted;

    private void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    public void OnComplete(string result)
    {
        if (Complete1 != null)
        {
            Complete1(result);
        }
        if (Complete != null)
        {
            Complete();
        }
        Destroy(this.gameObject);
    }

    public void OnAborted(string error)
    {
        if (Aborted != null)
        {
            Aborted(error);
        }
        Destroy(this.gameObject);
    }
}
