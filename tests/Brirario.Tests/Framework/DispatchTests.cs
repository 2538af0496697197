/*
 * Exercises the plain Dispatch, the two-argument Dispatch and DispatchOnce. Lambdas write into
 * captured counters and strings. Each test builds its own dispatcher, so the tests share nothing.
 */
using System.Linq;
using DradeLio;
using Xunit;

namespace Brirario.Tests.Framework
{
    // Events through Dispatch and its variants.
    public class DispatchTests
    {
        [Fact]
        public void RaisesListeners()
        {
            int n = 0;
            var d = new Dispatch();
            System.Action add = () => n++;
            d.AddListener(add);
            d.Raise();
            // This lambda was never added, so the removal is ignored; n counts only the two raises
            // before add is removed.
            d.RemoveListener(() => n += 100);
            d.Raise();
            d.RemoveListener(add);
            d.Raise();
            Assert.Equal(2, n);

            string got = null;
            var d2 = new Dispatch<string, int>();
            d2.AddListener((s, i) => got = s + i);
            d2.Raise("x", 1);
            Assert.Equal("x1", got);
        }

        [Fact]
        public void AListenerRemovingItselfSkipsNoOther()
        {
            string heard = "";
            var d = new Dispatch();
            System.Action once = null;
            // The listener removes itself during Raise. Sorting the text checks that all three
            // ran, without fixing their order.
            once = () => { heard += "a"; d.RemoveListener(once); };
            d.AddListener(once);
            d.AddListener(() => heard += "b");
            d.AddListener(() => heard += "c");
            d.Raise();
            Assert.Equal("abc", string.Concat(heard.OrderBy(c => c)));
        }

        [Fact]
        public void DispatchOnceRaisesOnlyOnce()
        {
            int n = 0;
            var once = new DispatchOnce();
            once.AddListener(() => n++);
            once.Raise();
            once.Raise();
            Assert.Equal(1, n);
            // Once raised, a listener added later runs at once, so n goes from 1 to 11. The second
            // Raise called nothing.
            once.AddListener(() => n += 10);
            Assert.Equal(11, n);
        }
    }
}
