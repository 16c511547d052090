/*
 * Drives a level's checkpoint route: each frame it tests whether the player, measured on the
 * horizontal plane, is within CheckpointRadius of the current point. On arrival it advances
 * CurrentPoint, recolors the markers and activates the spawners for the zone just left. The
 * current point's "Objectif" child is hidden while any StateMachineAI exists. Once CurrentPoint
 * equals Path.Length, NewLevelTimer is updated and its callback sets canSwitchNextLevel. From then
 * on NextLevelTimer is updated on frames with no enemy, and its callback loads the end-level
 * scenes. On a boss route, reaching the last point also drops a spaceship, enables the boss spawn
 * timer and stretches NewLevelTimer to 10 seconds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CheckpointPath : MonoBehaviour
{
    [SerializeField]
    PathAndZone[] Path;

    [SerializeField]
    float CheckpointRadius = 1.0f;

    [SerializeField]
    int CurrentPoint;

    [SerializeField]
    int MissionNumber;

    [SerializeField]
    bool HasBoss;

    [SerializeField]
    GameObject Boss;

    [SerializeField]
    Transform BossLandingPosition;

    [SerializeField]
    GameObject Spaceship;

    Timer SpawnTimer;
    Timer NewLevelTimer;
    Timer NextLevelTimer;

    bool canSwitchNextLevel;

    void Start()
    {
        ChangeColors();

        SpawnTimer = new Timer(6.5f);
        SpawnTimer.OnEvent = SpawnBoss;
        // Stays off until the last checkpoint of a boss route enables it, and is limited to one
        // iteration.
        SpawnTimer.SetEnabled(false);
        SpawnTimer.SetMaxIterations(1);

        NewLevelTimer = new Timer(3.0f);
        NewLevelTimer.OnEvent = EnableNextLevel;
        NewLevelTimer.SetEnabled(true);

        NextLevelTimer = new Timer(2.0f);
        NextLevelTimer.OnEvent = NextLevel;
        NextLevelTimer.SetEnabled(true);

        canSwitchNextLevel = false;
    }

    void Update()
    {
        // Past the end of Path, GetPoint returns a new PathAndZone, and the null check below ends
        // the frame when its Path is null.
        PathAndZone curCheckpoint = GetPoint(CurrentPoint);

        GameObject curCheck = curCheckpoint.Path;

        // The timers are updated before the null return so they keep running after the last
        // checkpoint has been passed.
        SpawnTimer.Update();

        CheckEndGame();

        // NextLevelTimer is only updated on frames with no enemy left, so frames with live enemies
        // do not advance it.
        if(canSwitchNextLevel && !HasEnemy())
        {
            NextLevelTimer.Update();
        }

        if(curCheck == null)
        {
            return;
        }

        if (HasEnemy())
        {
            //Desactive l'affichage de l'objectif si il y a des enemies

           GameObject obje = curCheck.transform.Find("Objectif").gameObject;
           
           if(obje && obje.activeSelf)
           {
               obje.SetActive(false);
           }
        }
        else
        {
            //Active l'affichage de l'objectif si il n'y a plus d'enemies

           GameObject obje = curCheck.transform.Find("Objectif").gameObject;
           
           if(obje && !obje.activeSelf)
           {
               obje.SetActive(true);
           }
        }

        //Check si on a atteint le prochain checkpoint

        Vector3 playerP = Player.PlayerTransform.position;

        //Changer si le joueur n'est plus obligé d'etre a la meme hauteur

        playerP.y = curCheck.transform.position.y;

        // Squared distances avoid a square root: with radius 1.0, a player 0.8 units away gives
        // 0.64 < 1.0, so the point counts as reached.
        if((playerP - curCheck.transform.position).sqrMagnitude < (CheckpointRadius * CheckpointRadius))
        {
          CheckpointReached();
        }
    }

    bool HasEnemy()
    {
        StateMachineAI e = FindObjectOfType<StateMachineAI>();
        
        if(e)
        {
            return true;
        }

        return false;
    }

    void CheckpointReached()
    {
        // Ignores further calls once every point is reached.
        if(CurrentPoint < Path.Length)
        {
          // Read before the increment so the wave started belongs to the checkpoint just reached.
          PathAndZone prevPathAndZone = GetPoint(CurrentPoint);

          CurrentPoint++;

          ChangeColors();

          StartWave(prevPathAndZone.Zone);

          //Check si c'est le dernier checkpoint

          if(CurrentPoint == Path.Length && HasBoss)
          {
              SpawnTimer.SetEnabled(true);

              GameObject g = Instantiate(Spaceship, new Vector3(-314.249f, 62.88106f, 521.8561f), Quaternion.identity);

              g.GetComponent<Animator>().SetBool("Drop", true);
              g.GetComponent<Anim_SpaceShip>().destroyable = true;

              // Before this, NewLevelTimer sets canSwitchNextLevel after 3 seconds; a boss route
              // waits 10 instead.
              NewLevelTimer.SetMaxTime(10.0f);
              NewLevelTimer.ResetTime();
          }
       } 
    }

    void NextLevel()
    {
        // The single-mode load replaces the open scenes, then the background scene is added on
        // top.
        SceneManager.LoadScene("Monde1_EndLevel");
        SceneManager.LoadScene("Monde1_Background", LoadSceneMode.Additive);
    }

    void CheckEndGame()
    {
        if(CurrentPoint == Path.Length)
        {
            NewLevelTimer.Update();
        }
    }

    void EnableNextLevel()
    {
        canSwitchNextLevel = true;
    }

    void SpawnBoss()
    {
        Instantiate(Boss, BossLandingPosition.position, Quaternion.identity);
    }

    void ChangeColors()
    {
      // Every point is first cleared to transparent with its objective hidden, before the three
      // neighbours are recolored.
      for(int i = 0; i < Path.Length; i++)
      {
        GameObject point = Path[i].Path;

        point.GetComponent<Renderer>().material.color = new Color(0, 0, 0, 0);
        point.transform.Find("Objectif").gameObject.SetActive(false);        
      }

     // GetPoint maps -1 to Path[0], so at CurrentPoint 0 prev and cur are the same object; cur is
     // painted last, so it ends white.
     GameObject prevPoint = GetPoint(CurrentPoint-1).Path;
     GameObject curPoint  = GetPoint(CurrentPoint).Path;
     GameObject nextPoint = GetPoint(CurrentPoint + 1).Path;

     //Indique qu'il n'y a plus de checkpoint
 
     if(prevPoint != null)
     {
        prevPoint.GetComponent<Renderer>().material.color = new Color(0, 0, 0, 0);
     }

     if(curPoint != null)
     {
         curPoint.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 1);
     }

     // The next point shows at 30% alpha; past the end of Path its Path is expected to be null, so
     // nothing is drawn.
     if(nextPoint != null && curPoint != nextPoint)
     {
         nextPoint.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 0.3f);
     }
    }

    void StartWave(int i)
    {
        EnemySpawner.ActivateAllSpawners(i);
    }

    public PathAndZone GetPoint(int p)
    {
        // An empty array or an index past the end yields a fresh PathAndZone; a negative index
        // yields the first point.
        if(Path.Length == 0)
        {
            return new PathAndZone();
        }

        if(p >= Path.Length)
        {
           return new PathAndZone();
        }

        return ((p < 0) ? Path[0] : Path[p]);
    }

    public int GetSize()
    {
        return Path.Length;
    }

    static public void ChooseMission(int mission)
    {
        //Desactiver tout les paths sauf un

        GameObject g = GameObject.Find("Paths");

        // Each direct child of "Paths" with a CheckpointPath for another mission is disabled and
        // hidden; children without the component are left as they are.
        foreach(Transform t in g.transform)
        {
            GameObject p = t.gameObject;

            CheckpointPath cp = p.GetComponent<CheckpointPath>();

            if(cp && cp.MissionNumber != mission)
            {
                cp.enabled = false;

                p.SetActive(false);
            }
        }
    }

    void OnDrawGizmos()
    {
        //Render flèches pathing

         if(Path.Length > 1)
         {
           // Passes each point's position and the vector to the following point to
           // CustomGizmos.ForGizmo, so the last point gets no arrow of its own.
           for(int i = 0; i < Path.Length - 1; i++)
           {
            Vector3 direction = Path[i+1].Path.transform.position - Path[i].Path.transform.position;

            Color currentColor = new Color(255, 0, 255);

            CustomGizmos.ForGizmo(Path[i].Path.transform.position, direction, currentColor, 0.8f, 15f);
           }
         }
    }
}
