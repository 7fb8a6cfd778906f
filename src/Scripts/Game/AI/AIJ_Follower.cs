/*
 * Aims a jumper enemy at a followee, looked up by tag if none is assigned, and sweeps the aim away
 * from the direct line the longer no jump happens. Update adds to _searchTime while the game is
 * not paused. A state update that finds the jumper moving sets it back to zero, so each jump
 * restarts the sweep.
 */
using UnityEngine;
public class AIJ_Follower : AIJ_Base
{
    [Header("Follow Player Setup")]
    public HealthContainer followee;
    public string followTag = "Player";
    public float searchAngleSpeed = 5f;
    bool _currentSideRight = true;
    bool _searchingUp = true;
    float _searchTime = 0;
    void FindFollowee()
    {
        var go = GameObject.FindGameObjectWithTag(followTag);
        if (go != null)
        {
            // Searches the tagged object and its children, so the health component may sit on a
            // child.
            followee = go.GetComponentInChildren<HealthContainer>();
        }
    }

    protected override void Awake()
    {
        base.Awake();
        if (followee == null)
            FindFollowee();
    }

    protected override void OnJumperStateUpdated()
    {
        base.OnJumperStateUpdated();
        if (jumper.IsMoving())
        {
            ResetSearch();
        }
    }

    void ResetSearch()
    {
        _searchTime = 0;
    }

    private void Update()
    {
        if (PersistentSingleton<GameManager>.instance != null && PersistentSingleton<GameManager>.instance.IsPaused())
            return;
        if (this.followee == null)
            return;

        _searchTime += Time.deltaTime;
    }

    protected override Vector2 GetNextAimDir(float minAngle, float maxAngle)
    {
        if (this.followee == null)
        {
            // Without a followee the AI switches itself off and aims at the middle of the range.
            StopAI();
            return AngleToDir((maxAngle + minAngle) / 2);
        }
        Vector3 dir = (Vector3)followee.GetTargetPosition() - transform.position;

        // Signed angle from up: targets on the right become negative, matching AngleToDir's
        // counterclockwise rotation.
        float angle = Vector2.Angle(transform.up, dir);
        if (Vector3.Dot(transform.right, dir) >= 0)
            angle = -angle;

        if (angle < minAngle)
        {
            _searchingUp = true;
            angle = minAngle;
        }
        else if (angle > maxAngle)
        {
            _searchingUp = false;
            angle = maxAngle;
        }
        else
        {
            // Inside the range the sweep side alternates on each call.
            _searchingUp = !_searchingUp;
        }

        float searchAngle = angle;
        // Example: angle 10, _searchTime 2, speed 5, searching up gives 20. If maxAngle is 15, the
        // opposite offset is then added to 20, giving back 10.
        searchAngle += _searchTime * searchAngleSpeed * (_searchingUp ? 1 : -1);


        if (searchAngle < minAngle || searchAngle > maxAngle)
        {
            searchAngle += _searchTime * searchAngleSpeed * (_searchingUp == false ? 1 : -1);
        }

        if (searchAngle < minAngle || searchAngle > maxAngle)
        {
            ResetSearch();
            return AngleToDir((maxAngle + minAngle) / 2);
        }

        return AngleToDir(searchAngle);
    }
}
