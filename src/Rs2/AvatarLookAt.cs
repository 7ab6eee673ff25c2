namespace Rs2
{
  using UnityEngine;

  public class AvatarLookAt : MonoBehaviour
  {
    private Animator _animator;

    private Transform _lookAtTarget;

    private void Awake()
    {
      this._animator = this.GetComponent<Animator>();
    }

    /// <summary>
    /// Keeps looking at the target each IK pass until it is cleared, and drops all look-at weight
    /// when there is none.
    /// </summary>
    private void OnAnimatorIK(int layerIndex)
    {
      if(this._lookAtTarget != null)
      {
        // Full look-at weight, of which only the head turns (0.5), clamped at 0.6; body and eyes
        // stay 0.
        this._animator.SetLookAtWeight(1.0f, 0.0f, 0.5f, 0.0f, 0.6f);
        this._animator.SetLookAtPosition(this._lookAtTarget.position);
        return;
      }
      this._animator.SetLookAtWeight(0.0f);
    }

    public void lookAt(Transform target)
    {
      this._lookAtTarget = target;
      // Re-enables the component in case it was disabled earlier.
      this.enabled = true;
    }
  }
}
