/*
 * Hands out materials and decals for a rocket cake call by call, and plays its end sequence.
 * GetMaterialAndDecal walks the zones list with counters that carry over between calls: it gives
 * the zone's material, then the neutral material, then moves to the next zone. A decal is picked
 * by the call's number. StartToppingGame zooms the main camera out according to the section count.
 * AboutToExplode hides this object after a puff effect and hands over to GameplayManager for the
 * final topping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CakeView : MonoBehaviour
{
    public Material neutralMat;
    public List<RocketZone> zones;
    public List<DecalPrefabs> decals;
    public GameObject rocketCap;
    public RocketSection preSectionPrefab;
    [SerializeField]
    private ParticleSystem thrusterParticles;
    [SerializeField]
    private ParticleSystem smokeParticles;
    [SerializeField]
    private GameObject particleCollider;
    [SerializeField]
    public Transform melt;

    private RocketZone currentZone;
    public GameObject finalRocket;
    private int zoneIndex;
    private int currentZoneMaxPieces;
    private int currentNeutralPieces;
    private int decalIndex = 1;

    /// <summary>
    /// Example for a zone with maxPieces 2 and neutralPosPieces 1: calls 1 and 2 return the zone
    /// material, call 3 returns neutralMat and advances zoneIndex, and call 4 loads the next zone.
    /// </summary>
    public MatnDecal GetMaterialAndDecal(float currentScale, float minScale, float maxScale)
    {
        MatnDecal mad = new MatnDecal();
        if (currentZone.multiMaterial == null || (currentZone.multiMaterial != null && currentZoneMaxPieces < 1 && currentNeutralPieces < 1))
        {
            currentZone = zones[zoneIndex];
            mad.material = zones[zoneIndex].multiMaterial;
            currentZoneMaxPieces = zones[zoneIndex].maxPieces;
            currentNeutralPieces = zones[zoneIndex].neutralPosPieces;

            currentZoneMaxPieces--;
        }
        else if (currentZoneMaxPieces > 0)
        {
            mad.material = zones[zoneIndex].multiMaterial;
            currentZoneMaxPieces--;
        }
        else if (currentNeutralPieces > 0)
        {
            mad.material = neutralMat;
            currentNeutralPieces--;
        }

        // decalIndex counts calls from 1, so a decal goes to the call whose number matches its
        // zoneNumber. If several match, the last one in the list wins.
        for (int i = 0; i < decals.Count; i++)
        {
            if (decals[i].zoneNumber == decalIndex)
            {
                mad.decal = decals[i].decalPrefab;
            }
        }

        if (currentZoneMaxPieces < 1 && currentNeutralPieces < 1)
            zoneIndex++;
        decalIndex++;
        return mad;
    }

    public void StartToppingGame()
    {
        // The count is capped at 25 sections, so the zoom adds at most 5 units. For example, 10
        // sections on a size of 6 tween to 8 over 3.5 seconds.
        int totalSections = Mathf.Clamp(this.GetComponentsInChildren<RocketSection>().Length, 0, 25);
        float finalOrthoSize = Camera.main.orthographicSize + (totalSections * .2f);
        Camera.main.DOOrthoSize(finalOrthoSize, 3.5f);
    }

    public void AboutToExplode()
    {
        thrusterParticles.Stop();
        StartCoroutine(MakeReward());
    }

    private IEnumerator MakeReward()
    {
        // The puff plays at the object's position before it is deactivated and the final topping
        // is placed.
        yield return new WaitForSeconds(.1f);
        GameplayManager.get.vfxManager.OneShootFx(VisualEffect.ObjectPuff, this.transform.position);
        yield return new WaitForSeconds(.1f);
        this.gameObject.SetActive(false);
        GameplayManager.get.PlaceFinalTopping();
    }
}
/// <summary>
/// Returned by GetMaterialAndDecal; decal stays null when no decal matches the call number.
/// </summary>
public class MatnDecal
{
    public Material material;
    public Decal[] decal;
}
