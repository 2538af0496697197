/*
 * Binds services into the process-wide ServiceLocator. It drives a Scheduler by calling its
 * private Update through reflection with a fixed step of 0.033. Each test starts with Flush, so
 * earlier bindings and schedules are gone. Flush also disposes disposable services. Ticker and
 * Remover record what the scheduler calls, and they unschedule during a tick to test changes made
 * mid-iteration.
 */
using System;
using System.Reflection;
using DradeLio;
using Xunit;

namespace Brirario.Tests.Framework
{
    // Services and scheduling.
    public class ServiceTests
    {
        public interface ICounter : IService { }

        public class Counter : ICounter, IDisposable
        {
            public int Initialized, Disposed;
            public void Initialize() { Initialized++; }
            public void Dispose() { Disposed++; }
        }

        public class Plain : IService
        {
            public void Initialize() { }
        }

        [Fact]
        public void BindsAndFindsServices()
        {
            ServiceLocator.Flush();
            ServiceLocator.Bind<Counter>();
            // Binding the class also makes it findable through its service interface, and both
            // finds return one instance.
            var counter = ServiceLocator.Find<ICounter>() as Counter;
            Assert.Same(counter, ServiceLocator.Find<Counter>());
            // Initialize has run exactly once by the time of the find.
            Assert.Equal(1, counter.Initialized);
            // A second bind of the same type throws, and so does binding a null instance.
            Assert.Throws<ApplicationException>(() => ServiceLocator.Bind<Counter>());
            Assert.Throws<ApplicationException>(() => ServiceLocator.Bind<Plain>((Plain)null));
            // An unbound type gives null rather than throwing.
            Assert.Null(ServiceLocator.Find<Plain>());

            // An instance handed over as IService binds under its own type.
            IService plain = new Plain();
            ServiceLocator.Bind(plain);
            Assert.Same(plain, ServiceLocator.Find<Plain>());

            ServiceLocator.Flush();
            Assert.Equal(1, counter.Disposed);
            Assert.False(ServiceLocator.HasContract<Counter>());
        }

        class Ticker : IUpdatable, ILateUpdatable, IFixedUpdatable, IIntervalUpdatable
        {
            public string Log = "";
            public float Interval;
            public Scheduler Scheduler;
            public void Update(float dt) { Log += "u"; }
            public void LateUpdate(float dt) { Log += "l"; }
            public void FixedUpdate(float dt) { Log += "f"; }
            /// <summary>
            /// The ticker unschedules itself on its first interval call, so the log ends with a
            /// single i.
            /// </summary>
            public void IntervalUpdate(float dt) { Log += "i"; Interval = dt; Scheduler.UnscheduleInterval(this); }
        }

        class Remover : IUpdatable
        {
            public Scheduler Scheduler;
            public IUpdatable Next;
            public void Update(float dt) { Scheduler.Unschedule(Next); }
        }

        /// <summary>
        /// Update is private, so each tick goes through reflection, always with dt 0.033.
        /// </summary>
        static void Tick(Scheduler scheduler)
        {
            typeof(Scheduler).GetMethod("Update", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(scheduler, new object[] { 0.033f });
        }

        /// <summary>
        /// A separate method, so no local in the test keeps the ticker reachable and only the
        /// scheduler refers to it.
        /// </summary>
        static WeakReference ScheduleUnreferenced(Scheduler scheduler)
        {
            var ticker = new Ticker();
            scheduler.Schedule(ticker);
            return new WeakReference(ticker);
        }

        [Fact]
        public void SchedulesEachKindOfUpdate()
        {
            ServiceLocator.Flush();
            ServiceLocator.Bind<Scheduler>(BindType.Immediate);
            var scheduler = ServiceLocator.Find<Scheduler>();
            var ticker = new Ticker { Scheduler = scheduler };
            scheduler.Schedule(ticker);
            scheduler.ScheduleLate(ticker);
            scheduler.ScheduleFixed(ticker);
            scheduler.ScheduleInterval(0.1f, ticker);
            // Null and never-scheduled entries are ignored without error.
            scheduler.Schedule(null);
            scheduler.UnscheduleLate(new Ticker());

            for (var i = 0; i < 4; i++)
                Tick(scheduler);
            // Each tick runs fixed, then update, then late. The 0.1 interval is reached on the
            // fourth tick (3 × 0.033 = 0.099, 4 × 0.033 = 0.132), so i comes last and receives the
            // accumulated 0.132.
            Assert.Equal("fulfulfulfuli", ticker.Log);
            Assert.Equal(0.132f, ticker.Interval, 3);

            var dropped = ScheduleUnreferenced(scheduler);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Tick(scheduler);
            // The scheduler did not keep the unreferenced ticker alive, and the tick after its
            // collection ran without error.
            Assert.False(dropped.IsAlive);

            // After Flush the scheduler is disposed; late unschedules do nothing.
            ServiceLocator.Flush();
            // Flush has disposed the scheduler, so this call has no effect.
            scheduler.Unschedule(ticker);
        }

        [Fact]
        public void AnUpdateThatUnschedulesTheNextSkipsItButNoOther()
        {
            ServiceLocator.Flush();
            ServiceLocator.Bind<Scheduler>(BindType.Immediate);
            var scheduler = ServiceLocator.Find<Scheduler>();
            var removed = new Ticker();
            var last = new Ticker();
            var remover = new Remover { Scheduler = scheduler, Next = removed };
            scheduler.Schedule(remover);
            scheduler.Schedule(removed);
            scheduler.Schedule(last);
            // Remover runs first and unschedules removed before its turn. last still runs, so a
            // removal mid-tick skips only the removed entry.
            Tick(scheduler);
            Assert.Equal("", removed.Log);
            Assert.Equal("u", last.Log);
            ServiceLocator.Flush();
        }
    }
}
