/*
 * Controls the player. Update reads horizontal input and the W key, and FixedUpdate turns them
 * into walking and buffered jumps through the GlobalController. FixedUpdate then tests box
 * overlaps against enemies, the boss and room triggers. Start places the player at the trigger
 * whose ID equals the global door value, and control stays off until sleepTimer ends half a second
 * later. HP is saved to the global manager before a scene change and read back on entry. LastHit,
 * pressedJump and wasOnGround are countdowns that drop by one per physics step, but only while the
 * controller is awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerScript : MonoBehaviour
{
    /// <summary>
    /// Facing sign; the sprite's x scale is set to 3 * dir.
    /// </summary>
    public float dir = 1;
    /// <summary>
    /// Set to 5 on every grounded step, so a jump is still allowed for four steps after leaving the
    /// ground.
    /// </summary>
    [SerializeField] int wasOnGround;
    /// <summary>
    /// Jump buffer: set to 5 on a W press, so the jump still fires if ground is reached within the
    /// next four physics steps.
    /// </summary>
    [SerializeField] int pressedJump;
    [SerializeField] float horizontal;
    public playerAnimScript audioS;
    ManagerScript manager;
    public GlobalController controller;
    public bool canTrigger;
    public int maxHP = 7;
    public int HP = 7;
    /// <summary>
    /// Invulnerability countdown: damage applies only below zero. It is set to 3 after an enemy hit
    /// and to 15 after any boss contact.
    /// </summary>
    public int LastHit;

    void Awake(){
       
        // Registered in Awake so that other scripts' Start methods, such as RatAI's, can already
        // read the player.
        GlobalManagerScript.GlobalManager.player = this;
        controller = GetComponent<GlobalController>();
        this.controller.walkSpeed = 5f;
        this.controller.jumpForce = 10.0f;
        
        
    }

    void Start()
    {
        manager = GameObject.FindGameObjectWithTag("MANAGER").GetComponent<ManagerScript>();
        // Runs in Start because enterRoom needs the manager's TriggerList, which is found above.
        this.enterRoom(GlobalManagerScript.GlobalManager.door);
    }

    void enterRoom(int exit){
        // On a new game, the opening cutscene replaces door placement and HP starts at 3.
        if (GlobalManagerScript.GlobalManager.gameStart){
            GlobalManagerScript.GlobalManager.startCutscene(0);
            this.HP = 3;
            canTrigger = true;
            return;
        }
        this.HP = GlobalManagerScript.GlobalManager.hp;
        this.controller.isAwake = false;
       

        // Needs a trigger in TriggerList whose ID equals exit; the first match is used.
        TriggerScript thisTrigger = null;
        foreach (GameObject o in manager.TriggerList)
        {
            if (o.GetComponent<TriggerScript>().ID == exit)
            {
                thisTrigger = o.GetComponent<TriggerScript>();
                break;
            }
        }
        this.transform.position = thisTrigger.transform.position;
        // Example: enterDir 1 puts the player 1 unit right of and 0.1 below the trigger,
        // auto-walking and facing -1, so the sprite's x scale becomes -3.
        if (thisTrigger.enterDir != 0)
        {
            this.transform.position += new Vector3(1 * thisTrigger.enterDir, -0.1f, 0);
            this.controller.auto = thisTrigger.enterDir * -1;
            dir = thisTrigger.enterDir * -1;
            this.controller.anim.transform.localScale = new Vector3(3f * dir, 1.5f, 1);

            this.horizontal = thisTrigger.enterDir * -1;
        }
        else
        {

            // Vertical entry: vertical -1 places the player 2.5 units below the trigger and calls
            // Jump(1.8). Any other value offsets by 2.5 * vertical and calls Jump(-1).
            this.transform.position += new Vector3(0, 2.5f*thisTrigger.vertical, 0);
            if (thisTrigger.vertical == -1)
            {
                this.controller.Jump(1.8f);
            }
            else
            {
                this.controller.Jump(-1);
            }
        }
        if (GlobalManagerScript.GlobalManager.bossfight)
        {
            GlobalManagerScript.GlobalManager.toggle(-10);
        }
        StartCoroutine(this.sleepTimer());
        
    }
    IEnumerator sleepTimer()
    {
        yield return new WaitForSeconds(0.5f);
        // Restores control, stops auto-walk and re-enables trigger checks, which stay off during
        // the half-second entry.
        this.controller.isAwake = true;
        this.controller.auto = 0;
        canTrigger = true;
    }
    void EnemyCollide()
    {
        GameObject Collide = null;
        bool stomped = false;
        foreach (GameObject o in manager.EnemyList)
        {
            
            CollisionBox thatBox = o.GetComponent<CollisionBox>();
            // Strict axis-aligned overlap test: boxes that only touch at an edge do not collide,
            // and only the first overlapping enemy counts.
            if (controller.physics.thisBox.L < thatBox.R && controller.physics.thisBox.R > thatBox.L && controller.physics.thisBox.U > thatBox.D && controller.physics.thisBox.D < thatBox.U)
            {
                Collide = o;
                // A stomp needs the player's bottom to be more than 0.2 above the enemy's.
                // Example: player D 0.3 against enemy D 0 hits the enemy and bounces the player.
                // Stomps ignore LastHit.
                if (controller.physics.thisBox.D > thatBox.D + 0.2)
                {
                    stomped = true;
                }
                break;
            }
            

        }
        if (Collide != null) 
        {
            if (stomped)
            {
                controller.Jump(1f);
                Collide.GetComponent<GlobalController>().Hit(1);
            }
            else if(LastHit<0){
                this.audioS.audio.clip = this.audioS.dmg;
                this.audioS.audio.Play();
                this.controller.isAwake = false;
                LastHit = 3;
                // Knockback points away from the enemy: an enemy to the right gives -1.
                int hitDir = Collide.transform.position.x > this.transform.position.x ? -1 : 1;
                
                StartCoroutine(controller.Launch(hitDir));
                this.HP -= 1;
                if (this.HP <= 0)
                {
                    StartCoroutine(GlobalManagerScript.GlobalManager.GameOver());
                }
            }

        }
    }

    void JuremoCollide()
    {
        bool collision = false;
        bool stomp = false;
        CollisionBox boss = GlobalManagerScript.GlobalManager.juremo.GetComponent<CollisionBox>();
        // While the boss is in state 1, any player right edge past the boss's left edge counts as
        // contact, even without vertical overlap.
        if((controller.physics.thisBox.L < boss.R && controller.physics.thisBox.R > boss.L && controller.physics.thisBox.U > boss.D && controller.physics.thisBox.D < boss.U) || ((controller.physics.thisBox.R > boss.L && GlobalManagerScript.GlobalManager.juremo.state == 1)))
        {
            collision = true;
            // Whether contact hurts the boss depends only on isVulnerable, not on where the player
            // touches it.
            if (GlobalManagerScript.GlobalManager.juremo.isVulnerable)
            {
                stomp = true;
            }
        }

        // Stomps and damage share the 15-step cooldown, and both knock the player back with
        // control off.
        if (collision && LastHit < 0)
        {
            LastHit = 15;
            int hitDir = GlobalManagerScript.GlobalManager.juremo.Dir;
            if (stomp)
            {
                GlobalManagerScript.GlobalManager.juremo.getHit();
            }
            else
            {
                this.HP -= 1;
                this.audioS.audio.clip = this.audioS.dmg;
                this.audioS.audio.Play();
                if (this.HP <= 0)
                {
                    StartCoroutine(GlobalManagerScript.GlobalManager.GameOver());
                }
            }
            this.controller.isAwake = false;
            if(GlobalManagerScript.GlobalManager.juremo.state == 2)
            {
                // Example: boss Dir 1 in state 2 gives Launch(-1.5); other states use Dir * 1.5.
                hitDir *= -1;
            }
            StartCoroutine(controller.Launch(hitDir*1.5f));
            

        }
    }
    void TriggerCollide()
    {
        GameObject thisTrigger = null;
        foreach (GameObject o in manager.TriggerList)
        {

            CollisionBox thatBox = o.GetComponent<CollisionBox>();
            if (controller.physics.thisBox.L < thatBox.R && controller.physics.thisBox.R > thatBox.L && controller.physics.thisBox.U > thatBox.D && controller.physics.thisBox.D < thatBox.U)
            {
                thisTrigger = o;
                break;
            }

        }
        if (thisTrigger != null)
        {
            TriggerScript trig = thisTrigger.GetComponent<TriggerScript>();
            if (!trig.cutscene) {
                this.canTrigger = false;
                this.controller.isAwake = false;

                // HP is stored globally so that enterRoom in the next scene restores it.
                GlobalManagerScript.GlobalManager.hp = this.HP;
                this.controller.auto = trig.enterDir;
                StartCoroutine(GlobalManagerScript.GlobalManager.changeScene(trig.room, trig.exit));
                // vertical 1 adds Jump(2.4) as the scene change starts.
                if (trig.vertical == 1)
                {
                    this.controller.Jump(2.4f);
                }
            }
            else
            {
                // Removing the trigger from the list stops it from starting cutscene 1 again while
                // this list is in use.
                manager.TriggerList.Remove(thisTrigger);
                GlobalManagerScript.GlobalManager.startCutscene(1);
            }
        }
    }
    // Update is called once per frame
    void Update()
    {
        // During a cutscene, control is held off every frame.
        if (GlobalManagerScript.GlobalManager.cutscene)
        {
            this.controller.isAwake = false;
        }
        if (this.controller.isAwake)
        {
            this.horizontal = Input.GetAxisRaw("Horizontal");
        

            // Key presses are only seen in Update, so the press is stored in pressedJump for
            // FixedUpdate to use.
            if (Input.GetKeyDown(KeyCode.W))
            {

                this.pressedJump = 5;

            }
            // Releasing W while rising zeroes vertical speed, cutting the jump short.
            if (Input.GetKeyUp(KeyCode.W) && controller.physics.vy > 0 && this.controller.isAwake) {

                controller.physics.vy = 0;
                this.pressedJump = 0;
            }
            // Facing is kept when input is zero.
            if (horizontal != 0){
                dir = horizontal;
            }

            

        }
    }
    private void FixedUpdate()
    {
        if (this.controller.isAwake)
        {
            // These countdowns pause while control is off, so LastHit's window only runs while the
            // player can move.
            this.LastHit -= 1;
            this.pressedJump -= 1;
            this.wasOnGround -= 1;
            if (GlobalManagerScript.GlobalManager.bossfight)
            {
                // Boss contact is checked first, so a boss hit sets LastHit and blocks enemy
                // damage in the same step.
                JuremoCollide();

            }
            this.EnemyCollide();
            if (this.controller.physics.isOnGround)
            {
                this.wasOnGround = 5;

            }
            // The jump fires on every step where both countdowns are still positive.
            if (pressedJump > 0 && wasOnGround > 0){
                this.controller.Jump(1f);
                this.audioS.audio.clip = this.audioS.jump;
                this.audioS.audio.Play();
            }
            this.controller.Walk(this.horizontal, 1);
            // thisDir takes the raw axis, while Walk uses the stored horizontal value.
            this.controller.thisDir = Input.GetAxisRaw("Horizontal");
            this.controller.anim.transform.localScale = new Vector3(3f * dir, 1.5f, 1);
        }
        // Trigger checks run even while control is off, as long as canTrigger is set.
        if (canTrigger) {
            TriggerCollide();
        }
    }
    
}
