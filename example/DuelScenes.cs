using UnityEngine;

/// <summary>
/// The Loading showdown and the virtual duel.
/// </summary>
public static partial class Scenes
{
    static void Loading()
    {
    }

    static void TrainingDuelVM()
    {
    }
}
