/*
 * Animates localScale from startingScale to targetScale along scaleCurve, starting on enable or
 * from StartScale. When it finishes, it stops, loops or destroys the object.
 */
using UnityEngine;

//Scales an object up/down on start/enable, can be used to animating objects opening/closing
public class ScaleTween : MonoBehaviour
{
  public bool scaleOnEnable = true;
  public float initialDelay = 0f;
  public float scaleDuration = 1f;
  public Vector3 startingScale = Vector3.zero;
  public Vector3 targetScale = Vector3.one;
  public AnimationCurve scaleCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
  public bool loop = false;
  public bool destroyAtEnd = false;

  private bool isScaling;
  private Vector3 defaultScale;
  private float scaleTimer;

  private void Awake()
  {
    defaultScale = transform.localScale;
    // The object starts at startingScale, so it doesn't appear at full size before the tween
    // begins.
    transform.localScale = startingScale;
  }

  private void OnEnable()
  {
    if (scaleOnEnable) 
    {
      StartScale();
    }
  }

  private void Update()
  {
    if (isScaling)
    {
      scaleTimer += Time.deltaTime;
      transform.localScale = Vector3.Lerp(startingScale, targetScale, scaleCurve.Evaluate(scaleTimer / scaleDuration));
      if (scaleTimer >= scaleDuration)
      {
        // Animation has finished
        if (destroyAtEnd)
        {
          // destroyAtEnd takes priority over loop when both are set.
          Destroy(gameObject);
        }
        else if (loop)
        {
          scaleTimer = 0f; // loop animation
        }
        else
        {
          // Stop animating
          isScaling = false;
        }
      }
    }
  }

  public void StartScale()
  {
    isScaling = true;
    // A negative timer creates the delay: with initialDelay 0.5 and scaleDuration 1, the timer
    // runs from -0.5 and the tween ends 1.5 seconds later.
    scaleTimer = -initialDelay;
  }
}
