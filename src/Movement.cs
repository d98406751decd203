/*
 * Moves a character in straight, timed legs, either straight to a point or along a queue of nodes
 * from PathFinding. MoveTo fills the path and calls MoveAlongPath, which hands one dequeued node
 * to InternalMove; InternalMove sets up the leg and the facing, and Update interpolates it. When a
 * leg's time runs out, Update calls MoveAlongPath again, and an empty path ends in
 * StopMovement(true), which resets the pose and fires OnFinishedMoving. mDuration doubles as the
 * moving flag: nonzero means a leg is in progress.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Game/Movement")]
public class Movement : MonoBehaviour
{
    public delegate void FinishedMovingDelegate(bool reachedDestination);

    /// <summary>
    /// Listeners are cleared after each firing, so a delegate passed to MoveTo runs once for that
    /// movement.
    /// </summary>
    public event FinishedMovingDelegate OnFinishedMoving;

    public NPCMovement.Gender gender;
    public float movementSpeed = 0.7f; // meters per second
    public bool hasBackSide = true;
    public bool alwaysFaceFront = true;

    private Vector3 mStartPos;
    private Vector3 mTargetPos;
    private Queue<Vector3> mTargetPath;
    private float mStartTime;
    private float mDuration;

    private bool mUsePathfinding = true;

    private CharacterAnimation mAnim;

    protected void InternalMove(Vector3 pos)
    {
        mStartPos = transform.position;
        mTargetPos = pos;
        // Keeps the current depth, so distance and duration count only x and y.
        mTargetPos.z = transform.position.z;
        mStartTime = Time.time;
        // Example: a leg 1.4 units long at the default speed of 0.7 lasts 2 seconds.
        mDuration = (mTargetPos - mStartPos).magnitude / movementSpeed;

        // A zero-length leg, for example a path node at the current spot or a move to where the
        // character stands, moves straight on to the next node or finishes. Without this, mDuration
        // stays 0 and Update would never advance the path.
        if (mDuration == 0.0f)
        {
            MoveAlongPath();
        }
        else
        {
            Vector3 new_scale = transform.localScale;
            // A leftward leg makes scale.x negative and any other leg makes it positive, whatever
            // its sign was before.
            if (mTargetPos.x - mStartPos.x < 0.0f)
            {
                new_scale.x = -Mathf.Abs(new_scale.x);
            }
            else
            {
                new_scale.x = Mathf.Abs(new_scale.x);
            }

            Vector3 new_rotation = Vector3.zero;

            if (mAnim == null)
            {
                mAnim = GetComponentInChildren<CharacterAnimation>();
            }

            // Moving up the screen uses the back view, which adds a 180-degree turn about y and a
            // second flip of scale.x.
            if (hasBackSide && mTargetPos.y - mStartPos.y > 0.0f)
            {
                // Back.
                if (mAnim != null)
                {
                    mAnim.Play(CharacterAnimation.Common.WalkBack.ToString());
                }

                new_scale.x = -new_scale.x;
                new_rotation.y = 180;
            }
            else
            {
                // Front.
                if (mAnim != null)
                {
                    mAnim.Play(CharacterAnimation.Common.WalkForward.ToString());
                }
            }

            transform.localScale = new_scale;
            transform.localRotation = Quaternion.Euler(new_rotation);

            if (mAnim != null)
            {
                mAnim.SortClothingProperly();
            }
        }
    }

    public void MoveTo(Vector3 pos, FinishedMovingDelegate movingDelegate)
    {
        MoveTo(pos, true, movingDelegate);
    }

    public void MoveTo(Vector3 pos, bool usePathfinding, FinishedMovingDelegate movingDelegate)
    {
        // Delegates add up with +=. Calling MoveTo again before the movement ends adds another
        // listener, and all of them fire together when it finishes or is stopped.
        OnFinishedMoving += movingDelegate;

        mUsePathfinding = usePathfinding;

        if (mUsePathfinding && PathFinding.Instance != null)
        {
            mTargetPath = PathFinding.Instance.GetPath(transform.position, pos);
            // First node of the path is same as our current location, no need to travel to it.
            if (mTargetPath.Count > 2)
            {
                mTargetPath.Dequeue();
            }
            MoveAlongPath();
        }
        else
        {
            InternalMove(pos);
        }
    }

    public void StopMovement()
    {
        StopMovement(false);
    }

    private void StopMovement(bool reachedDestination)
    {
        // If no leg is in progress, the pose is left alone, but pending listeners still fire,
        // receiving false from the public overload.
        if (mDuration != 0.0f)
        {
            // Stop and clear the target path.
            if (mTargetPath != null)
            {
                mTargetPath.Clear();
            }

            // Make sure that the duration reaches 0 so that we don't enter this if statement
            // every time our movement script is called.
            mDuration = 0.0f;

            if (mAnim == null)
            {
                mAnim = GetComponentInChildren<CharacterAnimation>();
            }

            if (mAnim != null)
            {
                mAnim.Play(CharacterAnimation.Common.Idle);

                if (alwaysFaceFront)
                {
                    // Ensure upright orientation.
                    if (Mathf.Abs(transform.rotation.eulerAngles.y) > 0.001f)
                    {
                        Vector3 new_scale = transform.localScale;
                        new_scale.x = -new_scale.x;
                        transform.localScale = new_scale;
                    }

                    transform.rotation = Quaternion.identity;
                    mAnim.SortClothingProperly();
                }
            }
        }

        if (OnFinishedMoving != null)
        {
            OnFinishedMoving(reachedDestination);
            OnFinishedMoving = null;
        }
    }

    private void MoveAlongPath()
    {
        if (mTargetPath == null || mTargetPath.Count == 0)
        {
            // Finished following the path.
            StopMovement(true);
        }
        else
        {
            InternalMove(mTargetPath.Dequeue());
        }
    }

    void Update()
    {
        if (mDuration != 0.0f)
        {
            // The fraction of the leg that has elapsed. Example: 1 second into a 2-second leg
            // gives 0.5, which places the character halfway between start and target.
            float delta_time = (Time.time - mStartTime)/mDuration;
            delta_time = Mathf.Clamp01(delta_time);

            if (delta_time < 1.0f)
            {
                transform.position = Vector3.Lerp(mStartPos, mTargetPos, delta_time);
            }
            else
            {
                // The next leg takes the current position as its start.
                MoveAlongPath();
            }
        }
    }
}
