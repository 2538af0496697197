/*
 * Routes per-frame, late, fixed, interval and delayed work through one hidden persistent
 * MonoBehaviour, so plain objects can receive Unity update calls. The Scheduler service creates
 * that component in its IService.Initialize and forwards every call to it. Before initialization
 * and after Dispose, those calls do nothing. The component holds its targets through weak
 * references and drops collected ones as it walks its lists, so scheduling never keeps an object
 * alive. Interval work runs as coroutines keyed by the target's hash code, and ExecuteOnMain
 * queues actions under a lock to run after the frame's IUpdatables.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Brirario.Utils;

namespace DradeLio
{
    [ServiceModule(BindType.Immediate, Order= -1000)]
    public class Scheduler : IService, System.IDisposable
    {
        public Scheduler()
        {
            _updater = null;
        }

        /// <summary>
        /// Destroying the GameObject also removes the updater along with its lists and coroutines,
        /// and clearing _updater turns every later call into a no-op.
        /// </summary>
        public void Dispose()
        {
            GameObject.Destroy(_gameObject);
            _gameObject = null;
            _updater = null;
        }

        /// <summary>
        /// This is an explicit implementation, so it runs only through an IService reference, as
        /// the locator's wrappers use. DontDestroyOnLoad keeps scheduled work running across scene
        /// loads.
        /// </summary>
        void IService.Initialize()
        {
            _gameObject = new GameObject("Scheduler");
            _updater = _gameObject.AddComponent<ScheduleUpdater>();
            GameObject.DontDestroyOnLoad(_gameObject); 
        }

        public void Schedule(IUpdatable updatable)
        {
            if (null != _updater)
            {
                _updater.Schedule(updatable);
            }
        }

        public void Unschedule(IUpdatable updatable)
        {
            if (null != _updater)
            {
                _updater.Unschedule(updatable);
            }
        }

        public void ScheduleLate(ILateUpdatable updatable)
        {
            if (null != _updater)
            {
                _updater.ScheduleLate(updatable);
            }
        }

        public void UnscheduleLate(ILateUpdatable updatable) 
        {
            if (null != _updater)
            {
                _updater.UnscheduleLate(updatable);
            }
        }

        public void ScheduleFixed(IFixedUpdatable updatable)
        {
            if (null != _updater)
            {
                _updater.ScheduleFixed(updatable);
            }
        }

        /// <summary>
        /// Runs the action once, after time seconds, through a coroutine. A negative time skips the
        /// wait, so the action runs inside this call, because StartCoroutine runs the routine up to
        /// its first yield.
        /// </summary>
        public void ScheduleExecution(float time, System.Action action)
        {
            if (null != _updater)
            {
               _updater.ScheduleExecution(time, action);
            }
        }

        /// <summary>
        /// Only appends under the lock on the action list, the same lock the draining loop in
        /// Update takes. The action runs there, after that frame's IUpdatables.
        /// </summary>
        public void ExecuteOnMain(System.Action action)
        {
            if (null != _updater)
            {
                _updater.ExecuteOnMain(action);
            }
        }

        public void UnscheduleFixed(IFixedUpdatable updatable)
        {
            if (null != _updater)
            {
                _updater.UnscheduleFixed(updatable);
            }
        }

        public void ScheduleInterval(float time, IIntervalUpdatable updatable)
        {
            if (null != _updater)
            {
                _updater.ScheduleInterval(time, updatable);
            }
        }

        public void UnscheduleInterval(IIntervalUpdatable updatable)
        {
            if (null != _updater)
            {
                _updater.UnscheduleInterval(updatable);
            }
        }

        GameObject _gameObject;
        ScheduleUpdater _updater;

        /// <summary>
        /// This component does the actual work. Unity calls its parameterless Update, LateUpdate
        /// and FixedUpdate, and the float overloads take the time step so they can also be driven
        /// by hand.
        /// </summary>
        internal class ScheduleUpdater : MonoBehaviour
        {
            /// <summary>
            /// A lazy view, evaluated again on each enumeration; enumerating it while the list
            /// changes throws, as with any LinkedList enumeration.
            /// </summary>
            internal IEnumerable<IUpdatable> Updatables
            {
                get { return _updatables
                            .Where(a => { return a.IsAlive; })
                            .Select(a => { return a.Target; });
                }
            }

            internal IEnumerable<IFixedUpdatable> FixedUpdatables
            {
                get
                {
                    return _fixedUpdatables
                        .Where(a => { return a.IsAlive; })
                        .Select(a => { return a.Target; });
                }
            }

            internal IEnumerable<ILateUpdatable> LateUpdatables
            {
                get
                {
                    return _lateUpdatables
                        .Where(a => { return a.IsAlive; })
                        .Select(a => { return a.Target; });
                }
            }

            /// <summary>
            /// Returns the hash-code keys of the running interval coroutines, in ascending order,
            /// not the targets themselves.
            /// </summary>
            internal IEnumerable<int> IntervalUpdatableIds
            {
                get { return _intervalUpdatables.Keys.OrderBy(a => { return a; }); }
            }

            public void Update()
            {
                float dt = Time.deltaTime;
                Update(dt);
            }

            /// <summary>
            /// Each call runs the updatables first, then the queued actions.
            /// </summary>
            public void Update(float dt)
            {
                var it = _updatables.First;
                while (null != it)
                {
                    // Captured before the callback in case the callback unschedules the current
                    // entry.
                    var next = it.Next;

                    IUpdatable item;
                    if (it.Value.TryGetTarget(out item))
                    {
                        item.Update(dt);
                    }
                    else
                    {
                        // Remove sets the node's List to null, and the advance below relies on
                        // that.
                        _updatables.Remove(it);
                    }

                    // While the node is still listed, its Next is read again so entries added or
                    // removed by the callback are seen; once it has been removed, the captured
                    // next continues the walk. For example, if A's Update unschedules A, then
                    // A.List is null and iteration moves on to the B captured before the call.
                    it = it.List != null ? it.Next : next;
                }

                // Indexed, with the count checked under the lock on every step, so actions queued
                // during the drain, even by an action, run in the same call.
                for (int i = 0; ; ++i)
                {
                    System.Action action;
                    lock (_actions)
                    {
                        if (i >= _actions.Count)
                        {
                            // Cleared once the list is drained, so each action runs exactly once.
                            _actions.Clear();
                            break;
                        }

                        action = _actions[i];
                    }

                    // Called outside the lock, so other threads can keep queueing while it runs.
                    action();
                }
            }

            public void LateUpdate()
            {
                float dt = Time.deltaTime;
                LateUpdate(dt);
            }

            public void LateUpdate(float dt)
            {
                var it = _lateUpdatables.First;
                while (null != it)
                {
                    // Taken before the callback, so unscheduling the current entry does not end
                    // the walk.
                    var next = it.Next;

                    ILateUpdatable item;
                    if (it.Value.TryGetTarget(out item))
                    {
                        item.LateUpdate(dt);
                    }
                    else
                    {
                        _lateUpdatables.Remove(it);
                    }

                    it = next;
                }
            }

            public void FixedUpdate()
            {
                float dt = Time.fixedDeltaTime;
                FixedUpdate(dt);
            }

            public void FixedUpdate(float dt)
            {
                var it = _fixedUpdatables.First;
                while (null != it)
                {
                    var next = it.Next;

                    IFixedUpdatable item;
                    if (it.Value.TryGetTarget(out item))
                    {
                        item.FixedUpdate(dt);
                    }
                    else
                    {
                        _fixedUpdatables.Remove(it);
                    }

                    it = next;
                }
            }

            /// <summary>
            /// There is no duplicate check: scheduling the same object twice stores two entries,
            /// and it updates twice per frame.
            /// </summary>
            public void Schedule(IUpdatable updatable)
            {
                if (null != updatable)
                {
                    _updatables.AddLast(new WeakReference<IUpdatable>(updatable));
                }
            }

            /// <summary>
            /// Removes only the first live entry that is the same object. Dead entries passed on
            /// the way are left for the update pass to prune.
            /// </summary>
            public void Unschedule(IUpdatable updatable)
            {
                if (null == updatable)
                {
                    return;
                }

                var it = _updatables.First;
                while (null != it)
                {
                    IUpdatable item;
                    if (it.Value.TryGetTarget(out item) && item == updatable)
                    {
                        _updatables.Remove(it);
                        break;
                    }

                    it = it.Next;
                }
            }

            public void ScheduleLate(ILateUpdatable updatable)
            {
                if (null != updatable)
                {
                    _lateUpdatables.AddLast(new WeakReference<ILateUpdatable>(updatable));
                }
            }

            public void UnscheduleLate(ILateUpdatable updatable)
            {
                if (null == updatable)
                {
                    return;
                }

                var it = _lateUpdatables.First;
                while (null != it)
                {
                    ILateUpdatable item;
                    if (it.Value.TryGetTarget(out item) && item == updatable)
                    {
                        _lateUpdatables.Remove(it);
                        break;
                    }

                    it = it.Next;
                }
            }

            public void ScheduleFixed(IFixedUpdatable updatable)
            {
                if (null != updatable)
                {
                    _fixedUpdatables.AddLast(new WeakReference<IFixedUpdatable>(updatable));
                }
            }

            public void UnscheduleFixed(IFixedUpdatable updatable)
            {
                if (null == updatable)
                {
                    return;
                }

                var it = _fixedUpdatables.First;
                while (null != it)
                {
                    IFixedUpdatable item;
                    if (it.Value.TryGetTarget(out item) && item == updatable)
                    {
                        _fixedUpdatables.Remove(it);
                        break;
                    }

                    it = it.Next;
                }
            }

            public void ExecuteOnMain(System.Action action)
            {
                lock (_actions)
                {
                    _actions.Add(action);
                }
            }

            public void ScheduleExecution(float time, System.Action action)
            {
                 StartCoroutine(ExecuteInFuture(time, action));
            }

            public void ScheduleInterval(float time, IIntervalUpdatable updatable)
            {
                // The key is the target's hash code, so a second call for the same object, or for
                // any object with an equal hash code, is ignored and the first interval stays in
                // effect.
                if (null == updatable || _intervalUpdatables.ContainsKey(updatable.GetHashCode()))
                {
                    return;
                }

                var weakRef = new WeakReference<IIntervalUpdatable>(updatable);
                var enumerator = IntervalUpdate(time, weakRef);

                // Stored before StartCoroutine, which runs the routine to its first yield at once,
                // so the key exists for as long as the routine is live.
                _intervalUpdatables[updatable.GetHashCode()] = enumerator;

                StartCoroutine(enumerator);
            }

            /// <summary>
            /// Stops the coroutine and drops its key; an object that is not scheduled causes no
            /// change.
            /// </summary>
            public void UnscheduleInterval(IIntervalUpdatable updatable)
            {
                var hash = updatable.GetHashCode();

                IEnumerator enumerator = null;
                if (!_intervalUpdatables.TryGetValue(hash, out enumerator))
                {
                    return;
                }

                StopCoroutine(enumerator);
                _intervalUpdatables.Remove(hash);
            }

            IEnumerator ExecuteInFuture(float time, System.Action action)
            {
                // A zero time still yields a WaitForSeconds; only a negative time runs the action
                // without yielding.
                if (time >= 0f)
                {
                    yield return new WaitForSeconds(time);
                }

                action();
            }

            /// <summary>
            /// Waits interval seconds between calls and passes the nominal interval, not the
            /// measured time. For example, an interval of 0.5 calls IntervalUpdate(0.5) about twice
            /// a second.
            /// </summary>
            IEnumerator IntervalUpdate(float interval, WeakReference<IIntervalUpdatable> updatable)
            {
                IIntervalUpdatable target;
                if (!updatable.TryGetTarget(out target))
                {
                    yield break;
                }
                
                var hash         = target.GetHashCode();
                // The same WaitForSeconds object is reused for every cycle.
                var waitInterval = new WaitForSeconds(interval);

                while (true)
                {
                    yield return waitInterval;

                    if (!updatable.TryGetTarget(out target))
                    {
                        break;
                    }

                    target.IntervalUpdate(interval);
                }

                // Reached only after the target was collected; UnscheduleInterval stops the
                // routine before it gets here.
                _intervalUpdatables.Remove(hash);
            }

            /// <summary>
            /// Weak references kept in scheduling order and pruned when found dead during a pass.
            /// </summary>
            readonly LinkedList<WeakReference<IUpdatable>> _updatables = new LinkedList<WeakReference<IUpdatable>>();
            readonly LinkedList<WeakReference<ILateUpdatable>> _lateUpdatables = new LinkedList<WeakReference<ILateUpdatable>>();
            readonly LinkedList<WeakReference<IFixedUpdatable>> _fixedUpdatables = new LinkedList<WeakReference<IFixedUpdatable>>();
            /// <summary>
            /// Running interval coroutines keyed by target hash code; UnscheduleInterval uses the
            /// key to find the routine to stop.
            /// </summary>
            readonly Dictionary<int, IEnumerator> _intervalUpdatables = new Dictionary<int, IEnumerator>();
            /// <summary>
            /// Queue of actions for the main thread; every access to it is under a lock on this
            /// list.
            /// </summary>
            readonly List<System.Action> _actions = new List<System.Action>();
        }
    }
}
