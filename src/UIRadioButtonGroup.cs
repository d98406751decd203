/*
 * Stores one selected index for a set of UIRadioButtons, sets each button's selected flag to match
 * it, and raises onSelectionChanged when the index changes.
 */
using UnityEngine;

/// <summary>
/// Used with UIRadioButton, when clicked, the selection value is updated.
/// </summary>

[AddComponentMenu("UI/UIRadioButtonGroup")]
public class UIRadioButtonGroup : MonoBehaviour
{
	
	public UIRadioButton[] buttons = null;
	
	
	public delegate void OnSelectionChanged( int selection );
	public event OnSelectionChanged onSelectionChanged;
	
	
	private int mSelection = 0;
	public int selection
	{
		get { return mSelection; }
		set
		{
			// Assigning the current value does nothing and raises no event. An out-of-range value
			// is still stored and announced, and UpdateSelection only logs an error.
			if(mSelection != value)
			{
				mSelection = value;
				
				UpdateSelection();
				
				if(onSelectionChanged != null)
				{
					onSelectionChanged(mSelection);
				}
			}
		}
	}
	
	
	void Start()
	{
		// Applies the starting index to the buttons without raising the event.
		UpdateSelection();
	}
	
	void UpdateSelection()
	{
		if(buttons != null)
		{
			if(mSelection >= 0 && mSelection < buttons.Length)
			{
				for(int i=0; i<buttons.Length; ++i)
				{
					if(buttons[i] != null)
					{
						buttons[i].selected = (i==mSelection);
					}
					else
					{
						Debug.LogError("NULL radio button.  Check: " + Tools.GetHierarchy(gameObject));
					}
				}
			}
			else
			{
				Debug.LogError("Invalid selection: " + mSelection + " Check: " + Tools.GetHierarchy(gameObject));
			}
		}
		else
		{
			Debug.LogError("NULL buttons.  Check: " + Tools.GetHierarchy(gameObject));
		}
	}

	public void OnClickRadioButton( UIRadioButton radioButton )
	{
		if( buttons != null )
		{
			for(int i=0; i<buttons.Length; ++i)
			{
				// With three buttons, clicking the third sets selection to 2, so only buttons[2]
				// stays selected. A button missing from the array changes nothing, and one listed
				// twice ends at its last index.
				if( radioButton == buttons[i] )
				{
					selection = i;
				}
			}
		}
	}
	
}
