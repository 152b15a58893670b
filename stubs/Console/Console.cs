// Stand-in for the in-game log console (Console) that DevPanel toggles.
using UnityEngine;

/// <summary>
/// The log already goes to the process's console here, so show only records whether the panel is shown.
/// </summary>
public class Console : MonoBehaviour
{
    public bool show;
}
