using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Random = UnityEngine.Random;

/// <summary>
/// The Loading showdown, the virtual duel and the team strip in fights (jobs 11, 12, 6), each started
/// from the main menu as the player starts it, and the duel's rules under them.
/// </summary>
public class DuelTests
{
    #region PATHS AND HELPERS
    const string Menu = "Canvas/menuModuleCanvRef/OptionsModule/";
    const string Ui = "Canvas/BattleManager/";
    const string Moves = Ui + "uIButtons/moves";
    const string Central = Ui + "uIButtons/centralButton";
    const string Gestures = "Canvas/GestureManager/gestureParent/";
    const string Slot = "Canvas/TeamModule/scrollRect/teamPanelCanvasGroup/diamonsts";

    static Enemy Foe => GameObject.FindGameObjectWithTag("Enemy").GetComponent<Enemy>();

    static BattleRepo Repo => GameRun.Get<BattleRepo>("Canvas/BattleManager");

    static string Text(string _path) => GameRun.Get<Text>(_path).text;

    /// <summary>
    /// Main menu, options label, training duel, Virtual Arena: the showdown starts.
    /// </summary>
    static void ToLoading(SensibleData _save, int _seed)
    {
        GameRun.Start(_save);
        Random.InitState(_seed);
        GameRun.Input("click " + Menu + "labelButton", "wait 1",
            "click " + Menu + "scrollRect/menuModuleClass/trainingDuelBtn", "wait 1",
            "click " + Menu + "scrollRect/gameModuleClass/gameModes0/modeBtn", "wait 1");
    }

    /// <summary>
    /// From the showdown to the first choice: the move buttons are up and the timer runs.
    /// </summary>
    static BattleRepo ToChoice()
    {
        Until(() => GameRun.Scene == "TrainingDuelVM", 15f);
        BattleRepo repo = Repo;
        Until(() => Choosing(repo), 20f);
        return repo;
    }

    static bool Choosing(BattleRepo _repo) =>
        _repo.uIButtons.globalPanel.alpha == 1f && _repo.uIButtons.globalPanel.interactable;

    /// <summary>
    /// Confirms the move (or a skip) and runs the turn until the next choice.
    /// </summary>
    static void Turn(BattleRepo _repo, int _move = -1)
    {
        if (_move >= 0)
            GameRun.Input("click " + Moves + _move);
        GameRun.Input("click " + Central);
        Until(() => Choosing(_repo), 60f);
    }

    static void Until(Func<bool> _condition, float _seconds)
    {
        for (float t = 0; t < _seconds && !_condition(); t += Host.frameStep)
            Host.Frame();
        Assert.True(_condition(), "timed out");
        Assert.Empty(Host.exceptions);
    }

    static MonsterData Monster(MonsterNames _name, Action<MonsterData> _tweak = null)
    {
        SensibleData data = GameRun.Returning();
        MonsterData monster = JsonUtility.FromJson<MonsterData>(JsonUtility.ToJson(data.boxes[0].slotNumber[(int)_name]));
        _tweak?.Invoke(monster);
        return monster;
    }

    static void Stat(MonsterData _monster, string _stat, int _value) =>
        Array.Find(_monster.generalData.stats, s => s.name == _stat).value = _value;

    static int Stat(MonsterData _monster, string _stat) =>
        Array.Find(_monster.generalData.stats, s => s.name == _stat).value;

    /// <summary>
    /// A returning player whose team is exactly these monsters; the box is emptied so the enemy draws
    /// from the team alone.
    /// </summary>
    static SensibleData Save(params MonsterData[] _team)
    {
        SensibleData data = GameRun.Returning();
        for (int i = 0; i < 6; i++)
            data.currentTeam[i] = i < _team.Length ? _team[i] : new MonsterData();
        for (int i = 0; i < data.boxes[0].slotNumber.Count; i++)
            data.boxes[0].slotNumber[i] = new MonsterData();
        return data;
    }

    /// <summary>
    /// Puts these monsters in the enemy's team during the showdown, before the fight reads it.
    /// </summary>
    static void Foes(params MonsterData[] _team)
    {
        for (int i = 0; i < 6; i++)
            Foe.currentTeam[i] = i < _team.Length ? _team[i] : new MonsterData();
    }

    /// <summary>
    /// A player's monster that hits first and never misses, and an enemy that cannot crit it.
    /// </summary>
    static MonsterData Sure(MonsterNames _name, Action<MonsterData> _tweak = null) => Monster(_name, m =>
    {
        Stat(m, "speed", 200);
        Stat(m, "accuracy", 300);
        _tweak?.Invoke(m);
    });
    #endregion

    #region JOBS
    [Fact]
    public void LoadingShowdownDrawsTheEnemyAndLoadsTheFight()
    {
        SensibleData save = GameRun.Returning();
        ToLoading(save, 11);
        Assert.Equal("Loading", GameRun.Scene);

        Enemy enemy = Foe;
        SensibleData player = GameRun.Player.localData;
        List<MonsterData> drawn = enemy.currentTeam.FindAll(m => m.monsterName != MonsterNames.None);
        Assert.Equal(6, enemy.currentTeam.Count);
        Assert.Equal(3, drawn.Count);
        foreach (MonsterData m in drawn)
        {
            Assert.DoesNotContain(player.currentTeam, p => ReferenceEquals(p, m));
            Assert.DoesNotContain(player.boxes[0].slotNumber, p => ReferenceEquals(p, m));
        }

        LoadFightUiRepo repo = GameRun.Get<LoadFightUiRepo>("Canvas");
        GlobalRepo global = GameObject.FindGameObjectWithTag("GlobalRepo").GetComponent<GlobalRepo>();
        Assert.Equal("James", repo.enemyPanel.opponentName.text);
        Assert.Equal("Ada", repo.playerPanel.opponentName.text);
        Assert.Same(repo.avatars[(int)PlayerGender.Female], repo.playerPanel.avatar.sprite);
        for (int i = 0; i < 3; i++)
        {
            Assert.Same(global.allMonster[player.currentTeam[i].generalData.info.baseId].myPortrait, repo.playerPanel.teamMembers[i].sprite);
            Assert.Same(global.allMonster[drawn[i].generalData.info.baseId].myPortrait, repo.enemyPanel.teamMembers[i].sprite);
        }
        Assert.True(repo.animator.GetCurrentAnimatorStateInfo(0).IsName("1"));

        GameRun.Input("wait 11");
        Assert.Equal("TrainingDuelVM", GameRun.Scene);
        Assert.False(SceneManager.GetSceneByName("Loading").isLoaded);
        Assert.Same(enemy, Foe);
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void VirtualDuelPlaysATurnWithItsGesture()
    {
        ToLoading(GameRun.Returning(), 12);
        BattleRepo repo = ToChoice();
        Assert.Equal("DuelTheme", GameObject.Find("SoundsLoop").GetComponent<AudioSource>().clip.name);

        MonsterData mine = repo.player.diamonst.data;
        Assert.Equal(MonsterNames.Magmageddon, mine.monsterName);
        Assert.Equal(new[] { "Eruption", "FireBlast", "Flamethrower", "TailAttack" }, Enumerable.Range(0, 4).Select(i => Text(Moves + i + "/name")));
        Assert.Equal("35", Text(Moves + "1/mana"));
        Assert.Equal("SKIP", Text(Central + "/name"));
        GameRun.Input("click " + Moves + "1");
        Assert.Equal("ATTACK", Text(Central + "/name"));
        Assert.True(repo.uIButtons.moves[1].outline.enabled);
        GameRun.Input("click " + Moves + "1");
        Assert.Equal("SKIP", Text(Central + "/name"));

        GameRun.Input("click " + Moves + "1", "click " + Central, "wait 0.8",
            "press " + Gestures + "Crosshair/innerCollider", "release", "wait 0.6");
        Assert.Equal(1f, repo.gestureFeedback.successPanel.alpha);
        Assert.Equal("Critic", repo.gestureFeedback.bonusStat.text);
        Assert.Equal("15", repo.gestureFeedback.bonusValue.text);

        Until(() => Choosing(repo), 60f);
        MonsterData foe = repo.enemy.diamonst.data;
        Assert.True(foe.instanceData.currentHP < Stat(foe, "totalHP"));
        Assert.Equal(100 - 35 + 12, mine.instanceData.currentMana);
        Assert.Equal((100 - 35 + 12).ToString(), Text(Ui + "playerPanel/currentManaValue"));
        Assert.Equal(foe.instanceData.currentHP.ToString(), Text(Ui + "enemyPanel/currentHp"));
    }

    [Fact]
    public void TeamStripInTheFightSendsTheChosenSubstitute()
    {
        ToLoading(GameRun.Returning(), 6);
        BattleRepo repo = ToChoice();
        TeamModuleRepo strip = GameRun.Get<TeamModuleRepo>("Canvas/TeamModule");
        GlobalRepo global = GameObject.FindGameObjectWithTag("GlobalRepo").GetComponent<GlobalRepo>();
        for (int i = 0; i < 3; i++)
        {
            MonsterData m = GameRun.Player.localData.currentTeam[i];
            Assert.Equal(m.monsterName.ToString(), strip.diamonsts[i].infoPanel.name.text);
            Assert.Same(global.allMonster[m.generalData.info.baseId].myPortrait, strip.diamonsts[i].infoPanel.icon.sprite);
            Assert.Equal(1f, strip.diamonsts[i].infoPanel.lifeBar.fillAmount);
        }
        for (int i = 3; i < 6; i++)
            Assert.Equal(0f, strip.diamonsts[i].canvasGroup.alpha);
        Assert.False(strip.diamonsts[0].infoPanel.hitbox.interactable);

        GameRun.Input("click " + Slot + "1/infoPanel/hitbox", "wait 0.5");
        Assert.Equal(1f, strip.diamonsts[1].replacePanel.canvasGroup.alpha);
        Assert.False(strip.diamonsts[2].infoPanel.hitbox.interactable);
        GameRun.Input("click " + Slot + "1/replacePanel/noHitbox", "wait 0.5");
        Assert.Equal(0f, strip.diamonsts[1].replacePanel.canvasGroup.alpha);
        Assert.True(strip.diamonsts[1].infoPanel.hitbox.interactable);
        Assert.True(strip.diamonsts[2].infoPanel.hitbox.interactable);
        Assert.False(strip.diamonsts[0].infoPanel.hitbox.interactable);

        GameRun.Input("click " + Slot + "2/infoPanel/hitbox", "wait 0.5", "click " + Slot + "2/replacePanel/yesHitbox");
        Until(() => Choosing(repo), 60f);
        Assert.Same(GameRun.Player.localData.currentTeam[2], repo.player.diamonst.data);
        Assert.Equal("Thunderbolt", Text(Moves + "0/name"));
        Assert.False(strip.diamonsts[2].infoPanel.hitbox.interactable);
    }
    #endregion
}
