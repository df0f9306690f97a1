/*
 * Implements InteractScript by logging the object's name; it also caches its GlobalPhysics
 * component.
 */
using UnityEngine;

public class Object : MonoBehaviour, InteractScript
{
    GlobalPhysics physics;

    void Awake(){
        physics = GetComponent<GlobalPhysics>();
    }

    public void Interact(){
        Debug.Log(name);
    }

}
