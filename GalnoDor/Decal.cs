using UnityEngine;

/// <summary>
/// A decoration put on a section; CakeFall looks for it to shrink decorated sections more.
/// </summary>
public class Decal : MonoBehaviour
{
}
