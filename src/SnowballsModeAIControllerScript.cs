using RootMotion.Dynamics;
using UnityEngine;

public class SnowballsModeAIControllerScript : MonoBehaviour
{
    /// <summary>
    /// The AI is always Character 2, so its death is the first player's win.
    /// </summary>
    public void Death()
    {
        transform.parent.GetComponentInChildren<PuppetMaster>().state = PuppetMaster.State.Dead;
        GameObject.Find("GameManager").SendMessage("FirstPlayerWin");
    }
}
