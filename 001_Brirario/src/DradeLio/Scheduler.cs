/*
 * Runs four ordered update passes each tick over registered objects, holding them only by weak
 * reference so that being scheduled never keeps an object alive. The framework's run loop calls
 * Update with a fixed step, and Update forwards it to a nested updater that walks the fixed,
 * regular, late and interval lists in that order. The updater exists only between
 * IService.Initialize and Dispose. Outside that window every call, including scheduling, is
 * dropped. Entries whose targets have been collected are pruned when a pass reaches them.
 */
using Brirario.Utils;
using System.Collections.Generic;

namespace DradeLio
{
    /// <summary>
    /// The locator's auto-discovery sorts by ascending Order, and Immediate allocates at bind time.
    /// So when discovered, this service is created and initialized before services with the default
    /// Order of 0.
    /// </summary>
    [ServiceModule(BindType.Immediate, Order = -1000)]
    public class Scheduler : IService, System.IDisposable
    {
        /// <summary>
        /// Null outside the Initialize-to-Dispose window; each public method checks it before
        /// forwarding.
        /// </summary>
        ScheduleUpdater _updater;
        
        public Scheduler()
        {
            // Calls before Initialize, or after Dispose, do nothing.
            _updater = null;
        }

        /// <summary>
        /// Dropping the updater discards every registration, and a later Initialize would start
        /// again from empty lists.
        /// </summary>
        public void Dispose()
        {
            _updater = null;
        }
        
        /// <summary>
        /// Explicit implementation, so only code holding the object as IService, such as the
        /// locator's wrappers after construction, can create the updater.
        /// </summary>
        void IService.Initialize()
        {
            _updater = new ScheduleUpdater();
        }

        /// <summary>
        /// The pass order is fixed, regular, late, then interval. The first three passes receive
        /// this dt, while interval targets receive their own accumulated time instead.
        /// </summary>
        internal void Update(float dt)
        {
            if (_updater == null)
                return;
            _updater.FixedUpdate(dt);
            _updater.Update(dt);
            _updater.LateUpdate(dt);
            _updater.IntervalUpdate(dt);
        }

        public void Schedule(IUpdatable updatable)
        {
            if (_updater != null)
                _updater.Schedule(updatable);
        }

        public void Unschedule(IUpdatable updatable)
        {
            if (_updater != null)
                _updater.Unschedule(updatable);
        }

        public void ScheduleLate(ILateUpdatable updatable)
        {
            if (_updater != null)
                _updater.ScheduleLate(updatable);
        }

        public void UnscheduleLate(ILateUpdatable updatable)
        {
            if (_updater != null)
                _updater.UnscheduleLate(updatable);
        }

        public void ScheduleFixed(IFixedUpdatable updatable)
        {
            if (_updater != null)
                _updater.ScheduleFixed(updatable);
        }

        public void UnscheduleFixed(IFixedUpdatable updatable)
        {
            if (_updater != null)
                _updater.UnscheduleFixed(updatable);
        }

        /// <summary>
        /// time is the period in the same units as dt. A new entry starts with nothing accumulated,
        /// so its first call comes once the summed dt values reach time.
        /// </summary>
        public void ScheduleInterval(float time, IIntervalUpdatable updatable)
        {
            if (_updater != null)
                _updater.ScheduleInterval(time, updatable);
        }

        public void UnscheduleInterval(IIntervalUpdatable updatable)
        {
            if (_updater != null)
                _updater.UnscheduleInterval(updatable);
        }

        class ScheduleUpdater
        {
            /// <summary>
            /// Weak references let a registered object be collected without being unscheduled; list
            /// order is insertion order, which is the call order within a pass.
            /// </summary>
            readonly LinkedList<WeakReference<IUpdatable>> _updatables = new LinkedList<WeakReference<IUpdatable>>();
            readonly LinkedList<WeakReference<ILateUpdatable>> _lateUpdatables = new LinkedList<WeakReference<ILateUpdatable>>();
            readonly LinkedList<WeakReference<IFixedUpdatable>> _fixedUpdatables = new LinkedList<WeakReference<IFixedUpdatable>>();
            readonly LinkedList<Interval> _intervalUpdatables = new LinkedList<Interval>();
            
            public void Update(float dt)
            {
                var cur = _updatables.First;
                IUpdatable obj;
                while (cur != null)
                {
                    // next is captured before the callback because the callback may unschedule
                    // itself, which detaches cur from the list.
                    var next = cur.Next;

                    if (!cur.Value.TryGetTarget(out obj))
                        _updatables.Remove(cur);
                    else
                        obj.Update(dt);

                    // If cur is still in the list, Next is re-read so that entries appended during
                    // the callback are reached in this pass; if the callback removed cur, the
                    // saved next is used.
                    cur = cur.List != null ? cur.Next : next;
                }
            }

            public void LateUpdate(float dt)
            {
                var cur = _lateUpdatables.First;
                ILateUpdatable obj;
                while (cur != null)
                {
                    var next = cur.Next;

                    if (!cur.Value.TryGetTarget(out obj))
                        _lateUpdatables.Remove(cur);
                    else
                        obj.LateUpdate(dt);

                    // Unlike Update, this uses only the saved next, so an entry appended while cur
                    // was the last node waits until the next tick.
                    cur = next;
                }
            }

            public void FixedUpdate(float dt)
            {
                var cur = _fixedUpdatables.First;
                IFixedUpdatable obj;
                while (cur != null)
                {
                    var next = cur.Next;

                    if (!cur.Value.TryGetTarget(out obj))
                        _fixedUpdatables.Remove(cur);
                    else
                        obj.FixedUpdate(dt);

                    cur = next;
                }
            }

            /// <summary>
            /// Duplicates are not checked: scheduling the same object twice makes it update twice
            /// per pass, and each Unschedule call removes one entry.
            /// </summary>
            public void Schedule(IUpdatable updatable)
            {
                if (updatable != null)
                    _updatables.AddLast(new WeakReference<IUpdatable>(updatable));
            }

            public void Unschedule(IUpdatable updatable)
            {
                if (updatable == null)
                    return;

                var cur = _updatables.First;
                while (cur != null)
                {
                    IUpdatable obj;
                    // Dead entries are skipped here rather than removed; a later update pass
                    // prunes them.
                    if (cur.Value.TryGetTarget(out obj) && 
                        ReferenceEquals(obj, updatable))
                    {
                        _updatables.Remove(cur);
                        return;
                    }
                    cur = cur.Next;
                }
            }

            public void ScheduleLate(ILateUpdatable updatable)
            {
                if (updatable != null)
                    _lateUpdatables.AddLast(new WeakReference<ILateUpdatable>(updatable));
            }

            public void UnscheduleLate(ILateUpdatable updatable)
            {
                if (updatable == null)
                    return;

                var cur = _lateUpdatables.First;
                while (cur != null)
                {
                    ILateUpdatable obj;
                    if (cur.Value.TryGetTarget(out obj) && 
                         ReferenceEquals(obj, updatable))
                    {
                        _lateUpdatables.Remove(cur);
                        return;
                    }
                    cur = cur.Next;
                }
            }

            public void ScheduleFixed(IFixedUpdatable updatable)
            {
                if (updatable != null)
                    _fixedUpdatables.AddLast(new WeakReference<IFixedUpdatable>(updatable));
            }

            public void UnscheduleFixed(IFixedUpdatable updatable)
            {
                if (updatable == null)
                    return;

                var cur = _fixedUpdatables.First;
                while (cur != null)
                {
                    IFixedUpdatable obj;
                    if (cur.Value.TryGetTarget(out obj) && 
                         ReferenceEquals(obj, updatable))
                    {
                        _fixedUpdatables.Remove(cur);
                        return;
                    }
                    cur = cur.Next;
                }
            }

            public void ScheduleInterval(float time, IIntervalUpdatable updatable)
            {
                if (updatable == null)
                    return;

                var interval = new Interval()
                {
                    Elapsed = 0,
                    Time = time,
                    Reference = new WeakReference<IIntervalUpdatable>(updatable)
                };

                _intervalUpdatables.AddLast(interval);
            }

            public void UnscheduleInterval(IIntervalUpdatable updatable)
            {
                if (updatable == null)
                    return;

                var cur = _intervalUpdatables.First;
                while (cur != null)
                {
                    IIntervalUpdatable obj;
                    if (cur.Value.Reference.TryGetTarget(out obj) && 
                        ReferenceEquals(obj, updatable))
                    {
                        _intervalUpdatables.Remove(cur);
                        return;
                    }
                    cur = cur.Next;
                }
            }

            public void IntervalUpdate(float dt)
            {
                var cur = _intervalUpdatables.First;
                IIntervalUpdatable obj;
                while (cur != null)
                {
                    var next = cur.Next;

                    // Swipe deleted refs
                    if (!cur.Value.Reference.TryGetTarget(out obj))
                    {
                        _intervalUpdatables.Remove(cur);
                    }
                    else
                    {
                        // Elapsed decides when to fire and keeps the overshoot; Since counts all
                        // time since the last call and is what the target receives.
                        cur.Value.Elapsed += dt;
                        cur.Value.Since += dt;

                        // Example with Time 0.1 and dt 0.033: Elapsed is about 0.099 after three
                        // ticks, so the fourth tick makes it about 0.132. The target is called
                        // with 0.132, and Elapsed drops to about 0.032. There is at most one call
                        // per tick, even when Elapsed exceeds twice Time. With Time 0, it fires
                        // every tick.
                        if (cur.Value.Elapsed >= cur.Value.Time)
                        {
                            obj.IntervalUpdate(cur.Value.Since);
                            cur.Value.Since = 0;
                            // Subtracting rather than zeroing carries the remainder into the next
                            // period, so each tick's overshoot does not push later firings back.
                            cur.Value.Elapsed -= cur.Value.Time;
                        }
                    }
                    cur = next;
                }
            }

            /// <summary>
            /// A class rather than a struct, so the += updates made through cur.Value change the
            /// stored entry itself.
            /// </summary>
            class Interval
            {
                public WeakReference<IIntervalUpdatable> Reference;
                public float Time;
                public float Elapsed;
                /// <summary>
                /// Reset to 0 after each call and passed as the dt argument, so the target sees the
                /// real time since its last call.
                /// </summary>
                public float Since;
            }
        }
    }
}
