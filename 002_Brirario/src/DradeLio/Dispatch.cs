/*
 * Multicast events built on a plain list instead of delegate combining: each dispatcher keeps its
 * listeners in the order they were added, and Raise calls them in that order with zero, one or two
 * arguments. Raise rereads the count on every step, so listeners added during a raise also run in
 * that pass, and it steps back when the current slot changed under it. DispatchOnce also remembers
 * that it has fired and calls late subscribers straight away.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Brirario.Utils;

namespace DradeLio
{
    public class Dispatch : BaseDispatch
    {
        public virtual void AddListener(Action action)
        {
            _actions.Add(action);
        }

        public virtual void RemoveListener(Action action)
        {
            _actions.RemoveFast(action);
        }

        public virtual void RemoveAllListeners()
        {
            _actions.Clear();
        }

        public virtual void Raise()
        {
            for (int i = 0; i < _actions.Count; ++i)
            {
                var action = _actions[i];
                action.Invoke();
                // If the listener removed itself, slot i now holds a different delegate, and
                // stepping i back makes the loop revisit that slot so the moved delegate is not
                // skipped. For example, with [A, B], if A removes itself then B sits at slot 0, i
                // goes back to -1 and then to 0, so B still runs.
                if (i < _actions.Count && !ReferenceEquals(_actions[i], action))
                {
                    --i;
                }
            }
        }

        /// <summary>
        /// A delegate added twice has two entries and runs twice per raise.
        /// </summary>
        readonly List<Action> _actions = new List<Action>();
    }

    /// <summary>
    /// Latches after its first Raise: later AddListener calls still store the listener but also
    /// invoke it immediately, and each further Raise calls every listener again.
    /// </summary>
    public sealed class DispatchOnce : Dispatch
    {
        public override void AddListener(Action action)
        {
            base.AddListener(action);

            if (_raised)
            {
                action.Invoke();
            }
        }

        public override void Raise()
        {
            base.Raise();
            // Set only after the pass, so listeners added by other listeners during the first
            // raise are not invoked immediately; they run in that same loop instead.
            _raised = true;
        }

        bool _raised = false;
    }

    /// <summary>
    /// Same list order and self-removal handling as Dispatch, with one argument passed to every
    /// listener.
    /// </summary>
    public sealed class Dispatch<T> : BaseDispatch
    {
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
                action.Invoke(param0);
                if (i < _actions.Count && !ReferenceEquals(_actions[i], action))
                {
                    --i;
                }
            }
        }

        readonly List<Action<T>> _actions = new List<Action<T>>();
    }

    /// <summary>
    /// Same pattern as Dispatch&lt;T&gt;, with two arguments passed to every listener.
    /// </summary>
    public sealed class Dispatch<T, U> : BaseDispatch
    {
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
                action.Invoke(param0, param1);
                if (i < _actions.Count && !ReferenceEquals(_actions[i], action))
                {
                    --i;
                }
            }
        }

        readonly List<Action<T, U>> _actions = new List<Action<T, U>>();
    }
}
