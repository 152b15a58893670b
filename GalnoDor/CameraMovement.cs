using DG.Tweening;
using UnityEngine;
public class CameraMovement : MonoBehaviour {
	
	// Reference do Building Manager
	[SerializeField]
	private BuildingManager buildingManager;

	// Tween de ascenso de la cámara
	private Tweener ascentTween;

	// Referencia a la cámara
	[HideInInspector]
	public Camera cam;
	
	// Distancia final de la cámara
	private float finalHeight;
	
	/// <summary>
	/// Number of sections placed before the camera starts to rise; each call before that only
	/// counts down.
	/// </summary>
	[SerializeField]
	private int blocksBeforeMoving = 1;

	private void Awake()
	{
		finalHeight = this.transform.position.y;
		cam = this.GetComponent<Camera>();
	}

	public void UpdateHeight()
	{
		if (blocksBeforeMoving > 0)
		{
			blocksBeforeMoving--;
			return;
		}

		// Modifica la distancia en Y objetivo de la cámara
		finalHeight = finalHeight + buildingManager.sectionsHeight;

		// Cancela el tween si sigue en marcha
		if (ascentTween != null && ascentTween.IsPlaying())
			ascentTween.Kill();

		ascentTween = this.transform.DOMoveY(finalHeight, 1f);
	}



}
