/*
 * Re-exposes Unity's visibility callbacks for this object's required Renderer as UnityEvents, so
 * listeners set in the inspector or in code run when it enters or leaves any camera's view.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof (Renderer))]
public class Visibility : MonoBehaviour
{
    public UnityEvent m_OnBecameVisible = new UnityEvent();

    public UnityEvent m_OnBecameInvisible = new UnityEvent();


    [UsedImplicitly]
    private void OnBecameVisible()
    {
        this.m_OnBecameVisible.Invoke();
    }


    [UsedImplicitly]
    private void OnBecameInvisible()
    {
        this.m_OnBecameInvisible.Invoke();
    }
}
