/*
 * Patrols left and right using a GlobalController. Each physics step it turns around on a side
 * collision, with a three-step cooldown, or when its first child's box, used as a probe, lies
 * beyond the edges of the current ground box. Each turn mirrors the probe's x offset. When the
 * controller reports damageDir 1, squish removes the rat from EnemyList, stops it and plays
 * "Dead".
 */
using System.Collections.Generic;
using UnityEngine;

public class RatAI : MonoBehaviour
{
    public AudioSource audio;
    int dir = -1;
    ManagerScript manager;
    GlobalController controller;
    CollisionBox check;
    PlayerScript player;
    int lastCollided;

    void Awake(){
        
        controller = GetComponent<GlobalController>();
        check = this.gameObject.transform.GetChild(0).gameObject.GetComponent<CollisionBox>();

        this.controller.walkSpeed = 1f;
        this.controller.jumpForce = 6.0f;
        
    }

    void Start()
    {
        manager = GameObject.FindGameObjectWithTag("MANAGER").GetComponent<ManagerScript>();
        player = GlobalManagerScript.GlobalManager.player;
    }
    void checkFloor()
    {
        // Example: ground L 0, R 10 and probe L 10.2 means no floor under the probe, so the rat
        // turns.
        if (controller.physics.ground != null && (check.L > controller.physics.ground.R || check.R < controller.physics.ground.L))
        {
            this.dir *= -1;
            check.transform.localPosition = new Vector3(check.transform.localPosition.x * -1, -0.7f, 0);
        }
    }
    void squish(){
        this.audio.Play();
        controller.isAwake = false;
        // Clearing isAwake ends all later FixedUpdate logic, and dir 0 skips the sprite flip.
        controller.Jump(0f);
        manager.EnemyList.Remove(this.gameObject);
        this.controller.thisDir = 0;
        this.dir = 0;
        controller.anim.Play("Dead");
    }
   
    private void FixedUpdate()
    {
        if(controller.isAwake)
        {
            if(controller.damageDir == 1)
            {
                squish();
            }
            if(this.dir != 0)
            {
                this.controller.anim.transform.localScale = new Vector3(2f * dir, 3, 1);
                this.controller.anim.transform.localPosition = new Vector3(0.347f * dir * -1, 0.227f, 0);
            }
            // Probe bounds are refreshed before the tests below read them.
            check.UpdateBoxX();
            check.UpdateBoxY();
            if(controller.physics.collideR || controller.physics.collideL)
            {
                // After a turn, side collisions are ignored for the next three steps, so staying
                // pressed against a wall does not flip it straight back.
                if (lastCollided < 0)
                {
                    this.dir *= -1;
                    lastCollided = 3;
                    check.transform.localPosition = new Vector3(check.transform.localPosition.x * -1, -0.7f, 0);
                }
            }
            checkFloor();
            lastCollided -= 1;
            controller.thisDir = dir;
            controller.Walk(dir, 1);
        }
    }
}
