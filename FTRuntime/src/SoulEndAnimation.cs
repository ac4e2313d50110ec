/*
 * Holds steps of an ending sequence. They take over the camera rig, add a strong camera shake,
 * change the film grain and the beam color, and play a white flash followed by the FloatRoom room
 * animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.Rendering;
using VLB;
using UnityEngine.UI;

public class SoulEndAnimation : MonoBehaviour
{
    [SerializeField] Camera cam;
    [SerializeField] VolumetricLightBeam beam;
    [SerializeField] Image flashImage;
    [SerializeField] Animator roomAnim;

    public void StartShake()
    {
        // Disables the rig's CameraManager and parents the rig to this object, so the rig follows
        // this transform.
        cam.transform.parent.parent.GetComponent<CameraManager>().enabled = false;
        cam.transform.parent.parent.parent = transform;
    }

    public void HandImpact()
    {
        CameraShake.instance.AddTrauma(3f);
    }

    void ChangeSceneMood()
    {
        FilmGrain squid;

        // TryGet leaves squid null if the profile has no FilmGrain override, and the next line
        // then throws.
        cam.GetComponent<Volume>().profile.TryGet(out squid);
        squid.intensity.value = 1f;
        beam.color = new Color(96.0f / 255.0f, 0.5556444f, 168.0f / 255.0f);
    }

    IEnumerator ScreenFlash()
    {
        float timer = 0;
        while (timer < 1)
        {
            // The alpha goes from 1 to 0 over about one second, while the color channels are kept.
            flashImage.color = new Color(flashImage.color.r, flashImage.color.g, flashImage.color.b, Mathf.Lerp(1, 0, timer));
            timer += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator PretaSequence()
    {
        yield return ScreenFlash();
        yield return new WaitForSeconds(2f);
        roomAnim.SetTrigger("FloatRoom");
        yield return new WaitForSeconds(2f);
    }
}
