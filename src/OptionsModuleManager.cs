/*
 * Wires the options panel's buttons and event topics. Awake subscribes to EventManager topics that
 * fade, scale, block or unblock the panel. InitializeOptionsPanel runs when
 * OptionsModuleInitializationRequest fires and attaches click listeners that load scenes, swap the
 * menu canvas for the game-mode canvas, and open links or credits depending on the current scene.
 * The game-mode buttons are shared by the Care Mode and training-duel paths: each path adds its
 * own mode listeners when its menu button is clicked, and the game canvas exit button strips them
 * all again. HandleARModifications, reached through another topic, replaces the main-menu and
 * restart-duel listeners for the AR duel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CustomLibrary;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DigitalRuby.Tween;

/// <summary>
/// HandleTapOnScrollViewPanel, StopTapOnDrag, customScrollView, debugMode, mainCanvasGroup and the
/// FADE/SCALE values are not declared in this class and come from TapOnScrollViewBase.
/// </summary>
public class OptionsModuleManager : TapOnScrollViewBase
{
    /// <summary>
    /// Holds every UI reference the panel drives: scroll bar and rect, label button, panel text,
    /// and the menu, game, link and credits sub-modules.
    /// </summary>
    public OptionsModuleRepo optionsModuleRepo;
    /// <summary>
    /// Its blocksRaycasts is switched off right after each scene load requested from a button, so
    /// later taps do not reach the panel while the load runs.
    /// </summary>
    public CanvasGroup canvasGroup;

    /// <summary>
    /// Only read by the default main-menu listener, which activates it when it is set; nothing in
    /// this class assigns it.
    /// </summary>
    [HideInInspector] public CanvasGroup magicTrick; // Used to hide magic Artrick UI in AR Duel Mode

    /// <summary>
    /// Handle of the tutorial drag watcher, kept so the first label tap can stop it; it stays null
    /// when the tutorial is not running.
    /// </summary>
    private Coroutine handleTutoCoro;

    private SceneNames sceneToGo = SceneNames.DiamonstCare;

    protected override void Awake()
    {
        base.Awake();

        // Button listeners are attached only when this topic fires, not in Awake, so the repo
        // references must be ready by then.
        EventManager.instance.AddListener(TopicNames.OptionsModuleInitializationRequest.ToString(),
            InitializeOptionsPanel);

        // Opening profile info hides this panel through two separate listeners on the same topic,
        // one fading the canvas group out and one scaling its object out.
        EventManager.instance.AddListener(TopicNames.ProfileInfoOpenRequest.ToString(),
            () =>
                UtilitiesUi.instance.ObjectDeActivation(optionsModuleRepo.canvasGroup, 0,
                    FADEOUT));
        EventManager.instance.AddListener(TopicNames.ProfileInfoOpenRequest.ToString(),
            () =>
                UtilitiesUi.instance.ObjectScalingOut(optionsModuleRepo.canvasGroup.gameObject, 0,
                    SCALEOUT));

        // Closing profile info mirrors the open handlers: fade the group in, then scale its object
        // back in.
        EventManager.instance.AddListener(TopicNames.ProfileInfoCloseRequest.ToString(),
            () =>
                UtilitiesUi.instance.ObjectActivation(optionsModuleRepo.canvasGroup, FADEIN,
                    0, 0));
        EventManager.instance.AddListener(TopicNames.ProfileInfoCloseRequest.ToString(),
            () =>
                UtilitiesUi.instance.ObjectScalingIn(optionsModuleRepo.canvasGroup.gameObject,
                    SCALEIN, 0, 0));

        EventManager.instance.AddListener(TopicNames.ResettingUiSettingsPrescene.ToString(),
            () =>
            {
                // A scroll bar value of 0.5 or more (for example 0.8) runs the same tap handler
                // the label button uses and toggles the panel; a value like 0.3 leaves it
                // untouched.
                if (optionsModuleRepo.scrollBar.value >= 0.5f)
                    HandleTapOnScrollViewPanel(optionsModuleRepo.scrollBar, optionsModuleRepo.scrollRect,
                        enums.Direction.vertical, ref customScrollView.id);
            });

        // Carries the AR magic-trick canvas group and a canvas into HandleARModifications.
        EventManager.instance.AddListener<CanvasGroup, Canvas>(
            TopicNames.OptionsARModifiedSettingsRequest.ToString(), HandleARModifications);

        // The replacement and block requests only stop raycasts on the repo's canvas group; only
        // EnableInteractionsRequest turns them back on.
        EventManager.instance.AddListener(TopicNames.ForceDiamonstReplacementRequest.ToString(),
            () => { optionsModuleRepo.canvasGroup.blocksRaycasts = false; });

        EventManager.instance.AddListener(TopicNames.BlockInteractionsRequest.ToString(),
            () => { optionsModuleRepo.canvasGroup.blocksRaycasts = false; });
        EventManager.instance.AddListener(TopicNames.EnableInteractionsRequest.ToString(),
            () => { optionsModuleRepo.canvasGroup.blocksRaycasts = true; });

        // Lets other code enable or disable the new-target button with a bool payload.
        EventManager.instance.AddListener(TopicNames.NewTargetButtonInteractableStateRequest.ToString(),
            (bool _state) => { optionsModuleRepo.menuModuleClass.newTargetBtn.interactable = _state; });
    }

    /// <summary>
    /// Resets the scroll bar and wires the label toggle and tutorial hooks. Then wires the menu,
    /// game-mode and exit buttons, the optional restart-duel and new-target buttons, and finally
    /// the scene-specific links, credits and tutorial listeners.
    /// </summary>
    private void InitializeOptionsPanel()
    {
        // Starting at 0 matters because both the tutorial watcher and the pre-scene reset compare
        // this value against 0.5.
        optionsModuleRepo.scrollBar.value = 0;

        optionsModuleRepo.labelButton.onClick.AddListener(
            () => HandleTapOnScrollViewPanel(optionsModuleRepo.scrollBar, optionsModuleRepo.scrollRect,
                enums.Direction.vertical, ref customScrollView.id));
        // In the first team-builder tutorial, the first label tap also moves the hand to step 3,
        // then resets the label to the plain toggle, so later taps do not repeat the step.
        if (EventManager.instance.InvokeFuncPred<bool>(TopicNames.IsFirstTeamBuilderTuto.ToString()))
        {
            optionsModuleRepo.labelButton.onClick.AddListener(() =>
            {
                EventManager.instance.Invoke<int>(TopicNames.HandMoveTo.ToString(), 3);
                // Removing every listener also drops the toggle added above, hence the re-add
                // right after.
                optionsModuleRepo.labelButton.onClick.RemoveAllListeners();
                optionsModuleRepo.labelButton.onClick.AddListener(() =>
                    HandleTapOnScrollViewPanel(optionsModuleRepo.scrollBar, optionsModuleRepo.scrollRect,
                        enums.Direction.vertical, ref customScrollView.id));

                // Stopping the drag watcher keeps it from raising step 3 a second time once the
                // scroll bar later passes 0.5.
                if (handleTutoCoro != null)
                    StopCoroutine(handleTutoCoro);
            });

            // Covers the case where the player drags the panel open instead of tapping the label.
            handleTutoCoro = StartCoroutine(HandleTutorialHandDragCO());
        }

        // The topic is registered before StopTapOnDrag subscribes to it.
        EventManager.instance.AddEvent<int>(customScrollView.topicName, true);
        EventManager.instance.AddListener<int>(customScrollView.topicName, StopTapOnDrag);

        // Getting current SceneName
        SceneNames _actualScene = (SceneNames) SceneController.GetSceneIndex();
        if (debugMode)
            Debug.Log(_actualScene);

        // By default the main-menu button shows magicTrick if set, loads MainMenu and blocks
        // raycasts; HandleARModifications replaces all three.
        optionsModuleRepo.menuModuleClass.mainMenuBtn.onClick.AddListener(() =>
        {
            if (magicTrick != null)
            {
                UtilitiesUi.instance.ObjectActivation(magicTrick, 0, 0, 0);
            }
        });

        optionsModuleRepo.menuModuleClass.mainMenuBtn.onClick.AddListener(() =>
            UtilitiesGen.instance.LoadScene(SceneNames.MainMenu, LoadSceneMode.Single, .5f,
                0));

        optionsModuleRepo.menuModuleClass.mainMenuBtn.onClick.AddListener(() =>
            canvasGroup.blocksRaycasts = false
        );

        // DIAMONST CARE BTN INITS
        optionsModuleRepo.menuModuleClass.diamonstCareBtn.onClick.AddListener(() =>
        {
            // Care Mode swaps the menu canvas for the game-mode canvas, then binds mode 0 to
            // DiamonstCareVM and mode 1 to DiamonstCare.
            UtilitiesUi.instance.ObjectDeActivation(optionsModuleRepo.menuModuleClass.menuCanvRef, 0,
                FADEOUT);
            UtilitiesUi.instance.ObjectScalingOut(optionsModuleRepo.menuModuleClass.menuCanvRef.gameObject, 0,
                SCALEOUT);
            UtilitiesUi.instance.ObjectActivation(optionsModuleRepo.gameModuleClass.gameCanvRef,
                FADEIN, 0, 0);
            UtilitiesUi.instance.ObjectScalingIn(optionsModuleRepo.gameModuleClass.gameCanvRef.gameObject,
                SCALEIN, 0, 0);

            // These listeners are added on every Care Mode click and live until the game canvas
            // exit button removes them.
            optionsModuleRepo.gameModuleClass.gameModes[0].modeBtn.onClick.AddListener(() =>
                UtilitiesGen.instance.LoadScene(SceneNames.DiamonstCareVM, LoadSceneMode.Single, 0f,
                    .5f));
            // Care Mode passes sentence index 2 and the training-duel path passes 1, so each path
            // shows its own entry from the same sentence array.
            optionsModuleRepo.gameModuleClass.gameModes[0].infoBtn.onClick.AddListener(() =>
                ChangeInfoState(0, 2));

            optionsModuleRepo.gameModuleClass.gameModes[1].modeBtn.onClick.AddListener(() =>
                UtilitiesGen.instance.LoadScene(SceneNames.DiamonstCare, LoadSceneMode.Single, 0f, .5f));
            optionsModuleRepo.gameModuleClass.gameModes[1].infoBtn.onClick.AddListener(() =>
                ChangeInfoState(1, 2));

            // Both modes block raycasts here, so the panel takes no tap during the fade.
            optionsModuleRepo.gameModuleClass.gameModes[0].modeBtn.onClick.AddListener(() =>
                canvasGroup.blocksRaycasts = false
            );
            optionsModuleRepo.gameModuleClass.gameModes[1].modeBtn.onClick.AddListener(() =>
                canvasGroup.blocksRaycasts = false
            );

            InitializationSoundButtons.InitializeButtons();
            // The shared panel title shows which path filled the mode buttons.
            optionsModuleRepo.panelText.text = "Care Mode";
        });

        // Loads TeamBuilder after half a second, and the next listener stops raycasts on this
        // panel.
        optionsModuleRepo.menuModuleClass.teamManagerBtn.onClick.AddListener(() =>
            UtilitiesGen.instance.LoadScene(SceneNames.TeamBuilder, LoadSceneMode.Single, .5f,
                0));

        optionsModuleRepo.menuModuleClass.teamManagerBtn.onClick.AddListener(() =>
            canvasGroup.blocksRaycasts = false
        );

        // The training-duel button performs the same menu-to-game canvas swap as Care Mode, as
        // four separate listeners.
        optionsModuleRepo.menuModuleClass.trainingDuelBtn.onClick.AddListener(() =>
            UtilitiesUi.instance.ObjectDeActivation(optionsModuleRepo.menuModuleClass.menuCanvRef, 0,
                FADEOUT));
        optionsModuleRepo.menuModuleClass.trainingDuelBtn.onClick.AddListener(() =>
            UtilitiesUi.instance.ObjectScalingOut(optionsModuleRepo.menuModuleClass.menuCanvRef.gameObject, 0,
                SCALEOUT));
        optionsModuleRepo.menuModuleClass.trainingDuelBtn.onClick.AddListener(() =>
            UtilitiesUi.instance.ObjectActivation(optionsModuleRepo.gameModuleClass.gameCanvRef,
                FADEIN, 0, 0)
        );
        optionsModuleRepo.menuModuleClass.trainingDuelBtn.onClick.AddListener(() =>
            UtilitiesUi.instance.ObjectScalingIn(optionsModuleRepo.gameModuleClass.gameCanvRef.gameObject,
                SCALEIN, 0, 0));

        // Outside the tutorial, the training-duel button binds mode 0 to TrainingDuelVM and mode 1
        // to TrainingDuelAR. Each mode stores its scene in SceneController.fightSceneToLoad, then
        // loads the Loading scene additively.
        if (!EventManager.instance.InvokeFuncPred<bool>(TopicNames.IsFirstTeamBuilderTuto.ToString()))
        {
            optionsModuleRepo.menuModuleClass.trainingDuelBtn.onClick.AddListener(() =>
            {
                // The assignment is added before the load listener, so fightSceneToLoad already
                // holds the chosen duel when Loading is requested.
                optionsModuleRepo.gameModuleClass.gameModes[0].modeBtn.onClick.AddListener(() =>
                    SceneController.fightSceneToLoad = SceneNames.TrainingDuelVM);
                optionsModuleRepo.gameModuleClass.gameModes[0].modeBtn.onClick.AddListener(() =>
                    UtilitiesGen.instance.LoadScene(SceneNames.Loading, LoadSceneMode.Additive));
                optionsModuleRepo.gameModuleClass.gameModes[0].modeBtn.onClick.AddListener(() =>
                    canvasGroup.blocksRaycasts = false);
                optionsModuleRepo.gameModuleClass.gameModes[0].infoBtn.onClick.AddListener(() =>
                    ChangeInfoState(0, 1));
                optionsModuleRepo.gameModuleClass.gameModes[1].modeBtn.onClick.AddListener(() =>
                    SceneController.fightSceneToLoad = SceneNames.TrainingDuelAR);
                // Mode 1 passes explicit zero delays, while mode 0 relies on LoadScene's defaults.
                optionsModuleRepo.gameModuleClass.gameModes[1].modeBtn.onClick.AddListener(() =>
                    UtilitiesGen.instance.LoadScene(SceneNames.Loading, LoadSceneMode.Additive, 0f, 0f));
                optionsModuleRepo.gameModuleClass.gameModes[1].modeBtn.onClick.AddListener(() =>
                    canvasGroup.blocksRaycasts = false);
                optionsModuleRepo.gameModuleClass.gameModes[1].infoBtn.onClick.AddListener(() =>
                    ChangeInfoState(1, 1));

                InitializationSoundButtons.InitializeButtons();
                optionsModuleRepo.panelText.text = "Game Mode";
            });
        }

        // During the tutorial the training-duel button instead advances the hand to step 4. The
        // only mode-button listeners added in that case are the TeamBuilder ones further down.
        if (EventManager.instance.InvokeFuncPred<bool>(TopicNames.IsFirstTeamBuilderTuto.ToString()))
        {
            optionsModuleRepo.menuModuleClass.trainingDuelBtn.onClick.AddListener(() =>
                EventManager.instance.Invoke<int>(TopicNames.HandMoveTo.ToString(), 4));
        }

        // Exit reverses the canvas swap with the same four fade and scale steps.
        optionsModuleRepo.gameModuleClass.exitBtn.onClick.AddListener(() =>
            UtilitiesUi.instance.ObjectDeActivation(optionsModuleRepo.gameModuleClass.gameCanvRef, 0,
                FADEOUT));
        optionsModuleRepo.gameModuleClass.exitBtn.onClick.AddListener(() =>
            UtilitiesUi.instance.ObjectScalingOut(optionsModuleRepo.gameModuleClass.gameCanvRef.gameObject, 0,
                SCALEOUT));
        optionsModuleRepo.gameModuleClass.exitBtn.onClick.AddListener(() =>
            UtilitiesUi.instance.ObjectActivation(optionsModuleRepo.menuModuleClass.menuCanvRef,
                FADEIN, 0, 0));
        optionsModuleRepo.gameModuleClass.exitBtn.onClick.AddListener(() =>
            UtilitiesUi.instance.ObjectScalingIn(optionsModuleRepo.menuModuleClass.menuCanvRef.gameObject,
                SCALEIN, 0, 0));

        // Clears listeners from all three mode slots and resets their info state, so the next Care
        // Mode or training-duel click starts from bare buttons. This also removes the TeamBuilder
        // tutorial listeners on mode 0, and gameModes needs at least three entries.
        optionsModuleRepo.gameModuleClass.exitBtn.onClick.AddListener(() =>
        {
            optionsModuleRepo.gameModuleClass.gameModes[0].modeBtn.onClick.RemoveAllListeners();
            optionsModuleRepo.gameModuleClass.gameModes[0].infoBtn.onClick.RemoveAllListeners();
            // Passing exitButton true forces the closed icon and sentence 0, whatever the current
            // icon is.
            ChangeInfoState(0, 0, true);

            optionsModuleRepo.gameModuleClass.gameModes[1].modeBtn.onClick.RemoveAllListeners();
            optionsModuleRepo.gameModuleClass.gameModes[1].infoBtn.onClick.RemoveAllListeners();
            ChangeInfoState(1, 0, true);

            optionsModuleRepo.gameModuleClass.gameModes[2].modeBtn.onClick.RemoveAllListeners();
            optionsModuleRepo.gameModuleClass.gameModes[2].infoBtn.onClick.RemoveAllListeners();
            ChangeInfoState(2, 0, true);
        });

        // -----------------------------------------------------

        // Handling Restart Duel button //
        if (optionsModuleRepo.menuModuleClass.restartDuelBtn != null &&
            optionsModuleRepo.menuModuleClass.restartDuelBtn.gameObject.activeSelf)
        {
            // This block is skipped when the restart button is missing or inactive in the scene.
            if (debugMode)
                Debug.Log("Fight Restart Duel Button Initialized");

            // Restart reloads the VM training duel through the additive Loading scene, then blocks
            // raycasts and starts disabled.
            optionsModuleRepo.menuModuleClass.restartDuelBtn.onClick.AddListener(() =>
                SceneController.fightSceneToLoad = SceneNames.TrainingDuelVM);
            optionsModuleRepo.menuModuleClass.restartDuelBtn.onClick.AddListener(() =>
                UtilitiesGen.instance.LoadScene(SceneNames.Loading, LoadSceneMode.Additive));

            optionsModuleRepo.menuModuleClass.restartDuelBtn.onClick.AddListener(() =>
                canvasGroup.blocksRaycasts = false
            );

            // Making it non interactable(it's enabled when AR Marker is scanned)
            optionsModuleRepo.menuModuleClass.restartDuelBtn.interactable = false;
        }
        // ---------------------------- //

        // Handling NewTarget button inits //
        if (optionsModuleRepo.menuModuleClass.newTargetBtn != null &&
            optionsModuleRepo.menuModuleClass.newTargetBtn.gameObject.activeSelf)
        {
            // Wired only when the new-target button exists and is active.
            if (debugMode)
                Debug.Log("New Target Button Initialized");

            // udtType is set to first before NewTargetRequest is raised, so handlers of that topic
            // see the new value.
            optionsModuleRepo.menuModuleClass.newTargetBtn.onClick.AddListener(() =>
                UDTScaleHierarchyFixer.udtType = UdtInstance.first);

            optionsModuleRepo.menuModuleClass.newTargetBtn.onClick.AddListener(() =>
                EventManager.instance.Invoke(TopicNames.NewTargetRequest.ToString()));
        }

        // Only MainMenu and TeamBuilder get links and credits; any other scene skips this part.
        switch (_actualScene)
        {
                case SceneNames.MainMenu:
                {
                    // The button that leads to the current scene is disabled.
                    optionsModuleRepo.menuModuleClass.mainMenuBtn.interactable = false;

                    // Initializing Link Btns Methods

                    optionsModuleRepo.linkModuleClass.facebookBtn.onClick.AddListener(() =>
                        StartCoroutine(
                            WaitSecondsToStartMethodCO(() =>
                                Application.OpenURL("https://www.facebook.com/examplestudio/?ref=py_c"))));

                    // Each link opens only after WaitSecondsToStartMethodCO's 0.35 second delay.
                    optionsModuleRepo.linkModuleClass.twitterBtn.onClick.AddListener(() =>
                        StartCoroutine(
                            WaitSecondsToStartMethodCO(() =>
                                Application.OpenURL("https://twitter.com/_ExampleStudio_"))));

                    optionsModuleRepo.linkModuleClass.youtubeBtn.onClick.AddListener(() =>
                        StartCoroutine(
                            WaitSecondsToStartMethodCO(() =>
                                Application.OpenURL("https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID"))));

                    optionsModuleRepo.linkModuleClass.websiteBtn.onClick.AddListener(() =>
                        StartCoroutine(WaitSecondsToStartMethodCO(() => Application.OpenURL("http://examplestudio.example/"))));

                    // Init - Credits Module
                    optionsModuleRepo.creditsModuleClass.creditButton.onClick.AddListener(() =>
                        UtilitiesUi.instance.ObjectMoving(optionsModuleRepo.creditsModuleClass.creditsPanel,
                            optionsModuleRepo.creditsModuleClass.openPanelTarget, 1,
                            optionsModuleRepo.creditsModuleClass.closedPanelTarget));

                    // Credits open and close by moving the panel between the two targets in
                    // opposite directions, with 1 passed to ObjectMoving each time.
                    optionsModuleRepo.creditsModuleClass.exitButton.onClick.AddListener(() =>
                        UtilitiesUi.instance.ObjectMoving(optionsModuleRepo.creditsModuleClass.creditsPanel,
                            optionsModuleRepo.creditsModuleClass.closedPanelTarget, 1,
                            optionsModuleRepo.creditsModuleClass.openPanelTarget));


                    break;
                }

                case SceneNames.TeamBuilder:
                {
                    // Same link and credits wiring as MainMenu, except that the team-manager
                    // button is disabled instead.
                    optionsModuleRepo.menuModuleClass.teamManagerBtn.interactable = false;

                    // Initializing Link Btns Methods
                    optionsModuleRepo.linkModuleClass.facebookBtn.onClick.AddListener(() =>
                        StartCoroutine(
                            WaitSecondsToStartMethodCO(() =>
                                Application.OpenURL("https://www.facebook.com/examplestudio/?ref=py_c"))));

                    optionsModuleRepo.linkModuleClass.twitterBtn.onClick.AddListener(() =>
                        StartCoroutine(
                            WaitSecondsToStartMethodCO(() =>
                                Application.OpenURL("https://twitter.com/_ExampleStudio_"))));

                    optionsModuleRepo.linkModuleClass.youtubeBtn.onClick.AddListener(() =>
                        StartCoroutine(
                            WaitSecondsToStartMethodCO(() =>
                                Application.OpenURL("https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID"))));

                    optionsModuleRepo.linkModuleClass.websiteBtn.onClick.AddListener(() =>
                        StartCoroutine(WaitSecondsToStartMethodCO(() => Application.OpenURL("http://examplestudio.example/"))));

                    // Init - Credits Module
                    optionsModuleRepo.creditsModuleClass.creditButton.onClick.AddListener(() =>
                        UtilitiesUi.instance.ObjectMoving(optionsModuleRepo.creditsModuleClass.creditsPanel,
                            optionsModuleRepo.creditsModuleClass.openPanelTarget, 1,
                            optionsModuleRepo.creditsModuleClass.closedPanelTarget));

                    optionsModuleRepo.creditsModuleClass.exitButton.onClick.AddListener(() =>
                        UtilitiesUi.instance.ObjectMoving(optionsModuleRepo.creditsModuleClass.creditsPanel,
                            optionsModuleRepo.creditsModuleClass.closedPanelTarget, 1,
                            optionsModuleRepo.creditsModuleClass.openPanelTarget));

                    // Tutorial Inits
                    if (EventManager.instance.InvokeFuncPred<bool>(TopicNames.IsFirstTeamBuilderTuto.ToString()))
                    {
                        // Init - Training Duel Tutorial Start
                        optionsModuleRepo.menuModuleClass.trainingDuelBtn.onClick.AddListener(() =>
                            EventManager.instance.Invoke(TopicNames.TrainingDuelTutoPressed.ToString()));

                        // Init - Training Duel Tutorial End
                        optionsModuleRepo.gameModuleClass.gameModes[0].modeBtn.onClick.RemoveAllListeners();
                        // Tutorial mode 0 gets a fresh listener set. It reports completion and
                        // disables the mode and info buttons against a second tap. It then sets
                        // the VM duel, raises the date-time and time-coroutine requests, loads
                        // Loading additively and blocks raycasts.
                        optionsModuleRepo.gameModuleClass.gameModes[0].modeBtn.onClick.AddListener(() =>
                            EventManager.instance.Invoke(TopicNames.TeamBuilderTutoCompleted.ToString()));

                        // Not let the player tap on normal mode
                        optionsModuleRepo.gameModuleClass.gameModes[0].modeBtn.onClick.AddListener(() =>
                            optionsModuleRepo.gameModuleClass.gameModes[0].modeBtn.interactable = false);
                        optionsModuleRepo.gameModuleClass.gameModes[0].modeBtn.onClick.AddListener(() =>
                            optionsModuleRepo.gameModuleClass.gameModes[0].infoBtn.interactable = false);

                        optionsModuleRepo.gameModuleClass.gameModes[0].modeBtn.onClick.AddListener(() =>
                            SceneController.fightSceneToLoad = SceneNames.TrainingDuelVM);
                        optionsModuleRepo.gameModuleClass.gameModes[0].modeBtn.onClick.AddListener(() =>
                            EventManager.instance.Invoke(TopicNames.RegisterDateTimeInitializationRequest
                                .ToString()));
                        optionsModuleRepo.gameModuleClass.gameModes[0].modeBtn.onClick.AddListener(() =>
                            EventManager.instance.Invoke(TopicNames.TimeCoroutineRequest.ToString()));
                        optionsModuleRepo.gameModuleClass.gameModes[0].modeBtn.onClick.AddListener(() =>
                            UtilitiesGen.instance.LoadScene(SceneNames.Loading, LoadSceneMode.Additive));
                        optionsModuleRepo.gameModuleClass.gameModes[0].modeBtn.onClick.AddListener(() =>
                            canvasGroup.blocksRaycasts = false);
                    }

                    break;
                }
        }
    }

    /// <summary>
    /// Delays the given action by 0.35 seconds; if this object is disabled or destroyed first, the
    /// coroutine stops and the action does not run.
    /// </summary>
    private IEnumerator WaitSecondsToStartMethodCO(Action _function)
    {
        yield return new WaitForSeconds(.35f);

        _function();
    }

    /// <summary>
    /// Polls once per frame until the scroll bar reaches 0.5, then moves the tutorial hand to step
    /// 3; InitializeOptionsPanel stops it early on the first label tap.
    /// </summary>
    private IEnumerator HandleTutorialHandDragCO()
    {
        while (optionsModuleRepo.scrollBar.value < .5f)
            yield return null;

        EventManager.instance.Invoke<int>(TopicNames.HandMoveTo.ToString(), 3);
    }

    /// <summary>
    /// For the AR duel, replaces the main-menu and restart-duel listeners. Both buttons first
    /// reveal magicArTrick, give canvas the camera returned by CameraManager.HandleMagicTrick,
    /// reset udtType to none and clear the AR dataset before their scene load.
    /// </summary>
    private void HandleARModifications(CanvasGroup magicArTrick, Canvas canvas)
    {
        // RemoveAllListeners discards the default main-menu listeners, so magicTrick is no longer
        // consulted.
        optionsModuleRepo.menuModuleClass.mainMenuBtn.onClick.RemoveAllListeners();
        optionsModuleRepo.menuModuleClass.mainMenuBtn.onClick.AddListener(() =>
        {
            UtilitiesUi.instance.ObjectActivation(magicArTrick, 0, 0, 0);
            var _camera = Camera.main.gameObject.GetComponent<CameraManager>().HandleMagicTrick();
            canvas.worldCamera = _camera;
            UDTScaleHierarchyFixer.udtType = UdtInstance.none;
            EventManager.instance.Invoke(TopicNames.ClearingArDataset.ToString());
        });

        optionsModuleRepo.menuModuleClass.mainMenuBtn.onClick.AddListener(() =>
            UtilitiesGen.instance.LoadScene(SceneNames.MainMenu, LoadSceneMode.Single,
                .5f, 0));

        // This listener stops raycasts on mainCanvasGroup, not on the canvasGroup field used
        // elsewhere.
        optionsModuleRepo.menuModuleClass.mainMenuBtn.onClick.AddListener(() =>
            mainCanvasGroup.blocksRaycasts = false
        );

        // --- Restart Duel Button ARMOD Init --- //
        optionsModuleRepo.menuModuleClass.restartDuelBtn.onClick.RemoveAllListeners();
        optionsModuleRepo.menuModuleClass.restartDuelBtn.onClick.AddListener(() =>
        {
            // Unlike the main-menu path, restart passes 1f as the third argument when activating
            // magicArTrick and also deactivates mainCanvasGroup.
            UtilitiesUi.instance.ObjectActivation(magicArTrick, 0, 1f, 0);
            UtilitiesUi.instance.ObjectDeActivation(mainCanvasGroup, 0, 0);
            var _camera = Camera.main.gameObject.GetComponent<CameraManager>().HandleMagicTrick();
            canvas.worldCamera = _camera;
            UDTScaleHierarchyFixer.udtType = UdtInstance.none;
            EventManager.instance.Invoke(TopicNames.ClearingArDataset.ToString());
        });

        // The AR duel is stored before the additive Loading scene is requested.
        optionsModuleRepo.menuModuleClass.restartDuelBtn.onClick.AddListener(() =>
            SceneController.fightSceneToLoad = SceneNames.TrainingDuelAR);
        optionsModuleRepo.menuModuleClass.restartDuelBtn.onClick.AddListener(() =>
            UtilitiesGen.instance.LoadScene(SceneNames.Loading, LoadSceneMode.Additive));

        optionsModuleRepo.menuModuleClass.restartDuelBtn.onClick.AddListener(() =>
            canvasGroup.blocksRaycasts = false
        );

        // Restart stays disabled until FightRequest fires, whose listener re-enables it.
        optionsModuleRepo.menuModuleClass.restartDuelBtn.interactable = false;
        EventManager.instance.AddListener(TopicNames.FightRequest.ToString(),
            () => optionsModuleRepo.menuModuleClass.restartDuelBtn.interactable = true);
        // -------------------------------------- //
    }

    /// <summary>
    /// Toggles a mode's info icon: a closed icon (infoSprites[0]) becomes infoSprites[1] with
    /// sentence[whichSentence], and anything else goes back to infoSprites[0] with sentence[0]. For
    /// example, ChangeInfoState(0, 2) on a closed icon shows sentence 2, and a second call restores
    /// sentence 0.
    /// </summary>
    private void ChangeInfoState(int _gameModeInfoIndex, byte whichSentence, bool exitButton = false)
    {
        // The current sprite is compared with == against the infoSprites entries to decide the
        // toggle direction.
        var _actualIcon = optionsModuleRepo.gameModuleClass.gameModes[_gameModeInfoIndex].infoSpr.sprite;

        if (!exitButton)
        {
            if (_actualIcon == optionsModuleRepo.gameModuleClass.infoSprites[0])
            {
                optionsModuleRepo.gameModuleClass.gameModes[_gameModeInfoIndex].infoSpr.sprite =
                    optionsModuleRepo.gameModuleClass.infoSprites[1];
                optionsModuleRepo.gameModuleClass.gameModes[_gameModeInfoIndex].textRef.text =
                    optionsModuleRepo.gameModuleClass.gameModes[_gameModeInfoIndex].sentence[whichSentence];

                // Returning here keeps the reset below from undoing the change just made.
                return;
            }

            optionsModuleRepo.gameModuleClass.gameModes[_gameModeInfoIndex].infoSpr.sprite =
                optionsModuleRepo.gameModuleClass.infoSprites[0];
            optionsModuleRepo.gameModuleClass.gameModes[_gameModeInfoIndex].textRef.text =
                optionsModuleRepo.gameModuleClass.gameModes[_gameModeInfoIndex].sentence[0];
        }
        else
        {
            optionsModuleRepo.gameModuleClass.gameModes[_gameModeInfoIndex].infoSpr.sprite =
                optionsModuleRepo.gameModuleClass.infoSprites[0];
            optionsModuleRepo.gameModuleClass.gameModes[_gameModeInfoIndex].textRef.text =
                optionsModuleRepo.gameModuleClass.gameModes[_gameModeInfoIndex].sentence[0];
        }
    }
}
