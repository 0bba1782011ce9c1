// Stand-in for PuppetMaster (RootMotion.Dynamics), the ragdoll add-on: only its state, which the
// scripts set; no ragdoll physics.
namespace RootMotion.Dynamics
{
    public class PuppetMaster : UnityEngine.MonoBehaviour
    {
        public enum State { Alive, Dead }

        public State state;
    }
}
