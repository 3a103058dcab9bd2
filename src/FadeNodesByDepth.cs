/*
 * Feeds depth-fade parameters to shared materials. Each frame it sets the fade center to the
 * camera target and the fade direction to the unit vector from the target toward the camera, on
 * every listed material and on the line transition material. While the component is enabled, the
 * fade gradator's grade is pushed into the listed materials only.
 */
using System;
using Silphid.Extensions;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class FadeNodesByDepth : MonoBehaviour
{
    private const string Center = "_FadeCenter";
    private const string Direction = "_FadeDirection";
    private const string Gradator = "_FadeGradator";

    private IDisposable _disposable = Disposable.Empty;

    public Gradator FadeGradator;

    public Transform Camera;
    public Transform CameraTarget;
    public Material[] Materials;
    public Material LineTransitionMaterial;

    internal void Update()
    {
        Materials.ForEach(m =>
        {
            m.SetVector(Center, CameraTarget.position);
            m.SetVector(Direction, (Camera.position - CameraTarget.position).normalized);
        });

        LineTransitionMaterial.SetVector(Center, CameraTarget.position);
        LineTransitionMaterial.SetVector(Direction, (Camera.position - CameraTarget.position).normalized);
    }

    internal void OnEnable()
    {
        // Disposing first prevents a duplicate subscription if OnEnable runs again.
        _disposable.Dispose();
        _disposable = FadeGradator.Grade.Subscribe(f => Materials.ForEach(m => m.SetFloat(Gradator, f)));
    }

    internal void OnDisable()
    {
        _disposable.Dispose();
    }
}
