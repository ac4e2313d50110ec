using UnityEngine;
using System.Collections;

public class SmokeCode : MonoBehaviour
{
	//The Particle System in the scene
	public ParticleSystem smokeFX;

	//Variable to hold the smoke sequence
	private Coroutine smoke;

	void OnEnable ()
	{
		if(smoke != null)
			StopCoroutine(smoke);
		
		//Start the sequence
		smoke = StartCoroutine(SmokeSequence());
	}

	IEnumerator SmokeSequence ()
	{
		while(true)
		{
			//Set the starting rate of smoke
			smokeFX.emissionRate = 10f;

			for(int i = 0; i < 4; i++)
			{
				//Set the color depending on the phase in the sequence
				if(i < 1 || i == 2) smokeFX.startColor = Color.white;
				else if(i == 1) smokeFX.startColor = Color.grey;
				else smokeFX.startColor = Color.black;

				smokeFX.Emit(20);	//Emit 20 particles in burst
			
				//Wait before changing again
				yield return new WaitForSeconds(2f);
			}

			//Stop emitting particles
			smokeFX.emissionRate = 0f;

			//Wait before repeating the sequence
			yield return new WaitForSeconds(3f);
		}
	}
}
