// Stand-in for Silphid.Extensions.DataTypes: ObjectEnum<T>, an enumeration made of static instances.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Silphid.Extensions.DataTypes
{
    public abstract class ObjectEnum<T> where T : ObjectEnum<T>
    {
        private static readonly List<T> s_all = new List<T>();
        private static int s_nextId;
        private string _name;

        public int Id { get; }

        public string Name => _name ??= typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static)
            .FirstOrDefault(f => f.GetValue(null) == this)?.Name;

        public static IReadOnlyList<T> All
        {
            get
            {
                RuntimeHelpers.RunClassConstructor(typeof(T).TypeHandle);
                return s_all;
            }
        }

        protected ObjectEnum() : this(s_nextId)
        {
        }

        protected ObjectEnum(int id)
        {
            Id = id;
            s_nextId = id + 1;
            s_all.Add((T) this);
            s_all.Sort((a, b) => a.Id.CompareTo(b.Id));
        }

        public static T FromId(int id) => All.FirstOrDefault(x => x.Id == id);

        public override string ToString() => Name;
    }
}
