using UnityEngine;

/// <summary>
/// The care modes: on an AR target and on screen.
/// </summary>
public static partial class Scenes
{
    #region AR CARE
    /// <summary>
    /// AR care: the capture parts of the AR duel (no fight button, no fight panel), a FightManager whose
    /// fight canvas is the care UI, the target template's player anchor, and CareManager tagged
    /// DiamonstCareRepo, which takes the anchor through PlayerTransformReferenceRequest.
    /// </summary>
    static void DiamonstCare()
    {
        Transform canvas = Canvas("Canvas");
        CanvasGroup mainCanvasGroup = Group(canvas, "mainCanvasGroup");
        Transform main = mainCanvasGroup.transform;

        FightManagerRepo fightRepo = ArFightManager(Group(main, "careCanvasGroup", false));
        ArCapture capture = ArCaptureParts(canvas, mainCanvasGroup, false);
        fightRepo.preSceneCanvasGroup = capture.repo.canvasGroup;
        capture.repo.mainMenuButton.interactable = false;

        // The care UI holds the team strip (enhanced: a tap swaps the monster).
        Team(fightRepo.fightCanvasGroup.transform, true);
        MainCanvasGroup(Options(main, false), mainCanvasGroup);

        GameObject care = Obj("DiamonstCareRepo");
        care.tag = "DiamonstCareRepo";
        care.AddComponent<CareManager>();
        care.AddComponent<DiamonstCareRepo>();
    }
    #endregion

    #region SCREEN CARE
    /// <summary>
    /// Screen care: the team strip and the options module first (their Awake runs before CareManager's,
    /// which initialises them and places the team leader at once), a wired player anchor with a
    /// placeholder child, RaycastManager for the long-press spin, and a camera tagged MainCamera.
    /// </summary>
    static void DiamonstCareVM()
    {
        Camera();
        Events();
        Obj("RaycastManager").AddComponent<RaycastManager>();

        Transform canvas = Canvas("Canvas");
        // The strip sits low on the screen and the options panel at the top right.
        Team(canvas, true).transform.localPosition = new Vector3(0, -4, 0);
        Options(canvas, false).transform.localPosition = new Vector3(3, 5, 0);

        GameObject care = Obj("DiamonstCareRepo");
        care.tag = "DiamonstCareRepo";
        CareManager manager = care.AddComponent<CareManager>();
        care.AddComponent<DiamonstCareRepo>();
        manager.player = Obj("player", care.transform);
        Obj("placeholder", manager.player.transform);
    }
    #endregion
}
