// Stand-in for Silphid.Abstracam (abstract cameras): perspectives, free cameras and a camera blending between them.
using System;
using DG.Tweening;
using Silphid.Sequencit;
using UniRx;
using UnityEngine;

namespace Silphid.Abstracam
{
    public struct Perspective
    {
        public Vector3 Position;
        public Quaternion Rotation;

        public Perspective(Vector3 position, Quaternion rotation)
        {
            Position = position;
            Rotation = rotation;
        }
    }

    public interface ICamera
    {
        ReactiveProperty<Perspective> Perspective { get; }
        void SetPerspective(Vector3 position, Quaternion rotation);
    }

    public class FreeCamera : ICamera
    {
        public ReactiveProperty<Perspective> Perspective { get; } =
            new ReactiveProperty<Perspective>(new Perspective(Vector3.zero, Quaternion.identity));

        public void SetPerspective(Vector3 position, Quaternion rotation) =>
            Perspective.Value = new Perspective(position, rotation);
    }

    // Drives the engine camera's transform from its perspective, which blends to another camera's and then follows it.
    public class TransitionCamera : FreeCamera
    {
        Camera _camera;
        Tween _tween;
        IDisposable _following;

        public TransitionCamera()
        {
            Perspective.Subscribe(Apply);
        }

        public void BindTo(Camera camera)
        {
            _camera = camera;
            Apply(Perspective.Value);
        }

        // Starts when subscribed; completes when the camera has arrived at the target's perspective.
        public IObservable<Unit> ChangeTo(ICamera target, float duration) => System.Reactive.Linq.Observable.Defer(() =>
        {
            _following?.Dispose();
            _tween?.Kill();
            var source = Perspective.Value;
            _tween = DOTween.To(() => 0f, t => Perspective.Value = Blend(source, target.Perspective.Value, t), 1f, duration)
                .SetEase(Ease.InOutQuad)
                .OnComplete(() => _following = target.Perspective.Subscribe(x => Perspective.Value = x));
            return _tween.ToObservable();
        });

        void Apply(Perspective perspective)
        {
            if (_camera == null)
                return;
            _camera.transform.position = perspective.Position;
            _camera.transform.rotation = perspective.Rotation;
        }

        static Perspective Blend(Perspective a, Perspective b, float t) => t >= 1f
            ? b
            : new Perspective(Vector3.Lerp(a.Position, b.Position, t), Quaternion.Slerp(a.Rotation, b.Rotation, t));
    }
}
