/// <summary>
/// Index helpers for sampling a grid at its edges.
/// </summary>
public static class Interpolation
{
	/// <summary>
	/// Wraps around the edges: with a size of 8, -1 gives 7 and 8 gives 0.
	/// </summary>
	public static int WrapIndex(int index, int size)
	{
		int wrapped = index % size;
		return wrapped < 0 ? wrapped + size : wrapped;
	}

	/// <summary>
	/// Stops at the edges: with a size of 8, -1 gives 0 and 8 gives 7.
	/// </summary>
	public static int ClampIndex(int index, int size)
	{
		if (index < 0) return 0;
		if (index >= size) return size - 1;
		return index;
	}
}
