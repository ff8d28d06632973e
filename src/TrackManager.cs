/*
 * Builds a lane of trigger checkpoints for each racing tank in the editor and tracks progress
 * along those lanes at runtime. The CalculateTrack context menu clears the checkpoint parent and,
 * per tank, places checkpoints along a NavMesh path from the start dot to the finish dot, adds
 * intermediate points and puts a return dot beside each checkpoint. At runtime one checkpoint per
 * lane is active; RefreshCheckPoints moves it forward and counts CheckPointsDone for rounds and
 * place. Public methods take a 1-based tank number.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class TrackManager : MonoBehaviour
{
    [SerializeField] private Transform _startDot;
    [SerializeField] private Transform _finishDot;
    [SerializeField] private Transform _checkPointsParent;
    [SerializeField] private TrackStrcut[] allStructs;
    [SerializeField] private AimLookAt _firstTank;

    [SerializeField] private float _trackWidth = 15;
    [SerializeField] private float _trackRightOffset = 15;
    [SerializeField] private float _trackHeight = 5;
    [SerializeField] private int _accuracy = 3;
    /// <summary>
    /// The number of lanes built and the number of tanks GetMyPlace compares; allStructs needs at
    /// least this many entries.
    /// </summary>
    [SerializeField] private int _tankNums = 4;

    public void SetFirstTank(AimLookAt newFirstTank)
    {
        _firstTank = newFirstTank;
    }

    public AimLookAt GetFirstTank()
    {
        return _firstTank;
    }

    private void Start()
    {
        // Leaving only index 0 active makes the first checkpoint each tank's current target.
        for (int i = 0; i < allStructs.Length; i++)
        {
            for (int j = 1; j < allStructs[i].CheckPoints.Count; j++)
            {
                allStructs[i].CheckPoints[j].gameObject.SetActive(false);
            }
        }
    }

    public Transform GetActualCheckPoint(int tankNum)
    {
        tankNum--;
        
        for (int i = 0; i < allStructs[tankNum].CheckPoints.Count; i++)
        {
            // Returns the return dot paired with the lane's active checkpoint, or null when none
            // is active.
            if (allStructs[tankNum].CheckPoints[i].gameObject.activeSelf)
            {
                return allStructs[tankNum].ReturnDots[i];
            }
        }
        return null;
    }

    public bool IsMyList(int tankNum, Transform checkPoint)
    {
        tankNum--;
        
        for (int i = 0; i < allStructs[tankNum].CheckPoints.Count; i++)
        {
            if (allStructs[tankNum].CheckPoints[i] == checkPoint)
            {
                return true;
            }
        }
        
        return false;
    }

    public Transform RefreshCheckPoints(int tankNum, bool isNext)
    {
        tankNum--;
        allStructs[tankNum].CheckPointsDone++;
        
        // The last index is left out so i + 1 stays in range; an active last checkpoint falls
        // through to the wrap-around below.
        for (int i = 0; i < allStructs[tankNum].CheckPoints.Count - 1; i++)
        {
            if (allStructs[tankNum].CheckPoints[i].gameObject.activeSelf)
            {
                allStructs[tankNum].CheckPoints[i].gameObject.SetActive(false);
                allStructs[tankNum].CheckPoints[i + 1].gameObject.SetActive(true);

                if (isNext)
                {
                    return allStructs[tankNum].CheckPoints[i + 1];
                }
                // With isNext false, the caller gets the return dot of the checkpoint just passed
                // instead of the next checkpoint.
                return allStructs[tankNum].ReturnDots[i];  
            }
        }

        // Wrap-around, e.g. in a 10-checkpoint lane an active index 9 hands over to index 0 and
        // returns CheckPoints[0] or ReturnDots[9].
        allStructs[tankNum].CheckPoints[allStructs[tankNum].CheckPoints.Count - 1].gameObject.SetActive(false);
        allStructs[tankNum].CheckPoints[0].gameObject.SetActive(true);
        if (isNext)
        {
            return allStructs[tankNum].CheckPoints[0];
        }
        return allStructs[tankNum].ReturnDots[allStructs[tankNum].CheckPoints.Count - 1];
    }

    public int GetMyRounds(int tankNum)
    {
        tankNum--;
        // Integer division counts completed laps, e.g. 23 checkpoints done in a 10-checkpoint lane
        // gives round 3.
        return 1 + allStructs[tankNum].CheckPointsDone / allStructs[tankNum].CheckPoints.Count;
    }
    
    public int GetMyPlace(int tankNum)
    {
        tankNum--;
        // Starting from 4, each other tank with strictly fewer checkpoints done moves this tank up
        // one place and ties do not, e.g. 12 done against 10, 12 and 15 gives place 3.
        int place = 4;
        
        for (int j = 0; j < _tankNums; j++)
        {
            if(j == tankNum)
                continue;
            if (allStructs[tankNum].CheckPointsDone > allStructs[j].CheckPointsDone)
            {
                place--;
            }
        }

        return place;
    }
    
    [ContextMenu("CalculateTrack")]
    private void CalculatePaths()
    {
        // Children are collected first so the index loop does not run over a shrinking child list.
        List<GameObject> allChilds = new List<GameObject>();
        for (int i = 0; i < _checkPointsParent.childCount; i++)
        {
            allChilds.Add(_checkPointsParent.GetChild(i).gameObject);
        }

        for (int i = 0; i < allChilds.Count; i++)
        {
            DestroyImmediate(allChilds[i]);
        }
        
        // TrackStrcut is a struct, so fields are set through the array index. CalculateReturnDots
        // reads the CheckPoints just assigned, so the two calls must stay in this order.
        allStructs = new TrackStrcut[_tankNums];
        for (int i = 0; i < _tankNums; i++)
        {
            allStructs[i].NumberOfTank = i;
            allStructs[i].CheckPoints = CalculateTrack(i);
            allStructs[i].ReturnDots = CalculateReturnDots(i);
            
        }
    }

    private List<Transform> CalculateTrack(int tankNum)
    {
        List<Transform> returnList = new List<Transform>();
        List<Transform> oldList = new List<Transform>();
        _checkPointsParent.position = _startDot.position;
        
        NavMeshPath path = new NavMeshPath();
        NavMesh.CalculatePath(_startDot.position, _finishDot.position, -1, path);
        
        // Only this container's name depends on tankNum, so every lane gets the same checkpoint
        // positions.
        GameObject tankPoints = new GameObject("TankPoints_" + tankNum);
        tankPoints.transform.position = _checkPointsParent.position;
        tankPoints.transform.SetParent(_checkPointsParent);

        for (int i = 0; i < path.corners.Length; i++)
        {
            GameObject checkPoint = new GameObject("CheckPoint_" + i);
            checkPoint.tag = "CheckPoint";
            checkPoint.transform.position = path.corners[i];
            checkPoint.transform.SetParent(tankPoints.transform);
            checkPoint.AddComponent<BoxCollider>();
            
            // Each checkpoint faces the next corner and the last faces the first; this sets the
            // right axis used for the side offset.
            if(i != path.corners.Length - 1)
                checkPoint.transform.LookAt(path.corners[i + 1]);
            else
                checkPoint.transform.LookAt(path.corners[0]);

            // Inner corners are first pushed _trackRightOffset to the left, and a downward ray
            // from half _trackHeight above, as long as _trackHeight, looks for a collider tagged
            // Track; with none found the point moves twice the offset right, ending that far right
            // of the corner.
            if (i != 0 && i != path.corners.Length - 1)
            {
                checkPoint.transform.position -= checkPoint.transform.right * _trackRightOffset;

                bool isCenter = true;
                RaycastHit[] hits = Physics.RaycastAll(checkPoint.transform.position + Vector3.up * _trackHeight / 2,
                    Vector3.down, _trackHeight, ~0, QueryTriggerInteraction.Collide);
                for (int j = 0; j < hits.Length; j++)
                {
                    if (hits[j].transform.CompareTag("Track"))
                    {
                        isCenter = false;
                    }
                }

                if (isCenter)
                {
                    checkPoint.transform.position += 2 * checkPoint.transform.right * _trackRightOffset;
                }
            }

            BoxCollider boxCollider = checkPoint.GetComponent<BoxCollider>();
            boxCollider.isTrigger = true;
            // The trigger is _trackWidth across, _trackHeight tall and 0.1 deep along the facing,
            // and is raised by half its height so its base sits at the point.
            boxCollider.size = Vector3.right * _trackWidth + Vector3.up * _trackHeight + Vector3.forward * 0.1f;
            boxCollider.center = Vector3.up * _trackHeight / 2;
            
            oldList.Add(checkPoint.transform);
        }
        
        // The order is corner, its intermediates, next corner and so on, ending with the last
        // corner, e.g. 5 corners with _accuracy 3 give 5 + 4 × 3 = 17 checkpoints.
        for (int i = 0; i < oldList.Count - 1; i++)
        {
            returnList.Add(oldList[i]);
            for (int j = 0; j < _accuracy; j++)
            {
                GameObject midCheckPoint = new GameObject("CheckPointAdd_" + i + "_" + j);
                midCheckPoint.tag = "CheckPoint";
                midCheckPoint.transform.SetParent(tankPoints.transform);
                
                // Fractions of the gap, e.g. _accuracy 3 gives 0.25, 0.5 and 0.75 of both the
                // distance and the rotation angle between two corners.
                float numberOfPart = (j + 1f) / ((float)_accuracy + 1);
                float range = Vector3.Distance(oldList[i].position, oldList[i + 1].position);
                float angle = Quaternion.Angle(oldList[i].rotation, oldList[i + 1].rotation);
              
                midCheckPoint.transform.position = Vector3.MoveTowards(oldList[i].position, oldList[i + 1].position, range * numberOfPart) ;
                midCheckPoint.transform.rotation = Quaternion.RotateTowards(oldList[i].rotation, oldList[i + 1].rotation, angle * numberOfPart);
                NavMeshHit hit = new NavMeshHit();
                // Snaps to the nearest NavMesh point within 10 units when one is found, otherwise
                // keeps the straight-line position; intermediate points get no side offset.
                if (NavMesh.SamplePosition(midCheckPoint.transform.position, out hit, 10, ~0))
                {
                    midCheckPoint.transform.position = hit.position;
                }
                
                midCheckPoint.AddComponent<BoxCollider>();
                
                BoxCollider boxCollider = midCheckPoint.GetComponent<BoxCollider>();
                boxCollider.isTrigger = true;
                boxCollider.size = Vector3.right * _trackWidth + Vector3.up * _trackHeight + Vector3.forward * 0.1f;
                boxCollider.center = Vector3.up * _trackHeight / 2;
                
                returnList.Add(midCheckPoint.transform);
            }
        }
        returnList.Add(oldList[oldList.Count - 1]);
        return returnList;
    }

    private List<Transform> CalculateReturnDots(int tankNum)
    {
        List<Transform> returnList = new List<Transform>();
        for (int i = 0; i < allStructs[tankNum].CheckPoints.Count; i++)
        {
            GameObject returnDot = new GameObject("ReturnDot_" + allStructs[tankNum].CheckPoints[i].name);
            returnDot.transform.SetParent(allStructs[tankNum].CheckPoints[i]);
            returnDot.transform.rotation = allStructs[tankNum].CheckPoints[i].rotation;
            returnDot.transform.position = allStructs[tankNum].CheckPoints[i].position;
            // Per-lane offsets, all 2 up: tank 0 is 4 right, tank 1 is 4 left, tank 2 is 3 back
            // and 2 left, and tank 3 is 3 back and 2 right; any other index keeps the checkpoint's
            // exact position.
            if (tankNum == 0)
            {
                returnDot.transform.position += returnDot.transform.forward * 0;
                returnDot.transform.position += returnDot.transform.up * 2;
                returnDot.transform.position += returnDot.transform.right * 4;
            }
            else if (tankNum == 1)
            {
                returnDot.transform.position += returnDot.transform.forward * 0;
                returnDot.transform.position += returnDot.transform.up * 2;
                returnDot.transform.position += returnDot.transform.right * -4;
            }
            else if (tankNum == 2)
            {
                returnDot.transform.position += returnDot.transform.forward * -3;
                returnDot.transform.position += returnDot.transform.up * 2;
                returnDot.transform.position += returnDot.transform.right * -2;
            }
            else if (tankNum == 3)
            {
                returnDot.transform.position += returnDot.transform.forward * -3;
                returnDot.transform.position += returnDot.transform.up * 2;
                returnDot.transform.position += returnDot.transform.right * 2;
            }
            returnList.Add(returnDot.transform);
        }

        return returnList;
    }
    
    [System.Serializable]
    public struct TrackStrcut
    {
        public int NumberOfTank;
        public List<Transform> CheckPoints;
        public List<Transform> ReturnDots;
        public int CheckPointsDone;
    }
}
