/*
 * What a press turned out to be. A press on an interactable is an Interact at once; a press on
 * nothing stays Undetermined until it is dragged far enough to become a camera Rotate, or released
 * as a tap (Interact). Between presses the last decision stays.
 */
public enum E_Action
{
    Undetermined,
    Interact,
    Rotate
}
