/*
 * Sorts the player's trigger contacts by tag. An obstacle hit outside a boost records a loss,
 * then, if the level is at least half done and the second-chance flag is set, clears that flag,
 * pauses play and opens the second-chance menu; otherwise it raises game over. During a boost the
 * obstacle is just destroyed; flip triggers flip the player and finish triggers raise the finish
 * event.
 */
using UnityEngine;

public class PlayerCollision : MonoBehaviour {
    public static PlayerCollision Instance;

    void Awake () {
        Instance = this;
    }

    void Start () {

    }

    void Update () {

    }


    private void OnTriggerEnter (Collider other) {
        if (other.transform.tag == "Obstacle" && PerfectMode.instance.perfect == false) {
            Analytics.instance.LevelLost (LevelManager.instance.currentLevel);
            // At 60% complete with the flag set play pauses; at 40% game over is raised.
            if (LevelManager.instance.levelCompletePercent >= 50 && LevelManager.instance.giveSecondChnace) {
                LevelManager.instance.giveSecondChnace = false;
                PlayerController.instance.SecondChancePause ();
                LevelManager.instance.SecondChancePause ();
                MenuManager.instance.OpenSecondChance ();
                ObstacleGenerator.instance.SecondChancePause ();
                // The obstacle that was hit is removed, so it is gone when play resumes.
                other.GetComponentInParent<ObstacleType> ().DestroyObstacle ();
            } else {
                EventManager.CallOnGameOver ();
            }
        } else if (other.transform.tag == "Obstacle") {
            other.GetComponentInParent<ObstacleType> ().DestroyObstacle ();
        }

        else if (other.transform.tag == "flip") {
            PlayerController.instance.Flip (other.transform.GetComponentInParent<Flip> ().coefficient);
            print ("flip");
        }
        if (other.transform.tag == "Finish") {
            print ("finish");
            EventManager.CallOnFinish ();
        }
    }
}
