using UnityEngine;

/// <summary>
/// The team builder scene.
/// </summary>
public static partial class Scenes
{
    static void TeamBuilder()
    {
    }
}
