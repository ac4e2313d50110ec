/*
 * Runs the tank's visual effects by changing the glass material's color and emission and by
 * toggling the soul-eyes sprite. After SetTankActive, Update starts the endless reveal loop the
 * first time the camera faces the tank's direction. PreviewCS separately runs a repeating preview
 * until StopPreviewCS clears showPreview. The preview sequence pauses the glass's FlickerEmission
 * while it drives the emission, and restarts it after each cycle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TankEvent : MonoBehaviour
{
    bool tankActive = false;
    bool tankFXStarted = false;
    Vector3 facingVector = Vector3.forward;
    [SerializeField] Renderer tankGlass;
    [SerializeField] SpriteRenderer soulEyes;
    bool showPreview = false;

    private void Update()
    {
        // tankFXStarted is set before the coroutine's first yield, so this starts only once.
        if(tankActive && !tankFXStarted && IsPlayerSeeingTank())
        {
            StartCoroutine(TankFXSequence());
        }
    }

    public void SetTankActive()
    {
        tankActive = true;
    }

    bool IsPlayerSeeingTank()
    {
        // Only direction counts, not position. For unit vectors the distance is 2·sin(angle/2), so
        // 0.7 means the camera's forward is within about 41 degrees of facingVector, which stays
        // world forward.
        if (Vector3.Distance(-Camera.main.transform.forward,-facingVector) < 0.7f)
        {
            return true;
        }
        return false;
    }

    public void PreviewCS()
    {
        showPreview = true;
        // Each call starts another sequence.
        StartCoroutine(PreviewCSSeq());
    }

    public void StopPreviewCS()
    {
        // The loop checks the flag only at the top of a cycle, so the current cycle, including its
        // 30–90 s wait, finishes first.
        showPreview = false;
    }

    IEnumerator PreviewCSSeq()
    {
        yield return new WaitForSeconds(2f);
        Color originalColor = tankGlass.material.GetColor("_EmissionColor");
        while (showPreview)
        {
            // Stops FlickerEmission from flickering while this sequence sets the emission.
            tankGlass.GetComponent<FlickerEmission>().allowFlicker = false;

            for(int i = 0;i < 3;i++)
            {
                tankGlass.material.SetColor("_EmissionColor", new Color(1,1,1,1) * 1.3f);
                // The on-time shrinks with each flash: 0.2 s, then 0.1 s, then about 0 s.
                yield return new WaitForSeconds(0.2f - i / 10f);
                tankGlass.material.SetColor("_EmissionColor", originalColor);
                yield return new WaitForSeconds(0.1f);
            }
            float lerpTimer = 0.0f;
            while(lerpTimer < 1)
            {
                // Fades from 6x white to 1.5x the original emission in about 1/3 s.
                lerpTimer += Time.deltaTime * 3f;
                tankGlass.material.SetColor("_EmissionColor", Color.Lerp(new Color(1, 1, 1, 1) * 6f, originalColor * 1.5f, lerpTimer));
                yield return new WaitForSeconds(Time.deltaTime);
            }
            soulEyes.enabled = true;
            yield return new WaitForSeconds(3f);
            for (int i = 0; i < 3; i++)
            {
                soulEyes.enabled = true;
                yield return new WaitForSeconds(0.2f - i / 10f);
                soulEyes.enabled = false;
                yield return new WaitForSeconds(0.1f);
            }
            tankGlass.material.SetColor("_EmissionColor", originalColor);
            soulEyes.enabled = false;
            tankGlass.GetComponent<FlickerEmission>().StartFlicker();
            yield return new WaitForSeconds(Random.Range(30.0f, 90.0f));
        }
        tankGlass.material.SetColor("_EmissionColor", originalColor);
        soulEyes.enabled = false;
        tankGlass.GetComponent<FlickerEmission>().StartFlicker();
    }

    IEnumerator TankFXSequence()
    {
        tankFXStarted = true;

        yield return RevealCS();
        yield return LoopFX();
    }

    IEnumerator RevealCS()
    {
        yield return null;
        tankGlass.material.color = new Color(1, 1, 1, 0.98f);
    }

    IEnumerator LoopFX()
    {
        Color originalEmission = tankGlass.material.GetColor("_EmissionColor");
        while (true)
        {
            // The bound is redrawn on each check, so this gives 3 to 5 flashes; flash i keeps full
            // alpha for 0.1·i s.
            for (int i = 0; i < Random.Range(3, 6); i++)
            {
                tankGlass.material.color = new Color(1, 1, 1, 1);
                yield return new WaitForSeconds(0.1f * i);
                tankGlass.material.color = new Color(1, 1, 1, 0.98f);
                yield return new WaitForSeconds(0.1f);
            }
            tankGlass.material.color = new Color(1, 1, 1, 0.98f);
            yield return new WaitForSeconds(Random.Range(2f, 5f));
            // The bound is redrawn here too, giving 1 to 3 blinks.
            for (int i = 0; i < Random.Range(1, 4); i++)
            {
                soulEyes.enabled = true;
                yield return new WaitForSeconds(0.2f - i / 10f);
                soulEyes.enabled = false;
                yield return new WaitForSeconds(0.1f);
            }
            soulEyes.enabled = true;
            yield return new WaitForSeconds(Random.Range(2f, 5f));
            tankGlass.material.SetColor("_EmissionColor", new Color(1,1,1,1) * 1.3f);
            tankGlass.material.color = new Color(1, 1, 1, 0.85f);
            yield return new WaitForSeconds(Random.Range(2f, 5f));
            soulEyes.enabled = false;
            tankGlass.material.SetColor("_EmissionColor", originalEmission);
            tankGlass.material.color = new Color(1, 1, 1, 1f);
            yield return new WaitForSeconds(Random.Range(5f, 20f));
        }
    }
}
