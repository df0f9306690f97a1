/*
 * Keeps an axis-aligned box built from the object's position and scale as left, right, up and down
 * edges. It also keeps a copy of the previous edges (the underscored fields), which the physics
 * uses to tell which side was crossed.
 */
using UnityEngine;

public class CollisionBox : MonoBehaviour
{
    public float L;
    public float R;
    public float U;
    public float D;

    public float _L;
    public float _R;
    public float _U;
    public float _D;

    public void UpdateBoxX(){
        L = transform.position.x - transform.localScale.x/2f;
        R = transform.position.x + transform.localScale.x/2f;
    }

    public void UpdateBoxY(){
        U = transform.position.y + transform.localScale.y/2f;
        D = transform.position.y - transform.localScale.y/2f;
    }

    public void UpdateLastBox(){
        _L = L;
        _R = R;
        _U = U;
        _D = D;
    }

    /// <summary>
    /// Seeding both sets here makes the previous box equal the current one before the first physics
    /// step.
    /// </summary>
    void Awake(){
        UpdateBoxX();
        UpdateBoxY();
        UpdateLastBox();
    }
    
}
