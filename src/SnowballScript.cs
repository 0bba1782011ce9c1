/*
 * Handles a thrown snowball's hits. On the ground a plain snowball bursts and hides, while a
 * prickly one stops and stays for 2 s. On the opposing character's ragdoll it kills that character
 * through its controller's Death, and on an environment ragdoll it sets that PuppetMaster to Dead.
 * The enemy is chosen from the object's own name, and the static _isPricklySnowball picks plain or
 * prickly behavior. Prickly hits parent the snowball to the nearest bone and make it kinematic so
 * it moves with the body.
 */
using System.Collections;
using RootMotion.Dynamics;
using UnityEngine;

//Script for play some interaction with snowball
public class SnowballScript : MonoBehaviour
{
    public ParticleSystem _snowballFX;
    public ParticleSystem _bloodFX;
    public AudioSource _audioSource;
    public AudioClip[] _clips;
    /// <summary>
    /// Shared by all snowballs and set for the mode in NetworkGameManagerScript.Start.
    /// </summary>
    public static bool _isPricklySnowball = false;

    private SnowballsModePlayerControllerScript _enemyScript;
    private SnowballsModeAIControllerScript _AI_ControllerScript;
    private Rigidbody _rb;
    private bool _playWithAi;

    /// <summary>
    /// While set, OnCollisionEnter ignores further contacts. The deactivate coroutines hold it
    /// during their wait, and an enemy hit also sets it.
    /// </summary>
    private bool _isCollide;

    // Start is called before the first frame update
    void Start()
    {
        // A snowball named "Snowball 1" targets Character 2, and any other name targets Character
        // 1. The target counts as the AI when its object is named "AI", and the AI controller is
        // then taken from Character 2.
        if (GameObject.FindGameObjectWithTag(name == "Snowball 1" ? "Character 2" : "Character 1").name == "AI")
        {
            _playWithAi = true;
        }
        _rb = GetComponent<Rigidbody>();
        if (_playWithAi)
        {
            _AI_ControllerScript = GameObject.FindGameObjectWithTag("Character 2").GetComponent<SnowballsModeAIControllerScript>();
        }
        else
        {
            _enemyScript =
                GameObject.FindGameObjectWithTag(name == "Snowball 1" ? "Character 2" : "Character 1")
                    .GetComponent<SnowballsModePlayerControllerScript>();
        }
    }

    //Logic depend of the collistion enemy type
    private void OnCollisionEnter(Collision collision)
    {
        if (_isCollide)
            return;
        
        if (collision.gameObject.tag == "Ground")
        {
            // Prickly snowballs stop dead and turn kinematic on the ground, staying for 2 s; plain
            // ones burst and hide at once.
            if (_isPricklySnowball)
            {
                _audioSource.PlayOneShot(_clips[1]);
                _rb.velocity = Vector3.zero;
                _rb.isKinematic = true;
                StartCoroutine(WaitForPricklySnowballDeactivate());
            }
            else
            {
                _snowballFX.transform.position = transform.position;
                _snowballFX.Play(false);
                _audioSource.PlayOneShot(_clips[0]);
                gameObject.SetActive(false);
            }
        }
        else if (collision.gameObject.tag == (name == "Snowball 1" ? "CharacterRagdoll 2" : "CharacterRagdoll 1"))
        {
            // The enemy ragdoll tag mirrors the target choice in Start: CharacterRagdoll 2 for
            // "Snowball 1", otherwise CharacterRagdoll 1.
            if (_isPricklySnowball)
            {
                _bloodFX.transform.position = transform.position;
                _bloodFX.Play(false);
                _audioSource.PlayOneShot(_clips[2]);
                // Parents the snowball to the closest transform under the enemy's Root, counting
                // only transforms within 100 units. For example, bones at 0.3 and 0.1 units leave
                // it parented to the 0.1 one.
                float shortestDistance = 100f;
                Transform rootTransform = _playWithAi ? _AI_ControllerScript.transform.Find("Root") : _enemyScript.transform.Find("Root");
                foreach (Transform child in rootTransform.GetComponentsInChildren<Transform>())
                {
                    if (Vector3.Distance(child.position, transform.position) < shortestDistance)
                    {
                        shortestDistance = Vector3.Distance(child.position, transform.position);
                        transform.parent = child;
                    }
                }
                
                // The hit body gets an impulse of 50 along the flight direction, normalized so
                // throw speed does not change it. The child sphere collider and physics are then
                // turned off so the stuck snowball stops interacting.
                collision.gameObject.GetComponent<Rigidbody>().AddForce(_rb.velocity.normalized*50, ForceMode.Impulse);
                transform.GetChild(0).GetComponent<SphereCollider>().enabled = false;
                _rb.isKinematic = true;
            }
            else
            {
                _snowballFX.transform.position = transform.position;
                _snowballFX.Play(false);
                _audioSource.PlayOneShot(_clips[0]);
                StartCoroutine(WaitForSnowballDeactivate());
            }
            
            // The kill goes to whichever controller Start found, for both plain and prickly hits.
            if (_playWithAi)
            {
                _AI_ControllerScript.Death();
            }
            else
            {
                _enemyScript.Death();
            }

            // No deactivate coroutine runs for a prickly enemy hit, so the snowball stays parented
            // and active with this flag set.
            _isCollide = true;
        }
        else if (collision.gameObject.tag == "EnvironmentRagdoll")
        {
            if (_isPricklySnowball)
            {
                _bloodFX.transform.position = transform.position;
                _bloodFX.Play(false);
                _audioSource.PlayOneShot(_clips[2]);
                float shortestDistance = 100f;
                // An environment ragdoll's bones are found from its PuppetMaster's parent, under
                // Character/Root.
                Transform rootTransform =collision.gameObject.GetComponentInParent<PuppetMaster>().transform.parent.Find("Character/Root");
                foreach (Transform child in rootTransform.GetComponentsInChildren<Transform>())
                {
                    if (Vector3.Distance(child.position, transform.position) < shortestDistance)
                    {
                        shortestDistance = Vector3.Distance(child.position, transform.position);
                        transform.parent = child;
                    }
                }
                
                collision.gameObject.GetComponent<Rigidbody>().AddForce(_rb.velocity.normalized*50, ForceMode.Impulse);
                transform.GetChild(0).GetComponent<SphereCollider>().enabled = false;
                _rb.isKinematic = true;
                StartCoroutine(WaitForPricklySnowballDeactivate());
            }
            else
            {
                _snowballFX.transform.position = transform.position;
                _snowballFX.Play(false);
                _audioSource.PlayOneShot(_clips[0]);
                StartCoroutine(WaitForSnowballDeactivate());
            }
            
            // Environment ragdolls die through PuppetMaster's state instead of through a
            // controller's Death.
            collision.gameObject.GetComponentInParent<PuppetMaster>().state = PuppetMaster.State.Dead;
        }
    }

    private IEnumerator WaitForSnowballDeactivate()
    {
        _isCollide = true;
        // Real-time waits keep the 0.2 s and 2 s delays unchanged during slow motion.
        yield return new WaitForSecondsRealtime(0.2f);
        _isCollide = false;
        gameObject.SetActive(false);
    }
    
    private IEnumerator WaitForPricklySnowballDeactivate()
    {
        _isCollide = true;
        yield return new WaitForSecondsRealtime(2f);
        _isCollide = false;
        // The prickly setup is undone before hiding: physics, the child collider and the parent
        // are restored, so the snowball flies freely again if it is reactivated.
        _rb.isKinematic = false;
        transform.GetChild(0).GetComponent<SphereCollider>().enabled = true;
        transform.parent = null;
        gameObject.SetActive(false);
    }
}
