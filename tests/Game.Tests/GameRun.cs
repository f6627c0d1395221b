using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as its user does: the example's scenes, Preloading booted, the frame loop run by the
/// example's input commands. Each start gets a fresh save folder.
/// </summary>
public static class GameRun
{
    public static string SaveFolder { get; private set; }

    /// <summary>
    /// Boots a new game; with _save, the save file holds it first. Runs _seconds, by default until the main menu is up.
    /// </summary>
    public static void Start(SensibleData _save = null, bool _newFolder = true, float _seconds = 2f)
    {
        Host.Reset();
        Vuforia.VuforiaHost.Reset();
        // A new run of the program: the game's statics start afresh (the topic bus keeps capture-free listeners).
        EventManager.instance = new EventManager();
        UDTScaleHierarchyFixer.udtType = UdtInstance.none;
        if (_newFolder)
        {
            SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(SaveFolder);
        }
        Application.persistentDataPath = SaveFolder;
        if (_save != null)
            File.WriteAllText(Path.Combine(SaveFolder, "sensibleData.json"), JsonUtility.ToJson(_save));
        Scenes.Register();
        Host.Boot(0);
        Host.RunFor(_seconds);
    }

    /// <summary>
    /// A returning player's save: registered, tutorials done, the first three box monsters in the team.
    /// </summary>
    public static SensibleData Returning(string _name = "Ada", PlayerGender _gender = PlayerGender.Female)
    {
        SensibleData data = JsonUtility.FromJson<SensibleData>(
            File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "newplayer.json")));
        data.playerName = _name;
        data.playerGender = _gender;
        data.gameState.firstBootRegister = false;
        data.gameState.firstBootTutorial = false;
        data.gameState.firstTimeAR = false;
        for (int i = 0; i < 3; i++)
            data.currentTeam[i] = data.boxes[0].slotNumber[i];
        return data;
    }

    /// <summary>
    /// Runs input commands as the example reads them.
    /// </summary>
    public static void Input(params string[] _lines)
    {
        foreach (string line in _lines)
            Program.Run(line);
    }

    public static T Get<T>(string _path) where T : Component
    {
        GameObject go = Host.Find(_path);
        Assert.True(go != null, "no object " + _path);
        return go.GetComponent<T>();
    }

    public static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    public static PlayerSensDatas Player => GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerSensDatas>();

    public static GlobalRepo Global => GameObject.FindGameObjectWithTag("GlobalRepo").GetComponent<GlobalRepo>();

    /// <summary>
    /// The name of move _move of monster _monster (its base id) in the GlobalRepo.
    /// </summary>
    public static string MoveName(int _monster, int _move) =>
        Global.allMoves[(int)Global.allMonster[_monster].monsterRepoData.generalData.moves[_move].move].moveRepoData.moveName;

    /// <summary>
    /// Runs frames until the condition holds (running _eachFrame after each), at most _seconds; then
    /// asserts it holds and nothing threw.
    /// </summary>
    public static void Until(Func<bool> _condition, float _seconds, Action _eachFrame = null)
    {
        for (float t = 0; t < _seconds && !_condition(); t += Host.frameStep)
        {
            Host.Frame();
            _eachFrame?.Invoke();
        }
        Assert.True(_condition(), "timed out");
        Assert.True(Host.exceptions.Count == 0, string.Join("\n", Host.exceptions));
    }

    /// <summary>
    /// The duel waits for the player's choice: the move buttons are shown and usable.
    /// </summary>
    public static bool Choosing(BattleRepo _repo) =>
        _repo.uIButtons.globalPanel.alpha == 1f && _repo.uIButtons.globalPanel.interactable;
}
