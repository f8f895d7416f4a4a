// Stand-in for UnityEngine (Unity animation module): Animator parameters and speed, StateMachineBehaviour, legacy Animation; no clips are played.
namespace UnityEngine
{
    /// <summary>An animator: parameter values, layer weights and speed are kept; there is no state machine.</summary>
    public class Animator : Behaviour
    {
        private PropertyTable parameters = new PropertyTable();

        public float speed { get; set; } = 1f;

        /// <summary>A stable id for a parameter or state name (FNV-1a).</summary>
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name)
            {
                h = (h ^ c) * 16777619;
            }
            return (int)h;
        }

        public void SetBool(string name, bool value) => parameters.Set(name, value);

        public void SetInteger(string name, int value) => parameters.Set(name, value);

        /// <summary>Sets the trigger; it stays set (no transition consumes it).</summary>
        public void SetTrigger(string name) => parameters.Set(name, true);

        public void SetLayerWeight(int layerIndex, float weight) => parameters.Set("layer:" + layerIndex, weight);
    }

    /// <summary>Information about an animator state (passed to StateMachineBehaviour callbacks).</summary>
    public struct AnimatorStateInfo
    {
    }

    /// <summary>Script on an animator state; the callbacks run only when a state machine enters or leaves the state.</summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    /// <summary>Legacy animation component: which animation is playing (no clips are run).</summary>
    public class Animation : Behaviour
    {
        private string playing;

        public bool Play(string animation)
        {
            playing = animation;
            return true;
        }

        public void Stop() => playing = null;
    }
}
