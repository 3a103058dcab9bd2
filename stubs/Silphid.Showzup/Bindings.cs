// Stand-in for Silphid.Showzup (view/presenter library): binding helpers for texts, images and sliders, and the crossfade transition.
using System;
using Silphid.Loadzup;
using Silphid.Loadzup.Caching;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Silphid.Showzup
{
    public static class SliderBindings
    {
        // Two-way: the slider follows the property and the property follows the slider.
        public static IDisposable BindToSlider(this ReactiveProperty<float> property, Slider slider)
        {
            UnityAction<float> onChanged = x => property.Value = x;
            slider.onValueChanged.AddListener(onChanged);
            var subscription = property.Subscribe(x => slider.value = x);
            return Disposable.Create(() =>
            {
                subscription.Dispose();
                slider.onValueChanged.RemoveListener(onChanged);
            });
        }
    }
}

namespace Silphid.Showzup.TextMeshPro
{
    public static class TextBindings
    {
        public static void Bind(this IView view, TMP_Text text, string value) => text.text = value;
    }
}

namespace Silphid.Showzup.UnityUI
{
    public static class ImageBindings
    {
        // Loads the sprite at uri through the loader and sets it on the image; completes once set.
        public static IObservable<Unit> LoadSprite(this Image image, ILoader loader, Uri uri, CachePolicy? policy = null) =>
            loader.Load<Sprite>(uri, policy).Select(sprite =>
            {
                image.sprite = sprite;
                return Unit.Default;
            });
    }
}

namespace Silphid.Showzup.UnityUI.Transitions
{
    public static class CrossfadeTransition
    {
        // Runs frame by frame for the duration, fading the views' CanvasGroup (when they have one) from source to target.
        public static IObservable<Unit> Perform(GameObject source, GameObject target, float duration)
        {
            var sourceGroup = source != null ? source.GetComponent<CanvasGroup>() : null;
            var targetGroup = target != null ? target.GetComponent<CanvasGroup>() : null;
            Action<float> apply = ratio =>
            {
                if (sourceGroup != null)
                    sourceGroup.alpha = 1 - ratio;
                if (targetGroup != null)
                    targetGroup.alpha = ratio;
            };
            return Observable.Create<Unit>(observer =>
            {
                var time = 0f;
                Action tick = null;
                tick = () =>
                {
                    time += Time.deltaTime;
                    apply(Math.Min(time / duration, 1));
                    if (time < duration - 1e-4f)
                        return;
                    EngineLoop.Ticked -= tick;
                    observer.OnNext(Unit.Default);
                    observer.OnCompleted();
                };
                if (duration <= 0)
                {
                    apply(1);
                    observer.OnNext(Unit.Default);
                    observer.OnCompleted();
                    return Disposable.Empty;
                }
                apply(0);
                EngineLoop.Ticked += tick;
                return Disposable.Create(() => EngineLoop.Ticked -= tick);
            });
        }
    }
}
