// Stand-in for Silphid.Showzup (view/presenter library): ListControl, a view per view model under its Container.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

namespace Silphid.Showzup
{
    public class ListControl : MonoBehaviour
    {
        [Inject] internal DiContainer _container;

        public GameObject Container;

        private readonly List<IView> _views = new List<IView>();

        // Replaces the current views: each view is built, loaded, emitted, then shown, one after the other.
        public IObservable<IView> Present(IEnumerable viewModels, Options options = null) =>
            Observable.Create<IView>(observer =>
            {
                _views.ForEach(x => Destroy(x.GameObject));
                _views.Clear();
                var parent = Container != null ? Container.transform : transform;
                // The prefab's container lays out its items (a blank one stacks them, as a vertical layout group).
                if (parent.GetComponent<UnityEngine.UI.LayoutGroup>() == null)
                    parent.gameObject.AddComponent<UnityEngine.UI.VerticalLayoutGroup>();
                var items = viewModels.Cast<object>().ToList();
                var cancelled = false;
                Action<int> next = null;
                next = i =>
                {
                    if (cancelled)
                        return;
                    if (i == items.Count)
                    {
                        observer.OnCompleted();
                        return;
                    }
                    IView view;
                    try
                    {
                        view = ViewFactory.Create(items[i], options, parent, _container);
                    }
                    catch (Exception ex)
                    {
                        observer.OnError(ex);
                        return;
                    }
                    _views.Add(view);
                    ViewFactory.Load(view).Subscribe(_ => { }, observer.OnError, () =>
                    {
                        observer.OnNext(view);
                        ViewFactory.Show(view).Subscribe(_ => { }, observer.OnError, () => next(i + 1));
                    });
                };
                next(0);
                return Disposable.Create(() => cancelled = true);
            });
    }
}
