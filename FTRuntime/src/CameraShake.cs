/*
 * Shakes the transform it sits on by jittering its local position and rotation in random
 * directions, scaled by a trauma value. Callers either add bursts through AddTrauma, which decay
 * every physics step, or hold a ramp with TraumaOverTime, which pauses that decay until the ramp
 * ends or StopTraumaOverTime clears it. Awake stores the instance statically, so the last one to
 * wake is the one reached.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
  public static CameraShake instance;

  [SerializeField]
  private float maxAngle = 12;
  [SerializeField]
  private float maxOffset = 1.2f;
  [SerializeField]
  private float traumaReduction = 2;
  [SerializeField]
  private float perlinAccelerator = 10;

  private float shake;
  private float trauma;

  // Seed the perlin noise so it doesn't shake in sync with other objects using perlin noise
  private int seed1;
  private int seed2;
  private int seed3;

  private Vector3 cameraOffset;

  private bool constantValue = false;

  // Coroutine to increment trauma over time
  private Coroutine traumaOverTime;

  private void Awake()
  {
    instance = this;
  }

  private void Start()
  {
    cameraOffset = Vector3.zero;

    //Randomize perlin displacement
    seed1 = Random.Range(int.MinValue, int.MaxValue);
    seed2 = Random.Range(int.MinValue, int.MaxValue);
    seed3 = Random.Range(int.MinValue, int.MaxValue);
  }

  void FixedUpdate()
  {
    // Decrement trauma over time (unless a constant amount is being applied)
    if (trauma > 0)
    {
      if (!constantValue)
        trauma = Mathf.Clamp01(trauma - traumaReduction * Time.fixedDeltaTime);

      // Squaring a tenth of trauma keeps the shake small: trauma 1 gives shake 0.01, which with
      // the default settings is a 0.012 unit offset and a 0.12 degree rotation.
      shake = Mathf.Clamp01(Mathf.Pow(trauma / 10, 2f));

      transform.localPosition = cameraOffset + (Vector3)Random.insideUnitCircle.normalized * shake * maxOffset;
      transform.localEulerAngles = Vector3.zero + (Vector3)Random.insideUnitCircle.normalized * shake * maxAngle;
    }
  }

  // Apply trauma
  public void AddTrauma(float addedTrauma, bool reset = false)
  {
    // Reset added trauma and set existing trauma to 0 to get the exact value from the given parameter when needed! (e.g. triggers)
    if (reset)
      trauma = 0;
    // Prevent the utilized value from exceeding 1
    addedTrauma *= (1 - trauma);
    // Scaling by the remaining headroom makes repeated hits taper off: trauma 0.5 plus 0.4 adds
    // only 0.2, ending at 0.7.
    trauma = Mathf.Clamp(trauma + addedTrauma, 0f, 1f);
  }

  // Increment trauma from a start value to a end value over a duration in time
  public void TraumaOverTime(float startValue, float endValue, float duration)
  {
    // Any running ramp is stopped first, along with every other coroutine on this component, so
    // two ramps never write trauma at once.
    if (traumaOverTime != null)
      StopAllCoroutines();

    traumaOverTime = StartCoroutine(TraumaOverDuration(startValue, endValue, duration));
  }

  // Coroutine to apply trauma over duration
  private System.Collections.IEnumerator TraumaOverDuration(float startValue, float endValue, float duration)
  {
    constantValue = true;
    for (float timer = 0; timer < duration; timer += Time.deltaTime)
    {
      var normalizedTime = timer / duration;
      // Trauma is set directly here without clamping, and only the derived shake is clamped. The
      // loop ends one frame short of endValue, after which decay resumes.
      trauma = startValue + (endValue - startValue) * normalizedTime;

      yield return null;
    }

    traumaOverTime = null;
    constantValue = false;
  }

  // Stop trauma over duration effect - use when trigger effect is no longer expected
  // E.g. Exists a trigger with ResetMovement disabled - Demon King's breath effect
  // Shake intensity will be progressively added until the trigger is activated
  // It this is not deactivated, player may leave the trigger area, but the camera will continue shaking
  public void StopTraumaOverTime()
  {
    if (traumaOverTime != null)
      StopCoroutine(traumaOverTime);

    trauma = 0;
    constantValue = false;
    transform.localPosition = cameraOffset;
    transform.localEulerAngles = Vector3.zero;
  }
}
