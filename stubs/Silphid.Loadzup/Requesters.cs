// Stand-in for Silphid.Loadzup: requesters (HTTP through HttpClient, a disk cache in front of it) and their responses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Mime;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Silphid.Loadzup.Caching;
using UnityEngine;

namespace Silphid.Loadzup
{
    public interface IRequester
    {
        IObservable<Response> Request(Uri uri, CachePolicy? policy = null);
    }

    public class Response
    {
        public Uri Uri { get; }
        public byte[] Bytes { get; }
        public Dictionary<string, string> Headers { get; }

        public Response(Uri uri, byte[] bytes, Dictionary<string, string> headers)
        {
            Uri = uri;
            Bytes = bytes;
            Headers = new Dictionary<string, string>(headers, StringComparer.OrdinalIgnoreCase);
        }

        // The Content-Type header, or a guess from the path's extension when it is missing or generic.
        public ContentType ContentType
        {
            get
            {
                if (Headers.TryGetValue("Content-Type", out var value) && !value.StartsWith("application/octet-stream"))
                {
                    try { return new ContentType(value); } catch (FormatException) { }
                }
                switch (Path.GetExtension(Uri.AbsolutePath).ToLowerInvariant())
                {
                    case ".json": return new ContentType("application/json");
                    case ".png": return new ContentType("image/png");
                    case ".jpg": case ".jpeg": return new ContentType("image/jpeg");
                    default: return new ContentType("application/octet-stream");
                }
            }
        }
    }

    public class HttpException : Exception
    {
        public HttpException(Uri url, int statusCode, string reason, Exception inner = null)
            : base(statusCode != 0 ? $"HTTP {statusCode} {reason} for {url}" : $"Request for {url} failed: {reason}", inner)
        {
        }
    }
}

namespace Silphid.Loadzup.Http
{
    // HttpClient honours the http_proxy environment variable. Results are posted to the frame loop.
    public class HttpRequester : IRequester
    {
        private static readonly HttpClient Client = new HttpClient();

        public IObservable<Response> Request(Uri uri, CachePolicy? policy = null) =>
            Observable.Create<Response>(observer =>
            {
                var cancellation = new CancellationTokenSource();
                Fetch(uri, observer, cancellation.Token);
                return Disposable.Create(cancellation.Cancel);
            });

        private static async void Fetch(Uri uri, IObserver<Response> observer, CancellationToken token)
        {
            Action deliver;
            try
            {
                using var message = await Client.GetAsync(uri, token).ConfigureAwait(false);
                var bytes = await message.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                if (!message.IsSuccessStatusCode)
                    throw new HttpException(uri, (int) message.StatusCode, message.ReasonPhrase);
                var headers = message.Headers.Concat(message.Content.Headers)
                    .ToDictionary(x => x.Key, x => string.Join(", ", x.Value));
                var response = new Response(uri, bytes, headers);
                deliver = () =>
                {
                    observer.OnNext(response);
                    observer.OnCompleted();
                };
            }
            catch (Exception ex)
            {
                var error = ex as HttpException ?? new HttpException(uri, 0, ex.Message, ex);
                deliver = () => observer.OnError(error);
            }
            EngineLoop.Post(() =>
            {
                if (!token.IsCancellationRequested)
                    deliver();
            });
        }
    }
}

namespace Silphid.Loadzup.Caching
{
    // The app passes none or Disk | LoadRefreshCache: both mean the origin first, refreshing the disk cache,
    // and the cached copy when the origin fails.
    [Flags]
    public enum CachePolicy
    {
        Disk = 1,
        LoadRefreshCache = 2
    }

    public interface ICacheStorage
    {
        Response Load(Uri uri);
        void Save(Uri uri, Response response);
    }

    // One pair of files per URI (named by its hash) under persistentDataPath/LoadzupCache.
    public class CacheStorage : ICacheStorage
    {
        private static string Folder => Path.Combine(UnityEngine.Application.persistentDataPath, "LoadzupCache");

        private static string PathOf(Uri uri) =>
            Path.Combine(Folder, System.Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(uri.AbsoluteUri))));

        public Response Load(Uri uri)
        {
            var path = PathOf(uri);
            if (!File.Exists(path + ".bytes"))
                return null;
            var headers = File.ReadAllLines(path + ".headers")
                .Select(x => x.Split(": ", 2))
                .ToDictionary(x => x[0], x => x[1]);
            return new Response(uri, File.ReadAllBytes(path + ".bytes"), headers);
        }

        public void Save(Uri uri, Response response)
        {
            Directory.CreateDirectory(Folder);
            var path = PathOf(uri);
            File.WriteAllLines(path + ".headers", response.Headers.Select(x => x.Key + ": " + x.Value));
            File.WriteAllBytes(path + ".bytes", response.Bytes);
        }
    }

    public class CachedRequester : IRequester
    {
        private readonly IRequester _requester;
        private readonly ICacheStorage _storage;

        public CachedRequester(IRequester requester, ICacheStorage storage)
        {
            _requester = requester;
            _storage = storage;
        }

        public IObservable<Response> Request(Uri uri, CachePolicy? policy = null) =>
            _requester.Request(uri, policy).Do(x => _storage.Save(uri, x)).Catch<Response, Exception>(ex =>
            {
                var cached = _storage.Load(uri);
                if (cached == null)
                    return Observable.Throw<Response>(ex);
                Debug.LogWarning($"[Loadzup] {uri} from cache ({ex.Message})");
                return Observable.Return(cached);
            });
    }
}
