/*
 * A spinning collectible star. Each frame it checks whether the building's current height has
 * risen past the star's y. The first time it does, the star plays a particle burst parented to
 * itself, shrinks away, and a coroutine removes the burst once it stops playing.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class Star3d : MonoBehaviour
{
    [SerializeField] private ParticleSystem starPickUp;
    private bool picked;
    private void Start()
    {
        // Adds 1600 degrees around local Y over 60 seconds, so the star turns several times.
        transform.DOLocalRotate(Vector3.up * 1600, 60, RotateMode.FastBeyond360).SetRelative();
    }

    private void Update()
    {
        if(GameplayManager.get.buildingManager.currentHeight > transform.position.y && !picked)
        {
            ParticleSystem burst = Instantiate(starPickUp, new Vector3(transform.position.x, transform.position.y, transform.position.z + 2), Quaternion.identity, this.transform);
            burst.Play();
            StartCoroutine(Autodestroy(burst));
            // Stops the burst from being spawned again on later frames.
            picked = true;

            transform.DOScale(Vector3.zero, .5f);
        }

        if (GameplayManager.get.buildingManager.endGame)
        {
            transform.DOScale(Vector3.zero, .5f);
        }
    }

    IEnumerator Autodestroy(ParticleSystem particle)
    {
        while (particle.isPlaying)
        {
            // Waits one frame before checking again.
            yield return 0;
        }
        Destroy(particle.gameObject);
    }
}
