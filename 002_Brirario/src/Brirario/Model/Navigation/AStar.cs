/*
 * Generic A* search over a caller-supplied graph. StepFunction yields neighbors, DistanceFunction
 * supplies both step cost and remaining-distance estimate, and Comparer sets equality for the open
 * and closed sets. Search grows nodes from start, queues them keyed by cost so far plus estimate,
 * and rebuilds the path through Parent links once the goal is dequeued. Search needs StepFunction
 * and DistanceFunction set beforehand.
 */
using System.Collections.Generic;
using Brirario.Collections;
using System;

namespace Brirario.Model.Navigation
{


public class AStar<Domain> : IPathFinder<Domain>
{
	public Func<Domain, List<Domain>> StepFunction;
	public Func<Domain, Domain, float> DistanceFunction;
	public IEqualityComparer<Domain> Comparer;

	private class Node : IComparable<Node>
	{
		public Node Parent;
		public float Cost;
		public float Estimate;
		public Domain Value;

		public Node( Node parent, float cost, float estimate, Domain value )
		{
			Parent = parent;
			Cost = cost;
			Estimate = estimate;
			Value = value;
		}

		/// <summary>
		/// Returns a positive value when this node's Estimate is the smaller one, ranking nodes in
		/// reverse Estimate order.
		/// </summary>
		public int CompareTo( Node other )
		{
			return other.Estimate.CompareTo( Estimate );
		}
	}

	public List<Domain> Search( Domain start, Domain end )
	{
		if( null == StepFunction )
		{
			throw new ApplicationException( "Requires StepFunction" );
		}

		if( null == DistanceFunction )
		{
			throw new ApplicationException( "Requires DistanceFunction" );
		}

		Node root = new Node( null, 0, 0, start );
		Brirario.Collections.PriorityQueue<float, Node> pq = new Brirario.Collections.PriorityQueue<float, Node>();
		pq.Enqueue( root, 0 );
		HashSet<Domain> found = new HashSet<Domain>( Comparer );
		// cost maps values to nodes still in the queue (open set). found holds values already
		// expanded (closed set).
		Dictionary<Domain, Node> cost = new Dictionary<Domain, Node>( Comparer );
		cost.Add( start, root );

		while( !pq.IsEmpty )
		{
			Node node = pq.Dequeue();
			// A dequeued node leaves the open set before the goal test and expansion.
			cost.Remove( node.Value );

			// The goal test uses Domain.Equals, not Comparer.
			if( node.Value.Equals( end ) )
			{
				return BuildSolution( node );
			}

			found.Add( node.Value );

			List<Domain> neighbors = StepFunction( node.Value );

			for( int index = 0; index < neighbors.Count; index++ )
			{
				Domain candidate = neighbors[index];
				Node existing = null;
				bool isCurrent = cost.TryGetValue( candidate, out existing );

				// A value neither expanded nor queued gets Cost equal to the parent's Cost plus
				// the step distance, and Estimate adds the distance to end. Example: parent Cost
				// 2, step 1, remaining 3 gives Cost 3 and Estimate 6.
				if( !found.Contains( candidate ) && ( false == isCurrent ) )
				{
					float newCost = DistanceFunction( node.Value, candidate );
					float heuristic = DistanceFunction( candidate, end );
					Node newNode = new Node( node, node.Cost + newCost,
						node.Cost + newCost + heuristic, candidate );
					pq.Enqueue( newNode, newNode.Estimate );
					cost.Add( candidate, newNode );
				}
				else if( isCurrent )
				{
					// For an already queued value, a lower Estimate re-keys the existing node in
					// place and re-parents it to the current node. Values already expanded are
					// skipped entirely.
					float newCost = DistanceFunction( node.Value, candidate );
					float heuristic = DistanceFunction( candidate, end );
					Node newNode = new Node( node, node.Cost + newCost,
						node.Cost + newCost + heuristic, candidate );

					if( existing.Estimate > newNode.Estimate )
					{
						pq.Replace( existing, existing.Estimate, newNode.Estimate );
						existing.Estimate = newNode.Estimate;
						existing.Cost = newNode.Cost;
						existing.Parent = node;
					}
				}
			}
		}

		// The queue emptied without reaching end.
		return null;
	}

	/// <summary>
	/// Walks Parent links back to the root, prepending each value, so the list runs from start to
	/// end inclusive.
	/// </summary>
	private static List<Domain> BuildSolution( Node node )
	{
		List<Domain> result = new List<Domain>();
		while( null != node )
		{
			result.Insert( 0, node.Value );
			node = node.Parent;
		}

		return result;
	}
}


}
