/*
 * Prints receipts by stacking animator-driven objects under a holder. Each print adds the chosen
 * receipt prefab and then a dummy, dropping the oldest entry when the stack grows too long. It
 * then eases every receipt's "progression" parameter toward the frame for its place in the stack.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class ReceiptAnimation : MonoBehaviour
{
	private List<Animator> previousReceipts = new List<Animator>();
	public List<GameObject> receipts;

	public GameObject dummyReceipt;
	public Transform receiptHolder;

	public List<float> receiptFrames;

	public IEnumerator PrintNewReceipt(int receiptIndex)
	{
		GameObject receipt = Instantiate(receipts[receiptIndex], receiptHolder.position, receiptHolder.rotation);
		receipt.transform.parent = receiptHolder;
		previousReceipts.Add(receipt.GetComponent<Animator>());
		// Keeps the list below receiptFrames.Count entries, which MoveAllReceipts relies on when
		// it indexes receiptFrames[Count - i].
		if(previousReceipts.Count >= receiptFrames.Count)
		{
			Destroy(previousReceipts[0].gameObject);
			previousReceipts.RemoveAt(0);
		}

		GameObject dummy = Instantiate(dummyReceipt, receiptHolder.position, receiptHolder.rotation);
		dummy.transform.parent = receiptHolder;
		previousReceipts.Add(dummy.GetComponent<Animator>());
		if(previousReceipts.Count >= receiptFrames.Count)
		{
			Destroy(previousReceipts[0].gameObject);
			previousReceipts.RemoveAt(0);
		}

		yield return MoveAllReceipts();
	}

	private IEnumerator MoveAllReceipts()
	{
		float timer = 0;

		List<float> progressions = new List<float>();
		foreach (var item in previousReceipts)
		{
			progressions.Add(item.GetFloat("progression"));
		}

		ServoSound.instance.StartServoSound(0.65f);

		while(timer < 1)
		{
			for (int i = 0; i < previousReceipts.Count; i++)
			{
				// The newest receipt (i = Count-1) goes to receiptFrames[1] and the oldest to
				// receiptFrames[Count]. With 5 frames and 4 receipts, the indices run from 4 down
				// to 1.
				previousReceipts[i].SetFloat("progression", Mathf.Lerp(progressions[i], receiptFrames[previousReceipts.Count - i], timer));
				// The timer advances once per receipt, 1.5·deltaTime per frame in total, so the
				// move takes about 0.67s; later receipts in a frame use a slightly larger factor.
				timer += 1.5f * Time.deltaTime / previousReceipts.Count;
			}

			yield return new WaitForEndOfFrame();
		}
	}
}
