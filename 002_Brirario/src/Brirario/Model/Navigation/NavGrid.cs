/*
 * Boolean grid with 8-way path finding. Each unit of width and height is split into subdivisions ×
 * subdivisions cells stored row-major in one array, and a true cell is excluded as a neighbor.
 * Get, Set and IsInBounds map fractional coordinates to a cell by scaling and flooring. FindPath
 * runs the owned AStar over cell indices, with FindMovementOptions for neighbors and TupleDistance
 * for costs, then maps the cell path back to fractional coordinates.
 */
using System;
using System.Collections.Generic;


namespace Brirario.Model.Navigation
{


public class NavGrid
{
	private readonly int _width;
	public int Width
	{
		get
		{
			return _width;
		}
	}

	private readonly int _height;
	public int Height
	{
		get
		{
			return _height;
		}
	}

	/// <summary>
	/// Grid size in cells after subdivision.
	/// </summary>
	private readonly int _divWidth;
	private readonly int _divHeight;
	private readonly int _subdivisions;
	public int Subdivisions
	{
		get
		{
			return _subdivisions;
		}
	}

	/// <summary>
	/// Cell (x, y) lives at index x + y * _divWidth.
	/// </summary>
	private readonly bool[] _data;

	private readonly AStar<Utils.Tuple<int, int>> _pathFinder;

	public NavGrid( int width, int height, int subdivisions = 1 )
	{
		_width = width;
		_height = height;
		_subdivisions = subdivisions;
		_divWidth = width * subdivisions;
		_divHeight = height * subdivisions;

		_data = new bool[width * height * subdivisions * subdivisions];

		_pathFinder = new AStar<Utils.Tuple<int, int>>();
		_pathFinder.StepFunction = FindMovementOptions;
		_pathFinder.DistanceFunction = TupleDistance;
	}

	/// <summary>
	/// Example: width 10 and subdivisions 2 give _divWidth 20. Point (3.7, 1.2) scales to (7.4,
	/// 2.4), floors to cell (7, 2) and reads index 7 + 2 * 20 = 47. Negative coordinates floor to
	/// negative cells and throw.
	/// </summary>
	public bool Get( float fx, float fy )
	{
		int x = (int)Math.Floor( fx * _subdivisions );
		int y = (int)Math.Floor( fy * _subdivisions );

		if( x < 0 || y < 0 || x >= _divWidth || y >= _divHeight )
		{
			throw new IndexOutOfRangeException();
		}
		return _data[x + y * _divWidth];
	}

	public void Set( float fx, float fy, bool value )
	{
		int x = (int)Math.Floor( fx * _subdivisions );
		int y = (int)Math.Floor( fy * _subdivisions );

		if( x < 0 || y < 0 || x >= _divWidth || y >= _divHeight )
		{
			throw new IndexOutOfRangeException();
		}
		_data[x + y * _divWidth] = value;
	}

	/// <summary>
	/// Same cell mapping as Get, but returns false instead of throwing.
	/// </summary>
	public bool IsInBounds( float fx, float fy )
	{
		int x = (int)Math.Floor( fx * _subdivisions );
		int y = (int)Math.Floor( fy * _subdivisions );

		return( x >= 0 && y >= 0 && x < _divWidth && y < _divHeight );
	}

	/// <summary>
	/// Shared by every neighbor query, so each FindMovementOptions call clears and refills the list
	/// returned by the previous call.
	/// </summary>
	private readonly List<Utils.Tuple<int, int>> _pathListCache = new List<Utils.Tuple<int, int>>();
	/// <summary>
	/// Four axis moves, then four diagonals.
	/// </summary>
	private readonly Utils.Tuple<int,int>[] _directions = new Utils.Tuple<int,int>[]{
		new Utils.Tuple<int, int>( +1, 0 ),
		new Utils.Tuple<int, int>( -1, 0 ),
		new Utils.Tuple<int, int>( 0, +1 ),
		new Utils.Tuple<int, int>( 0, -1 ),
		new Utils.Tuple<int, int>( +1, +1 ),
		new Utils.Tuple<int, int>( -1, +1 ),
		new Utils.Tuple<int, int>( +1, -1 ),
		new Utils.Tuple<int, int>( -1, -1 )
	};

	public List<Utils.Tuple<float, float>> FindPath( float x0, float y0, float x1, float y1 )
	{
		int ix0 = (int)Math.Floor( x0 * _subdivisions );
		int iy0 = (int)Math.Floor( y0 * _subdivisions );
		int ix1 = (int)Math.Floor( x1 * _subdivisions );
		int iy1 = (int)Math.Floor( y1 * _subdivisions );

		//find the path in subdivided space
		List<Utils.Tuple<int, int>> resultPath = _pathFinder.Search(
			new Utils.Tuple<int, int>( ix0, iy0 ),
			new Utils.Tuple<int, int>( ix1, iy1 ) );

		// The search found no route.
		if( null == resultPath || resultPath.Count == 0 )
		{
			return null;
		}

		//Convert the path back to the original fractional space
		float remainder_ix0 = x0 - (float)ix0 / _subdivisions;
		// Each remainder is an endpoint's offset inside its own cell. Example: x0 3.7 with
		// subdivisions 2 falls in cell 7, which starts at 3.5, leaving 0.2.
		float remainder_iy0 = y0 - (float)iy0 / _subdivisions;
		float remainder_ix1 = x1 - (float)ix1 / _subdivisions;
		float remainder_iy1 = y1 - (float)iy1 / _subdivisions;

		List<Utils.Tuple<float, float>> resultList = new List<Utils.Tuple<float, float>>();

		// Example: a 4-cell path blends at 0, 1/3, 2/3 and 1, so the ends keep the exact start
		// and end points.
		float percent = resultPath.Count > 1 ? 1.0f / ( resultPath.Count - 1 ) : 0;

		// Each point is its cell's corner plus a remainder blended from the start's to the end's.
		// A single-cell path has percent 0 and gets the start remainder.
		for( int index = 0; index < resultPath.Count; index++ )
		{
			resultList.Add( new Utils.Tuple<float, float>(
				(float)resultPath[index].Item1 / (float)_subdivisions +
				Utils.MathUtils.Lerp( remainder_ix0, remainder_ix1, percent * index ),
				(float)resultPath[index].Item2 / (float)_subdivisions +
				Utils.MathUtils.Lerp( remainder_iy0, remainder_iy1, percent * index ) ) );
		}

		return resultList;
	}

	/// <summary>
	/// Collects in-bounds, non-true neighbors in the eight directions. A diagonal is offered
	/// whenever its own target cell is free, regardless of the two axis cells beside it.
	/// </summary>
	private List<Utils.Tuple<int, int>> FindMovementOptions(
		Utils.Tuple<int, int> point )
	{
		_pathListCache.Clear();

		for( int index = 0; index < _directions.Length; index++ )
		{
			int neighborX = point.Item1 + _directions[index].Item1;
			int neighborY = point.Item2 + _directions[index].Item2;

			if( ( neighborX >= 0 && neighborY >= 0 &&
				neighborX < _divWidth && neighborY < _divHeight ) &&
				!_data[neighborX + neighborY * _divWidth] )
			{
				_pathListCache.Add( new Utils.Tuple<int, int>( neighborX, neighborY ) );
			}
		}

		return _pathListCache;
	}

	/// <summary>
	/// Manhattan distance, so a diagonal step costs 2, the same as two axis steps. It serves as
	/// both step cost and estimate to the goal.
	/// </summary>
	private float TupleDistance( Utils.Tuple<int, int> a, Utils.Tuple<int, int> b )
	{
		return Math.Abs( a.Item1 - b.Item1 ) + Math.Abs( a.Item2 - b.Item2 );
	}
}


}
