// Stand-in for Silphid.Loadzup: converters from response bytes to objects (a chain, JSON through Json.NET) and the container-backed contract resolver.
using System;
using System.IO;
using System.Linq;
using System.Net.Mime;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Zenject;

namespace Silphid.Loadzup
{
    public interface IConverter
    {
        bool Supports<T>(byte[] bytes, ContentType contentType);
        T Convert<T>(byte[] bytes, ContentType contentType, Encoding encoding);
    }

    public class CompositeConverter : IConverter
    {
        private readonly IConverter[] _converters;

        public CompositeConverter(IConverter[] converters)
        {
            _converters = converters;
        }

        public bool Supports<T>(byte[] bytes, ContentType contentType) =>
            _converters.Any(x => x.Supports<T>(bytes, contentType));

        public T Convert<T>(byte[] bytes, ContentType contentType, Encoding encoding) =>
            _converters.First(x => x.Supports<T>(bytes, contentType)).Convert<T>(bytes, contentType, encoding);
    }
}

namespace Silphid.Loadzup.JsonNet
{
    public class JsonNetConverter : IConverter
    {
        private readonly JsonSerializer _serializer;

        public JsonNetConverter(JsonSerializerSettings settings)
        {
            _serializer = JsonSerializer.Create(settings);
        }

        public bool Supports<T>(byte[] bytes, ContentType contentType) =>
            contentType.MediaType.EndsWith("json");

        public T Convert<T>(byte[] bytes, ContentType contentType, Encoding encoding)
        {
            using var reader = new StreamReader(new MemoryStream(bytes), encoding);
            using var json = new JsonTextReader(reader);
            return _serializer.Deserialize<T>(json);
        }
    }

    // Objects with a public parameterless constructor are made by the container, so they get injected.
    public class ZenjectContractResolver : DefaultContractResolver
    {
        private readonly DiContainer _container;

        public ZenjectContractResolver(DiContainer container)
        {
            _container = container;
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            var contract = base.CreateObjectContract(objectType);
            if (objectType.IsClass && !objectType.IsAbstract && objectType.GetConstructor(Type.EmptyTypes) != null)
                contract.DefaultCreator = () => _container.Instantiate(objectType);
            return contract;
        }
    }
}
