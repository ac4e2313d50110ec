/*
 * ChangePOV waits 0.2 seconds and hands this object's CameraNode to CameraManager3D. It then
 * widens the camera's field of view from 60 to 61 over about one second, and after a further 5.5
 * seconds loads the scene at build index 3.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RoomTransition : MonoBehaviour
{
    [SerializeField]
    private Image vignette;

    [SerializeField] private Animator animator;

    private IEnumerator ChangePOV()
    {
        yield return new WaitForSeconds(0.2f);
        CameraManager3D.instance.SetCameraNode(GetComponent<CameraNode>());

        float timer = 0;
        Camera cam = CameraManager3D.instance.GetComponent<Camera>();
        RectTransform tvRectTransform = vignette.rectTransform;

        while (timer < 1)
        {
            cam.fieldOfView = 60 + 1 * timer;
            yield return null;
            timer += Time.deltaTime;
        }

        yield return new WaitForSeconds(5);

        yield return new WaitForSeconds(0.5f);

        SceneManager.LoadScene(3);
    }
}
