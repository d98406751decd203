using UnityEngine;

/// <summary>
/// Lists one entry per celebrity category, all created immediately rather than recycled.
/// </summary>
public class GridOfCelebrities : GridOfIcons
{
    public Camera scrollViewCamera;
    
    public UIDrag dragToCopy;
    
    protected override void PopulateList(Transform root)
    {
        // Get category names from global array
        string[] giftCategoryNames = System.Enum.GetNames(typeof(EventsManager.CelebrityCategory));

        // if there are categories, add all the items
        if (giftCategoryNames.Length > 0)
        {
            for (int i = 0; i < giftCategoryNames.Length; ++i)
            {
                // AddIcon returns null if there is no more room
                Transform t = AddIcon(root);

                if (t == null)  // If there is no more room return out.
                {
                    break;
                }

                UIDrag d = t.GetComponentInChildren<UIDrag>();
                if (d != null && dragToCopy != null)
                {
                    d.scale = dragToCopy.scale;
                    d.target = dragToCopy.target;
                    d.rootForBounds = dragToCopy.rootForBounds;
                }

                CelebrityListItem item = t.GetComponentInChildren<CelebrityListItem>();
                item.categoryTxt.Text = giftCategoryNames[i];
                // Converting i back to an enum value assumes the categories are numbered from zero
                // in steps of one.
                item.category = this.NumToEnum<EventsManager.CelebrityCategory>(i);
            }

            //update the drag target to fit the length of the icons
            if (dragToCopy != null)
            {
                dragToCopy.UpdateTargetPosition();
            }
        }
    }

    private T NumToEnum<T>(int number)
    {
        return (T)System.Enum.ToObject(typeof(T), number);
    }
}
