/*
 * What player input may do at the moment. Interacting lets presses reach interactables, and
 * ZoomLocked does too while keeping the camera at its node. NotInteracting (on the base node and
 * during camera moves) only lets the player pick camera nodes and drag. Cutscene, Disabled and
 * Paused ignore presses.
 */
public enum E_InteractionMode
{
    Interacting,
    ZoomLocked,
    Cutscene,
    NotInteracting,
    Disabled,
    Paused
}
