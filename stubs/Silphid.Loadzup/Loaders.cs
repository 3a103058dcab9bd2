// Stand-in for Silphid.Loadzup: loaders choosing by URI scheme (http(s) through a requester and converters, res from Resources).
using System;
using System.Reactive.Linq;
using System.Text;
using Silphid.Loadzup.Caching;

namespace Silphid.Loadzup
{
    public interface ILoader
    {
        bool Supports(Uri uri);
        IObservable<T> Load<T>(Uri uri, CachePolicy? policy = null);
    }

    public static class LoaderExtensions
    {
        public static IObservable<T> Load<T>(this ILoader loader, string uri, CachePolicy? policy = null) =>
            loader.Load<T>(new Uri(uri), policy);
    }

    public class CompositeLoader : ILoader
    {
        private readonly ILoader[] _loaders;

        public CompositeLoader(ILoader[] loaders)
        {
            _loaders = loaders;
        }

        public bool Supports(Uri uri) => Array.Exists(_loaders, x => x.Supports(uri));

        public IObservable<T> Load<T>(Uri uri, CachePolicy? policy = null)
        {
            var loader = Array.Find(_loaders, x => x.Supports(uri));
            return loader != null
                ? loader.Load<T>(uri, policy)
                : Observable.Throw<T>(new NotSupportedException($"No loader for {uri}"));
        }
    }
}

namespace Silphid.Loadzup.Http
{
    public class HttpLoader : ILoader
    {
        private readonly IRequester _requester;
        private readonly IConverter _converter;

        public HttpLoader(IRequester requester, IConverter converter)
        {
            _requester = requester;
            _converter = converter;
        }

        public bool Supports(Uri uri) => uri.Scheme == "http" || uri.Scheme == "https";

        public IObservable<T> Load<T>(Uri uri, CachePolicy? policy = null) =>
            _requester.Request(uri, policy).Select(response =>
            {
                var contentType = response.ContentType;
                if (!_converter.Supports<T>(response.Bytes, contentType))
                    throw new NotSupportedException($"Cannot convert {contentType.MediaType} from {uri} to {typeof(T).Name}");
                var encoding = contentType.CharSet != null ? Encoding.GetEncoding(contentType.CharSet) : Encoding.UTF8;
                return _converter.Convert<T>(response.Bytes, contentType, encoding);
            });
    }
}

namespace Silphid.Loadzup.Resource
{
    public class ResourceLoader : ILoader
    {
        public bool Supports(Uri uri) => uri.Scheme == "res";

        // The path keeps its case: "res://ArtistPage/Icon" -> Resources path "ArtistPage/Icon".
        public IObservable<T> Load<T>(Uri uri, CachePolicy? policy = null) =>
            Observable.Defer(() =>
            {
                var path = uri.OriginalString.Substring("res://".Length);
                var asset = UnityEngine.Resources.Load(path, typeof(T));
                return asset is T result
                    ? Observable.Return(result)
                    : Observable.Throw<T>(new InvalidOperationException($"Resource not found: {uri.OriginalString}"));
            });
    }
}
