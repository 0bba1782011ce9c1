using RootMotion.Dynamics;
using UnityEngine;

public class SnowballsModePlayerControllerScript : MonoBehaviour
{
    /// <summary>
    /// The ragdoll goes limp and the round goes to the other player; the scene's manager, local or
    /// network, receives the call.
    /// </summary>
    public void Death()
    {
        transform.parent.GetComponentInChildren<PuppetMaster>().state = PuppetMaster.State.Dead;
        GameObject.Find("GameManager").SendMessage(tag == "Character 1" ? "SecondPlayerWin" : "FirstPlayerWin");
    }
}
