using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Our interface for gesture recognizers.  Not an abstract class, since we need multiple
/// recognizers to inherit from a common base class.
/// </summary>
public interface IGestureRecognizer
{
	/// <summary>
	/// Update the state of our recognizer.
	/// </summary>
	void Update(List<GestureManager.Touch> touches);
}
