/*
 * Runs three button-grid puzzles that must be solved in order, tracked by state going 0, 1, 2, 3.
 * Each Check method compares six pushed flags on its own panel, plus buttons from earlier panels,
 * and passes only at its matching state. On success it slides door5 0.45 units along negative x,
 * advances state, and starts a coroutine that flashes lights, resets panels and recolours the read
 * objects. After all three stages door5 has moved 1.35 units in total.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProtoPipe1 : MonoBehaviour
{
    /// <summary>
    /// Holds the most recently awakened ProtoPipe1 so other scripts can call its Check methods
    /// without a reference.
    /// </summary>
    public static ProtoPipe1 instance;

    public List<ProtoButton> pushCubes;
    public List<GameObject> readCubes;

    public List<GameObject> readCylinders;
    public List<ProtoButton> pushCylinders;

    public List<GameObject> readTriangles;
    public List<ProtoButton> pushTriangles;

    public GameObject door5;

    public GameObject light1;
    public GameObject light2;
    public GameObject light3;

    public Material onMaterial;
    public Material offMaterial;
    public Material neutralMaterial;

    /// <summary>
    /// Starts at 0 and becomes 1, 2 and 3 as the cube, cylinder and triangle stages pass; each
    /// stage checks it, so a stage cannot pass twice or out of order.
    /// </summary>
    int state;

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Requires the main camera to carry a CameraManager3D, which is switched off at scene
        // start.
        Camera.main.GetComponent<CameraManager3D>().enabled = false;
    }

    /// <summary>
    /// Flashes light1 three times (1.8 seconds), resets the cube buttons and greys the read cubes
    /// in 0.1 second steps, then whitens read cubes 1, 3 and 4 and switches light1 to offMaterial.
    /// </summary>
    IEnumerator SetCubeColors()
    {
        // The materials array is a copy, so slot 1 is changed here and the array is reassigned to
        // apply it; the renderer needs at least two slots.
        Material[] matArray = light1.GetComponent<Renderer>().materials;

        matArray[1] = onMaterial;

        for (int i = 0; i < 3; i++)
        {
            matArray[1] = onMaterial;
            yield return new WaitForSeconds(.3f);
            light1.GetComponent<Renderer>().materials = matArray;
            yield return new WaitForSeconds(.3f);
            matArray[1] = neutralMaterial;
            light1.GetComponent<Renderer>().materials = matArray;
        }

        foreach (var button in pushCubes)
        {
            button.ResetPush();

            yield return new WaitForSeconds(.1f);
        }

        foreach (var cube in readCubes)
        {
             cube.GetComponent<Renderer>().material.color = Color.grey;

            yield return new WaitForSeconds(.1f);
        }

        readCubes[1].GetComponent<Renderer>().material.color = Color.white;
        readCubes[3].GetComponent<Renderer>().material.color = Color.white;
        readCubes[4].GetComponent<Renderer>().material.color = Color.white;

        matArray[1] = offMaterial;
        light1.GetComponent<Renderer>().materials = matArray;
    }

    /// <summary>
    /// Flashes two lights, then resets cube buttons, greys cubes, resets cylinder buttons and greys
    /// cylinders, each at 0.1 second steps, before whitening cubes 0, 2, 3 and cylinders 0, 2, 3.
    /// </summary>
    IEnumerator SetCylinderColors()
    {
        Material[] matArray = light1.GetComponent<Renderer>().materials;

        matArray[1] = onMaterial;

        for (int i = 0; i < 3; i++)
        {
            matArray[1] = onMaterial;
            yield return new WaitForSeconds(.3f);
            light1.GetComponent<Renderer>().materials = matArray;
            // light2 is given light1's whole material array, not just slot 1.
            light2.GetComponent<Renderer>().materials = matArray;
            yield return new WaitForSeconds(.3f);
            matArray[1] = neutralMaterial;
            light1.GetComponent<Renderer>().materials = matArray;
            light2.GetComponent<Renderer>().materials = matArray;
        }

        foreach (var button in pushCubes)
        {
            button.ResetPush();

            yield return new WaitForSeconds(.1f);
        }

        foreach (var cube in readCubes)
        {
            cube.GetComponent<Renderer>().material.color = Color.grey;

            yield return new WaitForSeconds(.1f);
        }

        foreach (var button in pushCylinders)
        {
            button.ResetPush();

            yield return new WaitForSeconds(.1f);
        }

        foreach (var cube in readCylinders)
        {
            cube.GetComponent<Renderer>().material.color = Color.grey;

            yield return new WaitForSeconds(.1f);
        }

        readCubes[0].GetComponent<Renderer>().material.color = Color.white;
        readCubes[2].GetComponent<Renderer>().material.color = Color.white;
        readCubes[3].GetComponent<Renderer>().material.color = Color.white;

        readCylinders[0].GetComponent<Renderer>().material.color = Color.white;
        readCylinders[2].GetComponent<Renderer>().material.color = Color.white;
        readCylinders[3].GetComponent<Renderer>().material.color = Color.white;

        matArray[1] = offMaterial;
        light1.GetComponent<Renderer>().materials = matArray;
        light2.GetComponent<Renderer>().materials = matArray;
    }

    /// <summary>
    /// Only flashes the three lights and leaves them on onMaterial; no buttons are reset after the
    /// last stage.
    /// </summary>
    IEnumerator SetTriangleColors()
    {
        Material[] matArray = light1.GetComponent<Renderer>().materials;

        matArray[1] = onMaterial;

        for (int i = 0; i < 3; i++)
        {
            matArray[1] = onMaterial;
            yield return new WaitForSeconds(.3f);
            light1.GetComponent<Renderer>().materials = matArray;
            light2.GetComponent<Renderer>().materials = matArray;
            light3.GetComponent<Renderer>().materials = matArray;
            yield return new WaitForSeconds(.3f);
            matArray[1] = neutralMaterial;
            light1.GetComponent<Renderer>().materials = matArray;
            light2.GetComponent<Renderer>().materials = matArray;
            light3.GetComponent<Renderer>().materials = matArray;
        }

        matArray[1] = onMaterial;
        light1.GetComponent<Renderer>().materials = matArray;
        light2.GetComponent<Renderer>().materials = matArray;
        light3.GetComponent<Renderer>().materials = matArray;
    }

    public void CheckCubePuzzle()
    {
        // Stage one: cube buttons 2, 3 and 5 pushed, 0, 1 and 4 not, at state 0.
        if (pushCubes[2].isPushed == true && pushCubes[3].isPushed == true && pushCubes[5].isPushed == true && pushCubes[0].isPushed == false && pushCubes[1].isPushed == false && pushCubes[4].isPushed == false && state == 0)
        {
            // Each solved stage adds the same offset, so the door's final position depends on its
            // starting position plus 0.45 units per stage.
            door5.transform.position = door5.transform.position + new Vector3(-.45f, 0f, 0f);
            state = 1;
            StartCoroutine(SetCubeColors());
        }
    }

    public void CheckCylinderPuzzle()
    {
        // Requires cube button 3 pushed at state 1; SetCubeColors cleared it, so it must be pushed
        // again after stage one.
        if (pushCylinders[0].isPushed == true && pushCylinders[2].isPushed == true && pushCylinders[5].isPushed == true && pushCylinders[1].isPushed == false && pushCylinders[3].isPushed == false && pushCylinders[4].isPushed == false && pushCubes[3].isPushed == true && state == 1)
        {
            door5.transform.position = door5.transform.position + new Vector3(-.45f, 0f, 0f);
            state = 2;
            StartCoroutine(SetCylinderColors());
        }
    }

    public void CheckTrianglePuzzle()
    {
        // Needs triangles 3, 4 and 5 pushed and 0 to 2 not, plus cube 0 and cylinder 3, both
        // cleared by SetCylinderColors and so pushed again, at state 2.
        if (pushTriangles[3].isPushed == true && pushTriangles[4].isPushed == true && pushTriangles[5].isPushed == true && pushTriangles[0].isPushed == false && pushTriangles[1].isPushed == false && pushTriangles[2].isPushed == false && pushCubes[0].isPushed == true && pushCylinders[3].isPushed == true && state == 2)
        {
            door5.transform.position = door5.transform.position + new Vector3(-.45f, 0f, 0f);
            state = 3;
            StartCoroutine(SetTriangleColors());
        }
    }
}
