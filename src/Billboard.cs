/*
 * Lets a BillboardController orient this transform through Face. Registration is manual through
 * Register and Unregister, or is tied to enabling and disabling the component when
 * RegisterOnEnable is set.
 */
using JetBrains.Annotations;
using UnityEngine;

public class Billboard : MonoBehaviour
{
    public BillboardController BillboardController;

    public bool RegisterOnEnable;

    [UsedImplicitly]
    private void OnEnable()
    {
        if (!RegisterOnEnable) return;

        Register();
    }

    [UsedImplicitly]
    private void OnDisable()
    {
        if (!RegisterOnEnable) return;

        Unregister();
    }

    public void Register()
    {
        this.BillboardController.Register(this);
    }

    public void Unregister()
    {
        this.BillboardController.Unregister(this);
    }

    public void Face(Quaternion facingQuaternion)
    {
        this.transform.rotation = facingQuaternion;
    }
}
