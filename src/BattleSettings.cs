using UnityEngine;

/// <summary>
/// Tuning of a duel, set in the inspector of the BattleRepo.
/// </summary>
[System.Serializable]
public class BattleSettings
{
    [System.Serializable]
    public class EnemyAI
    {
        /// <summary>
        /// Out of 100: the chance that the computer trainer picks the best choice.
        /// </summary>
        [Range(0, 100)] public float intelligence = 50f;
    }

    [System.Serializable]
    public class Times
    {
        /// <summary>
        /// Seconds the player has to choose a move.
        /// </summary>
        public float userChoiceTime = 10f;
    }

    public EnemyAI enemyAI = new EnemyAI();
    public Times times = new Times();
}
