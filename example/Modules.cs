/*
 * Builds the main menu scene and the UI modules that several scenes share (options, team strip,
 * profile badge, profile info and guide). Each module builder creates one GameObject and adds a
 * manager and its repo to it, points the manager at the repo, and fills the repo's fields with
 * child objects made by the small helpers. MainMenu builds the environment, the characters and the
 * canvas repos before their MenuUiManager, then places the modules under the menu group. Callers
 * choose which optional parts appear: Options' flags decide whether the restart-duel button, the
 * new-target button and the links and credits exist, and Team's flag sets enhancedVersion.
 */
using Repos;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The UI modules that several scenes hold (options, team strip, profile badge, profile info, guide).
/// </summary>
public static partial class Scenes
{
    #region MAIN MENU
    static void MainMenu()
    {
        Camera();
        Events();

        // The environment repo keeps the earth, a background object with a SpriteRenderer, and two
        // sprites, one for the menu and one for the tutorial.
        GameObject environment = Obj("Environment");
        MenuEnvironmentRepo envRepo = environment.AddComponent<MenuEnvironmentRepo>();
        envRepo.earth = Obj("earth", environment.transform);
        envRepo.background = Obj("background", environment.transform);
        envRepo.background.AddComponent<SpriteRenderer>();
        envRepo.menuBackground = Blank("menuBackground");
        envRepo.tutoBackground = Blank("tutoBackground");

        GameObject characters = Obj("Characters");
        MenuCharactersRepo charRepo = characters.AddComponent<MenuCharactersRepo>();
        charRepo.kimberly = Obj("kimberly", characters.transform);
        charRepo.kimberlyAnimator = charRepo.kimberly.AddComponent<Animator>();
        // The guide's animator controller is built from the names Idle and Talk. The duel
        // tutorial's controller also adds Combat Pose Tap.
        charRepo.kimberlyAnimator.runtimeAnimatorController = Controller("Idle", "Talk");
        charRepo.lara = Obj("lara", characters.transform);
        charRepo.james = Obj("james", characters.transform);
        charRepo.profileModelTarget = Obj("profileModelTarget", characters.transform);
        // Transform.position is a world position, so this target sits at (0, 0, -2) in the world
        // whatever its parent's position is.
        charRepo.profileModelTarget.transform.position = new Vector3(0, 0, -2);
        charRepo.profileModelTargetonEarth = Obj("profileModelTargetonEarth", envRepo.earth.transform);
        // Also a world position. Its local offset from the earth therefore depends on where the
        // earth is when this line runs.
        charRepo.profileModelTargetonEarth.transform.position = new Vector3(0, 2, 0);

        Transform canvas = Canvas("Canvas");
        // The menu repo sits on the canvas itself. It keeps the two groups that hold the menu
        // modules and the first-run tutorial.
        MenuUiRepo uiRepo = canvas.gameObject.AddComponent<MenuUiRepo>();
        uiRepo.canvas = canvas.GetComponent<Canvas>();
        uiRepo.menuModuleCanvRef = Group(canvas, "menuModuleCanvRef", false);
        uiRepo.tutoModuleCanvRef = Group(canvas, "tutoModuleCanvRef", false);

        Transform tuto = uiRepo.tutoModuleCanvRef.transform;
        MenuTutorialUiRepo tutoRepo = tuto.gameObject.AddComponent<MenuTutorialUiRepo>();
        // The guide panel and the gender panel are objects the repo already holds; their fields
        // are filled in place and never replaced.
        TutorialKimberlyPanel guide = tutoRepo.tutoKimberlyClass;
        guide.interactableCanvRef = Group(tuto, "tutoKimberlyClass", false);
        Txt(guide.interactableCanvRef.transform, "sentence", "Welcome, trainer! Tell me who you are.");
        guide.interactableBtn = Btn(guide.interactableCanvRef.transform, "interactableBtn");
        JamesLaraPanel gender = tutoRepo.maleFemaleClass;
        gender.jamesLaraCanvRef = Group(tuto, "maleFemaleClass", false);
        Transform genderPanel = gender.jamesLaraCanvRef.transform;
        gender.jamesSelectBtn = Btn(genderPanel, "jamesSelectBtn");
        gender.laraSelectBtn = Btn(genderPanel, "laraSelectBtn");
        gender.jamesHighlight = Group(genderPanel, "jamesHighlight", false);
        gender.laraHighlight = Group(genderPanel, "laraHighlight", false);
        gender.nameInputField = Obj("nameInputField", genderPanel).AddComponent<InputField>();
        // An InputField displays and edits its value through textComponent, so the field needs
        // this child Text to show what is typed.
        gender.nameInputField.textComponent = Txt(gender.nameInputField.transform, "Text");
        gender.nameSubmitBtn = Btn(genderPanel, "nameSubmitBtn");

        // Made after all four repos are filled, so the manager is handed complete references.
        MenuUiManager manager = Obj("MenuUiManager").AddComponent<MenuUiManager>();
        manager.menuUiRepo = uiRepo;
        manager.menuTutorialUiRepo = tutoRepo;
        manager.menuCharactersRepo = charRepo;
        manager.menuEnvironmentRepo = envRepo;

        Transform menu = uiRepo.menuModuleCanvRef.transform;
        // Only the main menu asks for links and credits. Its team strip is the plain one, while
        // every duel and care scene asks for the enhanced strip.
        Options(menu, true);
        Team(menu, false);
        Profile(menu);
        ProfileInfo(menu);
        // The guide goes on the canvas root rather than inside the menu group. A CanvasGroup's
        // alpha and interactivity carry down to its children, so hiding the menu group leaves the
        // guide untouched.
        Guide(canvas);
    }
    #endregion

    #region MODULES
    /// <summary>
    /// The navigation menu: a vertical scroll panel with the route buttons, the game-mode panel, links and
    /// credits.
    /// </summary>
    static OptionsModuleManager Options(Transform _parent, bool _linksAndCredits, bool _restartDuel = false, bool _newTarget = false)
    {
        GameObject go = Obj("OptionsModule", _parent);
        OptionsModuleManager manager = go.AddComponent<OptionsModuleManager>();
        OptionsModuleRepo repo = go.AddComponent<OptionsModuleRepo>();
        manager.optionsModuleRepo = repo;
        // The manager and the repo are given the same CanvasGroup, so fading through either one
        // changes the same panel.
        manager.canvasGroup = go.AddComponent<CanvasGroup>();
        repo.canvasGroup = manager.canvasGroup;
        repo.labelButton = Btn(go.transform, "labelButton");
        repo.panelText = Txt(go.transform, "panelText");
        repo.scrollRect = Obj("scrollRect", go.transform).AddComponent<ScrollRect>();
        // The CustomScrollView is added to the scrollRect's own object and named with the topic,
        // the same way as the team and slider panels.
        manager.customScrollView = ScrollView(repo.scrollRect, "OptionsScrollView");
        repo.scrollBar = Bar(go.transform, "scrollBar");

        MenuModule menu = repo.menuModuleClass;
        menu.menuCanvRef = Group(repo.scrollRect.transform, "menuModuleClass");
        Transform m = menu.menuCanvRef.transform;
        menu.mainMenuBtn = Btn(m, "mainMenuBtn");
        menu.diamonstCareBtn = Btn(m, "diamonstCareBtn");
        menu.teamManagerBtn = Btn(m, "teamManagerBtn");
        menu.trainingDuelBtn = Btn(m, "trainingDuelBtn");
        menu.multiplayerBtn = Btn(m, "multiplayerBtn");
        menu.socialBtn = Btn(m, "socialBtn");
        menu.restartDuelBtn = Btn(m, "restartDuelBtn");
        // The scenes' flags give three cases. The AR duel passes (false, true, true) and shows
        // both buttons, the screen duel passes (false, true, false) and shows only restart, and
        // the menu and care scenes use the defaults, so both buttons are inactive.
        menu.restartDuelBtn.gameObject.SetActive(_restartDuel);
        menu.newTargetBtn = Btn(m, "newTargetBtn");
        // Off until the duel's first move choice turns it on.
        menu.newTargetBtn.interactable = false;
        menu.newTargetBtn.gameObject.SetActive(_newTarget);

        GameModule game = repo.gameModuleClass;
        game.gameCanvRef = Group(repo.scrollRect.transform, "gameModuleClass", false);
        Transform g = game.gameCanvRef.transform;
        game.exitBtn = Btn(g, "exitBtn");
        // Index 0 is the closed info sprite and index 1 the open one. Every mode starts on index
        // 0.
        game.infoSprites = new[] { Blank("infoClosed"), Blank("infoOpen") };
        // The first sentence of each group is the mode's title and goes into textRef, and the
        // whole array is kept as the mode's sentences. The third mode has only its title.
        string[][] sentences =
        {
            new[] { "Virtual Arena", "Duel a trainer on your screen.", "Care for your team on your screen." },
            new[] { "Augmented Reality", "Duel a trainer on a target you photograph.", "Care for your team on a target you photograph." },
            new[] { "Multiplayer: coming soon" }
        };
        game.gameModes = new GameModule.GameMode[3];
        for (int i = 0; i < 3; i++)
        {
            Transform modeParent = Obj("gameModes" + i, g).transform;
            game.gameModes[i] = new GameModule.GameMode
            {
                modeBtn = Btn(modeParent, "modeBtn"),
                infoBtn = Btn(modeParent, "infoBtn"),
                infoSpr = Img(modeParent, "infoSpr"),
                textRef = Txt(modeParent, "textRef", sentences[i][0]),
                sentence = sentences[i]
            };
            game.gameModes[i].infoSpr.sprite = game.infoSprites[0];
        }
        // The third mode's button cannot be pressed, matching its coming-soon title.
        game.gameModes[2].modeBtn.interactable = false;

        // Only the main menu passes true. Without it, linkModuleClass and creditsModuleClass keep
        // whatever the repo set them to.
        if (_linksAndCredits)
        {
            LinksModule links = repo.linkModuleClass;
            Transform l = Obj("linkModuleClass", repo.scrollRect.transform).transform;
            links.facebookBtn = Btn(l, "facebookBtn");
            links.twitterBtn = Btn(l, "twitterBtn");
            links.youtubeBtn = Btn(l, "youtubeBtn");
            links.websiteBtn = Btn(l, "websiteBtn");

            CreditsModule credits = repo.creditsModuleClass;
            // The credits holder is a child of the module object, outside the scroll view, while
            // the credit button that opens it scrolls with the menu.
            Transform c = Obj("creditsModuleClass", go.transform).transform;
            credits.creditButton = Btn(repo.scrollRect.transform, "creditButton");
            credits.openPanelTarget = Obj("openPanelTarget", c);
            credits.closedPanelTarget = Obj("closedPanelTarget", c);
            // Both targets and the panel are children of the same holder, so their local positions
            // can be compared. The open target stays at its default local position, and the closed
            // one sits 2000 units below it.
            credits.closedPanelTarget.transform.localPosition = new Vector3(0, -2000, 0);
            credits.creditsPanel = Obj("creditsPanel", c);
            // Copying the closed target's position means the credits panel starts in its closed
            // place, 2000 units down, until it is moved.
            credits.creditsPanel.transform.localPosition = credits.closedPanelTarget.transform.localPosition;
            credits.exitButton = Btn(credits.creditsPanel.transform, "exitButton");
        }
        return manager;
    }

    static CustomScrollView ScrollView(ScrollRect _rect, string _topic)
    {
        CustomScrollView view = _rect.gameObject.AddComponent<CustomScrollView>();
        view.id = -1;
        view.topicName = _topic;
        return view;
    }

    /// <summary>
    /// The team strip: six slots, each with its info panel and its yes/no replace panel.
    /// </summary>
    static TeamModuleManager Team(Transform _parent, bool _enhanced)
    {
        GameObject go = Obj("TeamModule", _parent);
        // The CanvasGroup is added first and read back by GetComponent a few lines down, so the
        // repo gets this same component.
        go.AddComponent<CanvasGroup>();
        TeamModuleManager manager = go.AddComponent<TeamModuleManager>();
        TeamModuleRepo repo = go.AddComponent<TeamModuleRepo>();
        manager.teamModuleRepo = repo;
        manager.enhancedVersion = _enhanced;
        repo.canvasGroup = go.GetComponent<CanvasGroup>();
        repo.labelButton = Btn(go.transform, "labelButton");
        repo.scrollRect = Obj("scrollRect", go.transform).AddComponent<ScrollRect>();
        manager.customScrollView = ScrollView(repo.scrollRect, "TeamScrollView");
        repo.scrollBar = Bar(go.transform, "scrollBar");
        // Six slots, matching the six team icons on the Loading showdown panels. Each slot has a
        // visible info panel and a replace panel that starts with the off flag.
        repo.teamPanelCanvasGroup = Group(repo.scrollRect.transform, "teamPanelCanvasGroup");
        repo.diamonsts = new DiamonstOnTeam[6];
        for (int i = 0; i < 6; i++)
        {
            DiamonstOnTeam slot = new DiamonstOnTeam();
            slot.canvasGroup = Group(repo.teamPanelCanvasGroup.transform, "diamonsts" + i);
            Transform s = slot.canvasGroup.transform;
            slot.infoPanel = new DiamonstOnTeam.InfoPanel();
            slot.infoPanel.canvasGroup = Group(s, "infoPanel");
            Transform info = slot.infoPanel.canvasGroup.transform;
            slot.infoPanel.name = Txt(info, "name");
            slot.infoPanel.lifeBar = Img(info, "lifeBar");
            slot.infoPanel.expBar = Img(info, "expBar");
            slot.infoPanel.icon = Img(info, "icon");
            // The hitbox is a Button laid over the slot's name, bars and icon. The replace panel
            // below it has its own yes and no hitboxes.
            slot.infoPanel.hitbox = Btn(info, "hitbox");
            slot.replacePanel = new DiamonstOnTeam.ReplacePanel();
            slot.replacePanel.canvasGroup = Group(s, "replacePanel", false);
            slot.replacePanel.yesHitbox = Btn(slot.replacePanel.canvasGroup.transform, "yesHitbox");
            slot.replacePanel.noHitbox = Btn(slot.replacePanel.canvasGroup.transform, "noHitbox");
            repo.diamonsts[i] = slot;
        }
        return manager;
    }

    /// <summary>
    /// The profile badge: name, small avatar, and the button that opens the profile info.
    /// </summary>
    static void Profile(Transform _parent)
    {
        GameObject go = Obj("ProfileModule", _parent);
        ProfileModuleManager manager = go.AddComponent<ProfileModuleManager>();
        ProfileModuleRepo repo = go.AddComponent<ProfileModuleRepo>();
        manager.profileModuleRepo = repo;
        repo.canvasGroup = go.AddComponent<CanvasGroup>();
        // The badge is made with alpha 0 and does not show until something raises that alpha.
        repo.canvasGroup.alpha = 0f;
        repo.button = Btn(go.transform, "button");
        repo.textComponent = Txt(go.transform, "textComponent");
        repo.littleAvatar = Img(go.transform, "littleAvatar");
        repo.avatars = new[] { Blank("JamesAvatar"), Blank("LaraAvatar") };
    }

    /// <summary>
    /// The profile info panel: numbers, trophies with their hitboxes and particles, customize and back.
    /// </summary>
    static void ProfileInfo(Transform _parent)
    {
        // The module's root object is its CanvasGroup, and the repo keeps that same group.
        CanvasGroup group = Group(_parent, "ProfileInfoModule", false);
        GameObject go = group.gameObject;
        ProfileInfoModuleManager manager = go.AddComponent<ProfileInfoModuleManager>();
        ProfileInfoModuleRepo repo = go.AddComponent<ProfileInfoModuleRepo>();
        manager.profileInfoModuleRepo = repo;
        repo.canvasGroup = group;
        repo.playerName = Txt(go.transform, "playerName");
        repo.customizeButton = Btn(go.transform, "customizeButton");
        repo.backButton = Btn(go.transform, "backButton");
        InfoPanelClass info = repo.infoPanelClass;
        info.canvasGroup = Group(go.transform, "infoPanelClass");
        Transform p = info.canvasGroup.transform;
        info.idText = Txt(p, "idText");
        info.duelWonText = Txt(p, "duelWonText");
        info.duelLostText = Txt(p, "duelLostText");
        info.winLossRatioText = Txt(p, "winLossRatioText");
        info.diamonstCapturedText = Txt(p, "diamonstCapturedText");
        info.diamonstEncounteredText = Txt(p, "diamonstEncounteredText");
        // The overlay, hitbox and particle arrays are parallel: index i of each belongs to the
        // same trophy, so all three must keep the same length.
        info.trophiesOverlay = new Image[3];
        info.trophiesHitbox = new Button[3];
        info.trophiesParticleEffect = new ParticleSystem[3];
        for (int i = 0; i < 3; i++)
        {
            info.trophiesOverlay[i] = Img(p, "trophiesOverlay" + i);
            info.trophiesHitbox[i] = Btn(p, "trophiesHitbox" + i);
            info.trophiesParticleEffect[i] = Obj("trophiesParticleEffect" + i, p).AddComponent<ParticleSystem>();
        }
        // Only the customize panel's group is set here; it starts with the off flag like the other
        // hidden panels.
        repo.customizePanelClass.canvasGroup = Group(go.transform, "customizePanelClass", false);
    }

    /// <summary>
    /// The guide's message panel.
    /// </summary>
    static void Guide(Transform _parent)
    {
        GameObject go = Obj("KimberlyModule", _parent);
        KimberlyModuleManager manager = go.AddComponent<KimberlyModuleManager>();
        KimberlyModuleRepo repo = go.AddComponent<KimberlyModuleRepo>();
        manager.kimberlyModuleRepo = repo;
        repo.canvasGroup = go.AddComponent<CanvasGroup>();
        // The guide's panel is made with alpha 0 on every scene that has one, and its single text
        // holds whatever message is shown.
        repo.canvasGroup.alpha = 0f;
        repo.textComponent = Txt(go.transform, "textComponent");
    }
    #endregion
}
