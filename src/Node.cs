/*
 * Base component for graph nodes. It holds the group gradator and billboard, a lazily cached
 * sphere collider, and empty virtual hooks for mode and page transitions that subclasses override.
 */
using Silphid.Extensions;
using Silphid.Showzup;
using UnityEngine;

public abstract class Node : MonoBehaviour
{
    public Entity        Entity;
    public Gradator      GroupGradator;
    public Billboard     Billboard;

    private SphereCollider _sphereCollider;
    public SphereCollider SphereCollider => _sphereCollider ?? (_sphereCollider = GetComponent<SphereCollider>());

    /// <summary>
    /// One slot per mode, indexed by Mode.Id; Lines reads the slot for City or Genre.
    /// </summary>
    public readonly Vector3[] Positions = new Vector3[Mode.All.Count];

    public virtual void SetCollidersEnabled(bool value)
    {
        if (SphereCollider != null)
            SphereCollider.enabled = value;
    }

    public virtual void UpdateLayout()
    {
    }

    public virtual void OnEnteringMode(Mode mode)
    {
    }

    public virtual void OnEnteredMode(Mode mode)
    {
    }

    public virtual void OnEnteringPage(IView page)
    {
    }

    public virtual void OnEnteredPage(IView page)
    {
    }

    public virtual void OnLeavingPage(IView page)
    {
    }
}
