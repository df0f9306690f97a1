/*
 * playStep plays the run clip through the AudioSource; jump and dmg are held but not played here.
 */
using UnityEngine;

public class playerAnimScript : MonoBehaviour
{
    public AudioSource audio;
    public AudioClip run;
    public AudioClip jump;
    public AudioClip dmg;

    void playStep(){
        audio.clip = run;
        audio.Play();
    }
}
