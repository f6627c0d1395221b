using UnityEngine;

/// <summary>
/// The augmented-reality duel.
/// </summary>
public static partial class Scenes
{
    static void TrainingDuelAR()
    {
    }
}
