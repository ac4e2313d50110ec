/*
 * Each frame, switches four panels on or off according to where the main camera is facing. When a
 * CameraManager3D instance exists, exactly one panel is shown, picked by whichever of forward.x
 * and forward.z is larger in magnitude and by its sign. Otherwise each panel is checked on its own
 * and hidden only when the camera looks far enough along its axis past threshold.
 */
using UnityEngine;

public class PanelOptimalisation : MonoBehaviour
{
	[SerializeField]
	private float threshold = 0.7f;

	private Camera currentCamera;

	[SerializeField]
	private GameObject FrontPanel;

	[SerializeField]
	private GameObject BackPanel;

	[SerializeField]
	private GameObject LeftPanel;

	[SerializeField]
	private GameObject RightPanel;

	private void Start()
	{
		currentCamera = Camera.main;
	}

	private void Update()
	{
		// The main camera may not exist yet, so the reference is fetched again and the frame is
		// skipped.
		if (!currentCamera)
		{
			currentCamera = Camera.main;
			return;
		}
		Vector3 forward = currentCamera.transform.forward;
		if (CameraManager3D.instance)
		{
			// Take forward (0.8, 0, -0.6): |x| > |z| and x > 0, so only FrontPanel is shown. When
			// |x| equals |z|, the z branch decides.
			if (Mathf.Abs(forward.x) > Mathf.Abs(forward.z))
			{
				if (forward.x > 0f)
				{
					FrontPanel.SetActive(true);
					BackPanel.SetActive(false);
					LeftPanel.SetActive(false);
					RightPanel.SetActive(false);
				}
				else
				{
					BackPanel.SetActive(true);
					FrontPanel.SetActive(false);
					LeftPanel.SetActive(false);
					RightPanel.SetActive(false);
				}
			}
			else if (forward.z > 0f)
			{
				LeftPanel.SetActive(true);
				FrontPanel.SetActive(false);
				BackPanel.SetActive(false);
				RightPanel.SetActive(false);
			}
			else
			{
				RightPanel.SetActive(true);
				FrontPanel.SetActive(false);
				LeftPanel.SetActive(false);
				BackPanel.SetActive(false);
			}
			return;
		}
		// With threshold 0.7, forward.x = -0.8 hides BackPanel. Forward.x = -0.5 keeps it shown.
		if (currentCamera.transform.forward.x < -threshold)
		{
			BackPanel.SetActive(false);
		}
		else
		{
			BackPanel.SetActive(true);
		}
		if (currentCamera.transform.forward.x > threshold)
		{
			FrontPanel.SetActive(false);
		}
		else
		{
			FrontPanel.SetActive(true);
		}
		if (currentCamera.transform.forward.z > threshold)
		{
			RightPanel.SetActive(false);
		}
		else
		{
			RightPanel.SetActive(true);
		}
		if (currentCamera.transform.forward.z < -threshold)
		{
			LeftPanel.SetActive(false);
		}
		else
		{
			LeftPanel.SetActive(true);
		}
	}
}
