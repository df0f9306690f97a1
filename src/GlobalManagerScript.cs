/*
 * Persistent singleton that runs scene fades, cutscenes, music and the boss-fight flow. Fades go
 * through a blackout image, and scene changes fade to black before loading. cutsceneController is
 * a step machine: each call runs the step for cutsceneID and cutsceneStep, then advances the step.
 * The next call comes from one of three places: the E key after a typed line, the end of the
 * textbox slide-in or slide-out, or cutsceneAction set when an autoWalk finishes. Game over loads
 * scene 10 and the finish loads scene 11.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine;


public class GlobalManagerScript : MonoBehaviour
{
    public bool bossfight;
    /// <summary>
    /// Set by the last step of cutscene 1 and used at the end of cutsceneController to start the
    /// boss music and the boss's walking state.
    /// </summary>
    bool startBoss = false;
    /// <summary>
    /// Makes changeVisibility chain a fade back in after its fade to black, so the scene loaded by
    /// GameOver or FINISH appears.
    /// </summary>
    bool gameover;
    public AudioClip bossClip;
    public AudioSource audio;
    public bool gameStart;
    public int hp;
    public PlayerScript player;
    public JuremoAI juremo;
    bool isTyping;
    bool waitKey;
    int cutsceneID;
    int cutsceneStep;
    /// <summary>
    /// Set from changeScene's ID argument; because this object survives scene loads, the value is
    /// still readable in the next scene.
    /// </summary>
    public int door;

    /// <summary>
    /// Created once in Awake and reused, so each typewriter iteration waits one frame.
    /// </summary>
    WaitForSeconds typewriterTime;
    bool endCutscene;

    GameObject textbox;
    TMP_Text textboxtext;
    Image textboxsprite;

    public bool cutscene;
    public bool cutsceneAction;
    /// <summary>
    /// Kept as a float so the fractional progress of each frame adds up; pressing E sets it to 1000
    /// to reveal the whole line at once.
    /// </summary>
    float currentChar;


    public static GlobalManagerScript GlobalManager;

    public Image blackout;

    int test;

    /// <summary>
    /// Moves the Toggle-tagged object to height y. It then refreshes the vertical edges of the
    /// manager's colliders and copies them into the previous box, so the jump in position isn't
    /// read as a crossing.
    /// </summary>
    public void toggle(float y){
        GameObject.FindGameObjectWithTag("Toggle").transform.position = new Vector3(0, y, 0);
        GameObject.FindGameObjectWithTag("MANAGER").GetComponent<ManagerScript>().thatCollider.UpdateBoxY();
        GameObject.FindGameObjectWithTag("MANAGER").GetComponent<ManagerScript>().thatCollider.UpdateLastBox();
        if (GameObject.FindGameObjectWithTag("MANAGER").GetComponent<ManagerScript>().thatCollider2 != null){
            GameObject.FindGameObjectWithTag("MANAGER").GetComponent<ManagerScript>().thatCollider2.UpdateBoxY();
            GameObject.FindGameObjectWithTag("MANAGER").GetComponent<ManagerScript>().thatCollider2.UpdateLastBox();
        }
    }


    public IEnumerator GameOver(){
        audio.clip = null;
        audio.Play();
        bossfight = false;
        gameover = true;
        // Half speed for 0.5 real seconds; the realtime wait isn't stretched by the slowed
        // timeScale.
        Time.timeScale = 0.5f;
        yield return new WaitForSecondsRealtime(.5f);
        Time.timeScale = 1;
        player = null;
        StartCoroutine(changeScene(10, 0));

    }

    public void FINISH(){
        bossfight = false;
        gameover = true;
        StartCoroutine(changeScene(11, 0));
        player = null;
    }


    // Awake is called before Start
    void Awake()
    {
        if (GlobalManager == null){
            GlobalManager = this;
            DontDestroyOnLoad(this.gameObject);
            // Only the first instance caches the blackout and textbox UI and survives loads; any
            // later copy destroys itself.
            blackout = GameObject.FindGameObjectWithTag("BLACKOUT").GetComponent<Image>();
            textbox = GameObject.FindGameObjectWithTag("TB1");
            textboxtext = GameObject.FindGameObjectWithTag("TB2").GetComponent<TMP_Text>();
            textboxsprite = GameObject.FindGameObjectWithTag("TB3").GetComponent<Image>();
            typewriterTime = new WaitForSeconds(0);
        }else{
            Destroy(this.gameObject);
        }
    }
    
    /// <summary>
    /// Slides the textbox up from y -1200 to -400 over about one second. Taking the fourth root of
    /// t makes it fast at first, then slow: at t 0.0625 the factor is 0.5 and y is -800. It then
    /// calls cutsceneController for the next step.
    /// </summary>
    IEnumerator easeInText(){
        textboxtext.text = null;
        // Makes the textbox image fully transparent.
        textboxsprite.color = new Color(1f,1f,1f,0);
        float t = 0;
        while (t < 1f){
            t += Time.deltaTime;
            float y = Mathf.Lerp(-1200f,-400f,Mathf.Sqrt(Mathf.Sqrt(t)));
            textbox.transform.localPosition = new Vector3(0f,y,0f);
            yield return new WaitForEndOfFrame();
        }
        textbox.transform.localPosition = new Vector3(0f,-400f,0f);
        cutsceneController();
    }

    /// <summary>
    /// Sets the whole text but shows none of it, then waits a frame so TextMeshPro can compute
    /// characterCount. It reveals about 25 characters per second, so a 50-character line takes
    /// roughly two seconds. At the end it sets waitKey so the next E press advances the cutscene.
    /// </summary>
    public IEnumerator typewriter(string text){
        isTyping = true;
        textboxtext.text = text;
        textboxtext.maxVisibleCharacters = 0;
        yield return new WaitForEndOfFrame();
        currentChar = 0;
        int stringSize = textboxtext.textInfo.characterCount;
        while (currentChar < stringSize + 1){
            currentChar += 25f * Time.deltaTime;
            textboxtext.maxVisibleCharacters = ((int)currentChar);
            yield return typewriterTime;
        }
        isTyping = false;
        waitKey = true;
        textboxtext.maxVisibleCharacters = stringSize;
    }

    IEnumerator easeOutText(){
        float t = 0;
        while (t < 1f){
            t += Time.deltaTime;
            // Cubic easing makes the slide down start slowly and speed up.
            float y = Mathf.Lerp(-400f,-1200f,t*t*t);
            textbox.transform.localPosition = new Vector3(0f,y,0f);
            yield return new WaitForEndOfFrame();
        }
        textbox.transform.localPosition = new Vector3(0f,-1200f,0f);
        cutsceneController();
    }


    /// <summary>
    /// Fades to black over 0.5 seconds while the realtime wait runs, then loads the scene by build
    /// index.
    /// </summary>
    public IEnumerator changeScene(int scene, int ID){
        door = ID;
        StartCoroutine(changeVisibility(1f, .5f));
        yield return new WaitForSecondsRealtime(.5f);
        SceneManager.LoadScene(scene);
    }

    /// <summary>
    /// Lerps the blackout alpha from its current value to the target. Example: fading from 0 to 1
    /// over 0.5 seconds gives alpha 0.5 at 0.25 seconds. The image is disabled once it reaches
    /// alpha 0.
    /// </summary>
    public IEnumerator changeVisibility(float targetA, float duration){
        float time = 0;
        float startA = blackout.color.a;
        blackout.enabled = true;
        while (time < duration){
            time += Time.deltaTime;
            float a = Mathf.Lerp(startA, targetA, time / duration);
            blackout.color = new Color(blackout.color.r,blackout.color.g,blackout.color.b,a);
            yield return null;
        }
        blackout.color = new Color(blackout.color.r,blackout.color.g,blackout.color.b,targetA);
        if (targetA == 0){
            blackout.enabled = false;
        }
        // This coroutine runs on the persistent object, so it is still running after LoadScene and
        // can start the fade back in for the new scene.
        if (gameover){
            gameover = false;
            StartCoroutine(changeVisibility(0f, .5f));
        }
    }

    /// <summary>
    /// Stops the player's input direction and movement control, then runs step 0 of the chosen
    /// cutscene at once.
    /// </summary>
    public void startCutscene(int ID){
        player.controller.thisDir = 0;
        cutsceneID = ID;
        player.controller.isAwake = false;
        cutscene = true;
        cutsceneStep = 0;
        cutsceneController();
    }

    public IEnumerator killedBoss(){
        audio.clip = null;
        audio.Play();
        bossfight = false;
        player.controller.canAwake = false;
        juremo.state = 0;
        // Starting from a transparent white makes this fade go to white rather than black.
        blackout.color = new Color(1f,1f,1f,0);
        StartCoroutine(changeVisibility(1f, .5f));
        yield return new WaitForSeconds(.5f);
        // The characters are staged while the screen is covered: both are placed at fixed spots,
        // the boss is shown dead, and the player is set grounded and idle.
        toggle(0);
        player.transform.position = new Vector3(-3.7f, -3.25f, 0);
        juremo.transform.position = new Vector3(2.1f, -3.1f, 0);
        player.controller.anim.transform.localScale = new Vector3(3f, 1.5f, 1);
        juremo.controller.anim.transform.localScale = new Vector3(.65f, .9f, 1);
        juremo.controller.anim.Play("Dead");
        player.controller.physics.isOnGround = true;
        player.controller.thisDir = 0;
        player.controller.anim.Play("Idle");
        StartCoroutine(changeVisibility(0, 1f));
        yield return new WaitForSeconds(1.5f);
        // Resets the blackout to transparent black so later fades go to black again.
        blackout.color = new Color(0f,0f,0f,0f);
        startCutscene(2);
        GameObject.FindGameObjectWithTag("MANAGER").GetComponent<ManagerScript>().thatCollider3.UpdateBoxY();
        GameObject.FindGameObjectWithTag("MANAGER").GetComponent<ManagerScript>().thatCollider3.UpdateLastBox();
    }
    
    /// <summary>
    /// Each branch starts a coroutine that calls back into this method later, or, on a typed line,
    /// waits for E. Walk steps advance through cutsceneAction once autoWalk reaches its goal.
    /// </summary>
    void cutsceneController(){
        //intro
        if (cutsceneID == 0){
            if (cutsceneStep == 0){
                player.controller.isAwake = false;
                StartCoroutine(easeInText());
            }else if (cutsceneStep == 1){
                StartCoroutine(typewriter("Ugh... Como isso aconteceu??"));
            }else if (cutsceneStep == 2){
                StartCoroutine(typewriter("Como isso aconteceu tão rápido?"));
            }else if (cutsceneStep == 3){
                StartCoroutine(typewriter("Preciso achar um jeito de achar ela..."));
            }else if (cutsceneStep == 4){
                StartCoroutine(easeOutText());
            }else if (cutsceneStep == 5){
                // Clearing gameStart and fading in from black ends the intro; ManagerScript skips
                // its own fade while gameStart is set.
                gameStart = false;
                endCutscene = true;
                StartCoroutine(changeVisibility(0f, 1f));
            }
        //juremo
        }else if (cutsceneID == 1){
            if (cutsceneStep == 0){
                juremo = GameObject.FindGameObjectWithTag("JUREMO").GetComponent<JuremoAI>();
                StartCoroutine(easeInText());
            }else if (cutsceneStep == 1){
                StartCoroutine(typewriter("..."));
            }else if (cutsceneStep == 2){
                StartCoroutine(player.controller.autoWalk(-0.5f));
            }else if (cutsceneStep == 3){
                StartCoroutine(typewriter("..."));
            }else if (cutsceneStep == 4){
                StartCoroutine(typewriter("Como você acabou assim cara?"));
            }else if (cutsceneStep == 5){
                StartCoroutine(juremo.controller.autoWalk(-0.5f));
            }else if (cutsceneStep == 6){
                juremo.audio.Play();
                StartCoroutine(typewriter("AAAAAAAAAAAAAAAARRRRRRHHHHHHHH"));
            }else if (cutsceneStep == 7){
                toggle(0);
                StartCoroutine(easeOutText());
            }else if (cutsceneStep == 8){
                startBoss = true;
                endCutscene = true;
            }
        }else if (cutsceneID == 2){
            if (cutsceneStep == 0){
                player.canTrigger = false;
                StartCoroutine(player.controller.autoWalk(3));
            }else if (cutsceneStep == 1){
                StartCoroutine(easeInText());
            }else if (cutsceneStep == 2){
                StartCoroutine(typewriter("Eu sinto muito por você cara, mas ninguém mandou você querer me bater primeiro não."));
            }else if (cutsceneStep == 3){
                StartCoroutine(typewriter("Só espero não ter que lidar com outros como você pelo caminho."));
            }else if (cutsceneStep == 4){
                StartCoroutine(easeOutText());
            }else if (cutsceneStep == 5){
                StartCoroutine(player.controller.autoWalk(10f));
            }else if (cutsceneStep == 6){
                // This cutscene ends through FINISH and clears the cutscene flag directly instead
                // of using endCutscene.
                FINISH();
                cutscene = false;
            }
        }
        // The step is advanced after the coroutine starts but before it calls back, because each
        // coroutine yields at least once first. So the callback always runs the following step.
        cutsceneStep++;
        // Hands control back to the player once a cutscene's final step has run.
        if (endCutscene){
            cutscene = false;
            endCutscene = false;
            player.controller.isAwake = true;
        }
        if (startBoss){
            audio.clip = bossClip;
            audio.Play();
            startBoss = false;
            // Boss state 1 makes it walk in its current direction, jumping at walls.
            juremo.state = 1;
            bossfight = true;
        }

    }

    void Update(){
        // Set by autoWalk from a coroutine and handled here, so the next step runs on the main
        // update.
        if (cutsceneAction){
            cutsceneAction = false;
            cutsceneController();
        }
        if (Input.GetKeyDown(KeyCode.E)){
            if (isTyping){
                currentChar = 1000;
            }else if (waitKey){
                // E after a typed line advances the cutscene; steps that move on alone don't take it.
                waitKey = false;
                cutsceneController();
            }
        }
    }
}
