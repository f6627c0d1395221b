/*
 * Builds the team builder scene in code. It makes a camera, event handling and a RaycastManager,
 * then a Characters root whose TeamBuilderCharactersRepo holds the model anchors, then a
 * world-space canvas tagged TeamBuilderRepo whose TeamBuilderRepo the helpers fill in. TeamBuilder
 * builds the options, profile and guide modules first, then the left-side panels, the right-side
 * slots and the recharge pool. Only after that does it make the managers and tutorial objects that
 * receive those repos. FeedbackTuto runs last because it copies the positions of slots and option
 * buttons made earlier.
 */
using Repos;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The team builder scene.
/// </summary>
public static partial class Scenes
{
    #region TEAM BUILDER
    /// <summary>
    /// The team builder: a world-space canvas holding the 6 team slots and box 0's slots (as many as the
    /// new player's box holds), the stats, moves, ability and info panels of the selected monster, the
    /// move detail, the recharge pool, the guide's first dialogue and the tutorial hand; the monster's
    /// model stands on Characters/selectedMonster. Slots are 3D too (BoxCollider), so RaycastManager's
    /// long press drags them; a tap is a UI click on the slot's button.
    /// </summary>
    static void TeamBuilder()
    {
        Camera();
        Events();
        Obj("RaycastManager").AddComponent<RaycastManager>();

        // The selected monster's anchor stands half a unit up at the origin, and the profile
        // target sits two units toward the camera side on z.
        GameObject characters = Obj("Characters");
        TeamBuilderCharactersRepo charRepo = characters.AddComponent<TeamBuilderCharactersRepo>();
        charRepo.selectedMonster = Obj("selectedMonster", characters.transform);
        charRepo.selectedMonster.transform.position = new Vector3(0, 0.5f, 0);
        charRepo.james = Obj("james", characters.transform);
        // Both trainer models start inactive, as does the guide's model once its Animator is set.
        charRepo.james.SetActive(false);
        charRepo.lara = Obj("lara", characters.transform);
        charRepo.lara.SetActive(false);
        charRepo.profileModelTarget = Obj("profileModelTarget", characters.transform);
        charRepo.profileModelTarget.transform.position = new Vector3(0, 0, -2);
        GameObject kimberly = Obj("kimberly", characters.transform);
        charRepo.kimberlyAnimator = kimberly.AddComponent<Animator>();
        // The guide's Animator gets a controller built from the Idle and Talk state names only.
        charRepo.kimberlyAnimator.runtimeAnimatorController = Controller("Idle", "Talk");
        kimberly.SetActive(false);
        GameObject diamonstBase = Obj("diamonstBase", characters.transform);

        Transform canvas = Canvas("Canvas");
        // A world-space canvas lets its slots share world coordinates with the 3D colliders that
        // RaycastManager hits.
        canvas.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        canvas.gameObject.tag = "TeamBuilderRepo";
        TeamBuilderRepo repo = canvas.gameObject.AddComponent<TeamBuilderRepo>();
        repo.canvas = canvas.GetComponent<Canvas>();
        repo.charactersRepo = charRepo;
        repo.selectedDiamonst = charRepo.selectedMonster.transform;
        repo.canvasTeamBuilder = Obj("canvasTeamBuilder", canvas).AddComponent<RectTransform>();
        repo.leftSideCanvasGroup = Group(canvas, "leftSideCanvasGroup");
        repo.rightSideCanvasGroup = Group(canvas, "rightSideCanvasGroup");

        // These modules are built before the side panels because the label button, the profile
        // modules and the guide module are read back further down.
        OptionsModuleManager options = Options(canvas, true);
        Profile(canvas);
        ProfileInfo(canvas);
        Guide(canvas);

        // Panels must come before slots, and slots before FeedbackTuto, because the later steps
        // index into currentTeam, listBoxes and teamBuilderPanel.
        TeamBuilderPanels(repo, repo.leftSideCanvasGroup.transform);
        TeamBuilderSlots(repo, repo.rightSideCanvasGroup.transform);
        TeamBuilderRecharge(repo, repo.rightSideCanvasGroup.transform);
        // The options label button receives a new CanvasGroup here, stored as the move detail's
        // label group.
        repo.currentMove.labelCanvasGroup = options.optionsModuleRepo.labelButton.gameObject.AddComponent<CanvasGroup>();

        Transform buttons = Obj("buttons", canvas).transform;
        repo.buttons.teamButton = Btn(buttons, "teamButton");
        repo.buttons.infoButton = Btn(buttons, "infoButton");

        TeamBuilderManager manager = Obj("TeamBuilderManager").AddComponent<TeamBuilderManager>();
        manager.teamBuilderRepo = repo;
        manager.teamBuilderCharactersRepo = charRepo;

        // The tutorial repo is parented under the canvas, so its Group children live in the same
        // world-space canvas.
        TeamBuilderTutoRepo tutoRepo = Obj("TeamBuilderTuto", canvas).AddComponent<TeamBuilderTutoRepo>();
        tutoRepo.kimberly = kimberly;
        tutoRepo.diamonstBase = diamonstBase;
        tutoRepo.canvRef = Group(tutoRepo.transform, "canvRef", false);
        tutoRepo.firstDialClass.canvRef = Group(tutoRepo.transform, "firstDialClass", false);
        tutoRepo.firstDialClass.sentence = Txt(tutoRepo.firstDialClass.canvRef.transform, "sentence");
        tutoRepo.firstDialClass.hitbox = Btn(tutoRepo.firstDialClass.canvRef.transform, "hitbox");

        TeamBuilderTutorial tutorial = Obj("TeamBuilderTutorial").AddComponent<TeamBuilderTutorial>();
        tutorial.tbRef = repo;
        tutorial.tutoRef = tutoRepo;
        tutorial.optionsModuleRepo = options.optionsModuleRepo;
        // With a plain name, Transform.Find searches only the canvas's direct children, so these
        // modules must already sit directly under it. If one is missing, GetComponent on the null
        // result throws.
        tutorial.profileModuleRepo = canvas.Find("ProfileModule").GetComponent<ProfileModuleRepo>();
        tutorial.profileInfoModuleRepo = canvas.Find("ProfileInfoModule").GetComponent<ProfileInfoModuleRepo>();
        tutorial.kimberlyModuleRepo = canvas.Find("KimberlyModule").GetComponent<KimberlyModuleRepo>();

        // This is called last so that every target it reads, including box slot 2 and the options
        // buttons, already exists.
        FeedbackTuto(canvas, repo, options.optionsModuleRepo);
    }

    /// <summary>
    /// The left side: the team-builder panel (stats, moves and info sub-panels with their buttons, the
    /// ability), the monster's info panel and the move detail.
    /// </summary>
    static void TeamBuilderPanels(TeamBuilderRepo _repo, Transform _left)
    {
        // The array has two entries: the name on the team-builder panel now, and the name on the
        // info panel, filled in further down.
        _repo.diamonstName = new[] { Txt(_left, "diamonstName"), null };
        _repo.canvasGroups.teamBuilderPanel = Group(_left, "teamBuilderPanel");
        Transform panel = _repo.canvasGroups.teamBuilderPanel.transform;
        _repo.buttons.statsSubButton = Btn(panel, "statsSubButton");
        _repo.buttons.movesSubButton = Btn(panel, "movesSubButton");
        _repo.buttons.abilitySubButton = Btn(panel, "abilitySubButton");
        _repo.buttons.infoSubButton = Btn(panel, "infoSubButton");

        Transform ability = Obj("ability", panel).transform;
        _repo.abilityTitle = Txt(ability, "abilityTitle");
        _repo.abilityDescription = Txt(ability, "abilityDescription");

        _repo.canvasGroups.statsCG = Group(panel, "statsCG");
        _repo.stats = new TeamBuilderRepo.Statistic[10];
        // There are ten stat rows, each with a value text and a bar image under its own row
        // object.
        for (int i = 0; i < 10; i++)
        {
            Transform row = Obj("stats" + i, _repo.canvasGroups.statsCG.transform).transform;
            _repo.stats[i] = new TeamBuilderRepo.Statistic { value = Txt(row, "value"), bar = Img(row, "bar") };
        }

        _repo.canvasGroups.movesCG = Group(panel, "movesCG", false);
        Transform moveRows = Obj("moves", _repo.canvasGroups.movesCG.transform).transform;
        _repo.moves = new TeamBuilderRepo.Moves[4];
        // Four move rows, each with name, mana and damage texts and its own info button.
        for (int i = 0; i < 4; i++)
        {
            Transform row = Obj("moves" + i, moveRows).transform;
            _repo.moves[i] = new TeamBuilderRepo.Moves
            {
                name = Txt(row, "name"),
                mana = Txt(row, "mana"),
                damage = Txt(row, "damage"),
                infoButton = Btn(row, "infoButton")
            };
        }

        _repo.canvasGroups.infoCG = Group(panel, "infoCG", false);
        _repo.type = Txt(_repo.canvasGroups.infoCG.transform, "type");

        _repo.canvasGroups.infoPanel = Group(_left, "infoPanel", false);
        Transform info = _repo.canvasGroups.infoPanel.transform;
        // This fills the second entry of the diamonstName array made at the top.
        _repo.diamonstName[1] = Txt(info, "diamonstName");
        _repo.infoDiamonst.id = Txt(info, "id");
        _repo.infoDiamonst.exp = Img(info, "exp");
        _repo.infoDiamonst.description = Txt(info, "description");
        _repo.infoDiamonst.trainer = Txt(info, "trainer");

        Transform current = Obj("currentMove", _left).transform;
        _repo.currentMove.panelCurrentMove = Obj("panelCurrentMove", current);
        Transform detail = _repo.currentMove.panelCurrentMove.transform;
        _repo.currentMove.currentMoveText = Txt(detail, "currentMoveText");
        _repo.currentMove.descriptionMoveText = Txt(detail, "descriptionMoveText");
        _repo.currentMove.closeButton = Btn(detail, "closeButton");
        // The detail is deactivated only after all its children are built, so it starts hidden.
        // panelBehind points at the team-builder panel it covers.
        _repo.currentMove.panelCurrentMove.SetActive(false);
        _repo.currentMove.panelBehind = _repo.canvasGroups.teamBuilderPanel;
    }

    /// <summary>
    /// The right side: a row of 6 team slots and a row of box 0's slots, below the model, in the camera's
    /// view.
    /// </summary>
    static void TeamBuilderSlots(TeamBuilderRepo _repo, Transform _right)
    {
        _repo.currentMove.teamCanvasGroup = Group(_right, "teamCanvasGroup");
        // Team slots sit at y = -1. With x = -2.5 + index, indices 0 to 5 span x = -2.5 to 2.5,
        // centred on the model.
        _repo.currentTeam = new BoxRepo[6];
        for (int i = 0; i < 6; i++)
            _repo.currentTeam[i] = Slot(_repo.currentMove.teamCanvasGroup.transform, "currentTeam" + i, BoxRepo.SlotType.Team, i, -1f);

        Transform box = Obj("listBoxes0", _right).transform;
        // The box row's length comes from the first box's slotNumber count in the newplayer data.
        // For example, 8 entries give slots at x = -2.5 to 4.5 on y = -3. An empty boxes list
        // makes this line throw.
        int slots = JsonUtility.FromJson<SensibleData>(Data("newplayer")).boxes[0].slotNumber.Count;
        TeamBuilderRepo.Box box0 = new TeamBuilderRepo.Box { boxName = "listBoxes0", slot = new BoxRepo[slots] };
        for (int i = 0; i < slots; i++)
            box0.slot[i] = Slot(box, "slot" + i, BoxRepo.SlotType.Box, i, -3f);
        // Only box 0 is built, so listBoxes always holds a single box.
        _repo.listBoxes = new System.Collections.Generic.List<TeamBuilderRepo.Box> { box0 };
    }

    /// <summary>
    /// A slot: its button (the tap), portrait and health bar, and a collider with a Dragable (the long
    /// press), a unit apart along its row.
    /// </summary>
    static BoxRepo Slot(Transform _parent, string _name, BoxRepo.SlotType _type, int _index, float _y)
    {
        Button button = Btn(_parent, _name);
        GameObject go = button.gameObject;
        // The world position is set directly, so the row layout does not depend on the parent's
        // transform. For index 3 that gives x = 0.5.
        go.transform.position = new Vector3(-2.5f + _index, _y, 0);
        BoxRepo slot = go.AddComponent<BoxRepo>();
        slot.slotType = _type;
        slot.index = _index;
        slot.button = button;
        slot.portrait = Img(go.transform, "portrait");
        slot.healthBar = Img(go.transform, "healthBar");
        // A 0.9 collider on a one-unit spacing leaves a 0.1 gap, so neighbouring slots never
        // overlap for the raycast.
        go.AddComponent<BoxCollider>().size = new Vector3(0.9f, 0.9f, 0.1f);
        // A press held past 0.2 starts a drag, while a shorter press stays a click on the slot's
        // button.
        go.AddComponent<Dragable>().timeLongPress = 0.2f;
        return slot;
    }

    /// <summary>
    /// The recharge pool: the heal button, the pool's bar and points, the time to the next refill.
    /// </summary>
    static void TeamBuilderRecharge(TeamBuilderRepo _repo, Transform _right)
    {
        Transform recharge = Obj("recharge", _right).transform;
        _repo.diamonstRechargeButton = Btn(recharge, "diamonstRechargeButton");
        _repo.diamonstChargePointsImage = Img(recharge, "diamonstChargePointsImage");
        _repo.remainingRechargePoints = Txt(recharge, "remainingRechargePoints");
        // The countdown text starts at 00:00 until the manager writes a time.
        _repo.timeToNextRecharge = Txt(recharge, "timeToNextRecharge", "00:00");
    }

    /// <summary>
    /// The tutorial hand and its anchors, each at its target: box slot 2, team slot 0, the options
    /// label, the training-duel button and game mode 0.
    /// </summary>
    static void FeedbackTuto(Transform _canvas, TeamBuilderRepo _repo, OptionsModuleRepo _options)
    {
        GameObject go = Obj("FeedbackTuto", _canvas);
        FeedbackTutoRepo repo = go.AddComponent<FeedbackTutoRepo>();
        repo.moduleCanvasGroup = go.AddComponent<CanvasGroup>();
        repo.handCanvasGroup = Group(go.transform, "handCanvasGroup", false);
        repo.handImage = Img(repo.handCanvasGroup.transform, "handImage");
        // The targets are read in this order: box slot 2, team slot 0, the options label, the
        // training-duel button and game mode 0. Box 0 needs at least three slots, or indexing slot
        // 2 throws.
        Transform[] targets =
        {
            _repo.listBoxes[0].slot[2].transform, _repo.currentTeam[0].transform, _options.labelButton.transform,
            _options.menuModuleClass.trainingDuelBtn.transform, _options.gameModuleClass.gameModes[0].modeBtn.transform
        };
        repo.handPositions = new GameObject[targets.Length];
        for (int i = 0; i < targets.Length; i++)
        {
            repo.handPositions[i] = Obj("handPositions" + i, go.transform);
            // The position is copied as a Vector3 at build time, so an anchor does not follow its
            // target if the target moves later.
            repo.handPositions[i].transform.position = targets[i].position;
        }
        Obj("FeedbackTutoManager").AddComponent<FeedbackTutoManager>().feedbackTutoRepo = repo;
    }
    #endregion
}
