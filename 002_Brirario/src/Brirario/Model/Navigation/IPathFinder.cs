/*
 * Contract for finding a path of domain nodes between a start node and an end node.
 */
using System.Collections.Generic;

namespace Brirario.Model.Navigation
{
    public interface IPathFinder<Domain>
    {
        List<Domain> Search(Domain start, Domain end);
    }
}
