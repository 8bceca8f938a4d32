/*
 * Forwards Unity's Update and LateUpdate calls to two assignable delegates, skipping each one
 * while it is null, so that plain classes can run code every frame.
 */
using UnityEngine;

public class AutomataBankBasicEvents : MonoBehaviour
{
    public delegate void RefreshDelegateType();

    public RefreshDelegateType updateDelegate;

    public RefreshDelegateType lateUpdateDelegate;

    void Update()
    {
        if (updateDelegate != null)
        {
            updateDelegate();
        }
    }

    void LateUpdate()
    {
        if (lateUpdateDelegate != null)
        {
            lateUpdateDelegate();
        }
    }
}
