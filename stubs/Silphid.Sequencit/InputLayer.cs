// Stand-in for Silphid.Sequencit.Input: a tree of input layers, each disabled while it or an ancestor holds a Disable handle.
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace Silphid.Sequencit.Input
{
    public interface IInputLayer
    {
        string Name { get; }
        IEnumerable<IInputLayer> SelfAndDescendants { get; }
        IReadOnlyReactiveProperty<bool> IsEnabled { get; }
        IDisposable Disable(string reason);
        IInputLayer CreateChild(string name);
    }

    public class InputLayer : IInputLayer
    {
        static readonly List<InputLayer> All = new List<InputLayer>();

        readonly InputLayer _parent;
        readonly List<InputLayer> _children = new List<InputLayer>();
        readonly HashSet<object> _disablings = new HashSet<object>();
        readonly ReactiveProperty<bool> _isEnabled = new ReactiveProperty<bool>(true);

        // Layers are static in the app: a reset of the loop releases every handle.
        static InputLayer() => EngineLoop.Resetting += () => All.ForEach(x =>
        {
            x._disablings.Clear();
            x.Refresh();
        });

        public InputLayer(string name) : this(name, null)
        {
        }

        InputLayer(string name, InputLayer parent)
        {
            Name = name;
            _parent = parent;
            All.Add(this);
            Refresh();
        }

        public string Name { get; }
        public IEnumerable<IInputLayer> SelfAndDescendants => new IInputLayer[] { this }.Concat(_children.SelectMany(x => x.SelfAndDescendants));
        public IReadOnlyReactiveProperty<bool> IsEnabled => _isEnabled;

        public IInputLayer CreateChild(string name)
        {
            var child = new InputLayer(name, this);
            _children.Add(child);
            return child;
        }

        public IDisposable Disable(string reason)
        {
            var token = new object();
            _disablings.Add(token);
            Refresh();
            return System.Reactive.Disposables.Disposable.Create(() =>
            {
                if (_disablings.Remove(token))
                    Refresh();
            });
        }

        void Refresh()
        {
            _isEnabled.Value = _disablings.Count == 0 && (_parent == null || _parent._isEnabled.Value);
            _children.ForEach(x => x.Refresh());
        }
    }
}
