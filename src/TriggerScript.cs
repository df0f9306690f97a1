/*
 * Data PlayerScript reads from a trigger: ID, target room and exit, direction, cutscene flag.
 */
using UnityEngine;

public class TriggerScript : MonoBehaviour
{
   public bool cutscene;
    public int room;
    public int enterDir;
    public int vertical;
    public int ID;
    public int exit;
}
