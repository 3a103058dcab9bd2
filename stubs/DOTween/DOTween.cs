// Stand-in for DOTween (DG.Tweening): DOTween.To for float, Vector3 and Quaternion, eases, callbacks, kill; advanced by the frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// This stub has only four eases. DOTween defines many more, such as InSine and OutBounce, so
    /// code that uses any other ease will not build against this stub.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutQuad,
        InOutQuad,
        InOutCubic
    }

    public class Tween
    {
        readonly Func<Action<float>> _begin;
        readonly float _duration;
        Action<float> _apply;
        float _elapsed;
        Ease _ease = Ease.OutQuad;
        Action _onStart, _onComplete;
        bool _active = true;

        // Raised once when the tween ends, completed or killed.
        internal event Action Finished;

        internal Tween(Func<Action<float>> begin, float duration)
        {
            _begin = begin;
            _duration = duration;
            DOTween.Tweens.Add(this);
        }

        public Tween SetEase(Ease ease)
        {
            _ease = ease;
            return this;
        }

        public Tween OnStart(Action action)
        {
            _onStart = action;
            return this;
        }

        public Tween OnComplete(Action action)
        {
            _onComplete = action;
            return this;
        }

        public bool IsActive() => _active;

        public void Kill(bool complete = false)
        {
            if (!_active)
                return;
            if (complete)
                Update(float.PositiveInfinity);
            else
                End(false);
        }

        // The start value is read on the first update, as the engine's tweens do.
        internal void Update(float deltaTime)
        {
            if (_apply == null)
            {
                _apply = _begin();
                _onStart?.Invoke();
            }

            _elapsed += deltaTime;
            var t = _elapsed >= _duration ? 1f : _elapsed / _duration;
            if (_active)
                _apply(t >= 1f ? 1f : Evaluate(t));
            if (t >= 1f && _active)
                End(true);
        }

        void End(bool completed)
        {
            _active = false;
            if (completed)
                _onComplete?.Invoke();
            Finished?.Invoke();
        }

        internal void Drop() => _active = false;

        float Evaluate(float t)
        {
            switch (_ease)
            {
                case Ease.Linear: return t;
                case Ease.OutQuad: return t * (2f - t);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                default: return t < 0.5f ? 4f * t * t * t : 1f - 4f * (1f - t) * (1f - t) * (1f - t);
            }
        }
    }

    public sealed class Tweener : Tween
    {
        internal Tweener(Func<Action<float>> begin, float duration) : base(begin, duration)
        {
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> Tweens = new List<Tween>();

        static DOTween()
        {
            EngineLoop.Ticked += Tick;
            EngineLoop.Resetting += () =>
            {
                Tweens.ForEach(x => x.Drop());
                Tweens.Clear();
            };
        }

        static void Tick()
        {
            foreach (var tween in Tweens.ToArray())
            {
                if (!tween.IsActive())
                    continue;
                try
                {
                    tween.Update(Time.deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    tween.Kill();
                }
            }
            Tweens.RemoveAll(x => !x.IsActive());
        }

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration) =>
            Between(getter, setter, endValue, duration, (start, end) => t => start + (end - start) * t);

        public static Tweener To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration) =>
            Between(getter, setter, endValue, duration, (start, end) => t => start + (end - start) * t);

        // Rotations tween their Euler angles, each axis the short way round.
        public static Tweener To(Func<Quaternion> getter, Action<Quaternion> setter, Vector3 endValue, float duration) =>
            Between(() => getter().eulerAngles, x => setter(Quaternion.Euler(x)), endValue, duration, (start, end) =>
            {
                var delta = new Vector3(Turn(end.x - start.x), Turn(end.y - start.y), Turn(end.z - start.z));
                return t => start + delta * t;
            });

        // The start value is read when the tween starts; the end value is set exactly at its end.
        static Tweener Between<T>(Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, Func<float, T>> path) =>
            new Tweener(() =>
            {
                var at = path(getter(), endValue);
                return t => setter(t >= 1f ? endValue : at(t));
            }, duration);

        static float Turn(float angle)
        {
            angle %= 360f;
            return angle > 180f ? angle - 360f : angle < -180f ? angle + 360f : angle;
        }
    }
}
