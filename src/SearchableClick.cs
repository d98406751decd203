/*
 * Lets the player search an object by walking to its nearest stand point. Start collects stand
 * points, either from the Inspector list or from descendants named StandPoint. A tap picks the
 * closest stand point, stores its rotation and scale, and sends the player there through
 * Movement.MoveTo. The move callback applies that pose, plays a front or back search animation and
 * plays the search sound. StopSearching halts the player's movement and resets the search bar.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[AddComponentMenu("Game/Searchable/Searchable Click")]
public class SearchableClick : MonoBehaviour
{
    public string searchSoundString;

    protected Highlight mHighlight;
    public List<Transform> standLocations = new List<Transform>();
    protected Vector3 mTargetScale = new Vector3();
    protected Quaternion mTargetRot = new Quaternion();

    protected virtual void Start()
    {
        mHighlight = GetComponent<Highlight>();

        // Descendants are scanned only when the Inspector list is empty; GetComponentsInChildren
        // includes this transform, which is skipped, and the name test ignores case.
        if (this.standLocations == null || this.standLocations.Count == 0)
        {
            Transform[] allTransforms = GetComponentsInChildren<Transform>();
            Transform myTransform = transform;

            foreach (Transform t in allTransforms)
            {
                if (t != myTransform && t.name.StartsWith("StandPoint", StringComparison.OrdinalIgnoreCase))
                {
                    this.standLocations.Add(t);
                }
            }
        }

        if (this.standLocations.Count == 0)
        {
            Debug.LogWarning(this.name + " has no stand points defined!");
        }
    }

    private void Update()
    {

    }

    protected virtual void EmulatedOnMouseTap(Vector2 screenPos)
    {
        if (Player.Instance && standLocations != null && standLocations.Count > 0)
        {
            // move player to nearest stand point and play search anim
            Movement m = Player.Instance.GetComponent<Movement>();

            if (m)
            {
                Vector3 playerPos = Player.Instance.transform.position;
                // Distances are measured in the x-y plane only, so depth differences do not affect
                // which stand point is nearest.
                playerPos.z = 0;

                float bestDist = 100000.0f;
                Vector3 destination = Vector3.zero;
                foreach (Transform standPoint in standLocations)
                {
                    Vector3 pos = standPoint.position;
                    pos.z = 0;
                    float dist = (pos - playerPos).magnitude;

                    if (bestDist > dist)
                    {
                        bestDist = dist;
                        destination = standPoint.position;
                        mTargetRot = standPoint.localRotation;
                        mTargetScale = standPoint.localScale;
                        // Taking the absolute value of y lets a stand point with a y of -1 pass
                        // the y == 1 test in OnFinishedMoving.
                        mTargetRot.y = Math.Abs(mTargetRot.y);
                    }
                }

                m.MoveTo(destination, OnFinishedMoving);
            }
        }
    }

    protected virtual void OnFinishedMoving(bool reachedDestination)
    {
        if(Player.Instance)
        {
            var playerTransform = Player.Instance.transform;
            playerTransform.localRotation = mTargetRot;
            playerTransform.localScale = mTargetScale;
            CharacterAnimation playerAnimation = Player.Instance.GetComponentInChildren<CharacterAnimation>();
            if (playerAnimation != null)
            {
                // A y of 1 is a half turn about the Y axis, which selects the back-facing
                // animation after the clothing is re-sorted.
                if (playerTransform.localRotation.y == 1)
                {
                    playerAnimation.SortClothingProperly();
                    playerAnimation.Play(CharacterAnimation.Girl.SearchBack);
                }
                else
                {
                    playerAnimation.Play(CharacterAnimation.Girl.SearchFront);
                }
            }
        }
        
        // The sound plays whether or not the destination was reached.
        PlaySearchSound();
    }

    protected void PlaySearchSound()
    {
        if (GlobalAudioListener.instance != null)
        {
            GlobalAudioListener.instance.Play(searchSoundString, 1.0f);
        }
    }

    public static void StopSearching()
    {
        Movement m = Player.Instance.GetComponent<Movement>();

        if (m)
        {
            m.StopMovement();
        }

        SearchBarUI searchBar = SearchBarUI.Instance;

        if (searchBar)
        {
            searchBar.Reset();
        }

    }
}
