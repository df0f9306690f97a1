/*
 * Shared movement and animation layer for characters driven by GlobalPhysics. It turns a direction
 * into horizontal velocity, starts jumps, and picks the Idle, Run or Jump animation each physics
 * step. While the auto field is nonzero, FixedUpdate keeps walking in that direction, which is how
 * Launch and autoWalk move a character without input. When autoWalk finishes, it sets the global
 * manager's cutsceneAction so the cutscene moves to its next step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GlobalController : MonoBehaviour
{
    public Animator anim;
    public GlobalPhysics physics;
    public float auto;
    public float thisDir;
    public int damageDir;

    public bool isAwake;
    public bool canAwake = true;

    public float walkSpeed;
    public float jumpForce;
    public bool gambiarradokrl = true;

    void Awake(){
        physics = GetComponent<GlobalPhysics>();
    }

    public void Hit(int dir){
        damageDir = dir;
    }

    /// <summary>
    /// Knocks the character away. It jumps, sets the sprite's x scale to -3*dir and auto-walks in
    /// dir until physics reports ground; isAwake comes back only while canAwake allows it.
    /// </summary>
    public IEnumerator Launch(float dir){
        Jump();
        anim.Play("Launch");
        anim.transform.localScale = new Vector3(-3*dir,1.5f,1);
        bool on = true;
        auto = dir;
        while (on){
            if (physics.isOnGround){
                on = false;
            }
            yield return new WaitForFixedUpdate();
        }
        auto = 0;
        if (canAwake == true){
            isAwake = true;
            
        }
    }

    /// <summary>
    /// Walks until x passes the goal, jumping whenever it is blocked on the walking side while
    /// grounded, then snaps exactly to the goal. Example: start x 2 and dist -0.5 give goal 1.5.
    /// </summary>
    public IEnumerator autoWalk(float dist){
        float current = transform.position.x;
        float goal = current + dist;
        if (dist < 0f){
            while (current > goal){
                auto = -1f;
                current = transform.position.x;
                if (physics.collideL && physics.isOnGround){
                    Jump();
                }
                yield return new WaitForEndOfFrame();
            }
        }else{
            while (current < goal){
                auto = 1f;
                current = transform.position.x;
                if (physics.collideR && physics.isOnGround){
                    Jump();
                }
                yield return new WaitForEndOfFrame();
            }
        }
        transform.position = new Vector3(goal, transform.position.y, transform.position.z);
        auto = 0f;
        GlobalManagerScript.GlobalManager.cutsceneAction = true;
    }

    public void Walk(float dir, float multiplier = 1f){
        physics.vx = walkSpeed*dir*multiplier;
    }

    public void Jump(float multiplier = 1f){
        anim.Play("Jump");
        // Clearing isOnGround matters because GlobalPhysics zeroes vy on every step while
        // grounded, which would cancel the jump.
        physics.isOnGround = false;
        physics.vy = jumpForce*multiplier;
    }

    void FixedUpdate(){
        if (physics.isOnGround){
            if (thisDir == 0 && auto == 0){
                // With gambiarradokrl false, Idle is not forced, so an animation already playing,
                // such as the boss's Dizzy, keeps running.
                if (gambiarradokrl){
                    anim.Play("Idle");
                }
            }else{
                anim.Play("Run");
            }
        }else{
            if (isAwake){
                anim.Play("Jump");
            }
        }
        // GlobalPhysics resets vx to 0 after every step, so auto movement must be re-applied on
        // each step.
        if (auto != 0){
            Walk(auto);
        }
    }
}
