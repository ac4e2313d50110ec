/*
 * Keeps two end pieces at fixed offsets from two moving gears and stretches the centre piece along
 * its local z axis in proportion to the distance between the gears.
 */
using UnityEngine;

public class ElasticBehaviour : MonoBehaviour
{
	[SerializeField]
	Transform left;

	[SerializeField]
	Transform right;

	[SerializeField]
	Transform centre;

	[SerializeField]
	Transform leftGear;

	[SerializeField]
	Transform rightGear;

	Vector3 startPositionRight = new Vector3(-14.60472f, -8.30893f, -0.9121393f);

	float startDistance;

	Vector3 startPositionLeft;
	void Start()
    {
		startDistance = Vector3.Distance(leftGear.position, rightGear.position);

		startPositionLeft = left.transform.position - leftGear.transform.position;
		// The right offset is a fixed world point minus the gear's start position, while the left
		// offset comes from the left piece's actual position.
		startPositionRight -= rightGear.position;
	}

    void Update()
    {
		left.position = leftGear.position + startPositionLeft;
		right.position = rightGear.position + startPositionRight;
		// The z scale is 2.085512 at the starting distance and grows linearly, so double the
		// distance gives 4.171.
		centre.localScale = new Vector3(1, 1, (2.085512f * Vector3.Distance(leftGear.position, rightGear.position)) / startDistance);
	}
}
