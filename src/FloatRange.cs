using System;

/// <summary>
/// Range of floats.  Provides some utility methods for working with them
/// </summary>
[Serializable]
public class FloatRange
{
	public float min;
	public float max;

	/// <summary>
	/// Calculate the range's extent (max-min)
	/// </summary>
	public float range { get { return max - min; } }

	/// <summary>
	/// Does the given value fall within this range (and including both edges)?
	/// </summary>
	public bool InRange(float value)
	{
		// Both edges are inclusive, so min == max still matches that one value.
		return value >= min && value <= max;
	}
}
