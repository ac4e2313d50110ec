/*
 * The direction of a move between the linked views of a 2D room, as chosen by a drag or an arrow.
 */
public enum E_ViewDirection
{
    Forward,
    Back,
    Left,
    Right,
    Up,
    Down
}
