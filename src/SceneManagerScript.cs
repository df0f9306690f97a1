/*
 * Loads a scene by index with exit -1. Index 2 sets gameStart, so enterRoom plays the opening
 * cutscene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneManagerScript : MonoBehaviour
{
   public void changeScene(int scene)
   {
        if (scene == 2)
        {
            GlobalManagerScript.GlobalManager.gameStart = true;
        }
        StartCoroutine(GlobalManagerScript.GlobalManager.changeScene(scene, -1));
   }
}
