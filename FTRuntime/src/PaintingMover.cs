/*
 * Rearranges the paintings for one variant of the game. It reads id from GameTokenManager when
 * that manager exists; id 1 hides the house painting at scale zero, flips the tree painting
 * vertically at 0.8 scale and moves the crow painting to the house painting's place.
 */
using UnityEngine;

public class PaintingMover : MonoBehaviour
{
	private int idVersion;
	[SerializeField] private Transform housePainting;
	[SerializeField] private Transform treePainting;
	[SerializeField] private Transform crowPainting;
	[SerializeField] private Transform familyPainting;

	private void Start()
	{
		if (GameTokenManager.instance != null)
		{
			idVersion = GameTokenManager.instance.id;
		}

		// Without a manager, idVersion stays 0 and the default layout is kept.
		if (idVersion == 1)
		{
			housePainting.localScale = Vector3.zero;
			treePainting.localScale = new Vector3(0.8f, -0.8f, 1f);
			crowPainting.transform.localPosition = housePainting.localPosition;
		}
	}
}
