using System;
using CustomLibrary;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts the game from the Preloading scene and initializes every scene that becomes active: on
/// each active-scene change it raises UiInitialization, then that scene's *Initialization topic.
/// Lives on Preloading, kept across loads by DoNotDestroy.
/// </summary>
public class SceneController : MonoBehaviour
{
    #region VARIABLES
    /// <summary>
    /// The duel scene the Loading scene loads next (TrainingDuelVM or TrainingDuelAR).
    /// </summary>
    public static SceneNames fightSceneToLoad = SceneNames.TrainingDuelVM;
    #endregion

    #region AREA FUNCTION CONFIGURATION
    void Awake()
    {
        SceneManager.activeSceneChanged += OnActiveSceneChanged;
    }

    /// <summary>
    /// Loads the main menu, showing the progress on the splash bar and text when there is a splash.
    /// </summary>
    void Start()
    {
        SplashRepo splashRepo = FindObjectOfType<SplashRepo>();
        UtilitiesGen.instance.LoadScene(SceneNames.MainMenu, LoadSceneMode.Single, 0f, 0f,
            splashRepo != null ? splashRepo.progressBarImage : null,
            splashRepo != null ? splashRepo.progressBarText : null);
    }

    void OnDestroy()
    {
        SceneManager.activeSceneChanged -= OnActiveSceneChanged;
    }
    #endregion

    #region SCENES
    public static string GetSceneName()
    {
        return SceneManager.GetActiveScene().name;
    }

    /// <summary>
    /// The build index of the active scene, which is its SceneNames value.
    /// </summary>
    public static int GetSceneIndex()
    {
        return SceneManager.GetActiveScene().buildIndex;
    }

    /// <summary>
    /// An additive swap made by UtilitiesGen changes the active scene while the old scene is still
    /// going away; it initializes the new scene itself once the old one is unloaded, so changes
    /// during the swap are skipped here.
    /// </summary>
    void OnActiveSceneChanged(Scene _previousScene, Scene _newScene)
    {
        if (this == null)
        {
            SceneManager.activeSceneChanged -= OnActiveSceneChanged;
            return;
        }
        if (UtilitiesGen.instance != null && UtilitiesGen.instance.swappingScenes)
            return;
        InitializeScene(_newScene);
    }

    /// <summary>
    /// Raises UiInitialization, then the scene's own *Initialization topic (none for Preloading and
    /// BlackScene; DiamonstCareVM shares DiamonstCareInitialization).
    /// </summary>
    internal static void InitializeScene(Scene _scene)
    {
        EventManager.instance.Invoke(TopicNames.UiInitialization.ToString());

        SceneNames sceneName;
        if (!Enum.TryParse(_scene.name, out sceneName))
            return;
        switch (sceneName)
        {
            case SceneNames.MainMenu:
                EventManager.instance.Invoke(TopicNames.MainMenuInitialization.ToString());
                break;
            case SceneNames.TeamBuilder:
                EventManager.instance.Invoke(TopicNames.TeamBuilderInitialization.ToString());
                break;
            case SceneNames.DiamonstCare:
            case SceneNames.DiamonstCareVM:
                EventManager.instance.Invoke(TopicNames.DiamonstCareInitialization.ToString());
                break;
            case SceneNames.TrainingDuelAR:
                EventManager.instance.Invoke(TopicNames.TrainingDuelARInitialization.ToString());
                break;
            case SceneNames.TrainingDuelPM:
                EventManager.instance.Invoke(TopicNames.TrainingDuelPMInitialization.ToString());
                break;
            case SceneNames.TrainingDuelVM:
                EventManager.instance.Invoke(TopicNames.TrainingDuelVMInitialization.ToString());
                break;
            case SceneNames.Credits:
                EventManager.instance.Invoke(TopicNames.CreditsInitialization.ToString());
                break;
            case SceneNames.Loading:
                EventManager.instance.Invoke(TopicNames.LoadingScreenInitialization.ToString());
                break;
        }
    }
    #endregion
}
