/*
 * Checks the life of one Pool of a single prefab: Init builds the free list, Spawn hands out free
 * objects and returns null when full unless growth is allowed, and DeSpawn moves an object from
 * the active list back to the free one. The constructor and Dispose both reset EngineHost, so each
 * test starts with no engine state left by another and leaves none behind.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Brirario.Tests.Gameplay
{
    public class PoolTests : IDisposable
    {
        public class PooledThing : PoolObject
        {
        }

        public PoolTests()
        {
            EngineHost.Reset();
        }

        public void Dispose()
        {
            EngineHost.Reset();
        }

        [Fact]
        public void Spawn_reuses_freed_objects_and_grows_only_when_allowed()
        {
            PooledThing prefab = new GameObject("thing").AddComponent<PooledThing>();
            // With count = 1 and prewarm, Init creates exactly one instance, so the first Spawn
            // fills the pool.
            Pool pool = new Pool { prefab = new List<PoolObject> { prefab }, count = 1, prewarm = true };
            pool.Init(new GameObject("parent").transform);
            Assert.Single(pool.deactived_objects);

            PoolObject first = pool.Spawn(new Vector3(0, 0, 5), Quaternion.identity, true, false);
            Assert.True(first.isActive);
            Assert.Equal(5f, first.transform.position.z);

            // Full and not allowed to grow: nothing to hand out.
            Assert.Null(pool.Spawn(Vector3.zero, Quaternion.identity, true, false));

            // An object that deactivated itself (a particle after its duration) is free again.
            first.Deactivate();
            Assert.Same(first, pool.Spawn(Vector3.zero, Quaternion.identity, true, false));

            // Leaving the fourth argument at its default lets the full pool create a second
            // object, and the third argument, false, leaves that object inactive, as the asserts
            // check.
            PoolObject grown = pool.Spawn(Vector3.zero, Quaternion.identity, false);
            Assert.NotSame(first, grown);
            Assert.False(grown.isActive);

            pool.DeSpawn(first);
            Assert.False(first.isActive);
            Assert.Contains(first, pool.deactived_objects);
            Assert.DoesNotContain(first, pool.actived_objects);
        }
    }
}
