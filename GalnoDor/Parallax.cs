using UnityEngine;

/// <summary>
/// The background's parallax; maxheight is the height the space coins are spread up to.
/// </summary>
public class Parallax : MonoBehaviour
{
    public float maxheight;
}
