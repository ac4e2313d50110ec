/*
 * Gives scripts the Beautify settings of the active volume: TPWbeautifySettings is the Beautify
 * component of the first active Volume whose profile has one, found again when that volume is
 * gone or disabled, or null when no volume has one. Its parameters (bloom, blur) are changed
 * through overrideState and Override.
 */
using UnityEngine;
using UnityEngine.Rendering;

public static class RuntimeBeautify
{
    private static Volume volume;
    private static Beautify.Universal.Beautify settings;

    public static Beautify.Universal.Beautify TPWbeautifySettings
    {
        get
        {
            if (volume && volume.isActiveAndEnabled && settings) return settings;

            volume = null;
            settings = null;
            foreach (Volume candidate in Object.FindObjectsOfType<Volume>())
            {
                if (!candidate.isActiveAndEnabled || candidate.profile == null) continue;
                if (candidate.profile.TryGet(out Beautify.Universal.Beautify found))
                {
                    volume = candidate;
                    settings = found;
                    break;
                }
            }
            return settings;
        }
    }
}
