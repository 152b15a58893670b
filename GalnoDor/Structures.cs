/*
 * Shared enums for effect, behaviour and precision kinds, plus serializable per-zone rocket and
 * decal settings.
 */
using UnityEngine;

public enum VisualEffect { PlacementWave, ObjectPuff, RewardExplosion }
public enum BehaviourType { Jumper, Walking }
public enum PrecisionType { Normal, Perfect, Growing}

[System.Serializable] public struct RocketZone { public Material multiMaterial; public int maxPieces, neutralPosPieces; }
[System.Serializable] public struct DecalPrefabs { public Decal[] decalPrefab; public int zoneNumber; }
