/*
 * Places an enemy spawn point in the level editor, keeps shared totals of enemies and difficulty,
 * and spawns the networked enemy when gameplay starts. Spawn picks a prefab, which may be a random
 * one, and instantiates it through NM with the marker's list index. SetSelected makes a marker the
 * single current one, draws its wake radius and shows its patrol route. A route is built by
 * BuildPatrolPaths asking the seeker for one segment; OnPathComplete chains each next segment and
 * finally SendPatrolPath hands the line to EnemyManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyMarker : Marker
{
    public float difficultyPoints = 1;
    /// <summary>
    /// Sum of difficultyPoints over every enabled marker, shared by all instances.
    /// </summary>
    public static float enemyCost;
    public int displayOrder = -1;
    public string enemyName = string.Empty;
    public string enemyDescription = string.Empty;
    public string enemyMeleeDescription = string.Empty;
    public string enemyRangedDescription = string.Empty;
    public int requiredPoints = 15;
    public float uiScaleFactor = 1;
    public float cardScaleFactor = 1;
    public static EnemyMarker current;
    public static int numberEnemies = 0;
    /// <summary>
    /// Position in EnemyManager.inst.enemyMarkers, or -1 when the marker is not in that list; it is
    /// searched again on every read.
    /// </summary>
    public int arrayIndex{get
        {
            if (EnemyManager.inst.enemyMarkers.Contains(this))
            {
                return EnemyManager.inst.enemyMarkers.IndexOf(this);
            }
            return -1;
        }
    }
    public EnemyType enemyType;
    public Transform card;
    public Transform lookAtPos;
    public Renderer keyIcon;
    public Renderer selectedVisual;
    public Seeker seeker;
    public EnemyController enemyPrefab;
    public string enemyGameName = string.Empty;
    public EnemyController[] enemyPrefabList;
    public bool respawning;
    public EnemyBehaviourData enemyData = new EnemyBehaviourData();
    public Vectrosity.VectorLine wakeupRadius;

    private List<GameObject> pathMarkers = new List<GameObject>();
    /// <summary>
    /// Waypoints of all seeker results for the current route, appended segment by segment in
    /// OnPathComplete.
    /// </summary>
    private List<Vector3> path = new List<Vector3>();
    /// <summary>
    /// Route endpoints: the marker position, each patrol point, and, for Loop patrols, the marker
    /// position again.
    /// </summary>
    private List<Vector3> positions = new List<Vector3>();
    /// <summary>
    /// Index in positions of the start of the next segment to request.
    /// </summary>
    private int pathProgress = 0;
    /// <summary>
    /// Scratch rotation reused by Update; its x and z stay zero so only yaw is applied.
    /// </summary>
    private Vector3 temp = Vector3.zero;

    void OnEnable()
    {
        // Paired with OnDisable, so a marker counts toward the totals only while enabled.
        numberEnemies++;
        enemyCost += difficultyPoints;
        if (UIEditorStats.inst != null)
        {
            UIEditorStats.inst.UpdateRatio(false);
        }
        SetKeyIcon();
    }

    void OnDisable()
    {
        numberEnemies--;
        enemyCost -= difficultyPoints;
        if (UIEditorStats.inst != null)
        {
            UIEditorStats.inst.UpdateRatio(false);
        }
    }

    void Awake()
    {
        if (selectedVisual != null)
            selectedVisual.enabled = false;
        enemyData = new EnemyBehaviourData();
        transform.parent = MarkerManager.inst.transform;
    }

    /// <summary>
    /// Removes this marker from the board and attaches it to a new tile.
    /// </summary>
    public void MoveMarker(Tile newTile)
    {
        // A marker placed for the first time has no tile, so only the new tile is touched.
        if (tile != null)
        {
            tile.RemoveEnemyMarker();
        }
        newTile.AttachMarker(this, true);
        tile = newTile;
        transform.position = tile._centerTop;
    }

    public override void OnEnterGameplay()
    {
        ToggleVisual(false);
        if (selectedVisual != null)
            selectedVisual.enabled = false;
        Spawn();
    }
    public override void OnEnterCraft()
    {
        if (visual != null)
            visual.SetActive(true);
    }

    public void AssignTile(Tile theTile)
    {
        tile = theTile;
    }

    public void OnEnemyKilled()
    {
        // Only the master client schedules the respawn, four seconds later.
        if (respawning && PhotonNetwork.isMasterClient)
        {
            StartCoroutine(DelaySpawn(4));
        }
    }

    IEnumerator DelaySpawn(float time)
    {
        yield return new WaitForSeconds(time);
        // The respawn is dropped if the editor has left Test mode during the wait.
        if (LevelManager.inst.currentEditMode == EditModes.Test)
            Spawn();
    }

    public void Spawn()
    {
        // A non-empty list replaces enemyPrefab on every spawn; the int Range excludes its upper
        // bound, so any index from 0 to Length-1 can be chosen.
        if(enemyPrefabList.Length > 0)
        {
            enemyPrefab = enemyPrefabList[UnityEngine.Random.Range(0, enemyPrefabList.Length)];
        }
        // Offline play, online play inside the lobby, or the master client may instantiate; other
        // clients in a room skip the spawn.
        if (PhotonNetwork.offlineMode || (NM.inst.isOnline && PhotonNetwork.insideLobby) ||
            PhotonNetwork.isMasterClient)
        {
            if (enemyPrefab != null)
            {
                // Instantiation data: this marker's index, a random int from -2 to 1 (the int
                // Range excludes 2), and false.
                object[] values = new object[]{arrayIndex, UnityEngine.Random.Range(-2, 2), false};
                if(LevelManager.inst != null)
                {
                    if (LevelManager.inst.tutorialStage1)
                    {
                        // Tutorial stage 1 forces the second value to 0.
                        values[1] = 0;
                    }
                }
                NM.inst.Instantiate(enemyPrefab.gameObject.name, transform.position, Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0), values);
            }
            else if (enemyName == "随机\0\0\0\0")
            {
                // Random mob
                List<EnemyMarker> foundRandomMobs = new List<EnemyMarker>(EnemyManager.inst._allEnemies[enemyType.ToString()]);
                // Pulls from the same enemyType and removes every marker with this same name, so a
                // concrete mob is chosen rather than another marker of this kind.
                foundRandomMobs.RemoveAll(p => p.enemyName == "随机\0\0\0\0");
                int randomIndex = UnityEngine.Random.Range(0, foundRandomMobs.Count);
                Debug.Log("R: " + randomIndex + "From type: " + enemyType);
                EnemyMarker useMob = foundRandomMobs[randomIndex];
                if(useMob != null)
                {
                    if (useMob.enemyPrefab != null)
                    {
                        string prefabName = useMob.enemyPrefab.gameObject.name;
                        object[] values = new object[] { arrayIndex, UnityEngine.Random.Range(-2, 2), false };
                        NM.inst.Instantiate(prefabName, transform.position, Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0), values);
                    }
                    else
                    {
                        Debug.LogError("BAD PREFAB ON MARKER " + useMob.name);
                        Debug.Break();
                    }
                }
                else
                {
                    Debug.LogError("BAD MARKER");
                    Debug.Break();
                }
            }
            else
            {
                Debug.LogError(name + " :: Enemy marker with no enemy prefab!");
            }
        }
    }
    public void SetKeyIcon()
    {
        // dropsKey is one-based: 0 hides the icon, while a value n tints it with keyColors[n-1],
        // so dropsKey 2 uses keyColors[1].
        if (enemyData.dropsKey > 0)
        { 
            if(keyIcon != null)
            {
                keyIcon.material.SetColor("_Color", GM.inst.keyColors[enemyData.dropsKey - 1]);
                keyIcon.enabled = true;
            }
        }
        else
        {
            if (keyIcon != null)
                keyIcon.enabled = false;
        }
    }
    public void SetSelected(bool state)
    {
        // Selecting the current marker again rebuilds a missing route or redraws an existing
        // patrol route; deselecting it clears current.
        if (current == this)
        {
            if (selectedVisual != null)
                selectedVisual.enabled = state;
            current = state ? this : null;
            if (state)
            {
                if (path.Count == 0 && enemyData.pathLength > 0)
                {
                    BuildPatrolPaths();
                }
                else if (path.Count > 0 && enemyData != null && enemyData.behaviourType == BehaviourType.Patrol)
                {
                    SendPatrolPath();
                }
            }
        }
        else
        {
            // A different marker becomes current only after the previous one is deselected, which
            // hides the control UI and clears its path line.
            if(current != null)
            {
                current.SetSelected(false);
            }
            if (selectedVisual != null)
                selectedVisual.enabled = state;
            current = state ? this : null;
        }


        if (!state)
        {
            UIEnemyControlManager.inst.Show(false);
            EnemyManager.inst.ClearVectrosityPath();
        }

        if (state)
        {
            UIEnemyControlManager.inst.RefreshEnemy();
        }

        // A new line is made on each selection; a previous one is stopped first, so a reselect
        // leaves a single circle drawing.
        if(state && enemyPrefab != null)
        {
            if(wakeupRadius != null)
                wakeupRadius.StopDrawing3DAuto();
            // draw the wake of this enemy
            float size = enemyPrefab.awakeCollider.radius;
            Vector3[] pointsInCircle = new Vector3[26];
            wakeupRadius = new Vectrosity.VectorLine("Radius", pointsInCircle, Color.red, null, 2, Vectrosity.LineType.Continuous);
            wakeupRadius.MakeCircle(transform.position, Vector3.up, size);
            wakeupRadius.Draw3DAuto();
        }
        else
        {
            if(wakeupRadius != null)
                wakeupRadius.StopDrawing3DAuto();
            wakeupRadius = null;
        }
    }
    private void Update()
    {
        if (GM.isQuitting) return;
        // The card is re-aimed only every third frame.
        if (Time.frameCount%3 == 0)
        {
            if (visual.activeSelf)
            {
                if (card != null)
                {
                    // Faces the card toward the first camera, then keeps only its yaw so it stays
                    // upright.
                    card.LookAt(CameraManager.inst.actualCamera[0].position);
                    temp.y = card.localEulerAngles.y;
                    card.localEulerAngles = temp;
                }
            }
        }
    }

    public void AddPathPosition(Vector3 pos)
    {
        enemyData.AddPathPosition(pos);
        // Every edit rebuilds the whole route from the start.
        BuildPatrolPaths();
    }

    public void RemovePathPosition(Vector3 pos)
    {
        // Rebuilds only when enemyData reports that the point was removed.
        if (enemyData.RemovePath(pos))
        {
            BuildPatrolPaths();
        }
    }

    public void BuildPatrolPaths()
    {
        // Non-patrol markers drop their points and route; SendPatrolPath then finds an empty path
        // and only logs.
        if (enemyData.behaviourType != BehaviourType.Patrol)
        {
            enemyData.pathPositions.Clear();
            path.Clear();
            SendPatrolPath();
            return;
        }
        if (enemyData.pathLength > 0)
        {
            positions = new List<Vector3>();
            positions.Add(transform.position);
            // Reads the first pathLength entries of pathPositions.
            for (int i = 0; i < enemyData.pathLength; i++)
            {
                positions.Add(enemyData.pathPositions[i]);
            }

            if (enemyData.patrolType == PatrolType.Loop)
                positions.Add(transform.position);

            // Only the first segment is requested here; OnPathComplete chains the rest. Two patrol
            // points with Loop give positions [marker, p1, p2, marker], so three segments are
            // requested one after another.
            seeker.StartPath(positions[0], positions[1], OnPathComplete);
            pathProgress = 1;

            // The route list is replaced after the request, and OnPathComplete appends to this new
            // list.
            path = new List<Vector3>();
        }
    }

    private void OnPathComplete(Pathfinding.Path p)
    {
        for (int i = 0; i < p.vectorPath.Count; i++)
        {
            path.Add(p.vectorPath[i]);
        }

        // With four positions, progress goes 1 to 2 to 3; at 3 the check fails and the finished
        // route is sent.
        if (pathProgress < positions.Count-1)
        {
            seeker.StartPath(positions[pathProgress], positions[pathProgress+1], OnPathComplete);
            pathProgress++;
        }
        else
        {

            if (enemyData != null && enemyData.behaviourType == BehaviourType.Patrol)
            {
                SendPatrolPath();
            }
        }
    }

    void SendPatrolPath()
    {
        if (path.Count > 0)
        {
            // Turns the polyline into point pairs: path [a,b,c,d] becomes [a,b,b,c,c,d], one pair
            // per segment.
            List<Vector3> positionsPoint = new List<Vector3>();
            positionsPoint.Add(path[0]);
            for (int i = 1; i < path.Count - 1; i++)
            {
                positionsPoint.Add(path[i]);
                positionsPoint.Add(path[i]);
            }
            positionsPoint.Add(path[path.Count - 1]);

            // Lifts every point 0.25 units so the line sits above the ground.
            Vector3 offset = new Vector3(0, 0.25f, 0);
            for (int i = 0; i < positionsPoint.Count; i++)
            {
                positionsPoint[i] += offset;
            }

            // Passes both the drawn segments and the route endpoints.
            EnemyManager.inst.DrawVectrosityPath(positionsPoint.ToArray(), positions.ToArray());
        }
        else
        {
            uTools.Log("no patrol path", Color.red);
        }
    }
    public bool ReversePath()
    {
        // Reports false when there is no enemyData.
        if (enemyData != null)
        {
            return enemyData.ReversePath();
        }
        return false;
    }
}
