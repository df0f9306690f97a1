/*
 * Registry for a single scene. Awake collects objects by tag into lists, so they must be tagged
 * when the scene loads; GlobalPhysics reads SolidList for collisions. It also registers a
 * JUREMO-tagged object with the global manager if one exists. Start can switch the music and fades
 * the screen in unless the intro cutscene is running.
 */
using System.Collections.Generic;
using UnityEngine;

public class ManagerScript : MonoBehaviour
{
    public List<GameObject> SolidList;
    public List<GameObject> InteractableList;
    public List<GameObject> TriggerList;
    public List<GameObject> PlayerList;
    public List<GameObject> EnemyList;

    /// <summary>
    /// These colliders are refreshed by the global manager's toggle and killedBoss, and by the
    /// boss, after their objects move.
    /// </summary>
    public CollisionBox thatCollider;
    public CollisionBox thatCollider2;
    public CollisionBox thatCollider3;

    /// <summary>
    /// CameraScript reads this to choose its horizontal bounds.
    /// </summary>
    public int size;

    public bool should;
    public AudioClip thisClip;
    GameObject Juremo;
    
    void Awake()
    {
        Juremo = GameObject.FindGameObjectWithTag("JUREMO");
        if (Juremo != null){
            GlobalManagerScript.GlobalManager.juremo = Juremo.GetComponent<JuremoAI>();
        }
        foreach (GameObject interactable in GameObject.FindGameObjectsWithTag("INTERACTABLE")){
            InteractableList.Add(interactable);
        }
        foreach (GameObject solid in GameObject.FindGameObjectsWithTag("SOLID")){
            SolidList.Add(solid);
        }
        foreach (GameObject trigger in GameObject.FindGameObjectsWithTag("TRIGGER")){
            TriggerList.Add(trigger);
        }
        foreach (GameObject player in GameObject.FindGameObjectsWithTag("PLAYER")){
            PlayerList.Add(player);
        }
        foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("ENEMY")){
            EnemyList.Add(enemy);
        }
    }

    private void Start() {
        if (should){
            // Comparing clips first keeps the same track from restarting across scenes.
            if (GlobalManagerScript.GlobalManager.audio.clip != thisClip){
                GlobalManagerScript.GlobalManager.audio.clip = thisClip;
                GlobalManagerScript.GlobalManager.audio.Play();
            }
        }
        // While gameStart is set, the intro cutscene handles the fade-in itself.
        if (!GlobalManagerScript.GlobalManager.gameStart){
            StartCoroutine(GlobalManagerScript.GlobalManager.changeVisibility(0f, .5f));
        }
    }
}
