using UnityEngine;

/// <summary>
/// One placed layer of the cake.
/// </summary>
public class RocketSection : MonoBehaviour
{
    /// <summary>
    /// Replaces only the first material; the second one stays for BuildingManager.StartMelting.
    /// </summary>
    public void SetMaterial(Material material)
    {
        GetComponent<Renderer>().material = material;
    }

    public void SetDecal(Decal[] decals)
    {
        foreach (Decal decal in decals)
        {
            Instantiate(decal, transform);
        }
    }
}
