/*
 * Point linked to up to four neighbouring points by direction, with an integer reward field that
 * defaults to -1.
 */
using UnityEngine;

public class MazePoint : MonoBehaviour
{
    public MazePoint down;

    public MazePoint left;

    public MazePoint up;

    public MazePoint right;

    public int mazeReward = -1;
}
