/*
 * Sets the Animator's "anim" integer from peopleAnimation, then adds the starting local position
 * to the object every late frame.
 */
using UnityEngine;

public class animatePeople : MonoBehaviour
{
	Vector3 startPosition;
	[SerializeField] int peopleAnimation;
	// Use this for initialization
	void Start ()
	{   
		startPosition=transform.localPosition;
		GetComponent<Animator>().SetInteger("anim", peopleAnimation);
	}
	
	void LateUpdate () {
		
		transform.localPosition += startPosition;
	}
}
