/*
 * Runs a turn-based duel between the player's creature team and a computer-controlled enemy team,
 * in a regular scene and in an AR scene that can pause and re-anchor the two fielded models.
 * Startup resets both teams, places the first creature of each side in speed order and starts a
 * timed wait for the player's choice. A move click, the central button, a switch request or timer
 * expiry hands an unstarted player coroutine to FightPhaseCO. FightPhaseCO runs pre-turn
 * abilities, gets the enemy AI's coroutine, orders both actions by speed, then resolves faints,
 * status damage and mana, and restarts the timer. Buff levels live in two six-entry arrays shared
 * by the damage, AI and ability code, and flags such as diamonstReplacementInputSent, hasClicked
 * and triggerEndOfGesture let coroutines wait on UI events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// debugMode, mainCanvasGroup and the FADEIN, FADEOUT, SCALEIN and SCALEOUT durations used
/// throughout are not declared in this class, so they are inherited from GeneralUIManager, as are
/// the Awake and InitializeUi being overridden.
/// </summary>
public class BattleManager : GeneralUIManager
{
    // References Region
    public BattleRepo battleRepo;
    /// <summary>
    /// Switched to screen-space overlay by SetOverlay three seconds after initialization, and given
    /// the main camera as its world camera when an AR duel ends.
    /// </summary>
    public Canvas canvas;

    // Global Variables Region
    readonly float[] multiplierBuff = {0.5f, 0.75f, 1f, 1.25f, 2f};
    /// <summary>
    /// Display names for messages, indexed by the same stat index as the level arrays, so its six
    /// entries pair with indexes 0 to 5 of buffLevelPlayer and buffLevelEnemy.
    /// </summary>
    readonly string[] buffDebuffTexts = {"physical Attack", "physical Defense", "elemental Attack", "elemental Defense", "speed", "accuracy"};
    /// <summary>
    /// Maps each fielded creature's MonsterData to its side's level array, so CheckAbility can find
    /// the caster's own array or the opponent's by key. It holds the arrays themselves; when
    /// ResetLogicBuffPlayer or ResetLogicBuffEnemy replaces an array, the dictionary must be
    /// rebuilt, which ReplaceDiamonstCO does.
    /// </summary>
    readonly Dictionary<MonsterData, int[]> monsterBuffDictionary = new Dictionary<MonsterData, int[]>();
    /// <summary>
    /// Set once the player creature's pre-turn stat ability has fired, so it fires only once per
    /// stay on the field; ReplaceDiamonstCO clears it whenever a new player creature enters.
    /// </summary>
    bool playerPreTurnAbilityJustUsed;
    /// <summary>
    /// Enemy counterpart of playerPreTurnAbilityJustUsed, cleared when a new enemy creature enters.
    /// </summary>
    bool enemyPreTurnAbilityJustUsed;
    /// <summary>
    /// Raised at the end of each player-side ReplaceDiamonstCO; the forced-replacement branches
    /// wait until it is true and then lower it again.
    /// </summary>
    bool diamonstReplacementInputSent;
    /// <summary>
    /// Set once a defeat or a victory is confirmed. Once true, the defeat panel is not shown again,
    /// no end is counted again and FightPhaseCO stops before starting another turn.
    /// </summary>
    bool duelIsFinished;

    // Private Variables Declarations Region
    GlobalRepo globalRepo;
    /// <summary>
    /// Found by tag in Initialization; its currentTeam is the enemy roster that the AI and the end
    /// checks index into.
    /// </summary>
    Enemy enemyData;
    /// <summary>
    /// The player's data, taken from the Player-tagged object's PlayerSensDatas. Its currentTeam is
    /// changed in place (HP, mana, status), and its duelWon and duelLost counters grow when a duel
    /// ends.
    /// </summary>
    SensibleData playerData;
    /// <summary>
    /// Compared with each ability's combatPhase in CheckAbility: FightPhaseCO sets PreTurn for its
    /// first step and Attack for the actions, and ResetTurn sets PreTurn again.
    /// </summary>
    CombatPhase currentPhase;
    /// <summary>
    /// Speed of the move the AI picked this turn. It is set while the AI's choice is evaluated,
    /// added to the enemy's speed in FightPhaseCO and cleared by ResetTurn, so a skip or a
    /// substitution leaves it at 0.
    /// </summary>
    int enemyMoveSpeed;
    /// <summary>
    /// Current level per stat for the player's fielded creature, each an index into multiplierBuff;
    /// a fresh array replaces it whenever a new player creature enters.
    /// </summary>
    int[] buffLevelPlayer = new int[6];
    /// <summary>
    /// Current level per stat for the enemy's fielded creature, kept under the same rules as
    /// buffLevelPlayer.
    /// </summary>
    int[] buffLevelEnemy = new int[6];
    /// <summary>
    /// The move picked with the move buttons; isNull marks no pick, which turns the central button
    /// into a skip. Its speed also joins the turn order, and its gesture drives GesturePhaseCO.
    /// </summary>
    MoveStats nextPlayerMove = new MoveStats {isNull = true};
    /// <summary>
    /// Raised by the victory and defeat buttons through the listeners added in InitializeUiAr;
    /// every end-of-duel branch waits for it before leaving the duel.
    /// </summary>
    bool hasClicked;
    /// <summary>
    /// The pending choice-timer coroutine. An iterator cannot be rewound, so FightPhaseCO stops it
    /// and stores a fresh WaitUserInputCO for the next turn.
    /// </summary>
    IEnumerator UserInput;
    /// <summary>
    /// True while the AR view is waiting for a new target. It freezes the choice timer, and the
    /// next FightRequest re-anchors the models and clears it.
    /// </summary>
    bool timeStop;
    /// <summary>
    /// Critical-rate points added to the move's own rate this turn, from SteadyHand and a gesture
    /// bonus; ResetTurn clears them.
    /// </summary>
    int extraCritic;
    /// <summary>
    /// Speed points added to the player this turn: +15 from a gesture bonus or +3000 for a
    /// voluntary switch; ResetTurn clears them.
    /// </summary>
    int extraSpeed;
    /// <summary>
    /// Raised by BonusTaken to end GesturePhaseCO's wait, and lowered again by ResetTurn.
    /// </summary>
    bool triggerEndOfGesture;

    /// <summary>
    /// Only the regular duel scene runs the base Awake. The AR scene instead registers two
    /// listeners and starts the duel on its first FightRequest, so the AR duel begins only when the
    /// AR side asks for it.
    /// </summary>
    protected override void Awake()
    {
        if (gameObject.scene.name == SceneNames.TrainingDuelVM.ToString()) base.Awake();

        if (gameObject.scene.name == SceneNames.TrainingDuelAR.ToString())
        {
            // A FightRequest while timeStop is false starts the duel. After a NewTargetRequest has
            // paused it, the request instead fetches both anchor transforms again, reparents the
            // models under them, shows their renderers and resets their local transforms.
            EventManager.instance.AddListener(TopicNames.FightRequest.ToString(),
                delegate
                {
                    if (timeStop)
                    {
                        // Both anchors are requested again because the tracked target may have
                        // changed while the duel was paused.
                        battleRepo.player.diamonstSpace =
                            EventManager.instance.InvokeFunc<GameObject>(TopicNames.PlayerTransformReferenceRequest.ToString()).transform;
                        battleRepo.enemy.diamonstSpace =
                            EventManager.instance.InvokeFunc<GameObject>(TopicNames.EnemyTransformReferenceRequest.ToString()).transform;
                        battleRepo.player.diamonst.gameObject.transform.SetParent(battleRepo.player.diamonstSpace);
                        battleRepo.enemy.diamonst.gameObject.transform.SetParent(battleRepo.enemy.diamonstSpace);
                        battleRepo.enemyCharacter.SetActive(true);

                        // GetComponentInChildren returns the first matching renderer found, so
                        // only one SkinnedMeshRenderer and one MeshRenderer per model are switched
                        // back on.
                        battleRepo.player.diamonst.gameObject.GetComponentInChildren<SkinnedMeshRenderer>().enabled = true;
                        battleRepo.enemy.diamonst.gameObject.GetComponentInChildren<SkinnedMeshRenderer>().enabled = true;
                        battleRepo.player.diamonst.gameObject.GetComponentInChildren<MeshRenderer>().enabled = true;
                        battleRepo.enemy.diamonst.gameObject.GetComponentInChildren<MeshRenderer>().enabled = true;

                        // Unit scale with zero local position and rotation puts each model on its
                        // new anchor's origin, whatever its placement was while parked under the
                        // canvas.
                        battleRepo.player.diamonst.gameObject.transform.localScale    = Vector3.one;
                        battleRepo.player.diamonst.gameObject.transform.localPosition = Vector3.zero;
                        battleRepo.player.diamonst.gameObject.transform.localRotation = Quaternion.identity;

                        battleRepo.enemy.diamonst.gameObject.transform.localScale    = Vector3.one;
                        battleRepo.enemy.diamonst.gameObject.transform.localPosition = Vector3.zero;
                        battleRepo.enemy.diamonst.gameObject.transform.localRotation = Quaternion.identity;

                        // Once the models are back on their anchors, the AR placeholders are
                        // switched off.
                        EventManager.instance.Invoke(TopicNames.DisableArPlaceholdersNewTargetRequest.ToString());

                        // Clearing timeStop lets WaitUserInputCO's timer resume draining.
                        timeStop = false;
                    }
                    else { InitializeUiAr(); }
                });

            // A NewTargetRequest parks both models under the main canvas group and hides their
            // renderers, so they persist while the old anchors are gone. It then pauses the choice
            // timer through timeStop.
            EventManager.instance.AddListener(TopicNames.NewTargetRequest.ToString(),
                delegate
                {
                    battleRepo.player.diamonst.gameObject.transform.SetParent(mainCanvasGroup.gameObject.transform);
                    battleRepo.enemy.diamonst.gameObject.transform.SetParent(mainCanvasGroup.gameObject.transform);

                    battleRepo.player.diamonst.gameObject.GetComponentInChildren<SkinnedMeshRenderer>().enabled = false;
                    battleRepo.enemy.diamonst.gameObject.GetComponentInChildren<SkinnedMeshRenderer>().enabled = false;
                    battleRepo.player.diamonst.gameObject.GetComponentInChildren<MeshRenderer>().enabled = false;
                    battleRepo.enemy.diamonst.gameObject.GetComponentInChildren<MeshRenderer>().enabled = false;

                    timeStop = true;
                });
        }
    }

    /// <summary>
    /// Start-up for the regular scene. Every enemy creature gets HP and mana refilled to its
    /// totalHP and totalMana stats and its status cleared. Player creatures get mana refilled and
    /// status cleared but keep their HP. The method then sets the levels, deploys both sides and
    /// registers the event listeners this duel needs.
    /// </summary>
    protected override void InitializeUi()
    {
        Initialization();

        // Slots named MonsterNames.None are empty and are skipped here and in every team scan
        // below.
        for (int i = 0; i < enemyData.currentTeam.Count; i++)
            if (!enemyData.currentTeam[i].monsterName.Equals(MonsterNames.None))
            {
                // Array.Find returns the first stat whose name matches, so each creature's stats
                // need a totalHP and a totalMana entry for these lookups.
                enemyData.currentTeam[i].instanceData.currentHP =
                    System.Array.Find(enemyData.currentTeam[i].generalData.stats, (stat) => stat.name.Equals("totalHP")).value;
                enemyData.currentTeam[i].instanceData.currentMana =
                    System.Array.Find(enemyData.currentTeam[i].generalData.stats, (stat) => stat.name.Equals("totalMana")).value;
                enemyData.currentTeam[i].instanceData.status = StatusAlterations.None;
            }

        for (int i = 0; i < playerData.currentTeam.Count; i++)
        {
            if (!playerData.currentTeam[i].monsterName.Equals(MonsterNames.None))
            {
                playerData.currentTeam[i].instanceData.currentMana =
                    System.Array.Find(playerData.currentTeam[i].generalData.stats, (stat) => stat.name.Equals("totalMana")).value;
                playerData.currentTeam[i].instanceData.status = StatusAlterations.None;
            }
        }

        // A fainted player creature comes back with 1 HP, so each non-empty player slot enters the
        // duel alive while other HP carries over unchanged.
        for (int i = 0; i < playerData.currentTeam.Count; i++)
            if (!playerData.currentTeam[i].monsterName.Equals(MonsterNames.None) && playerData.currentTeam[i].instanceData.currentHP <= 0)
                playerData.currentTeam[i].instanceData.currentHP = 1;

        // Levels must be neutral before DeployDiamonsts, whose sequences fill the panels and may
        // fire abilities.
        InitializeBuffLevelArray();
        DeployDiamonsts();

        // A creature picked while the fielded one has fainted just swaps in. A voluntary switch
        // instead costs the turn: the move pick is cleared and the swap runs as the player's
        // action in FightPhaseCO with +3000 speed. Example: base speed 50 + 3000 beats an enemy at
        // 60, so the switch resolves before the enemy acts.
        EventManager.instance.AddListener(TopicNames.DiamonstReplacement.ToString(),
            delegate(MonsterData _newMonster)
            {
                if (battleRepo.player.diamonst.data.instanceData.currentHP <= 0)
                    StartCoroutine(ReplaceDiamonstCO(_newMonster, battleRepo.player.diamonstSpace));
                else
                {
                    extraSpeed     += 3000;
                    nextPlayerMove =  new MoveStats {isNull = true};
                    StartCoroutine(FightPhaseCO(ReplaceDiamonstCO(_newMonster, battleRepo.player.diamonstSpace)));
                }
            });
        
        // Block and enable requests each have two listeners: one toggles raycasts on the move
        // panel, and the other toggles the options module when it exists. Together they freeze
        // input while a turn plays out.
        EventManager.instance.AddListener(TopicNames.BlockInteractionsRequest.ToString(),
            delegate
            {
                CustomLibrary.UtilitiesUi.instance.BlocksRaycast(false, battleRepo.uIButtons.globalPanel); });
        EventManager.instance.AddListener(TopicNames.BlockInteractionsRequest.ToString(),
            delegate
            {
                if (battleRepo.optionModule != null)
                {
                    CustomLibrary.UtilitiesUi.instance.BlocksRaycast(false, battleRepo.optionModule);
                }
            });
        EventManager.instance.AddListener(TopicNames.EnableInteractionsRequest.ToString(),
            delegate
            {
                CustomLibrary.UtilitiesUi.instance.BlocksRaycast(true, battleRepo.uIButtons.globalPanel); });
        EventManager.instance.AddListener(TopicNames.EnableInteractionsRequest.ToString(),
            delegate
            {
                if (battleRepo.optionModule != null)
                {
                    CustomLibrary.UtilitiesUi.instance.BlocksRaycast(true, battleRepo.optionModule);
                }
            });

        // Need for initializing Team Values in InTeamManager -> CheckForAliveDiamonst
        EventManager.instance.Invoke(TopicNames.TeamModuleInitializationRequest.ToString());
        EventManager.instance.Invoke(TopicNames.OptionsModuleInitializationRequest.ToString());
        // Input stays blocked through deployment until WaitUserInputCO enables it.
        EventManager.instance.Invoke(TopicNames.BlockInteractionsRequest.ToString());

        // The timer is created here but started only by DeployPhaseCO, once both creatures are
        // placed.
        UserInput = WaitUserInputCO();

        // Invoke by name calls SetOverlay after three seconds.
        Invoke("SetOverlay", 3f);
    }

    /// <summary>
    /// Start-up for the AR scene, reached from the first FightRequest. It fetches anchors that are
    /// still missing, ties the victory and defeat buttons to hasClicked, then resets teams and
    /// deploys like InitializeUi. Its switch listener runs a voluntary switch as the player's
    /// action without changing extraSpeed or nextPlayerMove.
    /// </summary>
    void InitializeUiAr()
    {
        Initialization();

        // Anchors may already exist from earlier scene setup, so each one is fetched only when
        // still null.
        if (battleRepo.player.diamonstSpace == null)
            battleRepo.player.diamonstSpace = EventManager.instance.InvokeFunc<GameObject>(TopicNames.PlayerTransformReferenceRequest.ToString()).transform;
        if (battleRepo.enemy.diamonstSpace == null)
            battleRepo.enemy.diamonstSpace = EventManager.instance.InvokeFunc<GameObject>(TopicNames.EnemyTransformReferenceRequest.ToString()).transform;

        // Victory and defeat share one flag, so whichever panel is showing, its click releases the
        // coroutine that is waiting.
        battleRepo.generalUI.defeatButton.onClick.AddListener(delegate { hasClicked = true; });
        battleRepo.generalUI.victoryButton.onClick.AddListener(delegate { hasClicked = true; });

        for (int i = 0; i < enemyData.currentTeam.Count; i++)
            if (!enemyData.currentTeam[i].monsterName.Equals(MonsterNames.None))
            {
                enemyData.currentTeam[i].instanceData.currentHP =
                    System.Array.Find(enemyData.currentTeam[i].generalData.stats, (stat) => stat.name.Equals("totalHP")).value;
                enemyData.currentTeam[i].instanceData.currentMana =
                    System.Array.Find(enemyData.currentTeam[i].generalData.stats, (stat) => stat.name.Equals("totalMana")).value;
                enemyData.currentTeam[i].instanceData.status = StatusAlterations.None;
            }

        for (int i = 0; i < playerData.currentTeam.Count; i++)
        {
            if (!playerData.currentTeam[i].monsterName.Equals(MonsterNames.None))
            {
                playerData.currentTeam[i].instanceData.currentMana =
                    System.Array.Find(playerData.currentTeam[i].generalData.stats, (stat) => stat.name.Equals("totalMana")).value;
                playerData.currentTeam[i].instanceData.status = StatusAlterations.None;
            }
        }

        for (int i = 0; i < playerData.currentTeam.Count; i++)
            if (!playerData.currentTeam[i].monsterName.Equals(MonsterNames.None) && playerData.currentTeam[i].instanceData.currentHP <= 0)
                playerData.currentTeam[i].instanceData.currentHP = 1;

        InitializeBuffLevelArray();
        DeployDiamonsts();

        EventManager.instance.AddListener(TopicNames.DiamonstReplacement.ToString(),
            delegate(MonsterData _newMonster)
            {
                if (battleRepo.player.diamonst.data.instanceData.currentHP <= 0)
                    StartCoroutine(ReplaceDiamonstCO(_newMonster, battleRepo.player.diamonstSpace));
                else
                {
                    StartCoroutine(FightPhaseCO(ReplaceDiamonstCO(_newMonster, battleRepo.player.diamonstSpace)));
                }
            });

        UserInput = WaitUserInputCO();

        Invoke("SetOverlay", 3f);
    }

    /// <summary>
    /// Runs three seconds after initialization through Invoke.
    /// </summary>
    void SetOverlay() { canvas.renderMode = RenderMode.ScreenSpaceOverlay; }

    /// <summary>
    /// Keys are the MonsterData objects of the two fielded creatures, so this runs once both first
    /// creatures exist and again whenever one of them is replaced.
    /// </summary>
    void InitializeDictionaries()
    {
        // Clear comes first because Dictionary.Add throws on a key that already exists. For the
        // same reason the two fielded creatures must be different MonsterData objects.
        monsterBuffDictionary.Clear();
        monsterBuffDictionary.Add(battleRepo.player.diamonst.data, buffLevelPlayer);
        monsterBuffDictionary.Add(battleRepo.enemy.diamonst.data, buffLevelEnemy);
    }

    /// <summary>
    /// Finds the enemy, the global repository and the player data by tag, so objects tagged Enemy,
    /// GlobalRepo and Player, carrying the named components, must exist before either start-up
    /// runs. It also sends a music skip request.
    /// </summary>
    void Initialization()
    {
        enemyData = GameObject.FindGameObjectWithTag(Tag.Enemy.ToString()).GetComponent<Enemy>();
        globalRepo = GameObject.FindGameObjectWithTag(Tag.GlobalRepo.ToString()).GetComponent<GlobalRepo>();
        playerData = GameObject.FindGameObjectWithTag(Tag.Player.ToString()).GetComponent<PlayerSensDatas>().localData;
        EventManager.instance.Invoke(TopicNames.SkipMusicRequest.ToString());
    }

    /// <summary>
    /// Rebinds each move button for the fielded player creature. Old listeners and the highlight
    /// are cleared, then a toggle handler is added, and the central button is set to attack with
    /// the pick or skip when there is none. It runs whenever a player creature enters and again at
    /// the end of each turn, and RemoveAllListeners keeps handlers from piling up.
    /// </summary>
    void InitializeMovesButtons()
    {
        for (int i = 0; i < battleRepo.player.diamonst.data.generalData.moves.Length; i++)
        {
            // Clicks
            battleRepo.uIButtons.moves[i].button.onClick.RemoveAllListeners();
            battleRepo.uIButtons.moves[i].isPressed = false;
            battleRepo.uIButtons.moves[i].outline.enabled = false;
            // A per-iteration copy, so each handler reads its own button index and not the loop
            // variable's final value.
            int tempIndex = i;

            // ReSharper disable once AccessToModifiedClosure
            battleRepo.uIButtons.moves[i].button.onClick.AddListener(delegate
            {
                Button button = battleRepo.uIButtons.moves[tempIndex].button;
                if (button != null && debugMode)
                    Debug.Log("Button pressed is " + button.gameObject.name + "\n");
                
                // The clicked button toggles and every other button is deselected, so at most one
                // move is picked. Example: with move 1 picked, clicking move 2 removes move 1's
                // outline and makes move 2 the pick; clicking move 2 again clears the pick.
                for (int k = 0; k < battleRepo.uIButtons.moves.Length; k++)
                {
                    if (button != null && button.Equals(battleRepo.uIButtons.moves[k].button))
                        if(battleRepo.uIButtons.moves[k].isPressed)
                        {
                            // Set it to empty
                            battleRepo.uIButtons.moves[k].isPressed = false;
                            nextPlayerMove = new MoveStats {isNull = true, moveName = string.Empty};
                            Image outline = battleRepo.uIButtons.moves[k].outline;
                            if (outline != null) outline.enabled = false;

                            if (debugMode) Debug.Log("Selected move is empty\n");
                        }
                        else
                        {
                            // The creature's move enum, cast to int, indexes globalRepo.allMoves
                            // to fetch the move's data.
                            MoveStats tempMove = globalRepo.allMoves[(int) battleRepo.player.diamonst.data.generalData.moves[k].move].moveRepoData;
                            battleRepo.uIButtons.moves[k].isPressed = true;
                            nextPlayerMove = tempMove;
                            // isNull is set false so that the central button treats this as a
                            // chosen move.
                            nextPlayerMove.isNull = false;
                            Image outline = battleRepo.uIButtons.moves[k].outline;
                            if (outline != null) outline.enabled = true;
                            
                            if (debugMode) Debug.Log("Selected move is " + tempMove.moveName + "\n");
                        }
                    else
                    {
                        battleRepo.uIButtons.moves[k].isPressed = false;
                        Image outline = battleRepo.uIButtons.moves[k].outline;
                        if (outline != null) outline.enabled = false;
                    }
                }

                // The central button's label follows the pick: SKIP with no move, ATTACK
                // otherwise.
                battleRepo.uIButtons.centralButton.name.text = nextPlayerMove.isNull ? "SKIP" : "ATTACK";
            });
        }

        battleRepo.uIButtons.centralButton.button.onClick.RemoveAllListeners();
        battleRepo.uIButtons.centralButton.button.onClick.AddListener(delegate
        {
            // The coroutine object is built at click time with the pick as it is now, but
            // FightPhaseCO starts it only in its speed-ordered action step.
            if (nextPlayerMove.isNull)
                StartCoroutine(FightPhaseCO(Skip_Player()));
            else
                StartCoroutine(FightPhaseCO(Attack_Player(nextPlayerMove)));
        });

        // Moves the creature cannot pay for with its current mana are disabled.
        CheckMoves();

        InitializationSoundButtons.InitializeButtons();
    }

    /// <summary>
    /// Mathf.RoundToInt rounds a half to the even integer, so 5 / 2f = 2.5 gives 2, the neutral ×1
    /// level. Both arrays are filled in place, so anything already holding them stays valid. If
    /// their lengths ever differ, nothing is set and an error is logged.
    /// </summary>
    void InitializeBuffLevelArray()
    {
        int defaultBuff = Mathf.RoundToInt(multiplierBuff.Length / 2f);
        if (buffLevelPlayer.Length.Equals(buffLevelEnemy.Length))
        {
            for (int i = 0; i < buffLevelPlayer.Length; i++)
            {
                buffLevelPlayer[i] = defaultBuff;
                buffLevelEnemy[i] = defaultBuff;
            }
        }
        else Debug.LogError("BuffLevelPlayer length should be equals to BuffLevelEnemy, fix it\n");
    }

    /// <summary>
    /// The side whose first team slot has the higher speed stat is placed, announced and checked
    /// first. Equal speeds go to Random.Range(0, 2), which returns 0 or 1. Example: player 40
    /// against enemy 35 starts PlayerSequenceCo, and 40 against 40 is a coin flip. Both sides read
    /// slot 0, so that slot needs a creature.
    /// </summary>
    void DeployDiamonsts()
    {
        int currentDiamonstPlayerSpeed = System.Array.Find(playerData.currentTeam[0].generalData.stats, (stat) => stat.name.Equals("speed")).value;
        int currentDiamonstEnemySpeed = System.Array.Find(enemyData.currentTeam[0].generalData.stats, (stat) => stat.name.Equals("speed")).value;

        if (currentDiamonstPlayerSpeed > currentDiamonstEnemySpeed)
            StartCoroutine(DeployPhaseCO(PlayerSequenceCo()));
        else if (currentDiamonstEnemySpeed > currentDiamonstPlayerSpeed)
            StartCoroutine(DeployPhaseCO(EnemySequenceCo()));
        else
        {
            if (Random.Range(0, 2).Equals(0))
                StartCoroutine(DeployPhaseCO(PlayerSequenceCo()));
            else
                StartCoroutine(DeployPhaseCO(EnemySequenceCo()));
        }

    }

    /// <summary>
    /// Deployment when the enemy leads. It places the enemy then the player creature, builds the
    /// dictionary once both exist, and shows both ability panels. It then checks deploy-time
    /// abilities in the same order, binds the move buttons and fades the move panel in.
    /// </summary>
    IEnumerator EnemySequenceCo()
    {
        yield return new WaitForSeconds(1.5f);

        yield return StartCoroutine(ReplaceDiamonstCO(enemyData.currentTeam[0], battleRepo.enemy.diamonstSpace));

        yield return StartCoroutine(ReplaceDiamonstCO(playerData.currentTeam[0], battleRepo.player.diamonstSpace));

        // Must follow both placements: ReplaceDiamonstCO skips the rebuild while the dictionary is
        // empty, and CheckAbility below needs both keys present.
        InitializeDictionaries();

        yield return new WaitForSeconds(1f);

        CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.generalUI.enemyDiamonstAbility.panel, FADEIN, 1.5f, FADEOUT);
        // ObjectActivation is not waited for but ObjectScalingIn is, so each panel fades and
        // scales together and the next panel starts after the scaling ends.
        yield return CustomLibrary.UtilitiesUi.instance.ObjectScalingIn(battleRepo.generalUI.enemyDiamonstAbility.panel.gameObject, SCALEIN, 1.5f, SCALEOUT);
        CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.generalUI.playerDiamonstAbility.panel, FADEIN, 1.5f, FADEOUT);
        yield return CustomLibrary.UtilitiesUi.instance.ObjectScalingIn(battleRepo.generalUI.playerDiamonstAbility.panel.gameObject, SCALEIN, 1.5f, SCALEOUT);

        yield return new WaitForSeconds(0.5f);

        // CheckAbility acts only on abilities whose combatPhase equals currentPhase as deployment
        // leaves it.
        yield return StartCoroutine(CheckAbility(battleRepo.enemy.diamonst));
        yield return StartCoroutine(CheckAbility(battleRepo.player.diamonst));

        InitializeMovesButtons();

        CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.uIButtons.globalPanel, FADEIN);
        CustomLibrary.UtilitiesUi.instance.ObjectScalingIn(battleRepo.uIButtons.globalPanel.gameObject, SCALEIN);
    }

    /// <summary>
    /// Mirror of EnemySequenceCo in which the player's creature is placed, announced and checked
    /// first.
    /// </summary>
    IEnumerator PlayerSequenceCo()
    {
        yield return new WaitForSeconds(1.5f);

        yield return StartCoroutine(ReplaceDiamonstCO(playerData.currentTeam[0], battleRepo.player.diamonstSpace));

        yield return StartCoroutine(ReplaceDiamonstCO(enemyData.currentTeam[0], battleRepo.enemy.diamonstSpace));

        InitializeDictionaries();

        yield return new WaitForSeconds(1f);

        CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.generalUI.playerDiamonstAbility.panel, FADEIN, 1.5f, FADEOUT);
        yield return CustomLibrary.UtilitiesUi.instance.ObjectScalingIn(battleRepo.generalUI.playerDiamonstAbility.panel.gameObject, SCALEIN, 1.5f, SCALEOUT);
        CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.generalUI.enemyDiamonstAbility.panel, FADEIN, 1.5f, FADEOUT);
        yield return CustomLibrary.UtilitiesUi.instance.ObjectScalingIn(battleRepo.generalUI.enemyDiamonstAbility.panel.gameObject, SCALEIN, 1.5f, SCALEOUT);

        yield return new WaitForSeconds(0.5f);

        yield return StartCoroutine(CheckAbility(battleRepo.player.diamonst));
        yield return StartCoroutine(CheckAbility(battleRepo.enemy.diamonst));

        InitializeMovesButtons();

        CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.uIButtons.globalPanel, FADEIN);
        CustomLibrary.UtilitiesUi.instance.ObjectScalingIn(battleRepo.uIButtons.globalPanel.gameObject, SCALEIN);
    }

    /// <summary>
    /// Marks team slot 0 as the fielded one in the team module, since both sequences deploy slot 0.
    /// It then runs the chosen sequence to the end and starts the choice timer for the first turn.
    /// </summary>
    IEnumerator DeployPhaseCO(IEnumerator _action)
    {
        EventManager.instance.Invoke<int>(TopicNames.UpdateTeamModuleInFightRequest.ToString(), 0);
        yield return _action;
        if (UserInput != null) StartCoroutine(UserInput);
        else Debug.LogError("UserInput coroutine is null\n");
    }

    /// <summary>
    /// Fills the player panel from the fielded creature: name, HP text and bar, mana, max HP,
    /// ability name, neutral buff texts, and each move button's name and mana cost.
    /// </summary>
    void SetPlayerPanels()
    {
        battleRepo.player.diamonstPanel.diamonstName.text = battleRepo.player.diamonst.data.monsterName.ToString();

        battleRepo.player.diamonstPanel.currentHp.text = Convert.ToString(battleRepo.player.diamonst.data.instanceData.currentHP);
        // The cast to float avoids integer division, which would give 0 for any HP below the
        // total. Example: 30 of 120 HP gives a fill of 0.25.
        battleRepo.player.diamonstPanel.currentHpBar.fillAmount = ((float) battleRepo.player.diamonst.data.instanceData.currentHP) /
            System.Array.Find(battleRepo.player.diamonst.data.generalData.stats, (stat) => stat.name.Equals("totalHP")).value;

        battleRepo.player.diamonstPanel.currentManaValue.text = Convert.ToString(battleRepo.player.diamonst.data.instanceData.currentMana);

        battleRepo.player.diamonstPanel.maxHp.text = Convert.ToString(System.Array.Find(battleRepo.player.diamonst.data.generalData.stats, (stat) => stat.name.Equals("totalHP")).value);

        battleRepo.generalUI.playerDiamonstAbility.abilityName.text = globalRepo.allAbilities[(int) battleRepo.player.diamonst.data.instanceData.ability].abilityName;
        battleRepo.generalUI.playerDiamonstAbility.diamonstName.text = battleRepo.player.diamonst.data.monsterName.ToString();

        foreach (Text statText in battleRepo.player.diamonstPanel.buffStats) statText.text = "+0";

        // The creature's moves are indexed by button index, so each creature needs at least as
        // many moves as there are buttons.
        for (int i = 0; i < battleRepo.uIButtons.moves.Length; i++)
        {
            battleRepo.uIButtons.moves[i].name.text = globalRepo.allMoves[(int) battleRepo.player.diamonst.data.generalData.moves[i].move].moveRepoData.moveName;
            battleRepo.uIButtons.moves[i].mana.text = Convert.ToString(globalRepo.allMoves[(int) battleRepo.player.diamonst.data.generalData.moves[i].move].moveRepoData.manaCost);
        }
    }

    /// <summary>
    /// Each level is shown as a signed offset from the neutral level Length / 2 = 2: level 4 shows
    /// +2, level 2 shows +0, and level 0 shows -2.
    /// </summary>
    void RefreshGraphicBuffPlayer()
    {
        for (int i = 0; i < buffLevelPlayer.Length; i++)
            battleRepo.player.diamonstPanel.buffStats[i].text = (buffLevelPlayer[i] >= multiplierBuff.Length / 2 ? "+" : "-") +
                Mathf.Abs(buffLevelPlayer[i] - multiplierBuff.Length / 2);
    }

    /// <summary>
    /// Replaces the array instead of refilling it, so the dictionary still points at the old array
    /// until InitializeDictionaries runs.
    /// </summary>
    public void ResetLogicBuffPlayer()
    {
        int defaultBuff = Mathf.RoundToInt(multiplierBuff.Length / 2f);
        buffLevelPlayer = new[] {defaultBuff, defaultBuff, defaultBuff, defaultBuff, defaultBuff, defaultBuff};
    }

    /// <summary>
    /// A move stays clickable only while current mana is at least its cost. Example: 12 mana
    /// enables a 12-cost move and disables a 15-cost one.
    /// </summary>
    void CheckMoves()
    {
        int playerMana = battleRepo.player.diamonst.data.instanceData.currentMana;

        for (int i = 0; i < battleRepo.uIButtons.moves.Length; i++)
        {
            int moveRequest = globalRepo.allMoves[(int) battleRepo.player.diamonst.data.generalData.moves[i].move].moveRepoData.manaCost;

            if (playerMana < moveRequest) battleRepo.uIButtons.moves[i].button.interactable = false;
            else battleRepo.uIButtons.moves[i].button.interactable = true;
        }
    }

    /// <summary>
    /// Runs the player's attack when its slot in the turn comes up. If the creature fainted earlier
    /// in the turn, it handles defeat or a forced switch instead, and buff or debuff moves go to
    /// BuffDebuff_Player. Otherwise it rolls accuracy, critical hit and damage, applies status and
    /// contact effects, animates the enemy bar and pays the mana cost.
    /// </summary>
    IEnumerator Attack_Player(MoveStats _move)
    {
        if (battleRepo.player.diamonst.data.instanceData.currentHP <= 0)
        {
            // The team is exhausted when every slot is empty or at 0 HP or less.
            bool allMonstersAreExaust = playerData.currentTeam.All(diamonst =>
                diamonst.monsterName.Equals(MonsterNames.None) || !(diamonst.instanceData.currentHP > 0));

            Animator playerAnimator = battleRepo.player.diamonst.gameObject.GetComponent<Animator>();
            playerAnimator.SetBool("IsDead", true);
            playerAnimator.Play("Death");

            // Waits for the Death state to leave Idle and reach 95% of its length, then pauses one
            // more second.
            yield return new WaitWhile(() => playerAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
            yield return new WaitWhile(() => playerAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < .95f);
            yield return new WaitForSeconds(1f);
            
            if (allMonstersAreExaust)
            {
                // The loss is counted before the duelIsFinished check, which only keeps the defeat
                // panel from being shown twice.
                playerData.duelLost++;

                if (!duelIsFinished)
                {
                    CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.generalUI.defeatPanel, FADEIN);
                    CustomLibrary.UtilitiesUi.instance.ObjectScalingIn(battleRepo.generalUI.defeatPanel.gameObject, SCALEIN);
                }

                // Stays here until the defeat button sets hasClicked.
                yield return new WaitUntil(() => hasClicked);
                hasClicked = false;
                duelIsFinished = true;

                // Only the AR scene clears its AR state, hands the canvas to the main camera and
                // loads the main menu here.
                if (battleRepo.magicArTrick.gameObject.scene.name == SceneNames.TrainingDuelAR.ToString())
                {
                    CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.magicArTrick, 0f);
                    Camera mainCamera = Camera.main.gameObject.GetComponent<CameraManager>().HandleMagicTrick();
                    canvas.worldCamera = mainCamera;
                    UDTScaleHierarchyFixer.udtType = UdtInstance.none;
                    EventManager.instance.Invoke(TopicNames.ClearingArDataset.ToString());
                    CustomLibrary.UtilitiesGen.instance.LoadScene(SceneNames.MainMenu);
                }
            }
            
            else
            {
                // The team is not exhausted, so the team module is asked to force a choice and
                // told the fainted creature's slot. FindIndex gives -1 when the data is not in the
                // team. The method then waits for ReplaceDiamonstCO to raise
                // diamonstReplacementInputSent.
                EventManager.instance.Invoke(TopicNames.ForceDiamonstReplacementRequest.ToString());
                EventManager.instance.Invoke<int>(TopicNames.UpdateTeamModuleInFightRequest.ToString(), playerData.currentTeam.FindIndex(x => x.Equals(battleRepo.player.diamonst.data)));
                yield return new WaitUntil(() => diamonstReplacementInputSent);
                diamonstReplacementInputSent = false;
            }
        }
        else
        {
            // Buff and debuff moves skip the damage path. BuffDebuff_Player pays the mana itself,
            // so this returns right after it.
            if (_move.effects.buffDebuff.active)
            {
                yield return BuffDebuff_Player(_move);
                yield break;
            }

            print("PLAYER ATTACK!\n");
            battleRepo.bottomPanelAttack.text = EventManager.instance.InvokeFuncPred<string>(TopicNames.ProfileNameRequest.ToString()) + ": " + battleRepo.player.diamonst.data.monsterName.ToString().ToUpper() +
                ", use " + _move.moveName.ToUpper() + "!";
            yield return CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.bottomPanelAttack.transform.parent.GetComponent<CanvasGroup>(), FADEIN, 2.5f, FADEOUT);
            yield return new WaitForSeconds(0.5f);

            ElementalType enemyType = battleRepo.enemy.diamonst.data.generalData.info.firstType;
            // Normal-type moves always use ×1. Other types ask the relationship service for the
            // move's type against the defender's first type.
            float multiplierType = _move.type.Equals(ElementalType.Normal)
                ? 1
                : EventManager.instance.InvokeFuncPred<float, ElementalType, ElementalType>(TopicNames.GetRelationshipMultiplier.ToString(), _move.type, enemyType);

            int playerPrecision = System.Array.Find(battleRepo.player.diamonst.data.generalData.stats, (stat) => stat.name.Equals("accuracy")).value;
            int enemyElusivity = System.Array.Find(battleRepo.enemy.diamonst.data.generalData.stats, (stat) => stat.name.Equals("elusivity")).value;
            float buffMultiplierAccuracy = multiplierBuff[buffLevelPlayer[(int) Stat.Accuracy]];
            // Example: accuracy 80 at level 2 (×1), move precision 20 and enemy elusivity 10 give
            // 90. Random.Range(0, 101) yields 0 to 100, so the hit lands on 91 of 101 rolls, and a
            // total of 100 or more always hits.
            int totalAccuracy = Mathf.RoundToInt(playerPrecision * buffMultiplierAccuracy + _move.precision - enemyElusivity);

            float criticMultiplier = 1;
            int nRandom = Random.Range(0, 101);
            if (nRandom <= totalAccuracy)
            {
                Animator playerAnimator = battleRepo.player.diamonst.gameObject.GetComponent<Animator>();

                playerAnimator.Play(_move.moveName);
                yield return new WaitWhile(() => playerAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
                // The enemy's hit reaction starts once the attack animation passes 80% of its
                // length.
                yield return new WaitWhile(() => playerAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < .8f);
                battleRepo.enemy.diamonst.gameObject.GetComponent<Animator>().Play("Damage");
                
                // Critical hits need a damaging move and never happen against a ShellShield
                // defender. SteadyHand adds 15 to extraCritic each time this runs, and ResetTurn
                // clears it.
                if(_move.effects.physical.active || _move.effects.elemental.active)
                    if (!battleRepo.enemy.diamonst.data.instanceData.ability.Equals(Ability.ShellShield))
                    {
                        if (battleRepo.player.diamonst.data.instanceData.ability.Equals(Ability.SteadyHand))
                            extraCritic += 15;
                        
                        float nCriticRate = extraCritic + (_move.effects.elemental.active ? _move.effects.elemental.critRate : _move.effects.physical.critRate);
                        // A rate above 100 always crits; otherwise a roll from 0 to 100 must fall
                        // below the rate. Example: rate 20 crits on 20 of 101 rolls. A crit
                        // multiplies the damage by 1.5.
                        if (nCriticRate > 100 || Random.Range(0, 101) < nCriticRate)
                        {
                            criticMultiplier = 1.5f;
                            CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.generalUI.damageOnEnemy.critHitPanel, FADEIN, 2.5f, FADEOUT);
                        }
                    }

                // Physical moves read the physicalAttack and physicalDefense stats and level
                // slots. Every other move reads the elemental ones, and its damage comes from the
                // elemental effect.
                int playerAttack = System.Array.Find(battleRepo.player.diamonst.data.generalData.stats,
                    (stat) => stat.name.Equals(_move.effects.physical.active ? "physicalAttack" : "elementalAttack")).value;

                float buffMultiplierAttack = _move.effects.physical.active ? multiplierBuff[buffLevelPlayer[(int) Stat.PhysicalAttack]] : multiplierBuff[buffLevelPlayer[(int) Stat.ElementalAttack]];
                float buffMultiplierDefense = _move.effects.physical.active ? multiplierBuff[buffLevelEnemy[(int) Stat.PhysicalDefense]] : multiplierBuff[buffLevelEnemy[(int) Stat.ElementalDefense]];

                if (debugMode) print("Attack player: " + playerAttack + "\n");

                int enemyDefense = System.Array.Find(battleRepo.enemy.diamonst.data.generalData.stats,
                    (stat) => stat.name.Equals(_move.effects.physical.active ? "physicalDefense" : "elementalDefense")).value;

                if (debugMode) print("Defense enemy: " + enemyDefense + "\n");

                int moveDamage = _move.effects.physical.active ? _move.effects.physical.damage : _move.effects.elemental.damage;

                if (debugMode) print("Move damage: " + moveDamage + "\n");

                // Example: attack 50 at ×1, move damage 40, type ×1, defense 25 at ×1 and no crit
                // give 2000 / 50 = 40. Random.Range(-3, 4) then adds -3 to 3, so the result lies
                // between 37 and 43.
                int playerDamage = Mathf.RoundToInt((playerAttack * buffMultiplierAttack * moveDamage) * multiplierType / (2 * enemyDefense * buffMultiplierDefense) * criticMultiplier) +
                    Random.Range(-3, 4);

                if (debugMode) print("Enemy: -" + playerDamage + " HP\n");

                // A type multiplier of exactly 1 hides the effectiveness line; above 1 shows
                // Powerful, and below 1 shows Weak.
                if (multiplierType.Equals(1f))
                {
                    battleRepo.generalUI.damageOnEnemy.secondLine.SetActive(false);
                    battleRepo.generalUI.damageOnEnemy.weakOrPowerfulAttack.text = string.Empty;
                }
                else
                {
                    battleRepo.generalUI.damageOnEnemy.secondLine.SetActive(true);
                    battleRepo.generalUI.damageOnEnemy.weakOrPowerfulAttack.text = multiplierType > 1f ? "Powerful" : "Weak";
                }

                // The panel shows the rolled damage. The clamp that follows changes only the HP
                // subtraction and the bar.
                battleRepo.generalUI.damageOnEnemy.damageValue.text = " " + playerDamage;

                yield return CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.generalUI.damageOnEnemy.panel, FADEIN, 2.5f, FADEOUT);


                // damage that triggers bar animation
                if (battleRepo.enemy.diamonst.data.instanceData.currentHP - playerDamage < 0) playerDamage = battleRepo.enemy.diamonst.data.instanceData.currentHP;
                
                // Status from the move applies only to physical moves marked lastsWholeDuel, only
                // to a defender with no status, and never to an Immunity defender. The roll must
                // fall below statusProbability. The alteration shows the burn icon for Burnt and
                // the poison icon otherwise.
                if (_move.effects.status.active && _move.effects.status.lastsWholeDuel && _move.effects.physical.active &&
                    battleRepo.enemy.diamonst.data.instanceData.status.Equals(StatusAlterations.None) &&
                    !battleRepo.enemy.diamonst.data.instanceData.ability.Equals(Ability.Immunity))
                {
                    nRandom = Random.Range(0, 101);
                    if (nRandom < _move.effects.status.statusProbability)
                    {
                        if (debugMode) Debug.Log("Player causes " + _move.effects.status.alteration.ToString().ToLower() + " to enemy\n");
                        battleRepo.enemy.diamonst.data.instanceData.status = _move.effects.status.alteration;
                        battleRepo.generalUI.enemyStatus.text = _move.effects.status.alteration.ToString();
                        CustomLibrary.UtilitiesUi.instance.ObjectActivation(_move.effects.status.alteration.Equals(StatusAlterations.Burnt) ? battleRepo.enemy.diamonstPanel.burnCanvasGroup : battleRepo.enemy.diamonstPanel.poisonCanvasGroup, FADEIN);
                        yield return CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.generalUI.enemyStatusPanel, FADEIN, 2.5f, FADEOUT);
                    }
                }

                // Contact: a physical hit lets the defender's ability put its status on the
                // attacker, under the same no-status and Immunity rules.
                AbilityScriptable enemyAbility = globalRepo.allAbilities[(int) battleRepo.enemy.diamonst.data.instanceData.ability];
                if (_move.effects.physical.active && enemyAbility.contactEffect.isActive &&
                    battleRepo.player.diamonst.data.instanceData.status.Equals(StatusAlterations.None) &&
                    !battleRepo.player.diamonst.data.instanceData.ability.Equals(Ability.Immunity))
                {
                    nRandom = Random.Range(0, 101);
                    if (nRandom < enemyAbility.contactEffect.statusCaused.statusProbability)
                    {
                        if (debugMode)
                            Debug.Log("CONTACT: " + battleRepo.enemy.diamonst.data.monsterName + " " + enemyAbility.contactEffect.statusCaused.alteration + " by " +
                                battleRepo.player.diamonst.data.monsterName + "\n");
                        battleRepo.player.diamonst.data.instanceData.status = enemyAbility.contactEffect.statusCaused.alteration;
                        battleRepo.generalUI.playerStatus.text = enemyAbility.contactEffect.statusCaused.alteration.ToString();
                        CustomLibrary.UtilitiesUi.instance.ObjectActivation(enemyAbility.contactEffect.statusCaused.alteration.Equals(StatusAlterations.Burnt) ? battleRepo.player.diamonstPanel.burnCanvasGroup : battleRepo.player.diamonstPanel.poisonCanvasGroup, FADEIN);
                        yield return CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.generalUI.playerStatusPanel, FADEIN, 2.5f, FADEOUT);
                    }
                }

                // The bar moves from the current fill to the clamped target. The animation lasts
                // the dropped fraction plus 0.5 seconds, so a drop from 1.0 to 0.6 takes 0.9
                // seconds. The HP text counts down along with it.
                float enemyTotalHp = System.Array.Find(battleRepo.enemy.diamonst.data.generalData.stats, (stat) => stat.name.Equals("totalHP")).value;
                float startFillAmount = battleRepo.enemy.diamonst.data.instanceData.currentHP / enemyTotalHp;
                float targetFillAmount = (battleRepo.enemy.diamonst.data.instanceData.currentHP - playerDamage) / enemyTotalHp;
                if (targetFillAmount < 0f)
                    targetFillAmount = 0f;

                float step = 0f;
                while (step < 1f)
                {
                    step += Time.deltaTime / (startFillAmount - targetFillAmount + 0.5f);
                    battleRepo.enemy.diamonstPanel.currentHpBar.fillAmount = Mathf.Lerp(startFillAmount, targetFillAmount, step);
                    battleRepo.enemy.diamonstPanel.currentHp.text = (battleRepo.enemy.diamonst.data.instanceData.currentHP - Mathf.RoundToInt(playerDamage * step)).ToString();
                    yield return null;
                }

                // HP is written only after the animation, then floored at 0 so the faint checks
                // can test for 0 or less.
                battleRepo.enemy.diamonst.data.instanceData.currentHP -= playerDamage;
                battleRepo.enemy.diamonstPanel.currentHp.text = battleRepo.enemy.diamonst.data.instanceData.currentHP.ToString();
                battleRepo.enemy.diamonstPanel.currentHpBar.fillAmount = Mathf.InverseLerp(0f, enemyTotalHp, battleRepo.enemy.diamonst.data.instanceData.currentHP);

                if (battleRepo.enemy.diamonst.data.instanceData.currentHP < 0) battleRepo.enemy.diamonst.data.instanceData.currentHP = 0;
            }
            else
            {
                // Dodge Player
                if (debugMode)print("Enemy dodge attack player\n");
                // On a miss the dodge reaction and its panel come first, and the attack animation
                // plays afterwards up to its 80% mark.
                battleRepo.enemy.diamonst.gameObject.GetComponent<Animator>().Play("Dodge");
                CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.generalUI.enemyDodgedPanel, FADEIN, 1.4f, FADEOUT);
                yield return new WaitForSeconds(FADEIN);

                Animator playerAnimator = battleRepo.player.diamonst.gameObject.GetComponent<Animator>();

                playerAnimator.Play(_move.moveName);
                yield return new WaitWhile(() => playerAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
                yield return new WaitWhile(() => playerAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < .8f);
            }

            // Mana is paid on a hit and on a miss alike.
            battleRepo.player.diamonst.data.instanceData.currentMana -= _move.manaCost;
            battleRepo.player.diamonstPanel.currentManaValue.text = battleRepo.player.diamonst.data.instanceData.currentMana.ToString();
        }
    }

    /// <summary>
    /// The player's pass. It shares Attack_Player's fainted-creature handling, so a skip queued for
    /// a creature that fainted earlier in the turn still resolves its death, a defeat or a forced
    /// switch.
    /// </summary>
    IEnumerator Skip_Player()
    {
        if (battleRepo.player.diamonst.data.instanceData.currentHP <= 0)
        {
            Animator playerAnimator = battleRepo.player.diamonst.gameObject.GetComponent<Animator>();
            playerAnimator.SetBool("IsDead", true);
            playerAnimator.Play("Death");

            yield return new WaitWhile(() => playerAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
            yield return new WaitWhile(() => playerAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < .95f);
            yield return new WaitForSeconds(0.5f);

            bool allMonstersAreExaust = playerData.currentTeam.All(t => t.monsterName.Equals(MonsterNames.None) || !(t.instanceData.currentHP > 0));
            
            if (allMonstersAreExaust)
            {
                playerData.duelLost++;

                if (!duelIsFinished)
                {
                    CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.generalUI.defeatPanel, FADEIN);
                    CustomLibrary.UtilitiesUi.instance.ObjectScalingIn(battleRepo.generalUI.defeatPanel.gameObject, SCALEIN);
                }

                yield return new WaitUntil(() => hasClicked);
                hasClicked = false;
                duelIsFinished = true;

                if (battleRepo.magicArTrick.gameObject.scene.name == SceneNames.TrainingDuelAR.ToString())
                {
                    CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.magicArTrick, 0f);
                    Camera mainCamera = Camera.main.gameObject.GetComponent<CameraManager>().HandleMagicTrick();
                    canvas.worldCamera = mainCamera;
                    UDTScaleHierarchyFixer.udtType = UdtInstance.none;
                    EventManager.instance.Invoke(TopicNames.ClearingArDataset.ToString());
                    CustomLibrary.UtilitiesGen.instance.LoadScene(SceneNames.MainMenu);
                }
            }
            else
            {
                EventManager.instance.Invoke(TopicNames.ForceDiamonstReplacementRequest.ToString());
                EventManager.instance.Invoke<int>(TopicNames.UpdateTeamModuleInFightRequest.ToString(), playerData.currentTeam.FindIndex(x => x.Equals(battleRepo.player.diamonst.data)));
                yield return new WaitUntil(() => diamonstReplacementInputSent);
                diamonstReplacementInputSent = false;
            }
        }
        else
        {
            if (debugMode) print("PLAYER SKIP TURN\n");
            // With a living creature, a skip only shows an announcement.
            battleRepo.bottomPanelAttack.text = battleRepo.player.diamonst.data.monsterName.ToString().ToUpper() + " skipped the turn!";
            yield return CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.bottomPanelAttack.transform.parent.GetComponent<CanvasGroup>(), FADEIN, 1.8f, FADEOUT);
        }
    }

    /// <summary>
    /// A positive buffLevel raises the player's own levels, and a negative one lowers the enemy's.
    /// Each stat named by the move rolls on its own (a roll from 0 to 100 below rate), and each
    /// success shows its own message panel. Mana is paid at the end even when every roll fails.
    /// </summary>
    IEnumerator BuffDebuff_Player(MoveStats _move)
    {
        battleRepo.bottomPanelAttack.text = EventManager.instance.InvokeFuncPred<string>(TopicNames.ProfileNameRequest.ToString()) + ": " + battleRepo.player.diamonst.data.monsterName.ToString().ToUpper() +
            ", use " + _move.moveName.ToUpper() + "!";
        yield return CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.bottomPanelAttack.transform.parent.GetComponent<CanvasGroup>(), FADEIN, 2.5f, FADEOUT);
        yield return new WaitForSeconds(0.5f);

        Animator playerAnimator = battleRepo.player.diamonst.gameObject.GetComponent<Animator>();
        playerAnimator.Play(_move.moveName);
        yield return new WaitWhile(() => playerAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
        yield return new WaitWhile(() => playerAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < .95f);

        if (_move.effects.buffDebuff.buffLevel > 0)
        {
            for (int i = 0; i < _move.effects.buffDebuff.influencedStats.Length; i++)
            {
                int statIndex = (int) _move.effects.buffDebuff.influencedStats[i];
                int nRandom = Random.Range(0, 101);
                if (nRandom < _move.effects.buffDebuff.rate)
                {
                    // Room left below the top level 4. Example: level 3 with buffLevel 2 leaves
                    // room 1, so the level is capped at 4 and the message says increased by 1
                    // level. At level 4 the room is 0 and the message reports max level.
                    int differenceMaxAndCurrentBuff = multiplierBuff.Length - 1 - buffLevelPlayer[statIndex];
                    if (_move.effects.buffDebuff.buffLevel <= differenceMaxAndCurrentBuff)
                    {
                        buffLevelPlayer[statIndex] += _move.effects.buffDebuff.buffLevel;
                        battleRepo.generalUI.buffDebuffOnPlayer.message.text = battleRepo.player.diamonst.data.monsterName + "'s " +
                            buffDebuffTexts[statIndex] + " increased by " + _move.effects.buffDebuff.buffLevel + (_move.effects.buffDebuff.buffLevel > 1 ? " levels" : " level");
                    }
                    else if (_move.effects.buffDebuff.buffLevel > differenceMaxAndCurrentBuff)
                    {
                        if (differenceMaxAndCurrentBuff == 0)
                        {
                            buffLevelPlayer[statIndex] = multiplierBuff.Length - 1;
                            battleRepo.generalUI.buffDebuffOnPlayer.message.text = battleRepo.player.diamonst.data.monsterName + "'s " +
                                buffDebuffTexts[statIndex] + " has reached max level";
                        }
                        else
                        {
                            buffLevelPlayer[statIndex] = multiplierBuff.Length - 1;
                            battleRepo.generalUI.buffDebuffOnPlayer.message.text = battleRepo.player.diamonst.data.monsterName + "'s " +
                                buffDebuffTexts[statIndex] + " increased by " + differenceMaxAndCurrentBuff + (differenceMaxAndCurrentBuff > 1 ? " levels" : " level");
                        }
                    }

                    RefreshGraphicBuffPlayer();
                    yield return CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.generalUI.buffDebuffOnPlayer.panel, FADEIN, 2f, FADEOUT);
                }
            }
        }
        else if (_move.effects.buffDebuff.buffLevel < 0)
        {
            for (int i = 0; i < _move.effects.buffDebuff.influencedStats.Length; i++)
            {
                int statIndex = (int) _move.effects.buffDebuff.influencedStats[i];
                int nRandom = Random.Range(0, 101);
                if (nRandom < _move.effects.buffDebuff.rate)
                {
                    // Example: enemy level 1 with buffLevel -2 gives -1, so the level is floored
                    // at 0. Level 3 with -2 gives 1 and the message says decreased by 2 levels.
                    int resultingBuffLevel = buffLevelEnemy[statIndex] + _move.effects.buffDebuff.buffLevel;

                    if (resultingBuffLevel >= 0)
                    {
                        buffLevelEnemy[statIndex] += _move.effects.buffDebuff.buffLevel;
                        battleRepo.generalUI.buffDebuffOnEnemy.message.text = battleRepo.enemy.diamonst.data.monsterName + "'s " +
                            buffDebuffTexts[statIndex] + " decreased by " + Mathf.Abs(_move.effects.buffDebuff.buffLevel) + (Mathf.Abs(_move.effects.buffDebuff.buffLevel) > 1 ? " levels" : " level");
                    }
                    else
                    {
                        buffLevelEnemy[statIndex] = 0;
                        if (buffLevelEnemy[statIndex] == 0)
                        {
                            battleRepo.generalUI.buffDebuffOnEnemy.message.text = battleRepo.enemy.diamonst.data.monsterName + "'s " +
                                buffDebuffTexts[statIndex] + " has reached max level";
                        }
                        else
                        {
                            battleRepo.generalUI.buffDebuffOnEnemy.message.text = battleRepo.enemy.diamonst.data.monsterName + "'s " +
                                buffDebuffTexts[statIndex] + " decreased by 1 level";
                        }
                    }

                    RefreshGraphicBuffEnemy();
                    yield return CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.generalUI.buffDebuffOnEnemy.panel, FADEIN, 2f, FADEOUT);
                }
            }
        }

        battleRepo.player.diamonst.data.instanceData.currentMana -= _move.manaCost;
        battleRepo.player.diamonstPanel.currentManaValue.text = battleRepo.player.diamonst.data.instanceData.currentMana.ToString();
    }

    /// <summary>
    /// Enemy counterpart of SetPlayerPanels. It also fills the names in the enemy talk panel and
    /// sets no move buttons.
    /// </summary>
    void SetEnemyPanels()
    {
        battleRepo.enemy.diamonstPanel.diamonstName.text = battleRepo.generalUI.enemyTalk.diamonstName.text = battleRepo.enemy.diamonst.data.monsterName.ToString();

        battleRepo.enemy.diamonstPanel.currentHp.text = Convert.ToString(battleRepo.enemy.diamonst.data.instanceData.currentHP);
        battleRepo.enemy.diamonstPanel.currentHpBar.fillAmount = ((float) battleRepo.enemy.diamonst.data.instanceData.currentHP) /
            System.Array.Find(battleRepo.enemy.diamonst.data.generalData.stats, (stat) => stat.name.Equals("totalHP")).value;

        battleRepo.enemy.diamonstPanel.currentManaValue.text = Convert.ToString(battleRepo.enemy.diamonst.data.instanceData.currentMana);

        battleRepo.enemy.diamonstPanel.maxHp.text = Convert.ToString(System.Array.Find(battleRepo.enemy.diamonst.data.generalData.stats, (stat) => stat.name.Equals("totalHP")).value);

        battleRepo.generalUI.enemyTalk.characterName.text = enemyData.characterName;

        battleRepo.generalUI.enemyDiamonstAbility.abilityName.text = globalRepo.allAbilities[(int) battleRepo.enemy.diamonst.data.instanceData.ability].abilityName;
        battleRepo.generalUI.enemyDiamonstAbility.diamonstName.text = battleRepo.enemy.diamonst.data.monsterName.ToString();

        foreach (Text statText in battleRepo.enemy.diamonstPanel.buffStats) statText.text = "+0";
    }

    /// <summary>
    /// Same signed-offset display as RefreshGraphicBuffPlayer, for the enemy's levels.
    /// </summary>
    void RefreshGraphicBuffEnemy() 
    {
        for (int i = 0; i < buffLevelEnemy.Length; i++)
            battleRepo.enemy.diamonstPanel.buffStats[i].text = (buffLevelEnemy[i] >= multiplierBuff.Length / 2 ? "+" : "-") +
                Mathf.Abs(buffLevelEnemy[i] - multiplierBuff.Length / 2);
    }

    /// <summary>
    /// Replaces the enemy array just as ResetLogicBuffPlayer does, with the same need to rebuild
    /// the dictionary afterwards.
    /// </summary>
    public void ResetLogicBuffEnemy()
    {
        int defaultBuff = Mathf.RoundToInt(multiplierBuff.Length / 2f);
        buffLevelEnemy = new[] {defaultBuff, defaultBuff, defaultBuff, defaultBuff, defaultBuff, defaultBuff};
    }

    /// <summary>
    /// Mirror of Attack_Player for the enemy. A fainted enemy goes to
    /// CheckEndOrReplaceDiamonstCO_EnemyAI and buff moves go to BuffDebuff_EnemyAI. Otherwise the
    /// same accuracy, crit and damage formulas apply with the sides swapped.
    /// </summary>
    IEnumerator Attack_EnemyAI(MoveStats _move)
    {
        if (battleRepo.enemy.diamonst.data.instanceData.currentHP <= 0)
        {
            yield return CheckEndOrReplaceDiamonstCO_EnemyAI();
        }
        else
        {
            if (_move.effects.buffDebuff.active)
            {
                yield return BuffDebuff_EnemyAI(_move);
                yield break;
            }

            if (debugMode) print("ENEMY ATTACK!\n");
            battleRepo.bottomPanelAttack.text = "James: " + battleRepo.enemy.diamonst.data.monsterName.ToString().ToUpper() +
                ", use " + _move.moveName.ToUpper() + "!";
            yield return CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.bottomPanelAttack.transform.parent.GetComponent<CanvasGroup>(), FADEIN, 2.5f, FADEOUT);
            yield return new WaitForSeconds(0.5f);

            ElementalType playerType = battleRepo.player.diamonst.data.generalData.info.firstType;
            float multiplierType = _move.type.Equals(ElementalType.Normal)
                ? 1
                : EventManager.instance.InvokeFuncPred<float, ElementalType, ElementalType>(TopicNames.GetRelationshipMultiplier.ToString(), _move.type, playerType);

            int enemyPrecision = System.Array.Find(battleRepo.enemy.diamonst.data.generalData.stats, (stat) => stat.name.Equals("accuracy")).value;
            int playerElusivity = System.Array.Find(battleRepo.player.diamonst.data.generalData.stats, (stat) => stat.name.Equals("elusivity")).value;
            float buffMultiplierAccuracy = multiplierBuff[buffLevelEnemy[(int) Stat.Accuracy]];
            // The enemy gets 20 extra accuracy points. Example: 70 at ×1 plus precision 20 minus
            // elusivity 15 gives 75, plus 20 is 95, which hits on 96 of 101 rolls.
            int totalAccuracy = Mathf.RoundToInt(enemyPrecision * buffMultiplierAccuracy + _move.precision - playerElusivity) + 20;
            if (debugMode)
                Debug.Log(
                    "Enemy use " + _move.moveName + " (Precision: " + _move.precision +
                    ")\nEnemy Precision: " + enemyPrecision +
                    ", Player Elusivity: " + playerElusivity +
                    ". Total Accuracy: " + totalAccuracy
                );

            float criticMultiplier = 1f;
            int nRandom = Random.Range(0, 101);
            if (nRandom <= totalAccuracy)
            {
                Animator enemyAnimator = battleRepo.enemy.diamonst.gameObject.GetComponent<Animator>();
                enemyAnimator.Play(_move.moveName);
                yield return new WaitWhile(() => enemyAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
                // Effects wait until 95% of the enemy's attack animation, later than the 80% used
                // for the player.
                yield return new WaitWhile(() => enemyAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < .95f);

                if (_move.effects.physical.active || _move.effects.elemental.active)
                    if (!battleRepo.player.diamonst.data.instanceData.ability.Equals(Ability.ShellShield))
                    {
                        if (battleRepo.enemy.diamonst.data.instanceData.ability.Equals(Ability.SteadyHand))
                            extraCritic += 15;

                        float nCriticRate = extraCritic + (_move.effects.elemental.active ? _move.effects.elemental.critRate : _move.effects.physical.critRate);
                        if (nCriticRate > 100 || Random.Range(0, 101) < nCriticRate)
                        {
                            criticMultiplier = 1.5f;
                            CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.generalUI.damageOnPlayer.critHitPanel, FADEIN, 2.5f, FADEOUT);
                        }
                    }

                int enemyAttack = System.Array.Find(battleRepo.enemy.diamonst.data.generalData.stats,
                    (stat) => stat.name.Equals(_move.effects.physical.active ? "physicalAttack" : "elementalAttack")).value;

                float buffMultiplierAttack = _move.effects.physical.active ? multiplierBuff[buffLevelEnemy[(int) Stat.PhysicalAttack]] : multiplierBuff[buffLevelEnemy[(int) Stat.ElementalAttack]];
                float buffMultiplierDefense = _move.effects.physical.active ? multiplierBuff[buffLevelPlayer[(int) Stat.PhysicalDefense]] : multiplierBuff[buffLevelPlayer[(int) Stat.ElementalDefense]];

                if (debugMode) print("Enemy attack: " + enemyAttack + "\n");

                int playerDefense = System.Array.Find(battleRepo.player.diamonst.data.generalData.stats,
                    (stat) => stat.name.Equals(_move.effects.physical.active ? "physicalDefense" : "elementalDefense")).value;

                if (debugMode) print("Player defense: " + playerDefense + "\n");

                int moveDamage = _move.effects.physical.active ? _move.effects.physical.damage : _move.effects.elemental.damage;

                if (debugMode) print("Move damage: " + moveDamage + "\n");

                int enemyDamage = Mathf.RoundToInt((enemyAttack * buffMultiplierAttack * moveDamage) * multiplierType / (2 * playerDefense * buffMultiplierDefense) * criticMultiplier) +
                    Random.Range(-3, 4);

                if (debugMode) print("TOTAL DAMAGE: " + enemyDamage + "\n");

                if (multiplierType.Equals(1f))
                {
                    battleRepo.generalUI.damageOnPlayer.secondLine.SetActive(false);
                    battleRepo.generalUI.damageOnPlayer.weakOrPowerfulAttack.text = string.Empty;
                }
                else
                {
                    battleRepo.generalUI.damageOnPlayer.secondLine.SetActive(true);
                    battleRepo.generalUI.damageOnPlayer.weakOrPowerfulAttack.text = multiplierType > 1f ? "Powerful" : "Weak";
                }

                battleRepo.generalUI.damageOnPlayer.damageValue.text = " " + enemyDamage;

                // The player's damage reaction starts while the damage panel fades in.
                battleRepo.player.diamonst.gameObject.GetComponent<Animator>().Play("Damage");

                yield return CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.generalUI.damageOnPlayer.panel, FADEIN, 2.5f, FADEOUT);

                // damage that triggers bar animation
                if (battleRepo.player.diamonst.data.instanceData.currentHP - enemyDamage < 0) enemyDamage = battleRepo.player.diamonst.data.instanceData.currentHP;

                // Same move-status rules as in the player's attack, with the player's creature as
                // the defender.
                if (_move.effects.physical.active && _move.effects.status.active && _move.effects.status.lastsWholeDuel && battleRepo.player.diamonst.data.instanceData.status.Equals(StatusAlterations.None) && !battleRepo.player.diamonst.data.instanceData.ability.Equals(Ability.Immunity))
                {
                    nRandom = Random.Range(0, 101);
                    if (nRandom < _move.effects.status.statusProbability)
                    {
                        if (debugMode) Debug.Log("Enemy cause " + _move.effects.status.alteration.ToString().ToLower() + " to player\n");
                        battleRepo.player.diamonst.data.instanceData.status = _move.effects.status.alteration;
                        battleRepo.generalUI.playerStatus.text = _move.effects.status.alteration.ToString().ToLower();
                        CustomLibrary.UtilitiesUi.instance.ObjectActivation(_move.effects.status.alteration.Equals(StatusAlterations.Burnt) ? battleRepo.player.diamonstPanel.burnCanvasGroup : battleRepo.player.diamonstPanel.poisonCanvasGroup, FADEIN);
                        yield return CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.generalUI.playerStatusPanel, FADEIN, 1.4f, FADEOUT);
                    }
                }

                // Contact from the player creature's ability puts its status on the attacking
                // enemy.
                AbilityScriptable playerAbility = globalRepo.allAbilities[(int) battleRepo.player.diamonst.data.instanceData.ability];
                if (_move.effects.physical.active && playerAbility.contactEffect.isActive &&
                    battleRepo.enemy.diamonst.data.instanceData.status.Equals(StatusAlterations.None) &&
                    !battleRepo.enemy.diamonst.data.instanceData.ability.Equals(Ability.Immunity))
                {
                    nRandom = Random.Range(0, 101);
                    if (nRandom < playerAbility.contactEffect.statusCaused.statusProbability)
                    {
                        if (debugMode)
                            Debug.Log("CONTACT: " + battleRepo.player.diamonst.data.monsterName + " " + playerAbility.contactEffect.statusCaused.alteration + " by " +
                                battleRepo.enemy.diamonst.data.monsterName + "\n");
                        battleRepo.enemy.diamonst.data.instanceData.status = playerAbility.contactEffect.statusCaused.alteration;
                        CustomLibrary.UtilitiesUi.instance.ObjectActivation(playerAbility.contactEffect.statusCaused.alteration.Equals(StatusAlterations.Burnt) ? battleRepo.enemy.diamonstPanel.burnCanvasGroup : battleRepo.enemy.diamonstPanel.poisonCanvasGroup, FADEIN);
                        battleRepo.generalUI.enemyStatus.text = playerAbility.contactEffect.statusCaused.alteration.ToString();
                        yield return CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.generalUI.enemyStatusPanel, FADEIN, 1.4f, FADEOUT);
                    }
                }

                // Same bar animation and final HP write as in the player's attack, applied to the
                // player's panel.
                float playerTotalHp = System.Array.Find(battleRepo.player.diamonst.data.generalData.stats, (stat) => stat.name.Equals("totalHP")).value;
                float startFillAmount = battleRepo.player.diamonst.data.instanceData.currentHP / playerTotalHp;
                float targetFillAmount = (battleRepo.player.diamonst.data.instanceData.currentHP - enemyDamage) / playerTotalHp;
                if (targetFillAmount < 0f)
                    targetFillAmount = 0f;

                float step = 0f;
                while (step < 1f)
                {
                    step += Time.deltaTime / (startFillAmount - targetFillAmount + 0.5f);
                    battleRepo.player.diamonstPanel.currentHpBar.fillAmount = Mathf.Lerp(startFillAmount, targetFillAmount, step);
                    battleRepo.player.diamonstPanel.currentHp.text = (battleRepo.player.diamonst.data.instanceData.currentHP - Mathf.RoundToInt(enemyDamage * step)).ToString();
                    yield return null;
                }
                battleRepo.player.diamonst.data.instanceData.currentHP -= enemyDamage;
                battleRepo.player.diamonstPanel.currentHp.text = battleRepo.player.diamonst.data.instanceData.currentHP.ToString();
                battleRepo.player.diamonstPanel.currentHpBar.fillAmount = Mathf.InverseLerp(0f, playerTotalHp, battleRepo.player.diamonst.data.instanceData.currentHP);
                if (battleRepo.player.diamonst.data.instanceData.currentHP < 0) battleRepo.player.diamonst.data.instanceData.currentHP = 0;
            }
            else
            {
                // Dodge Enemy
                if (debugMode) print("Player dodge attack enemy\n");
                battleRepo.player.diamonst.gameObject.GetComponent<Animator>().Play("Dodge");
                CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.generalUI.playerDodgedPanel, FADEIN, 1.4f, FADEOUT);
                yield return new WaitForSeconds(FADEIN);

                Animator enemyAnimator = battleRepo.enemy.diamonst.gameObject.GetComponent<Animator>();
                enemyAnimator.Play(_move.moveName);
                yield return new WaitWhile(() => enemyAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
                yield return new WaitWhile(() => enemyAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < .95f);
            }

            // The enemy pays the move's cost on a hit and on a miss alike.
            battleRepo.enemy.diamonst.data.instanceData.currentMana -= _move.manaCost;
            battleRepo.enemy.diamonstPanel.currentManaValue.text = battleRepo.enemy.diamonst.data.instanceData.currentMana.ToString();
        }
    }

    /// <summary>
    /// Enemy counterpart of BuffDebuff_Player: positive levels raise the enemy's own array and
    /// negative ones lower the player's, with the same cap at 4 and floor at 0. It checks for a
    /// fainted enemy itself because the AI can return it directly, not only through Attack_EnemyAI.
    /// </summary>
    IEnumerator BuffDebuff_EnemyAI(MoveStats _move)
    {
        if (battleRepo.enemy.diamonst.data.instanceData.currentHP <= 0)
        {
            yield return CheckEndOrReplaceDiamonstCO_EnemyAI();
            yield break;
        }
        else
        {
            battleRepo.bottomPanelAttack.text = "James: " + battleRepo.enemy.diamonst.data.monsterName.ToString().ToUpper() +
                ", use " + _move.moveName.ToUpper() + "!";
            yield return CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.bottomPanelAttack.transform.parent.GetComponent<CanvasGroup>(), FADEIN, 2.5f, FADEOUT);
            yield return new WaitForSeconds(0.5f);

            Animator enemyAnimator = battleRepo.enemy.diamonst.gameObject.GetComponent<Animator>();
            enemyAnimator.Play(_move.moveName);
            yield return new WaitWhile(() => enemyAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
            yield return new WaitWhile(() => enemyAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < .95f);

            if (_move.effects.buffDebuff.buffLevel > 0)
            {
                if (debugMode) print("ENEMY BUFFS ITSELF\n");

                for (int i = 0; i < _move.effects.buffDebuff.influencedStats.Length; i++)
                {
                    int statIndex = (int) _move.effects.buffDebuff.influencedStats[i];
                    int nRandom = Random.Range(0, 101);
                    if (nRandom < _move.effects.buffDebuff.rate)
                    {
                        // Same room-to-cap rule as the player's buff, measured on the enemy's
                        // level.
                        int differenceMaxAndCurrentBuff = multiplierBuff.Length - 1 - buffLevelEnemy[statIndex];
                        if (_move.effects.buffDebuff.buffLevel <= differenceMaxAndCurrentBuff)
                        {
                            buffLevelEnemy[statIndex] += _move.effects.buffDebuff.buffLevel;
                            battleRepo.generalUI.buffDebuffOnEnemy.message.text = battleRepo.enemy.diamonst.data.monsterName + "'s " +
                                buffDebuffTexts[statIndex] + " increased by " + _move.effects.buffDebuff.buffLevel + (_move.effects.buffDebuff.buffLevel > 1 ? " levels" : " level");
                        }
                        else if (_move.effects.buffDebuff.buffLevel > differenceMaxAndCurrentBuff)
                        {
                            if (differenceMaxAndCurrentBuff == 0)
                            {
                                buffLevelEnemy[statIndex] = multiplierBuff.Length - 1;
                                battleRepo.generalUI.buffDebuffOnEnemy.message.text = battleRepo.enemy.diamonst.data.monsterName + "'s " +
                                    buffDebuffTexts[statIndex] + " has reached max level";
                            }
                            else
                            {
                                buffLevelEnemy[statIndex] = multiplierBuff.Length - 1;
                                battleRepo.generalUI.buffDebuffOnEnemy.message.text = battleRepo.enemy.diamonst.data.monsterName + "'s " +
                                    buffDebuffTexts[statIndex] + " increased by " + differenceMaxAndCurrentBuff + (differenceMaxAndCurrentBuff > 1 ? " levels" : " level");
                            }
                        }

                        RefreshGraphicBuffEnemy();
                        yield return CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.generalUI.buffDebuffOnEnemy.panel, FADEIN, 1.8f, FADEOUT);
                    }
                }
            }
            else if (_move.effects.buffDebuff.buffLevel < 0)
            {
                if (debugMode) print("ENEMY DEBUFFS PLAYER\n");

                for (int i = 0; i < _move.effects.buffDebuff.influencedStats.Length; i++)
                {
                    int statIndex = (int) _move.effects.buffDebuff.influencedStats[i];
                    int nRandom = Random.Range(0, 101);
                    if (nRandom < _move.effects.buffDebuff.rate)
                    {
                        int resultingBuffLevel = buffLevelPlayer[statIndex] + _move.effects.buffDebuff.buffLevel;

                        if (resultingBuffLevel >= 0)
                        {
                            buffLevelPlayer[statIndex] += _move.effects.buffDebuff.buffLevel;
                            battleRepo.generalUI.buffDebuffOnPlayer.message.text = battleRepo.player.diamonst.data.monsterName + "'s " +
                                buffDebuffTexts[statIndex] + " decreased by " + Mathf.Abs(_move.effects.buffDebuff.buffLevel) + (Mathf.Abs(_move.effects.buffDebuff.buffLevel) > 1 ? " levels" : " level");
                        }
                        else
                        {
                            buffLevelPlayer[statIndex] = 0;
                            if (buffLevelPlayer[statIndex] == 0)
                            {
                                battleRepo.generalUI.buffDebuffOnPlayer.message.text = battleRepo.player.diamonst.data.monsterName + "'s " +
                                    buffDebuffTexts[statIndex] + " has reached max level";
                            }
                            else
                            {
                                battleRepo.generalUI.buffDebuffOnPlayer.message.text = battleRepo.player.diamonst.data.monsterName + "'s " +
                                    buffDebuffTexts[statIndex] + " decreased by 1 level";
                            }
                        }

                        RefreshGraphicBuffPlayer();
                        yield return CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.generalUI.buffDebuffOnPlayer.panel, FADEIN, 1.8f, FADEOUT);
                    }
                }
            }
        }

        // Mana is deducted only for a move that was used; a fainted creature's move is not.
        battleRepo.enemy.diamonst.data.instanceData.currentMana -= _move.manaCost;
        battleRepo.enemy.diamonstPanel.currentManaValue.text = battleRepo.enemy.diamonst.data.instanceData.currentMana.ToString();
    }

    /// <summary>
    /// Enemy pass. A fainted enemy is resolved through CheckEndOrReplaceDiamonstCO_EnemyAI;
    /// otherwise only an announcement is shown.
    /// </summary>
    IEnumerator Skip_EnemyAI()
    {
        if (battleRepo.enemy.diamonst.data.instanceData.currentHP <= 0)
        {
            yield return CheckEndOrReplaceDiamonstCO_EnemyAI();
        }
        else
        {
            if (debugMode) print("ENEMY SKIP TURN\n");
            battleRepo.bottomPanelAttack.text = battleRepo.enemy.diamonst.data.monsterName.ToString().ToUpper() + " skipped the turn!";
            yield return CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.bottomPanelAttack.transform.parent.GetComponent<CanvasGroup>(), FADEIN, 1.8f, FADEOUT);
        }
    }

    /// <summary>
    /// The enemy's voluntary switch: it announces the recall, then swaps through ReplaceDiamonstCO.
    /// It sets no move speed, so the enemy's turn speed is its base speed alone.
    /// </summary>
    IEnumerator Substitution_EnemyAI(MonsterData _newDiamonst)
    {
        battleRepo.bottomPanelAttack.text = "James: " + battleRepo.enemy.diamonst.data.monsterName.ToString().ToUpper() + ", get back!";
        yield return CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.bottomPanelAttack.transform.parent.GetComponent<CanvasGroup>(), FADEIN, 1.8f, FADEOUT);
        yield return new WaitForSeconds(0.4f);

        yield return StartCoroutine(ReplaceDiamonstCO(_newDiamonst, battleRepo.enemy.diamonstSpace));
    }

    IEnumerator CheckEndOrReplaceDiamonstCO_EnemyAI()
    {
        // A victory already resolved is neither counted nor awaited again.
        if (duelIsFinished) yield break;
        if (debugMode) print("Enemy is exausted\n");

        // Death plays right away, while the alive list is still being read.
        Animator enemyAnimator = battleRepo.enemy.diamonst.gameObject.GetComponent<Animator>();
        enemyAnimator.SetBool("IsDead", true);
        enemyAnimator.Play("Death");

        // Each returned entry is used as an index into enemyData.currentTeam when the substitute
        // is chosen.
        List<int> indexesOfAliveDiamonsts = FindObjectOfType<Enemy>().GetIndexesOfAliveDiamonsts();

        if (indexesOfAliveDiamonsts.Count.Equals(0))
        {
            yield return new WaitWhile(() => enemyAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
            yield return new WaitWhile(() => enemyAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < .95f);
            yield return new WaitForSeconds(0.5f);

            // The win is counted before the wait for the victory button.
            playerData.duelWon++;

            CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.generalUI.victoryPanel, FADEIN);
            CustomLibrary.UtilitiesUi.instance.ObjectScalingIn(battleRepo.generalUI.victoryPanel.gameObject, SCALEIN);
            yield return new WaitUntil(() => hasClicked);
            hasClicked = false;
            duelIsFinished = true;

            // Only the AR scene clears its AR state and loads the main menu here.
            if (battleRepo.magicArTrick.gameObject.scene.name == SceneNames.TrainingDuelAR.ToString())
            {
                CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.magicArTrick, 0f);
                Camera mainCamera = Camera.main.gameObject.GetComponent<CameraManager>().HandleMagicTrick();
                canvas.worldCamera = mainCamera;
                UDTScaleHierarchyFixer.udtType = UdtInstance.none;
                EventManager.instance.Invoke(TopicNames.ClearingArDataset.ToString());
                CustomLibrary.UtilitiesGen.instance.LoadScene(SceneNames.MainMenu);
            }
            yield break;
        }

        yield return new WaitWhile(() => enemyAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
        yield return new WaitWhile(() => enemyAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < .95f);
        yield return new WaitForSeconds(0.5f);

        // Random.Range with int bounds excludes the upper bound, so any listed index can be drawn
        // and none past the end.
        int nRandom = Random.Range(0, indexesOfAliveDiamonsts.Count);
        yield return StartCoroutine(Substitution_EnemyAI(enemyData.currentTeam[indexesOfAliveDiamonsts[nRandom]]));
    }

    /// <summary>
    /// Picks a damaging move from the list GetSortedMovesWithDamage returns for the current mana,
    /// favouring the first entry with a chance tied to settings.enemyAI.intelligence. It records
    /// the move's speed in enemyMoveSpeed and returns an unstarted Attack_EnemyAI. It has no yield,
    /// so it runs fully when called, not when the returned enumerator starts.
    /// </summary>
    IEnumerator EvaluateMoveCO_EnemyAI()
    {
        MoveStats[] orderedMove = FindObjectOfType<GlobalRepo>()
            .GetSortedMovesWithDamage(battleRepo.enemy.diamonst.data.generalData.moves, battleRepo.enemy.diamonst.data.instanceData.currentMana);

        int[] moveThresholds = new int[orderedMove.Length];

        // No affordable move means a skip. A count above four reaches the error log and returns
        // null.
        switch (orderedMove.Length)
        {
            // Skip case
            case 0: return Skip_EnemyAI();

            // enemy Default Move Case
            case 1:
                enemyMoveSpeed = orderedMove[0].speed;
                return Attack_EnemyAI(orderedMove[0]);

            case 2:
                // Example with intelligence 70: rolls 0 to 70 (71 of 101) take the first move and
                // rolls 71 to 100 take the second.
                int nRandom = Random.Range(0, 101);

                if (nRandom >= 0 && nRandom <= battleRepo.settings.enemyAI.intelligence)
                {
                    enemyMoveSpeed = orderedMove[0].speed;
                    return Attack_EnemyAI(orderedMove[0]);
                }

                if (nRandom > battleRepo.settings.enemyAI.intelligence && nRandom <= 100)
                {
                    enemyMoveSpeed = orderedMove[1].speed;
                    return Attack_EnemyAI(orderedMove[1]);
                }

                break;
            case 3:
                // Example with intelligence 60: 100 − 60 = 40, half is 20, half again is 10,
                // giving move 1 the rolls up to thresholds[1] = 60 + 30 = 90 and move 2 the last 10.
                moveThresholds[0] = (int) battleRepo.settings.enemyAI.intelligence;

                int moveThreshold_1 = 100 - moveThresholds[0];
                int moveThreshold_2 = moveThreshold_1 / 2;
                int moveThreshold_3 = moveThreshold_2 / 2;

                moveThresholds[1] = moveThresholds[0] + moveThreshold_2 + moveThreshold_3;
                moveThresholds[2] = moveThreshold_2 - moveThreshold_3;

                // This roll runs from 1 to 100, not from 0 to 100, so move 1 gets intelligence - 1
                // rolls.
                int n = Random.Range(1, 101);

                if (n >= 0 && n < battleRepo.settings.enemyAI.intelligence)
                {
                    enemyMoveSpeed = orderedMove[0].speed;
                    return Attack_EnemyAI(orderedMove[0]);
                }

                if (n >= battleRepo.settings.enemyAI.intelligence && n <= moveThresholds[1])
                {
                    enemyMoveSpeed = orderedMove[1].speed;
                    return Attack_EnemyAI(orderedMove[1]);
                }

                if (n > moveThresholds[1] && n <= 100)
                {
                    enemyMoveSpeed = orderedMove[2].speed;
                    return Attack_EnemyAI(orderedMove[2]);
                }

                break;
            case 4:
                // Example with intelligence 60: 40 / 3 = 13 and 13 / 2 = 6, giving bands of 19, 13
                // and 7 rolls, so thresholds 79 and 92 end the bands of moves 1 and 2.
                moveThresholds[0] = (int) battleRepo.settings.enemyAI.intelligence;

                int threshold_1 = 100 - moveThresholds[0];
                int threshold_2 = threshold_1 / 3;
                int threshold_3 = threshold_2 / 2;

                moveThresholds[1] = moveThresholds[0] + threshold_2 + threshold_3;
                moveThresholds[2] = moveThresholds[1] + threshold_2;
                moveThresholds[3] = threshold_2 - threshold_3;

                int n2 = Random.Range(1, 101);

                if (n2 >= 0 && n2 < battleRepo.settings.enemyAI.intelligence)
                {
                    enemyMoveSpeed = orderedMove[0].speed;
                    return Attack_EnemyAI(orderedMove[0]);
                }

                if (n2 >= battleRepo.settings.enemyAI.intelligence && n2 < moveThresholds[1])
                {
                    enemyMoveSpeed = orderedMove[1].speed;
                    return Attack_EnemyAI(orderedMove[1]);
                }

                if (n2 >= moveThresholds[1] && n2 <= moveThresholds[2])
                {
                    enemyMoveSpeed = orderedMove[2].speed;
                    return Attack_EnemyAI(orderedMove[2]);
                }

                if (n2 > moveThresholds[2] && n2 <= 100)
                {
                    enemyMoveSpeed = orderedMove[3].speed;
                    return Attack_EnemyAI(orderedMove[3]);
                }

                break;
        }

        // Reached when more than four moves come back, or when no band matched the roll.
        Debug.LogError("Error: moves are more than four\n");

        return null;
    }

    /// <summary>
    /// Decides the enemy's action for the turn and returns it unstarted. It attacks when the player
    /// creature is low, may switch to a member with a better type matchup, and otherwise weighs its
    /// strongest move, a skip to save mana or a useful buff or debuff. It has no yield, so every
    /// choice and enemyMoveSpeed are fixed when FightPhaseCO calls it.
    /// </summary>
    IEnumerator EvaluationPhase_EnemyAI()
    {
        // Punto 0 - AI vede player.currentHP per fare pensieri strategici
        // Se l'hp del diamonst del player è al di sotto del x% il nemico deve attaccare
        MonsterData diamonstInFight = battleRepo.player.diamonst.data;

        // Integer math gives 30% of totalHP. Example: 120 gives 36, so the enemy attacks at once
        // while the player creature has 35 HP or less.
        int thresholdDanger = System.Array.Find(diamonstInFight.generalData.stats, (stat) => stat.name.Equals("totalHP")).value * 30 / 100;

        if (diamonstInFight.instanceData.currentHP < thresholdDanger)
        {
            print("Player is dying, Enemy chooses to attack\n");
            return EvaluateMoveCO_EnemyAI();
        }

        // Punto 1 - AI vede il tipo dello player.diamonst currentState per vedere le debolezze
        ElementalType currentDiamonstPlayerType = battleRepo.player.diamonst.data.generalData.info.firstType;
        ElementalType currentDiamonstEnemyType = battleRepo.enemy.diamonst.data.generalData.info.firstType;

        // Punto 2 - Prende la relationship fra il tipo dello player.diamonst e tutti i tipi dei diamonsts nemici, e poi prende il relationship max

        // Punto 2.1 - deve cercare di trovarne altri (se ne possiede) con un tipo migliore rispetto al current (quindi con relationship più grande)
        // esempio: se l'enemy ha un team di tre diamonst con tipo fuoco, acqua, elettro e lo player ha un diamonst di tipo terra, 
        // in base all'IA posso derivare se è il caso di cambiare diamonst, un vantaggio un po' strategico (qui non conviene cambiare)

        float[] typeMultipliers = new float[FindObjectOfType<Enemy>().GetNumberOfTeam(enemyData.currentTeam)];
        // typeMultipliers gets one slot per member counted by GetNumberOfTeam, each holding that
        // member's first type against the player's type. Its indexes match enemyData.currentTeam.
        List<int> indexesOfAliveDiamonsts = FindObjectOfType<Enemy>().GetIndexesOfAliveDiamonsts();

        for (int i = 0; i < typeMultipliers.Length; i++)
        {
            typeMultipliers[i] = EventManager.instance.InvokeFuncPred<float, ElementalType, ElementalType>(
                TopicNames.GetRelationshipMultiplier.ToString(),
                enemyData.currentTeam[i].generalData.info.firstType,
                currentDiamonstPlayerType
            );
        }

        // The result is the largest value in typeMultipliers.
        float maxMultiplier = System.Array.Find(typeMultipliers, (t) => t.Equals(Mathf.Max(typeMultipliers)));

        float myDiamonstPlayerRelationshipMultiplier = EventManager.instance.InvokeFuncPred<float, ElementalType, ElementalType>(
            TopicNames.GetRelationshipMultiplier.ToString(),
            currentDiamonstEnemyType,
            currentDiamonstPlayerType
        );

        Debug.Log("Current diamonst multiplier: " + myDiamonstPlayerRelationshipMultiplier + "\nMax multiplier founded: " + maxMultiplier);

        // Controlla substitution
        if (myDiamonstPlayerRelationshipMultiplier < 1f && myDiamonstPlayerRelationshipMultiplier < maxMultiplier)
        {
            // A switch is considered only when the current matchup is below ×1 and some member
            // does better. A roll from 0 to intelligence then allows it.
            int nRandom = Random.Range(0, 101);
            // Random yes substitution 
            if (nRandom >= 0 && nRandom <= battleRepo.settings.enemyAI.intelligence)
            {
                List<int> indexList = new List<int>();

                for (int i = 0; i < typeMultipliers.Length; i++)
                {
                    // Members within 0.1 of the best multiplier count as equally good, which
                    // absorbs float rounding.
                    if (System.Math.Abs(typeMultipliers[i] - maxMultiplier) < 0.1f)
                    {
                        indexList.Add(i);
                    }
                }

                if (debugMode)
                {
                    string multipliersLog = "Multipliers is: ";

                    for (int i = 0; i < typeMultipliers.Length; i++)
                    {
                        multipliersLog += typeMultipliers[i] + (i != typeMultipliers.Length - 1 ? ", " : "\n");
                    }

                    multipliersLog = indexList.Where((t, i) => !i.Equals(indexList.Count)).Aggregate(multipliersLog + "Indexes of max multiplier: ", (current, t) => current + (t + ", "));
                    Debug.Log(multipliersLog);
                }

                // Only members in the alive list can be chosen, and one of them is picked at
                // random.
                List<int> listFiltered = indexList.Where(diamonstIndex => indexesOfAliveDiamonsts.Contains(diamonstIndex)).ToList();
                if (listFiltered.Count > 0)
                {
                    int indexOfSubstitionDiamonst = listFiltered[Random.Range(0, listFiltered.Count)];

                    MonsterData newMonster = enemyData.currentTeam[indexOfSubstitionDiamonst];

                    if (debugMode) Debug.Log("Enemy substitutes " + battleRepo.enemy.diamonst.data.monsterName + " with " + newMonster.monsterName + "\n");

                    return Substitution_EnemyAI(newMonster);
                }
                // Without an alive candidate, control falls through to the attack logic below.
                Debug.Log("Substitution evaluated but no diamonsts valuable for substitution are alive");
            }
            Debug.Log("Enemy substitution: NO (Random Choice)\n");
        }
        else if (debugMode) Debug.Log("Enemy substitution: NO\n");

        // Attack

        if (ManaRequestIsEnough())
        {
            // ManaRequest is enough currently

            int currentMana = battleRepo.enemy.diamonst.data.instanceData.currentMana;

            // GetMoveWithMaxDamage is passed 100 and not the current mana, so affordability is
            // checked on its own below.
            MoveStats moveMaxDamage = globalRepo.GetMoveWithMaxDamage(battleRepo.enemy.diamonst.data.generalData.moves, 100);
            if (debugMode) Debug.Log(moveMaxDamage.moveName + " is the most powerful move of enemy diamonst\n");

            // Current mana can perform the most powerful attack
            if (currentMana >= moveMaxDamage.manaCost)
            {
                // Example with intelligence 70: 71 of 101 rolls use the strongest move right away.
                int nRandom = Random.Range(0, 101);

                // Perform most powerful attack
                if (nRandom <= battleRepo.settings.enemyAI.intelligence)
                {
                    Debug.Log("Best move possible AI success with enough mana for the most powerful move\n");

                    enemyMoveSpeed = moveMaxDamage.speed;
                    return Attack_EnemyAI(moveMaxDamage);
                }

                // Moves without damage that current mana allows are the buff and debuff
                // candidates.
                MoveStats[] moveBuffDebuff = globalRepo.GetNoDamageMoves(battleRepo.enemy.diamonst.data.generalData.moves,
                    battleRepo.enemy.diamonst.data.instanceData.currentMana);
                Debug.Log("Number of buff and debuffs found " + moveBuffDebuff.Length + "\n");

                // If there's at least one buff or debuff
                if (moveBuffDebuff.Length > 0)
                {
                    int n = Random.Range(0, 101);

                    // Perform Attack
                    if (n <= battleRepo.settings.enemyAI.intelligence)
                    {
                        Debug.Log("Best move possible AI failed, Damage Move AI Success with enough mana for the most powerful move\n");

                        return EvaluateMoveCO_EnemyAI();
                    }

                    Debug.Log("Best move possible AI failed, Damage Move AI failed, valuating Buff with enough mana for the most powerful move\n");

                    // Valutate Buff/Debuff
                    List<MoveStats> buffDebuffMovesAdmitted = new List<MoveStats>();

                    // A candidate is admitted when at least one of its stats can still change. A
                    // buff needs the enemy's level below 4, and a debuff needs the player's level
                    // to stay at 0 or above. Example: a -2 debuff on a player level of 1 gives -1,
                    // so that stat does not admit the move.
                    foreach (MoveStats move in moveBuffDebuff)
                    {
                        int buffDebuffLevel = move.effects.buffDebuff.buffLevel;
                        foreach (Stat statInfluenced in move.effects.buffDebuff.influencedStats)
                        {
                            int iStat = (int) statInfluenced;
                            if (buffDebuffLevel > 0)
                            {
                                int difMax = multiplierBuff.Length - 1 - buffLevelEnemy[iStat];
                                if (difMax > 0)
                                {
                                    buffDebuffMovesAdmitted.Add(move);
                                    break;
                                }
                            }
                            else if (buffDebuffLevel < 0)
                            {
                                int difMin = buffLevelPlayer[iStat] + buffDebuffLevel;
                                if (difMin >= 0)
                                {
                                    buffDebuffMovesAdmitted.Add(move);
                                    break;
                                }
                            }
                        }
                    }

                    Debug.Log(buffDebuffMovesAdmitted.Count + "\n");

                    if (buffDebuffMovesAdmitted.Count > 0)
                    {
                        Debug.Log("Buff evaluated with success with enough mana for the most powerful move\n");

                        MoveStats chosenMove = buffDebuffMovesAdmitted[Random.Range(0, buffDebuffMovesAdmitted.Count)];
                        enemyMoveSpeed = chosenMove.speed;
                        return BuffDebuff_EnemyAI(chosenMove);
                    }
                    Debug.Log("Buff evaluated with no success with enough mana for the most powerful move\n");
                }

                Debug.Log("Ai total fail but no buff debuff valuable with enough mana for the most powerful move\n");

                // With no admissible buff, the AI falls back to an ordinary damaging pick.
                return EvaluateMoveCO_EnemyAI();
            }

            // At the next turn the player could have enough mana per turn for the most powerful attack
            int manaPerTurn =
                System
                    .Array.Find(battleRepo.enemy.diamonst.data.generalData.stats,
                        (stat) => stat.name.Equals("manaPerTurn"))
                    .value;

            // The lookup above finds the first stat named manaPerTurn.
            if (debugMode && !manaPerTurn.Equals(0))
            {
                Debug.Log("Mana Per Turn stat found\n");
                Debug.Log("Enemy mana per turn is: " + manaPerTurn + "\n");
            }

            // Saving up is considered when one turn of regeneration reaches the cost and current
            // mana is at most twice the cost. Example: 20 mana, 10 per turn and cost 25 give 30 ≥
            // 25 and 20 ≤ 50. A coin flip then decides whether to weigh saving; on tails control
            // falls through to the block below.
            if (currentMana + manaPerTurn >= moveMaxDamage.manaCost && currentMana <= moveMaxDamage.manaCost * 2)
            {
                if (Random.Range(0, 2).Equals(0))
                {
                    int n = Random.Range(0, 101);

                    // A roll below intelligence makes the enemy skip now so it can afford the
                    // strongest move next turn.
                    if (n >= 0 && n < battleRepo.settings.enemyAI.intelligence)
                    {
                        if (debugMode)
                            Debug.Log("Next turn enemy could attack with most powerful move.\nEnemy SKIP this turn.\n");
                        return Skip_EnemyAI();
                    }

                    MoveStats[] moveBuffDebuff = globalRepo.GetNoDamageMoves(battleRepo.enemy.diamonst.data.generalData.moves,
                        battleRepo.enemy.diamonst.data.instanceData.currentMana);
                    Debug.Log("Number of buff and debuffs found with enough mana for best move even next turn but not this one " +
                        moveBuffDebuff.Length + "\n");

                    // If there's at least one buff or debuff
                    if (moveBuffDebuff.Length > 0)
                    {
                        int n2 = Random.Range(0, 101);

                        if (n2 <= battleRepo.settings.enemyAI.intelligence)
                        {
                            Debug.Log(
                                "Best move possible AI success with enough mana for best move even next turn but not this oneo\n");
                            return EvaluateMoveCO_EnemyAI();
                        }

                        Debug.Log(
                            "Best move possible AI failed with enough mana for best move even next turn but not this one\nEvaluating Buff\n");
                        // Valuate Buff/Debuff
                        List<MoveStats> buffDebuffMovesAdmitted = new List<MoveStats>();

                        foreach (MoveStats move in moveBuffDebuff)
                        {
                            int buffDebuffLevel = move.effects.buffDebuff.buffLevel;
                            foreach (Stat statInfluenced in move.effects.buffDebuff.influencedStats)
                            {
                                int iStat = (int) statInfluenced;
                                if (buffDebuffLevel > 0)
                                {
                                    int difMax = multiplierBuff.Length - 1 - buffLevelEnemy[iStat];
                                    if (difMax > 0)
                                    {
                                        buffDebuffMovesAdmitted.Add(move);
                                        break;
                                    }
                                }
                                else if (buffDebuffLevel < 0)
                                {
                                    int difMin = buffLevelPlayer[iStat] + buffDebuffLevel;
                                    if (difMin >= 0)
                                    {
                                        buffDebuffMovesAdmitted.Add(move);
                                        break;
                                    }
                                }
                            }
                        }

                        Debug.Log(buffDebuffMovesAdmitted.Count + "\n");

                        if (buffDebuffMovesAdmitted.Count > 0)
                        {
                            Debug.Log(
                                "Buff evaluated with success with enough mana for best move even next turn but not this one\n");
                            MoveStats chosenMove = buffDebuffMovesAdmitted[Random.Range(0, buffDebuffMovesAdmitted.Count)];
                            enemyMoveSpeed = chosenMove.speed;
                            return BuffDebuff_EnemyAI(chosenMove);
                        }
                    }

                    Debug.Log(
                        "Ai total fail but no buff debuff valuable with enough mana for best move even next turn but not this one\n");
                    return EvaluateMoveCO_EnemyAI();
                }
            }

            // Not enough mana at the next turn

            {
                // Reached when saving was not possible or the coin flip declined it; the same
                // candidate rules as above apply.
                MoveStats[] moveBuffDebuff = globalRepo.GetNoDamageMoves(battleRepo.enemy.diamonst.data.generalData.moves,
                    battleRepo.enemy.diamonst.data.instanceData.currentMana);
                Debug.Log("Number of buff and debuffs found with not enough mana for best move even next turn " +
                    moveBuffDebuff.Length + "\n");

                // If there's at least one buff or debuff
                if (moveBuffDebuff.Length > 0)
                {
                    int n = Random.Range(0, 101);

                    // Perform Attack
                    if (n <= battleRepo.settings.enemyAI.intelligence)
                    {
                        Debug.Log(
                            "Best move possible AI success with not enough mana for the most powerful move for the next turn too\n");
                        return EvaluateMoveCO_EnemyAI();
                    }

                    Debug.Log(
                        "Best move possible AI failed with not enough mana for the most powerful move for the next turn too\nEvaluating Buff\n");

                    // Valutate Buff/Debuff
                    List<MoveStats> buffDebuffMovesAdmitted = new List<MoveStats>();

                    foreach (MoveStats move in moveBuffDebuff)
                    {
                        int buffDebuffLevel = move.effects.buffDebuff.buffLevel;
                        foreach (Stat statInfluenced in move.effects.buffDebuff.influencedStats)
                        {
                            int iStat = (int) statInfluenced;

                            if (buffDebuffLevel > 0)
                            {
                                int difMax = multiplierBuff.Length - 1 - buffLevelEnemy[iStat];
                                if (difMax > 0)
                                {
                                    buffDebuffMovesAdmitted.Add(move);
                                    break;
                                }
                            }
                            else if (buffDebuffLevel < 0)
                            {
                                int difMin = buffLevelPlayer[iStat] + buffDebuffLevel;
                                if (difMin >= 0)
                                {
                                    buffDebuffMovesAdmitted.Add(move);
                                    break;
                                }
                            }

                            if (debugMode) Debug.Log(buffDebuffLevel + " " + buffLevelEnemy[iStat] + "\n");
                        }
                    }

                    if (debugMode) Debug.Log(buffDebuffMovesAdmitted.Count + "\n");

                    if (buffDebuffMovesAdmitted.Count > 0)
                    {
                        if (debugMode)
                            Debug.Log("Buff evaluated with success with no mana next turn for best possible move\n");

                        MoveStats chosenMove = buffDebuffMovesAdmitted[Random.Range(0, buffDebuffMovesAdmitted.Count)];
                        enemyMoveSpeed = chosenMove.speed;
                        return BuffDebuff_EnemyAI(chosenMove);
                    }
                }

                if (debugMode)
                    Debug.Log(
                        "Ai total fail but no buff debuff valuable with not enough mana next turn for best possible move\n");

                return EvaluateMoveCO_EnemyAI();
            }
        }

        // Reached only when no move costs less than the current mana.
        if (debugMode) Debug.Log("Everything Failed, just skipping turn");

        return Skip_EnemyAI();
    }

    /// <summary>
    /// Puts a creature on one side. It removes the old model, resets that side's status icons and
    /// pre-turn flag, spawns the new model under the space and attaches a Monster holding the data.
    /// It then resets levels, refreshes panels and, outside deployment, runs the new creature's
    /// ability.
    /// </summary>
    IEnumerator ReplaceDiamonstCO(MonsterData _newDiamonst, Transform _space)
    {
        // Destroy takes effect at the end of the frame, so child indexes stay stable during this
        // loop. Children carrying the one name tested here are kept.
        if (_space.childCount > 0)
            for (int i = 0; i < _space.childCount; i++)
                if (!_space.GetChild(i).name.Equals("James"))
                    Destroy(_space.GetChild(i).gameObject);

        // The side is told apart by comparing the given space with each side's diamonstSpace.
        if (_space == battleRepo.player.diamonstSpace)
        {
            battleRepo.player.diamonstPanel.poisonCanvasGroup.alpha = 0f;
            battleRepo.player.diamonstPanel.burnCanvasGroup.alpha = 0f;
            playerPreTurnAbilityJustUsed = false;
            CustomLibrary.UtilitiesUi.instance.ObjectDeActivation(battleRepo.player.diamonstPanel.globalPanel, 0f, FADEOUT);
            yield return new WaitForSeconds(1f);
            CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.player.diamonstPanel.globalPanel, FADEIN);
        }
        else if (_space == battleRepo.enemy.diamonstSpace)
        {
            battleRepo.enemy.diamonstPanel.poisonCanvasGroup.alpha = 0f;
            battleRepo.enemy.diamonstPanel.burnCanvasGroup.alpha = 0f;
            enemyPreTurnAbilityJustUsed = false;
            CustomLibrary.UtilitiesUi.instance.ObjectDeActivation(battleRepo.enemy.diamonstPanel.globalPanel, 0f, FADEOUT);
            // The announcement text is set before the one-second pause and faded in after it.
            battleRepo.bottomPanelAttack.text = "James: Go " + _newDiamonst.monsterName.ToString().ToUpper() + "!";
            yield return new WaitForSeconds(1f);
            CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.enemy.diamonstPanel.globalPanel, FADEIN);
            CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.bottomPanelAttack.transform.parent.GetComponent<CanvasGroup>(), FADEIN, 1.5f, FADEOUT);
        }

        int diamonstToSpawnID = _newDiamonst.generalData.info.baseId;
        // The model comes from globalRepo.allMonster, indexed by the creature's baseId.
        Transform newModel = Instantiate(globalRepo.allMonster[diamonstToSpawnID].myModel).transform;
        // Instantiate appends (Clone) to the copy's name, and this removes it.
        newModel.name = newModel.name.Replace("(Clone)", string.Empty);
        newModel.SetParent(_space);
        // The assignment runs right to left: localPosition becomes zero, and the same zero vector
        // then sets localEulerAngles.
        newModel.localEulerAngles = newModel.localPosition = Vector3.zero;
        // In the AR scene rotation and scale are reset as well, so the model matches its anchor.
        if (SceneController.GetSceneName() == SceneNames.TrainingDuelAR.ToString())
        {
            newModel.localRotation = Quaternion.identity;
            newModel.localScale = Vector3.one;
        }

        // A Monster component added at runtime carries this creature's MonsterData; the side's
        // diamonst field points to it from here on.
        Monster newDiamonstData = newModel.gameObject.AddComponent<Monster>();
        newDiamonstData.data = _newDiamonst;
        if (newModel.parent.Equals(battleRepo.player.diamonstSpace))
        {
            battleRepo.player.diamonst = newDiamonstData;
            // The reset must come before InitializeDictionaries because it replaces the array. The
            // dictionary is rebuilt only after deployment has filled it once.
            ResetLogicBuffPlayer();
            if (monsterBuffDictionary.Count > 0) InitializeDictionaries();
            RefreshGraphicBuffPlayer();
            InitializeMovesButtons();
            SetPlayerPanels();
            // During deployment the sequences check abilities themselves once both creatures are
            // placed. Here the ability coroutine is started, not waited for, so it runs alongside
            // the rest of the swap.
            if (!currentPhase.Equals(CombatPhase.Deploy))
                StartCoroutine(CheckAbility(battleRepo.player.diamonst));
            // Raised last, after buttons and panels are ready, so a waiting forced-switch branch
            // resumes with a usable creature.
            diamonstReplacementInputSent = true;
        }
        else
        {
            // The enemy side mirrors the player side but has no move buttons and raises no flag.
            battleRepo.enemy.diamonst = newDiamonstData;
            ResetLogicBuffEnemy();
            if (monsterBuffDictionary.Count > 0) InitializeDictionaries();
            RefreshGraphicBuffEnemy();
            SetEnemyPanels();
            if (!currentPhase.Equals(CombatPhase.Deploy))
                StartCoroutine(CheckAbility(battleRepo.enemy.diamonst));
        }

        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// Applies the creature's ability when its combatPhase equals currentPhase, and pre-turn
    /// abilities fire once per stay on the field. A buff or debuff ability may need HP below a
    /// share of totalHP. It then changes stat levels (its own for target Player, the opponent's for
    /// target Enemy) or adds crit points to the opponent's moves.
    /// </summary>
    IEnumerator CheckAbility(Monster _selectedDiamonst)
    {
        int indexAbility = (int) _selectedDiamonst.data.instanceData.ability;
        AbilityScriptable ability = globalRepo.allAbilities[indexAbility];

        if (!ability.combatPhase.Equals(currentPhase))
        {
            if (debugMode) Debug.Log(_selectedDiamonst.data.monsterName + " ability is not compatibility to current phase\n");
            yield break;
        }

        if (ability.combatPhase.Equals(CombatPhase.PreTurn))
        {
            // The JustUsed flags are set only by the stat branch below and cleared by
            // ReplaceDiamonstCO.
            if (_selectedDiamonst.Equals(battleRepo.player.diamonst) && playerPreTurnAbilityJustUsed)
            {
                if (debugMode) Debug.Log(battleRepo.player.diamonst.data.monsterName + " has just used your pre-turn ability\n");
                yield break;
            }

            if (_selectedDiamonst.Equals(battleRepo.enemy.diamonst) && enemyPreTurnAbilityJustUsed)
            {
                if (debugMode) Debug.Log(battleRepo.enemy.diamonst.data.monsterName + " has just used your pre-turn ability\n");
                yield break;
            }
        }

        if (ability.buffDebuffEffect.isActive)
        {
            if (ability.buffDebuffEffect.isConditional)
            {
                // The condition holds only while HP is below the threshold share. Example:
                // threshold 30 and totalHP 200 give 60, so the ability fires at 59 HP but not at
                // 60.
                if (_selectedDiamonst.data.instanceData.currentHP >=
                    ability.buffDebuffEffect.hpActivationThreshold / 100f *
                    System.Array.Find(_selectedDiamonst.data.generalData.stats, (x) => x.name == "totalHP").value)
                {
                    if (debugMode) Debug.Log("Ability condition is false\n");
                    yield break;
                }

                if (debugMode) Debug.Log("Ability condition is true\n");
            }

            if (ability.buffDebuffEffect.MonsterBuffType.isActive)
            {
                for (int i = 0; i < ability.buffDebuffEffect.MonsterBuffType.stats.Length; i++)
                {
                    int statIndex = (int) ability.buffDebuffEffect.MonsterBuffType.stats[i];

                    if (ability.buffDebuffEffect.target.Equals(Characters.Player))
                    {
                        // Changing array elements does not change the dictionary, so the foreach
                        // can go on; the key match picks the caster's own array.
                        foreach (KeyValuePair<MonsterData, int[]> couple in monsterBuffDictionary)
                        {
                            if (couple.Key.Equals(_selectedDiamonst.data))
                            {
                                // Same cap at level 4 and the same messages as buff moves; the
                                // message goes to whichever side the caster is on.
                                int differenceMaxAndCurrentBuff = multiplierBuff.Length - 1 - couple.Value[statIndex];
                                if (ability.buffDebuffEffect.MonsterBuffType.buffLevel <= differenceMaxAndCurrentBuff)
                                {
                                    couple.Value[statIndex] += ability.buffDebuffEffect.MonsterBuffType.buffLevel;

                                    if (_selectedDiamonst.Equals(battleRepo.enemy.diamonst))
                                    {
                                        battleRepo.generalUI.buffDebuffOnEnemy.message.text = battleRepo.enemy.diamonst.data.monsterName + "'s " +
                                            buffDebuffTexts[statIndex] + " increased by " + ability.buffDebuffEffect.MonsterBuffType.buffLevel +
                                            (ability.buffDebuffEffect.MonsterBuffType.buffLevel > 1 ? " levels" : " level");
                                        yield return CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.generalUI.buffDebuffOnEnemy.panel, FADEIN, 1.4f, FADEOUT);
                                        RefreshGraphicBuffEnemy();
                                    }
                                    else
                                    {
                                        battleRepo.generalUI.buffDebuffOnPlayer.message.text = battleRepo.player.diamonst.data.monsterName + "'s " +
                                            buffDebuffTexts[statIndex] + " increased by " + ability.buffDebuffEffect.MonsterBuffType.buffLevel +
                                            (ability.buffDebuffEffect.MonsterBuffType.buffLevel > 1 ? " levels" : " level");
                                        yield return CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.generalUI.buffDebuffOnPlayer.panel, FADEIN, 1.4f, FADEOUT);
                                        RefreshGraphicBuffPlayer();
                                    }
                                }
                                else if (ability.buffDebuffEffect.MonsterBuffType.buffLevel > differenceMaxAndCurrentBuff)
                                {
                                    if (differenceMaxAndCurrentBuff == 0)
                                    {
                                        couple.Value[statIndex] = multiplierBuff.Length - 1;

                                        if (_selectedDiamonst.Equals(battleRepo.enemy.diamonst))
                                        {
                                            battleRepo.generalUI.buffDebuffOnEnemy.message.text = battleRepo.enemy.diamonst.data.monsterName + "'s " +
                                                buffDebuffTexts[statIndex] + " has reached max level";
                                            yield return CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.generalUI.buffDebuffOnEnemy.panel, FADEIN, 1.4f, FADEOUT);
                                            RefreshGraphicBuffEnemy();
                                        }
                                        else
                                        {
                                            battleRepo.generalUI.buffDebuffOnPlayer.message.text = battleRepo.player.diamonst.data.monsterName + "'s " +
                                                buffDebuffTexts[statIndex] + " has reached max level";
                                            yield return CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.generalUI.buffDebuffOnPlayer.panel, FADEIN, 1.4f, FADEOUT);
                                            RefreshGraphicBuffPlayer();
                                        }
                                    }
                                    else
                                    {
                                        couple.Value[statIndex] = multiplierBuff.Length - 1;

                                        if (_selectedDiamonst.Equals(battleRepo.enemy.diamonst))
                                        {
                                            battleRepo.generalUI.buffDebuffOnEnemy.message.text = battleRepo.enemy.diamonst.data.monsterName + "'s " +
                                                buffDebuffTexts[statIndex] + " increased by " + differenceMaxAndCurrentBuff +
                                                (differenceMaxAndCurrentBuff > 1 ? " levels" : " level");
                                            yield return CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.generalUI.buffDebuffOnEnemy.panel, FADEIN, 1.4f, FADEOUT);
                                            RefreshGraphicBuffEnemy();
                                        }
                                        else
                                        {
                                            battleRepo.generalUI.buffDebuffOnPlayer.message.text = battleRepo.player.diamonst.data.monsterName + "'s " +
                                                buffDebuffTexts[statIndex] + " increased by " + differenceMaxAndCurrentBuff + (differenceMaxAndCurrentBuff > 1 ? " levels" : " level");
                                            yield return CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.generalUI.buffDebuffOnPlayer.panel, FADEIN, 1.4f, FADEOUT);
                                            RefreshGraphicBuffPlayer();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (ability.buffDebuffEffect.target.Equals(Characters.Enemy))
                    {
                        // Target Enemy: every array whose key is not the caster's, which is the
                        // opponent's, gets buffLevel added directly. The message reports its
                        // absolute value as a decrease.
                        foreach (KeyValuePair<MonsterData, int[]> couple in monsterBuffDictionary)
                        {
                            if (!couple.Key.Equals(_selectedDiamonst.data))
                            {
                                couple.Value[statIndex] += ability.buffDebuffEffect.MonsterBuffType.buffLevel;

                                if (_selectedDiamonst.Equals(battleRepo.enemy.diamonst))
                                {
                                    battleRepo.generalUI.buffDebuffOnPlayer.message.text = battleRepo.player.diamonst.data.monsterName + "'s " +
                                        buffDebuffTexts[statIndex] + " decreased by " + Mathf.Abs(ability.buffDebuffEffect.MonsterBuffType.buffLevel) +
                                        (ability.buffDebuffEffect.MonsterBuffType.buffLevel > 1 ? " levels" : " level");
                                    yield return CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.generalUI.buffDebuffOnPlayer.panel, FADEIN, 1.4f, FADEOUT);
                                    RefreshGraphicBuffPlayer();
                                }
                                else
                                {
                                    battleRepo.generalUI.buffDebuffOnEnemy.message.text = battleRepo.enemy.diamonst.data.monsterName + "'s " +
                                        buffDebuffTexts[statIndex] + " decreased by " + Mathf.Abs(ability.buffDebuffEffect.MonsterBuffType.buffLevel) +
                                        (ability.buffDebuffEffect.MonsterBuffType.buffLevel > 1 ? " levels" : " level");
                                    yield return CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.generalUI.buffDebuffOnEnemy.panel, FADEIN, 1.4f, FADEOUT);
                                    RefreshGraphicBuffEnemy();
                                }

                                if (debugMode)
                                    Debug.Log(_selectedDiamonst.data.monsterName + " (" + ability.abilityName + ") cause " +
                                        ability.buffDebuffEffect.MonsterBuffType.buffLevel + " " + couple.Key.generalData.stats[statIndex].name + " to " + couple.Key.monsterName + "\n");
                            }
                        }
                    }
                }

                // Set only after every stat, so the pre-turn check skips this creature on later
                // turns.
                if (_selectedDiamonst.Equals(battleRepo.player.diamonst)) playerPreTurnAbilityJustUsed = true;
                else if (_selectedDiamonst.Equals(battleRepo.enemy.diamonst)) enemyPreTurnAbilityJustUsed = true;
            }
            else if (ability.buffDebuffEffect.MoveBuffType.isActive)
            {
                // The move branch adds variationPoints to critMultiplier on every move instance of
                // the creature that is not the caster.
                MonsterData[] monsters = {battleRepo.player.diamonst.data, battleRepo.enemy.diamonst.data};
                foreach (MonsterData monster in monsters)
                {
                    if (!monster.Equals(_selectedDiamonst.data))
                    {
                        foreach (MoveInstance move in monster.generalData.moves)
                            move.critMultiplier += ability.buffDebuffEffect.MoveBuffType.variationPoints;

                        Debug.Log(monster.monsterName + " (" + ability.abilityName + ") increase all critic abilities by " +
                            ability.buffDebuffEffect.MoveBuffType.variationPoints + "\n");
                    }
                }
            }
        }
        else Debug.Log(_selectedDiamonst.data.monsterName + " ability is not buff/debuff\n");
    }

    /// <summary>
    /// The player's choice timer. It unlocks input, then drains the central button's time bar over
    /// settings.times.userChoiceTime seconds, pausing while timeStop is set. If FightPhaseCO does
    /// not stop it first, expiry starts a turn in which the player skips. Example: with 10 seconds
    /// and no pause, the bar reaches 0 after 10 seconds.
    /// </summary>
    IEnumerator WaitUserInputCO()
    {
        FindObjectOfType<OptionsModuleRepo>().menuModuleClass.newTargetBtn.interactable = true;
        EventManager.instance.Invoke(TopicNames.EnableInteractionsRequest.ToString());
        battleRepo.uIButtons.centralButton.timeBar.fillAmount = battleRepo.settings.times.userChoiceTime;

        CustomLibrary.UtilitiesUi.instance.BlocksRaycast(true, battleRepo.uIButtons.globalPanel);
        EventManager.instance.Invoke<bool>(TopicNames.NewTargetButtonInteractableStateRequest.ToString(), true);
        
        float step = 0;
        while (step < 1)
        {
            if (!timeStop)
            {
                // A pause only skips this increment; the loop still yields every frame and picks
                // up where it stopped.
                step += Time.deltaTime / battleRepo.settings.times.userChoiceTime;
                battleRepo.uIButtons.centralButton.timeBar.fillAmount = Mathf.Lerp(1, 0, step);
            }

            yield return null;
        }

        EventManager.instance.Invoke<bool>(TopicNames.NewTargetButtonInteractableStateRequest.ToString(), false);
        // Expiry gives up the turn even if a move is picked, because the player action is always
        // Skip_Player here.
        StartCoroutine(FightPhaseCO(Skip_Player()));
    }

    /// <summary>
    /// Runs one full turn, with the player's action passed in as an unstarted coroutine. In order
    /// it stops the timer, hides and blocks the move panel, runs pre-turn abilities and gets the
    /// enemy's choice. It then runs the optional gesture and both actions by speed, checks faints,
    /// applies status damage, checks faints again, restores mana, resets and restarts the timer.
    /// </summary>
    IEnumerator FightPhaseCO(IEnumerator _PlayerChoice)
    {
        currentPhase = CombatPhase.PreTurn;
        // An iterator cannot be rewound, so the stopped timer is replaced by a new one that starts
        // from a full bar.
        StopCoroutine(UserInput);
        UserInput = WaitUserInputCO();

        // PreTurn Phase
        CustomLibrary.UtilitiesUi.instance.ObjectDeActivation(battleRepo.uIButtons.globalPanel, 0f, FADEOUT);
        CustomLibrary.UtilitiesUi.instance.ObjectScalingOut(battleRepo.uIButtons.globalPanel.gameObject, 0f, SCALEOUT);
        EventManager.instance.Invoke(TopicNames.BlockInteractionsRequest.ToString());

        yield return StartCoroutine(CheckAbility(battleRepo.player.diamonst));
        yield return StartCoroutine(CheckAbility(battleRepo.enemy.diamonst));

        // Attack Phase
        currentPhase = CombatPhase.Attack;

        // The enemy decision runs here, before the gesture and the speed step, because it has no
        // yield; this is where enemyMoveSpeed used below is set.
        IEnumerator EnemyChoice = EvaluationPhase_EnemyAI();

        // A gesture can add extraCritic or extraSpeed before the speeds are computed.
        if (!nextPlayerMove.isNull) yield return StartCoroutine(GesturePhaseCO(nextPlayerMove));
        
        yield return new WaitForSeconds(1f);

        // Example: player speed 50 at level 2 (×1) plus move speed 10 gives 60, and enemy speed 55
        // at ×1 plus move speed 5 also gives 60, so Random.Range(0, 2) decides. A voluntary switch
        // adds 3000 and puts the player first.
        float speedMultiplier_player = multiplierBuff[buffLevelPlayer[(int) Stat.BaseSpeed]];
        float speedMultiplier_enemy = multiplierBuff[buffLevelEnemy[(int) Stat.BaseSpeed]];

        int playerSpeed = Mathf.RoundToInt(
            System.Array.Find(battleRepo.player.diamonst.data.generalData.stats, (stat) => stat.name.Equals("speed")).value * speedMultiplier_player +
            nextPlayerMove.speed +
            extraSpeed
        );
        
        int enemySpeed = Mathf.RoundToInt(
            System.Array.Find(battleRepo.enemy.diamonst.data.generalData.stats, (stat) => stat.name.Equals("speed")).value * speedMultiplier_enemy +
            enemyMoveSpeed
        );

        if (playerSpeed > enemySpeed)
        {
            var phases = CustomLibrary.UtilitiesGen.instance.FillArray<IEnumerator>(_PlayerChoice, EnemyChoice);
            if (debugMode) Debug.Log("Player speed (" + playerSpeed + ") > Enemy speed (" + enemySpeed + ")\n");

            foreach (IEnumerator coroutine in phases)
            {
                // Each action ends before the next begins, with 1.4 seconds between them. The
                // second action checks for itself whether its creature fainted from the first.
                yield return StartCoroutine(coroutine);
                yield return new WaitForSeconds(1.4f);
            }
        }
        else if (enemySpeed > playerSpeed)
        {
            var phases = CustomLibrary.UtilitiesGen.instance.FillArray<IEnumerator>(EnemyChoice, _PlayerChoice);
            if (debugMode) Debug.Log("Enemy speed (" + enemySpeed + ") > Player speed (" + playerSpeed + ")\n");
            foreach (IEnumerator coroutine in phases)
            {
                yield return StartCoroutine(coroutine);
                yield return new WaitForSeconds(1.4f);
            }
        }
        else
        {
            if (Random.Range(0, 2).Equals(0))
            {
                var phases = CustomLibrary.UtilitiesGen.instance.FillArray<IEnumerator>(_PlayerChoice, EnemyChoice);
                if (debugMode)
                    Debug.Log("Player speed (" + playerSpeed + ") = Enemy speed (" + enemySpeed + ")\n" +
                        "Random choice: player start");

                foreach (IEnumerator coroutine in phases)
                {
                    yield return StartCoroutine(coroutine);
                    yield return new WaitForSeconds(1.4f);
                }
            }
            else
            {
                var phases = CustomLibrary.UtilitiesGen.instance.FillArray<IEnumerator>(EnemyChoice, _PlayerChoice);
                if (debugMode)
                    Debug.Log("Player speed (" + playerSpeed + ") = Enemy speed (" + enemySpeed + ")\n" +
                        "Random choice: enemy start");
                foreach (IEnumerator coroutine in phases)
                {
                    yield return StartCoroutine(coroutine);
                    yield return new WaitForSeconds(1.4f);
                }
            }
        }

        // A defeat already resolved by the player's action is neither counted nor awaited again.
        if (duelIsFinished) yield break;

        // End Check
        // Check Remaining Diamonst Or Game Ending
        if (battleRepo.enemy.diamonst.data.instanceData.currentHP <= 0)
        {
            // The enemy's faint is handled before the player's, so on a double faint the enemy
            // substitute or the victory comes first.
            yield return CheckEndOrReplaceDiamonstCO_EnemyAI();
        }

        if (battleRepo.player.diamonst.data.instanceData.currentHP <= 0)
        {
            // Same defeat and forced-switch handling as in Attack_Player, for a player creature
            // that fainted during the actions.
            bool allMonstersAreExaust =
                playerData.currentTeam.All(t => t.monsterName.Equals(MonsterNames.None) || !(t.instanceData.currentHP > 0));

            Animator playerAnimator = battleRepo.player.diamonst.gameObject.GetComponent<Animator>();
            playerAnimator.SetBool("IsDead", true);
            playerAnimator.Play("Death");

            yield return new WaitWhile(() => playerAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
            yield return new WaitWhile(() => playerAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < .95f);
            yield return new WaitForSeconds(.5f);

            if (allMonstersAreExaust)
            {
                playerData.duelLost++;

                if (!duelIsFinished)
                {
                    CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.generalUI.defeatPanel, FADEIN);
                    CustomLibrary.UtilitiesUi.instance.ObjectScalingIn(battleRepo.generalUI.defeatPanel.gameObject, SCALEIN);
                }

                yield return new WaitUntil(() => hasClicked);
                duelIsFinished = true;
                if (battleRepo.magicArTrick.gameObject.scene.name == SceneNames.TrainingDuelAR.ToString())
                {
                    CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.magicArTrick, 0f);
                    Camera mainCamera = Camera.main.gameObject.GetComponent<CameraManager>().HandleMagicTrick();
                    canvas.worldCamera = mainCamera;
                    UDTScaleHierarchyFixer.udtType = UdtInstance.none;
                    EventManager.instance.Invoke(TopicNames.ClearingArDataset.ToString());
                    CustomLibrary.UtilitiesGen.instance.LoadScene(SceneNames.MainMenu);
                }
                yield break;
            }
            
            EventManager.instance.Invoke(TopicNames.ForceDiamonstReplacementRequest.ToString());
            EventManager.instance.Invoke<int>(TopicNames.UpdateTeamModuleInFightRequest.ToString(), playerData.currentTeam.FindIndex(x => x.Equals(battleRepo.player.diamonst.data)));
            yield return new WaitUntil(() => diamonstReplacementInputSent);
            diamonstReplacementInputSent = false;
        }

        // Burn and poison damage comes after both actions, then both faint checks run again.
        yield return StartCoroutine(ApplyStatusEffects());

        if (battleRepo.enemy.diamonst.data.instanceData.currentHP <= 0)
        {
            yield return CheckEndOrReplaceDiamonstCO_EnemyAI();
        }

        if (battleRepo.player.diamonst.data.instanceData.currentHP <= 0)
        {
            bool allMonstersAreExaust =
                playerData.currentTeam.All(t => t.monsterName.Equals(MonsterNames.None) || !(t.instanceData.currentHP > 0));

            Animator playerAnimator = battleRepo.player.diamonst.gameObject.GetComponent<Animator>();
            playerAnimator.SetBool("IsDead", true);
            playerAnimator.Play("Death");

            yield return new WaitWhile(() => playerAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
            yield return new WaitWhile(() => playerAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < .95f);
            yield return new WaitForSeconds(.5f);

            if (allMonstersAreExaust)
            {
                playerData.duelLost++;

                if (!duelIsFinished)
                {
                    CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.generalUI.defeatPanel, FADEIN);
                    CustomLibrary.UtilitiesUi.instance.ObjectScalingIn(battleRepo.generalUI.defeatPanel.gameObject, SCALEIN);
                }

                yield return new WaitUntil(() => hasClicked);
                duelIsFinished = true;
                if (battleRepo.magicArTrick.gameObject.scene.name == SceneNames.TrainingDuelAR.ToString())
                {
                    CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.magicArTrick, 0f);
                    Camera mainCamera = Camera.main.gameObject.GetComponent<CameraManager>().HandleMagicTrick();
                    canvas.worldCamera = mainCamera;
                    UDTScaleHierarchyFixer.udtType = UdtInstance.none;
                    EventManager.instance.Invoke(TopicNames.ClearingArDataset.ToString());
                    CustomLibrary.UtilitiesGen.instance.LoadScene(SceneNames.MainMenu);
                }
                yield break;
            }

            // Input is unblocked before the forced switch, since it has been blocked since the
            // start of the turn.
            EventManager.instance.Invoke(TopicNames.EnableInteractionsRequest.ToString());
            EventManager.instance.Invoke(TopicNames.ForceDiamonstReplacementRequest.ToString());
            EventManager.instance.Invoke<int>(TopicNames.UpdateTeamModuleInFightRequest.ToString(), playerData.currentTeam.FindIndex(x => x.Equals(battleRepo.player.diamonst.data)));
            yield return new WaitUntil(() => diamonstReplacementInputSent);
            diamonstReplacementInputSent = false;
        }

        if (duelIsFinished) yield break;

        // Mana is restored before ResetTurn, so CheckMoves there sees the new amount.
        RecoverMana();

        EventManager.instance.Invoke<int>(TopicNames.UpdateTeamModuleInFightRequest.ToString(), playerData.currentTeam.FindIndex(x => x.Equals(battleRepo.player.diamonst.data)));
        ResetTurn();
        // The fresh timer created at the start of this turn starts now.
        StartCoroutine(UserInput);

        CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.uIButtons.globalPanel, FADEIN);
        CustomLibrary.UtilitiesUi.instance.ObjectScalingIn(battleRepo.uIButtons.globalPanel.gameObject, SCALEIN);

        // Buttons are rebound and the highlight cleared for the next turn.
        InitializeMovesButtons();
    }

    /// <summary>
    /// Deals end-of-turn damage to the player's creature (index 0) and then the enemy's (index 1).
    /// Burn and poison each take 20% of totalHP, clamped to current HP, with the same bar animation
    /// as attacks.
    /// </summary>
    IEnumerator ApplyStatusEffects()
    {
        MonsterData[] diamonstsOnTheField = {battleRepo.player.diamonst.data, battleRepo.enemy.diamonst.data};

        for (int index = 0; index < diamonstsOnTheField.Length; index++)
        {
            MonsterData diamonst = diamonstsOnTheField[index];

            int damageTaken = 0;

            if (index == 0)
            {
                switch (diamonst.instanceData.status)
                {
                    case StatusAlterations.None:
                        // continue inside this switch moves the for loop to the next creature, so
                        // a creature with no status gets no animation.
                        continue;
                    case StatusAlterations.Burnt:
                        if (debugMode) Debug.Log(diamonst.monsterName + ": -" + GetPercentOfTotalHP(diamonst, 20) + "HP to burnt\n");
                        // Example: totalHP 120 loses 24 HP at each turn's end.
                        damageTaken = GetPercentOfTotalHP(diamonst, 20);
                        break;
                    case StatusAlterations.Poisoned:
                        if (debugMode) Debug.Log(diamonst.monsterName + ": -" + GetPercentOfTotalHP(diamonst, 20) + "HP to poison\n");
                        damageTaken = GetPercentOfTotalHP(diamonst, 20);
                        break;
                }

                // Check if damage is greater than current hp
                if (battleRepo.player.diamonst.data.instanceData.currentHP - damageTaken < 0)
                    damageTaken = battleRepo.player.diamonst.data.instanceData.currentHP;

                // Fill Bar Animation
                float totalHp = System.Array.Find(battleRepo.player.diamonst.data.generalData.stats, (stat) => stat.name.Equals("totalHP")).value;
                float startFillAmount = battleRepo.player.diamonst.data.instanceData.currentHP / totalHp;
                float targetFillAmount = (battleRepo.player.diamonst.data.instanceData.currentHP - damageTaken) / totalHp;
                if (targetFillAmount < 0f)
                    targetFillAmount = 0f;

                float step = 0f;
                while (step < 1f)
                {
                    step += Time.deltaTime / (startFillAmount - targetFillAmount + 0.5f);
                    battleRepo.player.diamonstPanel.currentHpBar.fillAmount = Mathf.Lerp(startFillAmount, targetFillAmount, step);
                    battleRepo.player.diamonstPanel.currentHp.text =
                        (battleRepo.player.diamonst.data.instanceData.currentHP - Mathf.RoundToInt(damageTaken * step)).ToString();
                    yield return null;
                }

                // set final values
                battleRepo.player.diamonst.data.instanceData.currentHP -= damageTaken;
                battleRepo.player.diamonstPanel.currentHp.text = battleRepo.player.diamonst.data.instanceData.currentHP.ToString();
                battleRepo.player.diamonstPanel.currentHpBar.fillAmount = Mathf.InverseLerp(0f, totalHp, battleRepo.player.diamonst.data.instanceData.currentHP);
            }
            else
            {
                switch (diamonst.instanceData.status)
                {
                    case StatusAlterations.None:
                        continue;
                    case StatusAlterations.Burnt:
                        if (debugMode) Debug.Log(diamonst.monsterName + ": -" + GetPercentOfTotalHP(diamonst, 20) + "HP to burnt\n");
                        damageTaken = GetPercentOfTotalHP(diamonst, 20);
                        break;
                    case StatusAlterations.Poisoned:
                        if (debugMode) Debug.Log(diamonst.monsterName + ": -" + GetPercentOfTotalHP(diamonst, 20) + "HP to poison\n");
                        damageTaken = GetPercentOfTotalHP(diamonst, 20);
                        break;
                }

                // Check if damage is greater than current hp
                if (battleRepo.enemy.diamonst.data.instanceData.currentHP - damageTaken < 0)
                    damageTaken = battleRepo.enemy.diamonst.data.instanceData.currentHP;

                // Fill Bar Animation
                float totalHp = System.Array.Find(battleRepo.enemy.diamonst.data.generalData.stats, (stat) => stat.name.Equals("totalHP")).value;
                float startFillAmount = battleRepo.enemy.diamonst.data.instanceData.currentHP / totalHp;
                float targetFillAmount = (battleRepo.enemy.diamonst.data.instanceData.currentHP - damageTaken) / totalHp;
                if (targetFillAmount < 0f)
                    targetFillAmount = 0f;

                float step = 0f;
                while (step < 1f)
                {
                    step += Time.deltaTime / (startFillAmount - targetFillAmount + 0.5f);
                    battleRepo.enemy.diamonstPanel.currentHpBar.fillAmount = Mathf.Lerp(startFillAmount, targetFillAmount, step);
                    battleRepo.enemy.diamonstPanel.currentHp.text =
                        (battleRepo.enemy.diamonst.data.instanceData.currentHP - Mathf.RoundToInt(damageTaken * step)).ToString();
                    yield return null;
                }

                // set final values
                battleRepo.enemy.diamonst.data.instanceData.currentHP -= damageTaken;
                battleRepo.enemy.diamonstPanel.currentHp.text = battleRepo.enemy.diamonst.data.instanceData.currentHP.ToString();
                battleRepo.enemy.diamonstPanel.currentHpBar.fillAmount = Mathf.InverseLerp(0f, totalHp, battleRepo.enemy.diamonst.data.instanceData.currentHP);
            }
        }
    }

    /// <summary>
    /// Integer math truncates: 47 × 20 = 940, and 940 / 100 gives 9.
    /// </summary>
    int GetPercentOfTotalHP(MonsterData _diamonst, int _percentRequest)
    {
        int total = System.Array.Find(_diamonst.generalData.stats, (stat) => stat.name.Equals("totalHP")).value;
        return total * _percentRequest / 100;
    }

    /// <summary>
    /// Clears every per-turn value, so bonuses, move speed and the pick do not carry into the next
    /// turn. CheckMoves then updates the buttons for the mana just restored.
    /// </summary>
    void ResetTurn()
    {
        enemyMoveSpeed = 0;
        extraCritic = 0;
        extraSpeed = 0;
        currentPhase = CombatPhase.PreTurn;
        nextPlayerMove = new MoveStats {isNull = true};

        battleRepo.uIButtons.centralButton.name.text = "SKIP";
        CheckMoves();
        triggerEndOfGesture = false;
    }

    /// <summary>
    /// Adds each fielded creature's manaPerTurn stat to its current mana and updates the shown
    /// value.
    /// </summary>
    void RecoverMana()
    {
        battleRepo.player.diamonst.data.instanceData.currentMana += System.Array.Find(battleRepo.player.diamonst.data.generalData.stats,
            (stat) => stat.name.Equals("manaPerTurn")).value;
        battleRepo.player.diamonstPanel.currentManaValue.text = battleRepo.player.diamonst.data.instanceData.currentMana.ToString();

        battleRepo.enemy.diamonst.data.instanceData.currentMana += System.Array.Find(battleRepo.enemy.diamonst.data.generalData.stats,
            (stat) => stat.name.Equals("manaPerTurn")).value;
        battleRepo.enemy.diamonstPanel.currentManaValue.text = battleRepo.enemy.diamonst.data.instanceData.currentMana.ToString();
    }

    /// <summary>
    /// Takes the outcome of a gesture and always ends GesturePhaseCO's wait. Success grants +15
    /// speed for a buff or debuff move and +15 critical rate otherwise; failure only shows the fail
    /// panel. Either bonus lasts until ResetTurn.
    /// </summary>
    public void BonusTaken(bool _value)
    {
        triggerEndOfGesture = true;
        if (!_value)
        {
            CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.gestureFeedback.failPanel, .5f, 2f, .5f);
        }
        else
        {
            if (nextPlayerMove.effects.buffDebuff.active)
            {
                extraSpeed += 15;
                battleRepo.gestureFeedback.bonusStat.text = "Speed";
                battleRepo.gestureFeedback.bonusValue.text = "15";
            }
            else
            {
                extraCritic += 15;
                battleRepo.gestureFeedback.bonusStat.text = "Critic";
                battleRepo.gestureFeedback.bonusValue.text = "15";
            }
            CustomLibrary.UtilitiesUi.instance.ObjectActivation(battleRepo.gestureFeedback.successPanel, .5f, 1.5f, .5f);
        }
    }


    /// <summary>
    /// True when at least one of the enemy creature's moves costs strictly less than its current
    /// mana. Example: 20 mana with a cheapest move of 20 gives false.
    /// </summary>
    bool ManaRequestIsEnough()
    {
        bool manaRequest =
            battleRepo.enemy.diamonst.data.generalData.moves.Any(move =>
                globalRepo.allMoves[(int) move.move].moveRepoData.manaCost < battleRepo.enemy.diamonst.data.instanceData.currentMana);

        if (manaRequest) Debug.Log("Enemy mana is enough to perform at least one move\n");
        else Debug.Log("Enemy mana is NOT enough to perform one move neither\n");

        return manaRequest;
    }

    /// <summary>
    /// Rolls 0 to 100 against the move's gestureProbability, where a roll at or below it passes, so
    /// 30 passes on 31 of 101 rolls. On a pass it starts the gesture, waits for BonusTaken, then
    /// ends the gesture with one second of padding on each side.
    /// </summary>
    IEnumerator GesturePhaseCO(MoveStats _nextMove)
    {
        int nRandom = Random.Range(0, 101);
        if (nRandom <= _nextMove.gestureProbability)
        {
            EventManager.instance.Invoke<string>(TopicNames.StartGesture.ToString(), _nextMove.gesture.ToString());

            yield return new WaitUntil(() => triggerEndOfGesture);
            yield return new WaitForSeconds(1f);

            EventManager.instance.Invoke<string>(TopicNames.EndGesture.ToString(), _nextMove.gesture.ToString());
            yield return new WaitForSeconds(1f);
        }
    }
}
