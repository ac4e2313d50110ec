/*
 * Offers a 0.3 s elastic scale shake of the hook, plus two camera shakes of trauma 1, one of which
 * also activates the impact effect object.
 */
using UnityEngine;
using DG.Tweening;

public class VoodooTweens : MonoBehaviour
{
    [SerializeField] Transform hook;
    public void ShakeHook()
    {
        hook.DOShakeScale(0.3f, 0.6f, 1, 70f).SetEase(Ease.InOutElastic);
    }
    [SerializeField] GameObject impactEffectNEW;
    public void ShakeVoodoo()
    {
        CameraShake.instance.AddTrauma(1f);
        impactEffectNEW.SetActive(true);
    }

    public void ShakeOnExplode()
    {
        CameraShake.instance.AddTrauma(1f);
    }
}
