/*
 * Runs the generic AStar on integers along a line and NavGrid on small grids with blocked cells.
 * It checks the returned path, the null result when no path exists, and the exceptions thrown for
 * bad input.
 */
using System;
using System.Collections.Generic;
using Brirario.Model.Navigation;
using Xunit;

namespace Brirario.Tests.Framework
{
    // A* search and the grid that uses it.
    public class NavigationTests
    {
        [Fact]
        public void FindsPaths()
        {
            var line = new AStar<int>
            {
                StepFunction = x => new List<int> { x - 1, x + 1 },
                DistanceFunction = (a, b) => Math.Abs(a - b)
            };
            // The path includes both the start and the goal.
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, line.Search(0, 4));

            var grid = new NavGrid(5, 5);
            // Blocks x = 2 in rows 0 to 3, leaving row 4 as the only gap, so the path must pass a
            // point with y of at least 4.
            for (var y = 0; y < 4; y++)
                grid.Set(2, y, true);
            var path = grid.FindPath(0.2f, 0.5f, 4.7f, 0.5f);
            // The path ends are the exact float positions, not cell centres.
            Assert.Equal(0.2f, path[0].Item1, 3);
            Assert.Equal(4.7f, path[path.Count - 1].Item1, 3);
            Assert.Contains(path, p => p.Item2 >= 4);
        }

        [Fact]
        public void ReportsMissingPathAndBadInput()
        {
            var grid = new NavGrid(3, 3);
            for (var y = 0; y < 3; y++)
                grid.Set(1, y, true);
            Assert.Null(grid.FindPath(0, 0, 2, 2));
            Assert.Throws<IndexOutOfRangeException>(() => grid.Get(3, 0));
            // No step or distance function is set.
            Assert.Throws<ApplicationException>(() => new AStar<int>().Search(0, 1));
        }
    }
}
