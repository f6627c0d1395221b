using UnityEngine;

/// <summary>
/// The care modes: on an AR target and on screen.
/// </summary>
public static partial class Scenes
{
    static void DiamonstCare()
    {
    }

    static void DiamonstCareVM()
    {
    }
}
