// Stand-in for Silphid.Extensions: the math, collection and Rx helpers the app calls.
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using UnityEngine;

namespace Silphid.Extensions
{
    public static class ExtensionMethods
    {
        private const float Epsilon = 1e-5f;

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<int, T> action)
        {
            var index = 0;
            foreach (var item in source)
                action(index++, item);
        }

        public static bool IsAlmostZero(this float value) => Math.Abs(value) < Epsilon;
        public static float Clamp(this float value, float min = 0, float max = 1) => Math.Min(Math.Max(value, Math.Min(min, max)), Math.Max(min, max));
        public static DateTime Clamp(this DateTime value, DateTime min, DateTime max) => value < min ? min : value > max ? max : value;
        public static float Minimum(this float value, float min) => Math.Max(value, min);
        public static int Minimum(this int value, int min) => Math.Max(value, min);
        public static float Maximum(this float value, float max) => Math.Min(value, max);
        public static int Maximum(this int value, int max) => Math.Min(value, max);
        public static int RoundToInt(this float value) => (int) Math.Round(value);
        public static float RoundToInterval(this float value, float interval) => (float) Math.Round(value / interval) * interval;
        public static int Wrap(this int value, int count) => (value % count + count) % count;

        public static float Ratio(this float value, float min, float max) => (value - min) / (max - min);
        public static float Ratio(this long value, long min, long max) => (float) ((double) (value - min) / (max - min));
        public static float TransposeClamp(this float value, float fromMin, float fromMax, float toMin, float toMax) =>
            toMin + (toMax - toMin) * value.Ratio(fromMin, fromMax).Clamp();

        public static float Lerp(this float ratio, float source, float target) => source + (target - source) * ratio;
        public static Vector3 Lerp(this float ratio, Vector3 source, Vector3 target) => source + (target - source) * ratio;
        public static DateTime Lerp(this float ratio, DateTime source, DateTime target) =>
            new DateTime(source.Ticks + (long) ((target.Ticks - source.Ticks) * (double) ratio));

        public static Vector2 Smooth(this Vector2 source, Vector2 target, float smoothness) => source + (target - source) * smoothness;
        public static Vector2 ToVector2(this Vector3 value) => new Vector2(value.x, value.y);
        public static Vector3 Multiply(this Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static float Dot(this Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static float Distance(this Vector3 a, Vector3 b) => (a - b).magnitude;
        public static float GetHeight(this RectTransform transform) => transform.rect.height;

        public static IObservable<bool> WhereTrue(this IObservable<bool> source) => source.Where(x => x);

        public static IObservable<T> AutoDetach<T>(this IObservable<T> source)
        {
            var replay = source.Replay();
            replay.Connect();
            return replay;
        }
    }
}
