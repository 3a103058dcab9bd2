/*
 * Keeps a registry of billboards and, in each LateUpdate, gives all of them one shared rotation
 * that looks from Camera toward CameraTarget with Camera's up vector. Running in LateUpdate picks
 * up camera moves made during Update.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

public class BillboardController : MonoBehaviour
{
    public Transform Camera;
    public Transform CameraTarget;

    readonly List<Billboard> _billboards = new List<Billboard>();
    Quaternion _facingQuaternion = Quaternion.identity;

    public void Register(Billboard billboard) => _billboards.Add(billboard);
    public void Unregister(Billboard billboard) => _billboards.Remove(billboard);
    
    [UsedImplicitly]
    private void LateUpdate()
    {
        // A single rotation is computed per frame and reused for every billboard.
        _facingQuaternion = Quaternion.LookRotation(CameraTarget.position - Camera.position, Camera.up);

        for (var id = 0; id < _billboards.Count; id++)
            _billboards[id].Face(_facingQuaternion);
    }
}
