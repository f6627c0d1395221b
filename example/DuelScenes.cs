using System;
using Repos;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Loading showdown and the virtual duel, with the duel UI that the AR duel reuses.
/// </summary>
public static partial class Scenes
{
    #region LOADING
    /// <summary>
    /// The showdown: its own camera (the scene underneath is unloaded), the two trainer panels with
    /// name, avatar and six team icons, and the animator that plays the showdown's three steps.
    /// </summary>
    static void Loading()
    {
        Camera("LoadingCamera");

        Transform canvas = Canvas("Canvas");
        LoadFightUiRepo repo = canvas.gameObject.AddComponent<LoadFightUiRepo>();
        repo.canvas = canvas.GetComponent<Canvas>();
        repo.animator = Obj("animator", canvas).AddComponent<Animator>();
        repo.animator.runtimeAnimatorController = Controller("1", "2", "3");
        repo.avatars = new[] { Blank("JamesAvatar"), Blank("LaraAvatar") };
        repo.enemyPanel = TrainerPanel(canvas, "enemyPanel");
        repo.enemyPanel.avatar.sprite = repo.avatars[(int)PlayerGender.Male];
        repo.playerPanel = TrainerPanel(canvas, "playerPanel");

        LoadingFightUiManager manager = Obj("LoadingFightUiManager").AddComponent<LoadingFightUiManager>();
        manager.uiRepo = repo;
    }

    static OpponentPanel TrainerPanel(Transform _parent, string _name)
    {
        Transform panel = Obj(_name, _parent).transform;
        OpponentPanel opponent = new OpponentPanel
        {
            opponentName = Txt(panel, "opponentName"),
            avatar = Img(panel, "avatar"),
            teamMembers = new Image[6]
        };
        for (int i = 0; i < 6; i++)
            opponent.teamMembers[i] = Img(panel, "teamMembers" + i);
        return opponent;
    }
    #endregion

    #region TRAINING DUEL VM
    /// <summary>
    /// The duel on screen: a camera over the screen, the duel UI with its gestures, the two anchors,
    /// the team strip (substitutes), the options module (no new target here) and the guide. The
    /// victory and defeat buttons go back to the main menu.
    /// </summary>
    static void TrainingDuelVM()
    {
        ScreenCamera();
        Events();
        SceneManagement sceneManagement = Obj("SceneManagement").AddComponent<SceneManagement>();

        Transform canvas = Canvas("Canvas");
        BattleManager battle = Battle(canvas, false);
        BattleRepo repo = battle.battleRepo;
        repo.magicArTrick = Group(canvas, "magicArTrick", false);
        repo.generalUI.victoryButton.onClick.AddListener(sceneManagement.ReturnToMainMenu);
        repo.generalUI.defeatButton.onClick.AddListener(sceneManagement.ReturnToMainMenu);

        Team(canvas, true);
        repo.optionModule = Options(canvas, false, true, false).canvasGroup;
        Guide(canvas);
    }

    /// <summary>
    /// The main camera, placed so that it frames the screen-space canvas one unit a pixel: the
    /// gestures' colliders lie in screen units, as on an overlay canvas, and a pointer on one of
    /// them lands on it.
    /// </summary>
    static void ScreenCamera()
    {
        Camera camera = Camera();
        float focal = Screen.height * 0.5f / (float)Math.Tan(camera.fieldOfView * Mathf.Deg2Rad * 0.5f);
        camera.transform.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, -focal);
    }
    #endregion

    #region BATTLE
    /// <summary>
    /// The duel UI on _canvas: the BattleManager with its BattleRepo (the attack line, both sides'
    /// panels, the four move buttons and the central button with its time bar, every feedback
    /// panel, victory and defeat, the gesture feedback, the default settings) and the
    /// GestureManager with Circle, Crosshair and Slash, whose success and fail reach BonusTaken.
    /// Off AR (_ar false) it also makes the two anchors the models stand on, the enemy one holding
    /// the trainer James; in AR they come from the target. The scene sets magicArTrick and, in AR,
    /// enemyCharacter and mainCanvasGroup.
    /// </summary>
    static BattleManager Battle(Transform _canvas, bool _ar)
    {
        GameObject go = Obj("BattleManager", _canvas);
        BattleManager manager = go.AddComponent<BattleManager>();
        BattleRepo repo = go.AddComponent<BattleRepo>();
        manager.battleRepo = repo;
        manager.canvas = _canvas.GetComponent<Canvas>();
        Transform b = go.transform;

        repo.bottomPanelAttack = Txt(Group(b, "bottomPanel", false).transform, "bottomPanelAttack");
        SidePanel(repo.player.diamonstPanel, b, "playerPanel");
        SidePanel(repo.enemy.diamonstPanel, b, "enemyPanel");

        UserInput input = repo.uIButtons;
        input.globalPanel = Group(b, "uIButtons", false);
        Transform u = input.globalPanel.transform;
        input.moves = new UserInput.MoveButton[4];
        for (int i = 0; i < 4; i++)
        {
            Button button = Btn(u, "moves" + i);
            input.moves[i] = new UserInput.MoveButton
            {
                button = button,
                outline = Img(button.transform, "outline"),
                name = Txt(button.transform, "name"),
                mana = Txt(button.transform, "mana")
            };
            input.moves[i].outline.enabled = false;
        }
        input.centralButton.button = Btn(u, "centralButton");
        input.centralButton.name = Txt(input.centralButton.button.transform, "name", "SKIP");
        input.centralButton.timeBar = Img(input.centralButton.button.transform, "timeBar");

        BattleRepo.FightGeneralUI ui = repo.generalUI;
        Transform g = Obj("generalUI", b).transform;
        ui.enemyTalk.panel = Group(g, "enemyTalk", false);
        ui.enemyTalk.characterName = Txt(ui.enemyTalk.panel.transform, "characterName");
        ui.enemyTalk.diamonstName = Txt(ui.enemyTalk.panel.transform, "diamonstName");
        AbilityBox(ui.playerDiamonstAbility, g, "playerDiamonstAbility");
        AbilityBox(ui.enemyDiamonstAbility, g, "enemyDiamonstAbility");
        ui.buffDebuffOnPlayer.panel = Group(g, "buffDebuffOnPlayer", false);
        ui.buffDebuffOnPlayer.message = Txt(ui.buffDebuffOnPlayer.panel.transform, "message");
        ui.buffDebuffOnEnemy.panel = Group(g, "buffDebuffOnEnemy", false);
        ui.buffDebuffOnEnemy.message = Txt(ui.buffDebuffOnEnemy.panel.transform, "message");
        DamagePanel(ui.damageOnPlayer, g, "damageOnPlayer");
        DamagePanel(ui.damageOnEnemy, g, "damageOnEnemy");
        ui.playerStatusPanel = Group(g, "playerStatusPanel", false);
        ui.playerStatus = Txt(ui.playerStatusPanel.transform, "playerStatus");
        ui.enemyStatusPanel = Group(g, "enemyStatusPanel", false);
        ui.enemyStatus = Txt(ui.enemyStatusPanel.transform, "enemyStatus");
        ui.playerDodgedPanel = Group(g, "playerDodgedPanel", false);
        Txt(ui.playerDodgedPanel.transform, "text", "Dodged!");
        ui.enemyDodgedPanel = Group(g, "enemyDodgedPanel", false);
        Txt(ui.enemyDodgedPanel.transform, "text", "Dodged!");
        ui.victoryPanel = Group(g, "victoryPanel", false);
        Txt(ui.victoryPanel.transform, "text", "Victory!");
        ui.victoryButton = Btn(ui.victoryPanel.transform, "victoryButton");
        ui.defeatPanel = Group(g, "defeatPanel", false);
        Txt(ui.defeatPanel.transform, "text", "Defeat");
        ui.defeatButton = Btn(ui.defeatPanel.transform, "defeatButton");

        BattleRepo.GestureFeedback feedback = repo.gestureFeedback;
        Transform f = Obj("gestureFeedback", b).transform;
        feedback.successPanel = Group(f, "successPanel", false);
        feedback.bonusStat = Txt(feedback.successPanel.transform, "bonusStat");
        feedback.bonusValue = Txt(feedback.successPanel.transform, "bonusValue");
        feedback.failPanel = Group(f, "failPanel", false);
        Txt(feedback.failPanel.transform, "text", "No bonus");

        Gestures(_canvas, manager);

        if (!_ar)
        {
            repo.player.diamonstSpace = Obj("playerSpace").transform;
            repo.player.diamonstSpace.position = new Vector3(340, 600, 0);
            repo.enemy.diamonstSpace = Obj("enemySpace").transform;
            repo.enemy.diamonstSpace.position = new Vector3(740, 1300, 0);
            Obj("James", repo.enemy.diamonstSpace);
        }
        return manager;
    }

    /// <summary>
    /// A side's panel: name, HP (current, max, bar), mana, six buff texts, burn and poison marks.
    /// </summary>
    static void SidePanel(Character.DiamonstPanel _panel, Transform _parent, string _name)
    {
        _panel.globalPanel = Group(_parent, _name, false);
        Transform p = _panel.globalPanel.transform;
        _panel.diamonstName = Txt(p, "diamonstName");
        _panel.currentHp = Txt(p, "currentHp");
        _panel.maxHp = Txt(p, "maxHp");
        _panel.currentHpBar = Img(p, "currentHpBar");
        _panel.currentManaValue = Txt(p, "currentManaValue");
        _panel.buffStats = new Text[6];
        for (int i = 0; i < 6; i++)
            _panel.buffStats[i] = Txt(p, "buffStats" + i);
        _panel.burnCanvasGroup = Group(p, "burnCanvasGroup", false);
        Txt(_panel.burnCanvasGroup.transform, "text", "Burnt");
        _panel.poisonCanvasGroup = Group(p, "poisonCanvasGroup", false);
        Txt(_panel.poisonCanvasGroup.transform, "text", "Poisoned");
    }

    static void AbilityBox(AbilityPanel _ability, Transform _parent, string _name)
    {
        _ability.panel = Group(_parent, _name, false);
        _ability.abilityName = Txt(_ability.panel.transform, "abilityName");
        _ability.diamonstName = Txt(_ability.panel.transform, "diamonstName");
    }

    /// <summary>
    /// The damage number, the Powerful/Weak second line and the critical hit mark.
    /// </summary>
    static void DamagePanel(BattleRepo.DamageFeedback _damage, Transform _parent, string _name)
    {
        _damage.panel = Group(_parent, _name, false);
        Transform d = _damage.panel.transform;
        _damage.damageValue = Txt(d, "damageValue");
        _damage.secondLine = Obj("secondLine", d);
        _damage.weakOrPowerfulAttack = Txt(_damage.secondLine.transform, "weakOrPowerfulAttack");
        _damage.critHitPanel = Group(d, "critHitPanel", false);
        Txt(_damage.critHitPanel.transform, "text", "Critical hit!");
    }
    #endregion

    #region GESTURES
    /// <summary>
    /// The GestureManager and its three gestures, hidden, in screen units: Circle (a loop of four
    /// colliders traced three times, its progress image last), Crosshair (a Sight: tap the inner
    /// circle once the shrinking ring is inside it) and Slash (a stroke through three colliders).
    /// </summary>
    static GestureManager Gestures(Transform _canvas, BattleManager _battle)
    {
        GameObject go = Obj("GestureManager", _canvas);
        GestureManager manager = go.AddComponent<GestureManager>();
        manager.gestureParent = Obj("gestureParent", go.transform).AddComponent<RectTransform>();

        Gesture circle = MakeGesture(manager.gestureParent, GestureType.Circle, Gesture.GestureType.Circle, new Vector3(540, 1400, 0), _battle);
        Vector3[] loop = { new Vector3(0, 250, 0), new Vector3(250, 0, 0), new Vector3(0, -250, 0), new Vector3(-250, 0, 0) };
        for (int i = 0; i < loop.Length; i++)
            GestureHit(circle.transform, "collider" + i, loop[i], 80);
        circle.circle.loadingImage = Img(circle.transform, "loadingImage");

        Gesture crosshair = MakeGesture(manager.gestureParent, GestureType.Crosshair, Gesture.GestureType.Sight, new Vector3(540, 800, 0), _battle);
        Gesture.Sight sight = crosshair.sight;
        GameObject inner = Obj("innerCollider", crosshair.transform);
        inner.AddComponent<Image>();
        sight.references.innerCollider = inner.AddComponent<CircleCollider2D>();
        sight.references.innerCollider.radius = 60;
        GameObject ring = Obj("resizableImage", crosshair.transform);
        sight.references.resizableImage = ring.AddComponent<RectTransform>();
        ring.AddComponent<Image>();
        sight.references.resizableCollider = ring.AddComponent<CircleCollider2D>();
        sight.references.resizableCollider.radius = 150;

        Gesture slash = MakeGesture(manager.gestureParent, GestureType.Slash, Gesture.GestureType.CustomOpen, new Vector3(540, 450, 0), _battle);
        for (int i = 0; i < 3; i++)
            GestureHit(slash.transform, "collider" + i, new Vector3(-300 + 300 * i, -150 + 150 * i, 0), 80);
        Img(slash.transform, "trail");
        return manager;
    }

    static Gesture MakeGesture(Transform _parent, GestureType _name, Gesture.GestureType _type, Vector3 _position, BattleManager _battle)
    {
        GameObject go = Group(_parent, _name.ToString(), false).gameObject;
        go.transform.position = _position;
        if (_type != Gesture.GestureType.Sight)
            go.AddComponent<LineRenderer>();
        Gesture gesture = go.AddComponent<Gesture>();
        gesture.type = _type;
        gesture.success.AddListener(() => _battle.BonusTaken(true));
        gesture.fail.AddListener(() => _battle.BonusTaken(false));
        return gesture;
    }

    static void GestureHit(Transform _gesture, string _name, Vector3 _offset, float _radius)
    {
        GameObject go = Obj(_name, _gesture);
        go.transform.localPosition = _offset;
        go.AddComponent<Image>();
        go.AddComponent<CircleCollider2D>().radius = _radius;
        go.AddComponent<GestureCollider>();
    }
    #endregion
}
