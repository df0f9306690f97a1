/*
 * Boss behavior driven by state: -1 walks left into the arena, 0 stands still while stop counts
 * down each step, 1 walks in Dir and jumps at walls, and 2 charges. A charge ends with Bonk when
 * it hits a wall in its facing direction, which returns the boss to state 0 and makes it
 * vulnerable. getHit lowers HP and starts the global killedBoss sequence when HP reaches 0.
 */
using UnityEngine;

public class JuremoAI : MonoBehaviour
{
    public int state = 0;
    
    int stop;
    public AudioSource audio;
    public bool isVulnerable;

    public GlobalController controller;

    public int Dir = -1;

    public int HP = 3;

    void Awake(){
        controller = GetComponent<GlobalController>();
        controller.walkSpeed = 4.5f;
        controller.jumpForce = 8f;
        // When this loads during a boss fight, the boss registers with the global manager and
        // enters walking from the right with a 200-step wait.
        if (GlobalManagerScript.GlobalManager.bossfight){
            stop = 200;
            GlobalManagerScript.GlobalManager.juremo = this;
            state = -1;
        }
        
    }

    /// <summary>
    /// Reverses Dir so the next charge goes the other way. It also clears gambiarradokrl so the
    /// Dizzy animation isn't replaced by Idle.
    /// </summary>
    void Bonk(){
        controller.thisDir = 0;
        controller.isAwake = false;
        isVulnerable = true;
        Dir *= -1;
        state = 0;
        stop = 150;
        controller.gambiarradokrl = false;
        controller.anim.Play("Dizzy");
    }

    public void getHit(){
        audio.Play();
        controller.anim.Play("Lauch");
        HP -= 1;
        stop = 100;
        isVulnerable = false;
        // With HP starting at 3, the third hit starts killedBoss.
        if (HP == 0){
            StartCoroutine(GlobalManagerScript.GlobalManager.killedBoss());
        }
    }

    void FixedUpdate(){
        if (state == -1){
            controller.thisDir = -1;
            controller.Walk(-1);
            // Once inside x 4.5, the boss stops, and the manager's third collider is refreshed so
            // its new vertical position is picked up.
            if (transform.position.x < 4.5){
                state = 0;
                ManagerScript manager = GameObject.FindGameObjectWithTag("MANAGER").GetComponent<ManagerScript>();
                manager.thatCollider3.UpdateBoxY();
                manager.thatCollider3.UpdateLastBox();
            }
        }
        if (state == 0){
            controller.thisDir = 0;
            stop -= 1;
            // Charges only start during a boss fight. Speed 7 times the 1.7 multiplier gives 11.9
            // units per second.
            if (stop <= 0 && GlobalManagerScript.GlobalManager.bossfight){
                controller.isAwake = true;
                isVulnerable = false;
                state = 2;
                controller.walkSpeed = 7f;
            }
        }else if (state == 1){
            controller.thisDir = Dir;
            controller.Walk(Dir);
            if ((controller.physics.collideL || controller.physics.collideR) && controller.physics.isOnGround){
                controller.Jump();
            }
        }else if (state == 2){
            controller.thisDir = Dir;
            // Flips the sprite to face the direction of the charge.
            controller.anim.transform.localScale = new Vector3(-.65f*Dir,.9f,1);
            controller.Walk(Dir, 1.7f);
            if ((controller.physics.collideL && Dir == -1) || (controller.physics.collideR && Dir == 1)){
                Bonk();
            }
        }
    }
}
