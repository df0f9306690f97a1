/*
 * Box physics for one moving object against the manager's SolidList. Each fixed step applies
 * gravity, moves along x, resolves side overlaps, moves along y, resolves vertical overlaps, then
 * saves the box as the previous one. Comparing current edges with previous ones tells which side a
 * solid was entered from. vx is reset to 0 at the end of every step, so callers must set it again
 * each step; vy carries over between steps.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlobalPhysics : MonoBehaviour
{
    private ManagerScript manager;

    [SerializeField] private List<GameObject> OverlappingObjects;
    public CollisionBox thisBox;
    public CollisionBox ground;
    /// <summary>
    /// Stops overlaps from being recorded on the first step, so there is no collision response
    /// until the second one.
    /// </summary>
    bool first = true;
    public bool collideR;
    public bool collideL;
    public float vx;
    public float vy;
    /// <summary>
    /// Downward acceleration in units per second squared; 27 is also used as the top falling speed.
    /// </summary>
    private float gravity = -27;

    public bool isOnGround;

    void Awake(){
        thisBox = GetComponent<CollisionBox>();
        thisBox.UpdateBoxX();
        thisBox.UpdateBoxY();
        thisBox.UpdateLastBox();
    }

    private void Start() {
        manager = GameObject.FindGameObjectWithTag("MANAGER").GetComponent<ManagerScript>();
    }

    void GetOverlappingObjects(List<GameObject> ObjectsToCollide){
        OverlappingObjects.Clear();
        foreach (GameObject other in ObjectsToCollide){
            CollisionBox otherBox = other.GetComponent<CollisionBox>();
            // Each axis counts as overlapping if the boxes overlap now, or if this edge was on the
            // other side of the opposite edge on the last step. That catches a fast move that
            // passes through a thin solid in one step.
            if ((thisBox.U >= otherBox.D || (thisBox.U <= otherBox.D && thisBox._U >= otherBox._D)) &&
                (thisBox.D <= otherBox.U || (thisBox.D >= otherBox.U && thisBox._D <= otherBox._U)) && 
                (thisBox.R >= otherBox.L || (thisBox.R <= otherBox.L && thisBox._R >= otherBox._L)) &&
                (thisBox.L <= otherBox.R || (thisBox.L >= otherBox.R && thisBox._L <= otherBox._R))){
                if (!first){
                    OverlappingObjects.Add(other);
                }
            }
        }
    }

    void horizontalCollision(){
        foreach (GameObject other in OverlappingObjects){
            CollisionBox otherBox = other.GetComponent<CollisionBox>();
            // Skips a box whose top is exactly at this box's bottom; the vertical snap leaves the
            // floor in that position, so it never pushes sideways.
            if (thisBox.D != otherBox.U){
                // Only a right edge that has just crossed the other's left edge gets pushed back
                // by the overlap. Example: R 5.2 and L 5 shift the object by -0.2.
                if (thisBox.R >= otherBox.L && thisBox._R <= otherBox._L){
                    transform.position += new Vector3(otherBox.L - thisBox.R, 0, 0);
                    if (vx > 0){vx = 0;}
                    collideR = true;
                }else if (thisBox.L <= otherBox.R && thisBox._L >= otherBox._R){
                    transform.position += new Vector3(otherBox.R - thisBox.L, 0, 0);
                    if (vx < 0){vx = 0;}
                    collideL = true;
                }
                thisBox.UpdateBoxX();
            }
        }
    }

    void verticalCollision(){
        // Ground contact is worked out again on every step, so leaving a ledge clears it.
        isOnGround = false;
        foreach(GameObject other in OverlappingObjects){
            CollisionBox otherBox = other.GetComponent<CollisionBox>();
            if (thisBox.U >= otherBox.D && thisBox._U <= otherBox._D){
                transform.position += new Vector3(0, otherBox.D - thisBox.U, 0);
                if (vy > 0){vy = 0;} 
            }else if (thisBox.D <= otherBox.U && thisBox._D >= otherBox._U){
                transform.position += new Vector3(0, otherBox.U - thisBox.D, 0);
                if (vy < 0){vy = 0;}
                isOnGround = true;
                ground = otherBox;
                
            }
            thisBox.UpdateBoxY();
        }
    }

    void FixedUpdate()
    {
        collideR = false;
        collideL = false;
        thisBox.UpdateBoxX();
        thisBox.UpdateBoxY();
        // While grounded, vy is held at 0; Jump clears isOnGround first so its velocity survives.
        if (isOnGround){
            vy = 0;
        }else{
            ground = null;
            vy += gravity * Time.fixedDeltaTime;
            // Caps the fall speed at 27 units per second.
            if (vy < -27){
                vy = -27;
            }
        }
        transform.position += new Vector3(vx, 0, 0) * Time.fixedDeltaTime;
        thisBox.UpdateBoxX();
        // Side overlaps are resolved after the x move only, before y changes, so a push from one
        // axis doesn't mix into the other.
        GetOverlappingObjects(manager.SolidList);
        horizontalCollision();
        transform.position += new Vector3(0, vy, 0) * Time.fixedDeltaTime;
        thisBox.UpdateBoxY();
        GetOverlappingObjects(manager.SolidList);
        verticalCollision();
        // Saving the box after both resolutions gives the next step its previous edges for the
        // crossing tests.
        thisBox.UpdateLastBox();
        vx = 0;
        first = false;
    }
}
