using Brirario.Utils;
using System;
using System.Collections.Generic;

namespace DradeLio
{
    /// <summary>
    /// Classes from which all Dispatch classes inherit. Not intended for direct use.
    /// </summary>
    public abstract class BaseDispatch
    {
    }

    /// <summary>
    /// A simple, parameterless event without history. Tracks listeners, and notifies them when
    /// Raise() is called.
    /// </summary>
    public class Dispatch : BaseDispatch
    {
        readonly List<Action> _actions = new List<Action>();
        
        // Allow context events to override.
        public virtual void AddListener(Action action)
        {
            // Duplicates are allowed, and each copy is invoked.
            _actions.Add(action);
        }

        public virtual void RemoveListener(Action action)
        {
            // RemoveFast may change listener order.
            _actions.RemoveFast(action);
        }

        public virtual void RemoveAllListeners()
        {
            _actions.Clear();
        }

        public virtual void Raise()
        {
            // Count is read each step, so listeners added during Raise are also called in the same
            // pass.
            for (int i = 0; i < _actions.Count; ++i)
            {
                var action = _actions[i];
                action();
                if (i < _actions.Count && !ReferenceEquals(_actions[i], action))
                    --i;
            }
        }
    }

    /// <summary>
    /// A simple, one-shot parameterless event. If the event has been raised before, calling
    /// AddListener will cause the event to be raised immediately. The event will only be raised
    /// once. Invoking Raise more than once has no effect.
    ///
    /// Tracks listeners, and notifies them when Raise() is called.
    /// </summary>
    public sealed class DispatchOnce : Dispatch
    {
        bool _raised;
        
        public override void AddListener(Action action)
        {
            // The listener is stored even after Raise, but the guard in Raise keeps it from being
            // called a second time.
            base.AddListener(action);

            // If already raised, raise now.
            if (_raised)
                action();
        }

        /// <summary>
        /// Raising again has no effect.
        /// </summary>
        public override void Raise()
        {
            if (_raised)
                return;
            base.Raise();
            _raised = true;
        }
    }

    /// <summary>
    /// A simple, parameterized event without history. Tracks listeners, and notifies them when
    /// Raise() is called.
    /// </summary>
    public sealed class Dispatch<T> : BaseDispatch
    {
        readonly List<Action<T>> _actions = new List<Action<T>>();

        public void AddListener(Action<T> action)
        {
            _actions.Add(action);
        }

        public void RemoveListener(Action<T> action)
        {
            _actions.RemoveFast(action);
        }

        public void RemoveAllListeners()
        {
            _actions.Clear();
        }

        public void Raise(T param0)
        {
            for (int i = 0; i < _actions.Count; ++i)
            {
                var action = _actions[i];
                action(param0);
                if (i < _actions.Count && !ReferenceEquals(_actions[i], action))
                    --i;
            }
        }
    }
    
    /// <summary>
    /// A simple, two parameter event without history. Tracks listeners, and notifies them when
    /// Raise() is called.
    /// </summary>
    public sealed class Dispatch<T, U> : BaseDispatch
    {
        readonly List<Action<T,U>> _actions = new List<Action<T, U>>();

        public void AddListener(Action<T, U> action)
        {
            _actions.Add(action);
        }

        public void RemoveListener(Action<T, U> action)
        {
            _actions.RemoveFast(action);
        }

        public void RemoveAllListeners()
        {
            _actions.Clear();
        }

        public void Raise(T param0, U param1)
        {
            for (int i = 0; i < _actions.Count; ++i)
            {
                var action = _actions[i];
                action(param0, param1);
                if (i < _actions.Count && !ReferenceEquals(_actions[i], action))
                    --i;
            }
        }
    }
}
