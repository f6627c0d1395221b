using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

/// <summary>
/// The augmented-reality duel, and the AR parts it shares with AR care: the AR camera, the Vuforia
/// target builder and its image-target template, the prescene capture panels, the slider module, the
/// AR tutorial and the FightManager.
/// </summary>
public static partial class Scenes
{
    #region TRAINING DUEL AR
    /// <summary>
    /// The duel on a photographed target: the FightManager (its fight canvas is the duel UI) before
    /// the prescene capture, the duel UI on the AR path (its anchors come from the built target), the
    /// trainer, the team strip (substitutes), the options module with the restart-duel and
    /// new-target buttons, and the guide.
    /// </summary>
    static void TrainingDuelAR()
    {
        Transform canvas = Canvas("Canvas");
        CanvasGroup mainCanvasGroup = Group(canvas, "mainCanvasGroup");
        Transform main = mainCanvasGroup.transform;

        BattleManager battle = Battle(canvas, true);
        CanvasGroup battleUi = battle.gameObject.AddComponent<CanvasGroup>();
        battleUi.alpha = 0f;
        battleUi.interactable = battleUi.blocksRaycasts = false;
        MainCanvasGroup(battle, mainCanvasGroup);
        BattleRepo repo = battle.battleRepo;
        repo.enemyCharacter = Obj("enemyCharacter");

        FightManagerRepo fightRepo = ArFightManager(battleUi);
        ArCapture capture = ArCaptureParts(canvas, mainCanvasGroup, true);
        fightRepo.preSceneCanvasGroup = capture.repo.canvasGroup;
        repo.magicArTrick = capture.repo.magicArTrick;

        Team(main, true);
        OptionsModuleManager options = Options(main, false, true, true);
        MainCanvasGroup(options, mainCanvasGroup);
        repo.optionModule = options.canvasGroup;
        Guide(canvas);
    }
    #endregion

    #region AR PARTS
    /// <summary>
    /// What the AR capture builder made, for the scene to wire further.
    /// </summary>
    class ArCapture
    {
        public TrainingDuelRepo repo;
        public PresceneBuildManager manager;
        public UDTScaleHierarchyFixer fixer;
        public SliderModuleManager slider;
    }

    /// <summary>
    /// The FightManager and its repo, made first so that its Awake (and its UiInitialization listener)
    /// comes before PresceneBuildManager's, with the fight canvas it shows after the capture.
    /// </summary>
    static FightManagerRepo ArFightManager(CanvasGroup _fightCanvasGroup)
    {
        GameObject go = Obj("FightManager");
        FightManager manager = go.AddComponent<FightManager>();
        FightManagerRepo repo = go.AddComponent<FightManagerRepo>();
        manager.fightManagerRepo = repo;
        repo.fightCanvasGroup = _fightCanvasGroup;
        return repo;
    }

    /// <summary>
    /// The AR capture: the AR camera with CameraManager and the "Camera" prefab it swaps in, the
    /// component factory starter, the user-defined-target builder with UDTEventHandler, the image-target
    /// template (its mesh turned off, the fight anchors under a UDTScaleHierarchyFixer), the slider
    /// module, the prescene panels (quality bars, tilt sliders, indicator, hold timer) and the AR
    /// tutorial. With _duel, the enemy anchor, the VR button and the fight button and panel too.
    /// </summary>
    static ArCapture ArCaptureParts(Transform _canvas, CanvasGroup _mainCanvasGroup, bool _duel)
    {
        ArCapture capture = new ArCapture();
        ArCamera();
        Events();
        Obj("ComponentFactoryStarter").AddComponent<ComponentFactoryStarterBehaviour>();

        // The target template: tracked clones of it carry the anchors.
        GameObject template = Obj("UserDefinedTarget");
        ImageTargetBehaviour imageTarget = template.AddComponent<ImageTargetBehaviour>();
        template.AddComponent<WireframeTrackableEventHandler>();
        GameObject mesh = Obj("mesh", template.transform);
        mesh.AddComponent<MeshFilter>();
        mesh.AddComponent<MeshRenderer>();
        mesh.AddComponent<TurnOffBehaviour>();
        GameObject characters = Obj("Characters", template.transform);
        UDTScaleHierarchyFixer fixer = characters.AddComponent<UDTScaleHierarchyFixer>();
        // The anchors move here, out of the target's own scale, but stay on the tracked target.
        fixer.hierarchyParent = Obj("content", template.transform).transform;
        fixer.playerMonster = Obj("playerMonster", characters.transform);
        fixer.playerMonster.transform.localPosition = new Vector3(0, 0, -1.5f);
        fixer.playerMonsterPos = fixer.playerMonster.transform.localPosition;
        fixer.placeHolderPlayer = Obj("placeHolderPlayer", fixer.playerMonster.transform);
        fixer.placeHolderPlayer.AddComponent<MeshRenderer>();
        if (_duel)
        {
            fixer.enemyMonster = Obj("enemyMonster", characters.transform);
            fixer.enemyMonster.transform.localPosition = new Vector3(0, 0, 1.5f);
            fixer.enemyMonsterPos = fixer.enemyMonster.transform.localPosition;
            fixer.placeHolderEnemy = Obj("placeHolderEnemy", fixer.enemyMonster.transform);
            fixer.placeHolderEnemy.AddComponent<MeshRenderer>();
        }
        fixer.fightCenter = Obj("fightCenter", characters.transform);
        capture.fixer = fixer;

        GameObject builder = Obj("UserDefinedTargetBuilder");
        builder.AddComponent<UserDefinedTargetBuildingBehaviour>();
        UDTEventHandler udtEventHandler = builder.AddComponent<UDTEventHandler>();
        udtEventHandler.ImageTargetTemplate = imageTarget;

        capture.slider = SliderModule(_mainCanvasGroup.transform);
        fixer.customSize = capture.slider.sliderModuleRepo.slider;

        // The prescene: capture panels and buttons.
        CanvasGroup prescene = Group(_mainCanvasGroup.transform, "TrainingDuelRepo", false);
        Transform p = prescene.transform;
        TrainingDuelRepo repo = p.gameObject.AddComponent<TrainingDuelRepo>();
        repo.canvasGroup = prescene;
        repo.mainMenuButton = Btn(p, "mainMenuButton");
        repo.qualityPanelCanvasGroup = Group(p, "qualityPanelCanvasGroup", false);
        Transform q = repo.qualityPanelCanvasGroup.transform;
        repo.lowQuality = Img(q, "lowQuality");
        repo.midQuality = Img(q, "midQuality");
        repo.highQuality = Img(q, "highQuality");
        repo.acceleroPanelCanvasGroup = Group(p, "acceleroPanelCanvasGroup", false);
        Transform a = repo.acceleroPanelCanvasGroup.transform;
        repo.XSlider = TiltSlider(a, "XSlider");
        repo.ySlider = TiltSlider(a, "ySlider");
        GameObject indicator = Obj("indicator", a);
        repo.indicator = indicator.AddComponent<RectTransform>();
        indicator.AddComponent<Image>();
        repo.indicatorMulFactor = 100f;
        repo.almostSuccessTimer = Img(a, "almostSuccessTimer");
        repo.almostSuccessTimer.fillAmount = 0f;
        repo.magicArTrick = Group(_canvas, "magicArTrick", false);
        if (_duel)
        {
            repo.virtualRealityButton = Btn(p, "virtualRealityButton");
            repo.fightCanvasGroup = Group(p, "fightCanvasGroup", false);
            repo.fightButton = Btn(repo.fightCanvasGroup.transform, "fightButton");
        }
        fixer.tdrRef = repo;
        capture.repo = repo;

        GameObject prescenePanel = Obj("PresceneBuildManager");
        PresceneBuildManager manager = prescenePanel.AddComponent<PresceneBuildManager>();
        manager.trainingDuelRepo = repo;
        manager.canvas = _canvas.GetComponent<Canvas>();
        manager.udtEventHandler = udtEventHandler;
        MainCanvasGroup(manager, _mainCanvasGroup);
        capture.manager = manager;

        ArTutorial(_canvas);
        return capture;
    }

    /// <summary>
    /// The AR camera (Camera.main) with the Vuforia camera behaviours and CameraManager, whose
    /// HandleMagicTrick swaps in the "Camera" prefab registered here for Resources.Load.
    /// </summary>
    static void ArCamera()
    {
        if (Resources.Load("Camera") == null)
        {
            GameObject prefab = new GameObject("Camera");
            prefab.tag = "MainCamera";
            prefab.AddComponent<Camera>();
            Resources.Register("Camera", prefab);
        }
        Transform rig = Obj("ARCameraRig").transform;
        GameObject camera = Obj("ARCamera", rig);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<VideoBackgroundBehaviour>();
        camera.AddComponent<HideExcessAreaBehaviour>();
        camera.AddComponent<CameraManager>();
        camera.transform.position = new Vector3(0, 4, -6);
        camera.transform.LookAt(Vector3.zero);
        GameObject plane = Obj("BackgroundPlane", camera.transform);
        plane.AddComponent<BackgroundPlaneBehaviour>();
        plane.AddComponent<MeshRenderer>();
    }

    static Slider TiltSlider(Transform _parent, string _name)
    {
        Slider slider = Obj(_name, _parent).AddComponent<Slider>();
        slider.minValue = -1f;
        slider.maxValue = 1f;
        return slider;
    }

    /// <summary>
    /// The size slider panel: a horizontal scroll panel opened by its label, holding the slider that
    /// scales the models on the target (1 = unit scale).
    /// </summary>
    static SliderModuleManager SliderModule(Transform _parent)
    {
        GameObject go = Obj("SliderModule", _parent);
        SliderModuleRepo repo = go.AddComponent<SliderModuleRepo>();
        repo.canvasGroup = go.AddComponent<CanvasGroup>();
        repo.label = Btn(go.transform, "label");
        repo.scrollBar = Bar(go.transform, "scrollBar");
        repo.scrollRect = Obj("scrollRect", go.transform).AddComponent<ScrollRect>();
        repo.slider = Obj("slider", repo.scrollRect.transform).AddComponent<Slider>();
        repo.slider.maxValue = 6f;
        repo.slider.minValue = 1f;
        SliderModuleManager manager = go.AddComponent<SliderModuleManager>();
        manager.sliderModuleRepo = repo;
        manager.customScrollView = ScrollView(repo.scrollRect, "SliderScrollView");
        return manager;
    }

    /// <summary>
    /// The AR tutorial: the guide's big and small panels with their next buttons, her model, camera and
    /// animator, the phone, the hand, five targets, the background with its screenshots and the eight
    /// subpanels of sentences.
    /// </summary>
    static void ArTutorial(Transform _canvas)
    {
        GameObject go = Obj("ARTutorial");
        ARTutorialRepo repo = go.AddComponent<ARTutorialRepo>();
        repo.tutoCanvasRef = Group(_canvas, "tutoCanvasRef", false);
        Transform t = repo.tutoCanvasRef.transform;
        repo.kimberlyPanelBig = Group(t, "kimberlyPanelBig", false);
        repo.kimberlyTextBig = Txt(repo.kimberlyPanelBig.transform, "kimberlyTextBig");
        repo.nextPanelButtonBig = Btn(repo.kimberlyPanelBig.transform, "nextPanelButtonBig");
        repo.kimberlyPanelSmall = Group(t, "kimberlyPanelSmall", false);
        repo.kimberlyTextSmall = Txt(repo.kimberlyPanelSmall.transform, "kimberlyTextSmall");
        repo.nextPanelButtonSmall = Btn(repo.kimberlyPanelSmall.transform, "nextPanelButtonSmall");
        repo.tutoHand = Img(t, "tutoHand").gameObject;
        repo.tutoHand.SetActive(false);

        repo.kimberlyCamera = Obj("kimberlyCamera", go.transform).AddComponent<Camera>();
        repo.kimberlyCamera.enabled = false;
        repo.kimberlyModel = Obj("kimberlyModel", go.transform);
        repo.kimberlyModel.SetActive(false);
        repo.kimberlyAnimator = repo.kimberlyModel.AddComponent<Animator>();
        repo.kimberlyAnimator.runtimeAnimatorController = Controller("Idle", "Talk", "Combat Pose Tap");
        repo.mobilePhone = Obj("mobilePhone", go.transform);
        repo.mobilePhone.SetActive(false);
        repo.targets = new GameObject[5];
        for (int i = 0; i < repo.targets.Length; i++)
        {
            repo.targets[i] = Obj("targets" + i, go.transform);
            repo.targets[i].transform.position = new Vector3(i - 2, 1, 0);
        }
        GameObject background = Obj("background", go.transform);
        repo.background = background.AddComponent<SpriteRenderer>();
        background.SetActive(false);
        repo.alternatingSprites = new[] { Blank("screenshotPhoneUp"), Blank("screenshotPhoneDown") };
        string[][] sentences =
        {
            new[] { "Hi! I'm Kimberly. Let's duel on a real table!", "Your phone's camera turns a photo into an arena." },
            new[] { "First, find a flat surface with some pattern on it." },
            new[] { "These bars show how good the camera picture is." },
            new[] { "Hold the phone flat, screen up, camera facing the table." },
            new[] { "Keep it still: the timer fills in two seconds." },
            new[] { "When the timer is full, the arena appears on the photo." },
            new[] { "Use the slider to make your Diamonst bigger or smaller." },
            new[] { "Lost the arena? Take a new target from the menu." }
        };
        repo.backgroundScreenshots = new Sprite[sentences.Length];
        repo.kimberlySubpanels = new TutoSubpanel[sentences.Length];
        for (int i = 0; i < sentences.Length; i++)
        {
            repo.backgroundScreenshots[i] = Blank("screenshot" + i);
            repo.kimberlySubpanels[i] = new TutoSubpanel { background = repo.backgroundScreenshots[i], sentences = sentences[i] };
        }

        go.AddComponent<ARTutorial>().arTutoRef = repo;
    }

    /// <summary>
    /// Sets a manager's serialized mainCanvasGroup, as the Inspector would.
    /// </summary>
    static void MainCanvasGroup(GeneralUIManager _manager, CanvasGroup _group)
    {
        typeof(GeneralUIManager).GetField("mainCanvasGroup", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(_manager, _group);
    }
    #endregion
}
