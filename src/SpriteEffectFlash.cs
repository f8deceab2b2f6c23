/*
 * Scales the object uniformly each frame by sampling a curve at elapsed time times mVelocity,
 * restarting from time zero whenever re-enabled.
 */
using UnityEngine;

public class SpriteEffectFlash : MonoBehaviour
{
  [SerializeField] private AnimationCurve mCurve;
  [SerializeField] private float mVelocity;

  private Transform mTransform;
  private float mElapsedTime;

  private void Awake()
  {
    this.mTransform = this.GetComponent<Transform>();
  }

  private void OnEnable()
  {
    this.mElapsedTime = 0.0f;
  }

  private void LateUpdate()
  {
    // Scale is set before time advances, so the first frame after enabling samples the curve at
    // zero.
    this.mTransform.localScale = Vector3.one * this.mCurve.Evaluate(this.mVelocity * this.mElapsedTime);
    this.mElapsedTime += Time.deltaTime;
  }
}
