/*
 * Places icons in a grid of cellSize cells under a root, moving an x/y cursor one cell for each
 * icon. When maxColumns exceeds maxRows, the grid fills column by column: y rises until it reaches
 * maxRows, then it wraps to 0 and x moves on. Otherwise it fills row by row. Subclasses call
 * AddIcon from their PopulateList, either to instantiate the prefab or to reposition an object
 * they already hold. Clear resets the cursor.
 */
using UnityEngine;

public abstract class GridOfIcons : ListOfIcons 
{
    public Vector2 cellSize = new Vector2(100.0f, 100.0f);
    /// <summary>
    /// A value of -1 in any iPhone field means the normal value is kept. Start applies the others
    /// on iPhone devices.
    /// </summary>
    public Vector2 iphoneCellSize = new Vector2(-1.0f, -1.0f);

    public int maxRows = 3;
    public int maxColumns = 30;

    public int maxRowsIphone = -1;
    public int maxColumnsIphone = -1;

    public GameObject prefab;

    /// <summary>
    /// Cursor of the next free cell. x is the column and y is the row.
    /// </summary>
    protected int x = 0;
    protected int y = 0;

    protected Transform m_root;
    protected int m_numberOfItems = 0;

    public bool isEmpty
    {
        get
        {
            // The grid counts as empty only while the cursor is still at cell 0,0.
            return (x == 0) && (y == 0);
        }
    }

    public int numItems
    {
        get
        {
            return m_numberOfItems;
        }
    }

    public Vector2 min
    {
        get
        {
            if (m_root != null)
            {
                // Lower-left corner. It extends one row beyond the cursor's current row, measured
                // downward from the root.
                return new Vector2(m_root.position.x, m_root.position.y + ((-cellSize.y) * (y + 1)));
            }
            else
            {
                return new Vector2(0.0f, (-cellSize.y) * (y + 1));
            }
        }
    }

    public Vector2 max
    {
        get
        {
            if (m_root != null)
            {
                return new Vector2(m_root.position.x + (cellSize.x * (x + 1)), m_root.position.y);
            }
            else
            {
                return new Vector2(cellSize.x * (x + 1), 0.0f);
            }
        }
    }

	// Use this for initialization
	protected override void Start () 
    {
        if(Tools.IsIPhoneDevice())
        {
            if (maxRowsIphone != -1)
            {
                maxRows = maxRowsIphone;
            }
            if (maxColumnsIphone  != -1)
            {
                maxColumns = maxColumnsIphone;
            }
            if (iphoneCellSize.x != -1)
            {
                cellSize.x = iphoneCellSize.x;
            }
            if (iphoneCellSize.y != -1)
            {
                cellSize.y = iphoneCellSize.y;
            }
        }
		
		base.Start();
	}

    public override void Clear()
    {
        x = 0;
        y = 0;
        m_numberOfItems = 0;
        base.Clear();
    }

    protected virtual Transform AddIcon(Transform root)
    { 
        return AddIcon(root, null);
    }
    protected virtual Transform AddIcon(Transform root, GameObject obj)
	{
        if (prefab == null)
        {
            return null;
        }
        
        // Example with maxRows 3 and maxColumns 30: the first three icons go to cells 0 0, 0 1 and
        // 0 2. For the fourth, y+1 is 4, which is greater than 3, so it goes to cell 1 0. null is
        // returned only once x passes maxColumns.
        if (maxColumns > maxRows)
        {
            if (y + 1 > maxRows)
            {
                y = 0;
                x++;

                if (x > maxColumns)
                {
                    return null;
                }
            }
        }
        else
        {
            if (x + 1 > maxColumns)
            {
                x = 0;
                y++;

                if (y > maxRows)
                {
                    return null;
                }
            }
        }

        GameObject child;

        if(obj != null)
        {
            child = obj;
        }
        else
        {
            child = Instantiate(prefab) as GameObject;      
        }
        
        Transform t = child.transform;
        
        t.parent = root;
        // Rows grow downward, so y is negated. Example with 100x100 cells: cell 1 2 sits at 100,
        // -200.
        t.localPosition = new Vector3(cellSize.x * x, -cellSize.y * y, 0.0f);
        t.name = x + " " + y;
        // Moves the cursor past the cell just used, along the fill direction chosen above.
        if (maxColumns > maxRows)
        {
            y++;
        }
        else
        {
            x++;
        }
        m_numberOfItems++;

        return t;
    }
}
