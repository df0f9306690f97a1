/*
 * Makes the camera follow the player's x position, clamped between bounds chosen from the scene
 * manager's size. The camera's y stays at 0 and its z at -10, so it never moves vertically.
 */
using UnityEngine;

public class CameraScript : MonoBehaviour
{
    GameObject player;
    ManagerScript manager;

    float min;
    float max;
    // Start is called before the first frame update
    void Start()
    {
        manager = GameObject.FindGameObjectWithTag("MANAGER").GetComponent<ManagerScript>();
        player = GlobalManagerScript.GlobalManager.player.gameObject;

        // Size 1 pins the camera at x 0, size 2 allows -5 to 5, and any other size allows -11.1 to
        // 11.1.
        if (manager.size == 1){
            min = 0f;
            max = 0f;
        }else if (manager.size == 2){
            max = 5f;
            min = max*-1f;
        }else{
            max = 11.1f;
            min = max*-1f;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (player.transform.position.x < min){
            transform.position = new Vector3(min, 0, -10);
        }else if (player.transform.position.x > max){
            transform.position = new Vector3(max, 0, -10);
        }else{
            transform.position = new Vector3(player.transform.position.x, 0, -10);
        }
    }
}
