using UnityEngine;

/// <summary>
/// The main menu panel, hidden by the first placing tap.
/// </summary>
public class MainPanel : MonoBehaviour
{
}
