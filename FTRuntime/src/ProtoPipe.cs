/*
 * Runs three chained button-grid puzzles. Each Check method compares the pushed flags of a
 * six-button panel, and for later panels also some buttons from earlier panels. When they match,
 * it deactivates doors and starts a coroutine. The coroutine flashes indicator lights, resets
 * button panels one button at a time, and recolours the read objects grey, setting some of them
 * white. SetCubeColors resets every cube button, so any cube button that a later check needs has
 * to be pushed again after the cube stage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProtoPipe : MonoBehaviour
{
    /// <summary>
    /// Holds the most recently awakened ProtoPipe so other scripts can reach it without a
    /// reference; a second ProtoPipe in the scene replaces the first.
    /// </summary>
    public static ProtoPipe instance;

    /// <summary>
    /// The Check methods and coroutines index these lists up to 5, so each list they use needs at
    /// least six entries set in the inspector.
    /// </summary>
    public List<ProtoButton> pushCubes;
    public List<GameObject> readCubes;

    public List<GameObject> readCylinders;
    public List<ProtoButton> pushCylinders;

    public List<GameObject> readTriangles;
    public List<ProtoButton> pushTriangles;

    public GameObject door1;
    public GameObject door2;
    public GameObject door3;
    public GameObject door4;
    public GameObject door5;

    public GameObject light1;
    public GameObject light2;
    public GameObject light3;

    public Material onMaterial;
    public Material offMaterial;
    public Material neutralMaterial;

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {       
        // Requires the main camera to carry a CameraManager3D; that manager is switched off when
        // this scene's puzzle starts.
        Camera.main.GetComponent<CameraManager3D>().enabled = false;
    }

    /// <summary>
    /// Flashes light1 three times at 0.6 seconds per cycle, then resets the cube buttons 0.1
    /// seconds apart and leaves light1 on offMaterial, about 2.4 seconds in all with six buttons.
    /// </summary>
    IEnumerator SetCubeColors()
    {
        // Renderer.materials hands back a copy of the array, so slot 1 is edited in matArray and
        // the whole array is assigned back each time; the renderer needs at least two material
        // slots.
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

        matArray[1] = offMaterial;
        light1.GetComponent<Renderer>().materials = matArray;
    }

    /// <summary>
    /// Flashes light1 and light2 together, resets the cube buttons, greys each read cube, resets
    /// the cylinder buttons, then whitens read cubes 0, 3 and 5 and turns both lights off.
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
            // light2 receives light1's material array, so all of light2's slots take light1's
            // materials, not only slot 1.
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

        readCubes[0].GetComponent<Renderer>().material.color = Color.white;
        readCubes[3].GetComponent<Renderer>().material.color = Color.white;
        readCubes[5].GetComponent<Renderer>().material.color = Color.white;

        matArray[1] = offMaterial;
        light1.GetComponent<Renderer>().materials = matArray;
        light2.GetComponent<Renderer>().materials = matArray;
    }

    /// <summary>
    /// Unlike the other two coroutines, this one resets no buttons and ends with all three lights
    /// on onMaterial; it greys every read cube and cylinder, then whitens cubes 0 to 2 and
    /// cylinders 0, 3 and 5.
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

        foreach (var cube in readCubes)
        {
            cube.GetComponent<Renderer>().material.color = Color.grey;

            yield return new WaitForSeconds(.1f);
        }

        foreach (var cube in readCylinders)
        {
            cube.GetComponent<Renderer>().material.color = Color.grey;

            yield return new WaitForSeconds(.1f);
        }

        readCubes[0].GetComponent<Renderer>().material.color = Color.white;
        readCubes[1].GetComponent<Renderer>().material.color = Color.white;
        readCubes[2].GetComponent<Renderer>().material.color = Color.white;

        readCylinders[0].GetComponent<Renderer>().material.color = Color.white;
        readCylinders[3].GetComponent<Renderer>().material.color = Color.white;
        readCylinders[5].GetComponent<Renderer>().material.color = Color.white;

        matArray[1] = onMaterial;
        light1.GetComponent<Renderer>().materials = matArray;
        light2.GetComponent<Renderer>().materials = matArray;
        light3.GetComponent<Renderer>().materials = matArray;
    }

    /// <summary>
    /// Solved when cube buttons 0, 2 and 4 are pushed and 1, 3 and 5 are not; every call that finds
    /// this state starts another coroutine.
    /// </summary>
    public void CheckCubePuzzle()
    {
        if(pushCubes[0].isPushed == true && pushCubes[2].isPushed == true && pushCubes[4].isPushed == true && pushCubes[1].isPushed == false && pushCubes[3].isPushed == false && pushCubes[5].isPushed == false)
        {
            door1.SetActive(false);
            door2.SetActive(false);
            StartCoroutine(SetCubeColors());
        }
    }

    public void CheckCylinderPuzzle()
    {
        // Also requires cube button 4 to be pushed, which SetCubeColors clears, so that button
        // must be pushed again after the cube stage.
        if (pushCylinders[0].isPushed == true && pushCylinders[1].isPushed == true && pushCylinders[4].isPushed == true && pushCylinders[2].isPushed == false && pushCylinders[3].isPushed == false && pushCylinders[5].isPushed == false && pushCubes[4].isPushed == true)
        {
            door3.SetActive(false);
            door4.SetActive(false);
            StartCoroutine(SetCylinderColors());
        }
    }

    public void CheckTrianglePuzzle()
    {
        // Needs only triangle buttons 0, 2 and 5, plus cube 2 and cylinder 3 pushed;
        // SetCylinderColors resets both the cube and cylinder panels, so those two buttons must be
        // pushed anew.
        if (pushTriangles[0].isPushed == true && pushTriangles[2].isPushed == true && pushTriangles[5].isPushed == true && pushTriangles[1].isPushed == false && pushTriangles[3].isPushed == false && pushTriangles[4].isPushed == false && pushCubes[2].isPushed == true && pushCylinders[3].isPushed == true)
        {
            door5.SetActive(false);
            StartCoroutine(SetTriangleColors());
        }
    }
}
