using System.Collections;
using UnityEngine;

/// <summary>
/// Plays one-shot particle effects and removes them once they finish.
/// </summary>
public class VfxManager : MonoBehaviour
{
    /// <summary>
    /// One prefab per VisualEffect, in the enum's order.
    /// </summary>
    [SerializeField]
    private ParticleSystem[] effectPrefabs;

    public void OneShootFx(VisualEffect effect, Vector3 position)
    {
        ParticleSystem prefab = effectPrefabs[(int)effect];
        ParticleSystem fx = Instantiate(prefab, position, prefab.transform.rotation);
        fx.Play();
        StartCoroutine(Autodestroy(fx));
    }

    IEnumerator Autodestroy(ParticleSystem particle)
    {
        while (particle.isPlaying)
        {
            yield return 0;
        }
        Destroy(particle.gameObject);
    }
}
