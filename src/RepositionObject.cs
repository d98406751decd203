/*
 * Copies world position, world rotation and local scale from a source transform onto a target
 * transform. Each is picked by an enum mode and can be narrowed to a named descendant through
 * Tools.FindChild. The copy runs once at Start and the component then removes itself, unless
 * continouslyReposition is set, in which case Update repeats the copy every frame.
 */
using UnityEngine;

/// <summary>
/// Puts this object on top of another one... quite useful for placing shadow-casting objects below normal ones.
/// </summary>
[AddComponentMenu("Common/Reposition Object")]
public class RepositionObject : MonoBehaviour
{
	public enum Target
  {
    TargetTransform,
    MyTransform,
    PlayerTransform
  }
  public enum Source
  {
    SourceTransform,
    MyTransform,
    PlayerTransform
  }

  public Source source = Source.MyTransform;
  /// <summary>
  /// Defaults to TargetTransform, the first enum value, so targetTransform must be assigned unless
  /// another mode is chosen.
  /// </summary>
  public Target target;

  public Transform sourceTransform;
  public string sourceChildName;

  public Transform targetTransform;
  public string targetChildName;

  public bool continouslyReposition;

	public bool changePosition = true;
	public bool changeRotation = true;
	public bool changeScale = true;

  // Call on object start
	void Start ()
	{
    DoReposition();
	}

  private void DoReposition()
  {
    SetTransform(GetTargetTransform(), GetSourceTransform());

    // The component is removed even when the copy failed for want of a transform, so a one-shot
    // attempt is not retried.
    if (!continouslyReposition)
    {
      DestroyImmediate(this);
    }
  }

  private Transform GetTargetTransform()
  {
    Transform target = null;
    switch (this.target)
    {
      case Target.MyTransform:
        target = transform;
        break;
      case Target.TargetTransform:
        target = targetTransform;
        break;
      case Target.PlayerTransform:
        if (Player.Instance)
        {
          target = Player.Instance.transform;
        }
        break;
      default:
        break;
    }

    // The child name applies after the mode, so a PlayerTransform target with a child name moves
    // that child of the player.
    if (target != null && !string.IsNullOrEmpty(targetChildName))
    {
      target = Tools.FindChild(target, targetChildName, true);
    }

    return target;
  }

  private Transform GetSourceTransform()
  {
    Transform source = null;
    switch (this.source)
    {
      case Source.MyTransform:
        source = transform;
        break;
      case Source.SourceTransform:
        source = sourceTransform;
        break;
      case Source.PlayerTransform:
        if (Player.Instance)
        {
          source = Player.Instance.transform;
        }
        break;
      default:
        break;
    }

    if (source != null && !string.IsNullOrEmpty(sourceChildName))
    {
      source = Tools.FindChild(source, sourceChildName, true);
    }

    return source;
  }

  private void SetTransform(Transform target, Transform source)
  {
    if (target != null && source != null)
    {
      if (changePosition)
      {
        target.position = source.position;
      }

      if (changeRotation)
      {
        target.rotation = source.rotation;
      }

      if (changeScale)
      {
        // Scale is copied as localScale, so parents with different scales give different world
        // sizes.
        target.localScale = source.localScale;
      }
    }
    else
    {
      Debug.LogWarning("Can\'t reposition object.  Check: " + Tools.GetHierarchy(gameObject));
    }
  }

  private void Update ()
  {
    Start();
  }
}
