using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 14 (AR care) and 15 (screen care): the monster on its anchor, taps for care or move animations,
/// switching monster on the team strip, the long-press spin.
/// </summary>
public class CareTests
{
    const string Options = "Canvas/menuModuleCanvRef/OptionsModule/scrollRect/";
    const string Strip = "Canvas/TeamModule/scrollRect/teamPanelCanvasGroup/";

    /// <summary>
    /// A returning player whose team is the box monsters at _team, from the main menu into a care mode
    /// (game mode 0: on screen, 1: AR).
    /// </summary>
    static void EnterCare(int _mode, params int[] _team)
    {
        SensibleData save = GameRun.Returning();
        for (int i = 0; i < _team.Length; i++)
            save.currentTeam[i] = save.boxes[0].slotNumber[_team[i]];
        UDTScaleHierarchyFixer.udtType = UdtInstance.none;
        GameRun.Start(save);
        GameRun.Input("wait 1", "click " + Options + "menuModuleClass/diamonstCareBtn", "wait 0.5",
            "click " + Options + "gameModuleClass/gameModes" + _mode + "/modeBtn", "wait 1.5");
    }

    static string State(GameObject _model)
    {
        AnimatorStateInfo info = _model.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
        foreach (AnimationClip clip in _model.GetComponent<Animator>().runtimeAnimatorController.animationClips)
            if (info.IsName(clip.name))
                return clip.name;
        return null;
    }

    static void Tap(string _path) => GameRun.Input("press " + _path, "release");

    #region SCREEN CARE
    [Fact]
    public void ScreenCarePlacesTheLeaderSpinsAndCaresForItAndSwitchesMonster()
    {
        EnterCare(0, 3, 0, 1);
        Assert.Equal("DiamonstCareVM", GameRun.Scene);
        GameObject kitsu = Host.Find("DiamonstCareRepo/player/Kitsu");
        Assert.NotNull(kitsu);
        Assert.Equal(1, kitsu.transform.parent.childCount);
        Assert.NotNull(kitsu.GetComponent<Carable>());
        Assert.NotNull(kitsu.GetComponent<BoxCollider>());
        Assert.Equal(Rotatable.RotationType.Smooth, kitsu.GetComponent<Rotatable>().rotation);

        GameRun.Input("press DiamonstCareRepo/player/Kitsu", "wait 0.2", "move Canvas/OptionsModule", "wait 0.2", "release", "wait 0.3");
        Assert.NotEqual(Quaternion.identity, kitsu.transform.localRotation);

        Tap("DiamonstCareRepo/player/Kitsu");
        Assert.Equal("Feste", State(kitsu));
        GameRun.Input("wait 0.3");
        Tap("DiamonstCareRepo/player/Kitsu");
        Assert.Equal("Feste", State(kitsu));
        GameRun.Input("wait 1");
        Tap("DiamonstCareRepo/player/Kitsu");
        Assert.Equal("Fusa", State(kitsu));

        GameRun.Input("click " + Strip + "diamonsts1/infoPanel/hitbox", "wait 0.5", "click " + Strip + "diamonsts1/replacePanel/yesHitbox");
        Assert.False(GameRun.Get<CanvasGroup>(Strip.TrimEnd('/')).blocksRaycasts);
        GameRun.Input("wait 1.1");
        Assert.True(GameRun.Get<CanvasGroup>(Strip.TrimEnd('/')).blocksRaycasts);
        Assert.Null(Host.Find("DiamonstCareRepo/player/Kitsu"));
        GameObject magmageddon = Host.Find("DiamonstCareRepo/player/Magmageddon");
        Assert.NotNull(magmageddon);
        Tap("DiamonstCareRepo/player/Magmageddon");
        Assert.Equal(MoveName(0, 0), State(magmageddon));
        Assert.Empty(Host.exceptions);
    }
    #endregion

    static string MoveName(int _monster, int _move)
    {
        GlobalRepo repo = GameObject.FindGameObjectWithTag("GlobalRepo").GetComponent<GlobalRepo>();
        return repo.allMoves[(int)repo.allMonster[_monster].monsterRepoData.generalData.moves[_move].move].moveRepoData.moveName;
    }
}
