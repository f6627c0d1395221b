/*
 * Keeps an AR fight's two monsters sized and placed by a slider. When the shared enable counter
 * reaches UdtInstance.second, it answers event requests for the monster objects and can hide the
 * placeholders. It then starts two coroutines. One renames and reparents this object after about
 * 0.3 seconds. The other rescales and repositions both monsters every frame from the positions
 * captured in the editor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UDTScaleHierarchyFixer : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance and every re-enable advances the same counter.
    /// </summary>
    public static UdtInstance udtType = UdtInstance.none;

    public Transform hierarchyParent;
    public GameObject playerMonster;
    public GameObject enemyMonster;
    public GameObject fightCenter;
    public Vector3 playerMonsterPos;
    public Vector3 enemyMonsterPos;
    public TrainingDuelRepo tdrRef;
    public Slider customSize;

    public GameObject placeHolderPlayer;
    public GameObject placeHolderEnemy;

    /// <summary>
    /// Starts at 1 but is overwritten by the slider value from the first frame of CustomUpdate.
    /// </summary>
    private float multiplyFactor = 1;
    private void OnEnable()
    {
        udtType = udtType + 1;
        // Setup runs only on the enable at which the shared counter equals UdtInstance.second, not
        // on later enables.
        if (udtType == UdtInstance.second)
        {
            EventManager.instance.AddFuncListener<GameObject>(TopicNames.PlayerTransformReferenceRequest.ToString(),
            () =>
            {
                return playerMonster;
            });

            EventManager.instance.AddFuncListener<GameObject>(TopicNames.EnemyTransformReferenceRequest.ToString(),
            () =>
            {
                return enemyMonster;
            });

            EventManager.instance.AddListener(TopicNames.DisableArPlaceholdersNewTargetRequest.ToString(), () =>
            {
                if (placeHolderPlayer != null)
                    placeHolderPlayer.SetActive(false);

                if (placeHolderEnemy != null)
                    placeHolderEnemy.SetActive(false);
            });

            StartCoroutine(FixingHierarchyNameScale());

            StartCoroutine(CustomUpdate());
        }
    }

    /// <summary>
    /// Waits until accumulated frame time exceeds 0.3 seconds before renaming, reparenting and
    /// applying the current factor.
    /// </summary>
    private IEnumerator FixingHierarchyNameScale()
    {
        float time = 0;

        while (time <= 0.3f)
        {
            time += Time.deltaTime;
            yield return null;
        }

        this.gameObject.name = "Characters(UDTFight)";
        this.gameObject.transform.SetParent(hierarchyParent);
        playerMonster.transform.localScale = new Vector3(multiplyFactor, multiplyFactor, multiplyFactor);
        if (enemyMonster != null)
            enemyMonster.transform.localScale = new Vector3(multiplyFactor, multiplyFactor, multiplyFactor);
    }

    private IEnumerator CustomUpdate()
    {
        // Positions are copied once when the coroutine starts, so later edits to the stored fields
        // are not seen.
        float xPla = playerMonsterPos.x;
        float yPla = playerMonsterPos.y;
        float zPla = playerMonsterPos.z;

        float xEne = 0;
        float yEne = 0;
        float zEne = 0;
        // If the enemy is missing at start, its stored offsets stay zero.
        if (enemyMonster != null)
        {
            xEne = enemyMonsterPos.x;
            yEne = enemyMonsterPos.y;
            zEne = enemyMonsterPos.z;
        }

        while (true)
        {
            multiplyFactor = customSize.value;
            playerMonster.transform.localScale = new Vector3(multiplyFactor, multiplyFactor, multiplyFactor);
            // Only x and z spread with scale; a slider value of 6 restores the stored position,
            // and 3 with x 2 gives x 1.
            playerMonster.transform.localPosition = new Vector3(xPla * (multiplyFactor / 6), yPla, zPla * (multiplyFactor / 6));

            if (enemyMonster != null)
            {
                enemyMonster.transform.localScale = new Vector3(multiplyFactor, multiplyFactor, multiplyFactor);
                enemyMonster.transform.localPosition = new Vector3(xEne * (multiplyFactor / 6), yEne, zEne * (multiplyFactor / 6));
            }

            yield return null;
        }
    }


    /// <summary>
    /// Editor-only: turns each monster toward the fight center and records its local position for
    /// CustomUpdate.
    /// </summary>
    private void OnValidate()
    {
        // References not yet assigned in the editor leave nothing to place.
        if (Application.isPlaying || playerMonster == null || fightCenter == null)
            return;


        playerMonster.transform.LookAt(fightCenter.transform);
        playerMonsterPos = playerMonster.transform.localPosition;

        if (enemyMonster != null)
        {
            enemyMonster.transform.LookAt(fightCenter.transform);
            enemyMonsterPos = enemyMonster.transform.localPosition;
        }
    }

}
