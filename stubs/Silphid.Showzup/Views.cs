// Stand-in for Silphid.Showzup (view/presenter library): views, their loading and showing hooks, and view selection by view model type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Silphid.Loadzup;
using Silphid.Loadzup.Caching;
using Silphid.Showzup.UnityUI;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Silphid.Showzup
{
    public interface IView
    {
        GameObject GameObject { get; }
        object ViewModel { get; set; }
    }

    public interface ILoadable
    {
        IObservable<Unit> Load();
    }

    public interface IShowable
    {
        IObservable<Unit> Show();
        IObservable<Unit> Hide();
    }

    public abstract class View<TViewModel> : MonoBehaviour, IView
    {
        [Inject(Optional = true)] internal ILoader ViewLoader;

        public TViewModel ViewModel { get; set; }

        object IView.ViewModel
        {
            get { return ViewModel; }
            set { ViewModel = (TViewModel) value; }
        }

        public GameObject GameObject => gameObject;

        public void Bind(Image image, Uri uri) =>
            image.LoadSprite(ViewLoader, uri).Subscribe(_ => { }, ex => Debug.LogWarning($"[Showzup] image {uri}: {ex.Message}"));

        public IObservable<Unit> BindAsync(Image image, Uri uri, CachePolicy? policy = null) =>
            image.LoadSprite(ViewLoader, uri, policy);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AssetAttribute : Attribute
    {
        public string[] Variants { get; }

        public AssetAttribute(string uri, params string[] variants)
        {
            Variants = variants;
        }
    }

    // Picks the view class for a view model: a concrete View<T> whose T fits the model's runtime type,
    // the most derived T first, then the best match of the requested variants (none requested: a view without variants).
    internal static class ViewResolver
    {
        private class Candidate
        {
            public Type ViewType;
            public Type ModelType;
            public string[] Variants;
        }

        private static List<Candidate> _candidates;

        public static Type Resolve(object viewModel, Options options)
        {
            var requested = options?.Variants ?? new string[0];
            var type = viewModel.GetType();
            var best = GetCandidates()
                .Where(x => x.ModelType.IsAssignableFrom(type))
                .OrderByDescending(x => Depth(x.ModelType))
                .ThenByDescending(x => x.Variants.Intersect(requested).Count() * 2 + (x.Variants.Length == 0 ? 1 : 0))
                .FirstOrDefault();
            if (best == null)
                throw new InvalidOperationException($"No view found for view model of type {type.Name}");
            return best.ViewType;
        }

        private static int Depth(Type type)
        {
            var depth = 0;
            for (var t = type.BaseType; t != null; t = t.BaseType)
                depth++;
            return depth;
        }

        private static List<Candidate> GetCandidates()
        {
            if (_candidates != null)
                return _candidates;
            _candidates = new List<Candidate>();
            var self = typeof(IView).Assembly;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies()
                .Where(x => x == self || x.GetReferencedAssemblies().Any(n => n.Name == self.GetName().Name)))
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(x => x != null).ToArray();
                }
                foreach (var type in types)
                {
                    if (type.IsAbstract || type.ContainsGenericParameters || !typeof(IView).IsAssignableFrom(type))
                        continue;
                    var modelType = GetModelType(type);
                    if (modelType != null)
                        _candidates.Add(new Candidate
                        {
                            ViewType = type,
                            ModelType = modelType,
                            Variants = type.GetCustomAttribute<AssetAttribute>()?.Variants ?? new string[0]
                        });
                }
            }
            return _candidates;
        }

        private static Type GetModelType(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(View<>))
                    return t.GetGenericArguments()[0];
            return null;
        }
    }

    // Builds, injects and loads views: shared by NavigationControl and ListControl.
    internal static class ViewFactory
    {
        public static IView Create(object viewModel, Options options, Transform parent, DiContainer container)
        {
            var viewType = ViewResolver.Resolve(viewModel, options);
            var view = (IView) Placeholders.Create(viewType, viewType.Name, parent);
            view.ViewModel = viewModel;
            container.InjectGameObject(view.GameObject);
            return view;
        }

        public static IObservable<Unit> Load(IView view) =>
            (view as ILoadable)?.Load() ?? Observable.ReturnUnit();

        public static IObservable<Unit> Show(IView view) =>
            (view as IShowable)?.Show() ?? Observable.ReturnUnit();

        public static IObservable<Unit> Hide(IView view) =>
            (view as IShowable)?.Hide() ?? Observable.ReturnUnit();
    }
}
