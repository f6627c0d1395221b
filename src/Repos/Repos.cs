using UnityEngine;
using UnityEngine.UI;

// Serializable groups of scene references, filled in the inspector and read by the managers.
namespace Repos
{
    #region BATTLE
    /// <summary>
    /// One side of a duel: the fielded creature, the anchor its model sits on and its status panel.
    /// </summary>
    [System.Serializable]
    public class Character
    {
        [System.Serializable]
        public class DiamonstPanel
        {
            public CanvasGroup globalPanel;
            public Text diamonstName;
            public Text currentHp;
            public Text maxHp;
            public Text currentManaValue;
            public Image currentHpBar;
            /// <summary>
            /// One text per buffable stat, in Stat order (physical attack to accuracy).
            /// </summary>
            public Text[] buffStats;
            public CanvasGroup burnCanvasGroup;
            public CanvasGroup poisonCanvasGroup;
        }

        public Monster diamonst;
        public Transform diamonstSpace;
        public DiamonstPanel diamonstPanel = new DiamonstPanel();
    }

    /// <summary>
    /// The player's controls in a duel: the move buttons and the central confirm button.
    /// </summary>
    [System.Serializable]
    public class UserInput
    {
        [System.Serializable]
        public class MoveButton
        {
            public Button button;
            public bool isPressed;
            public Image outline;
            public Text name;
            public Text mana;
        }

        public CanvasGroup globalPanel;
        public MoveButton[] moves;
        public CentralBtn centralButton = new CentralBtn();
    }

    /// <summary>
    /// The central button: its caption, the button and the choice-time bar.
    /// </summary>
    [System.Serializable]
    public class CentralBtn
    {
        public Text name;
        public Button button;
        public Image timeBar;
    }

    [System.Serializable]
    public class AbilityPanel
    {
        public CanvasGroup panel;
        public Text abilityName;
        public Text diamonstName;
    }
    #endregion

    #region LOADING
    /// <summary>
    /// A trainer's panel on the loading showdown: name, avatar and one icon per team slot.
    /// </summary>
    [System.Serializable]
    public class OpponentPanel
    {
        public Text opponentName;
        public Image avatar;
        public Image[] teamMembers;
    }
    #endregion

    #region OPTIONS MODULE
    [System.Serializable]
    public class MenuModule
    {
        public CanvasGroup menuCanvRef;
        public Button mainMenuBtn;
        public Button diamonstCareBtn;
        public Button teamManagerBtn;
        public Button trainingDuelBtn;
        /// <summary>
        /// Used only where the button exists and is active.
        /// </summary>
        public Button restartDuelBtn;
        public Button newTargetBtn;
        public Button multiplayerBtn;
        public Button socialBtn;
    }

    [System.Serializable]
    public class GameModule
    {
        /// <summary>
        /// A game mode entry: its button, its info toggle and the info texts it shows.
        /// </summary>
        [System.Serializable]
        public class GameMode
        {
            public Button modeBtn;
            public Button infoBtn;
            public Image infoSpr;
            public Text textRef;
            public string[] sentence;
        }

        public CanvasGroup gameCanvRef;
        public Button exitBtn;
        public GameMode[] gameModes;
        /// <summary>
        /// The info toggle's closed and open sprites.
        /// </summary>
        public Sprite[] infoSprites;
    }

    [System.Serializable]
    public class LinksModule
    {
        public Button facebookBtn;
        public Button twitterBtn;
        public Button youtubeBtn;
        public Button websiteBtn;
    }

    /// <summary>
    /// The credits panel slides between the closed and open targets.
    /// </summary>
    [System.Serializable]
    public class CreditsModule
    {
        public Button creditButton;
        public Button exitButton;
        public GameObject creditsPanel;
        public GameObject openPanelTarget;
        public GameObject closedPanelTarget;
    }
    #endregion

    #region MAIN MENU TUTORIAL
    [System.Serializable]
    public class TutorialKimberlyPanel
    {
        public CanvasGroup interactableCanvRef;
        public Button interactableBtn;
    }

    /// <summary>
    /// First boot registration: gender choice and name.
    /// </summary>
    [System.Serializable]
    public class JamesLaraPanel
    {
        public CanvasGroup jamesLaraCanvRef;
        public CanvasGroup jamesHighlight;
        public CanvasGroup laraHighlight;
        public Button jamesSelectBtn;
        public Button laraSelectBtn;
        public Button nameSubmitBtn;
        public InputField nameInputField;
    }
    #endregion

    #region PROFILE INFO MODULE
    [System.Serializable]
    public class InfoPanelClass
    {
        public CanvasGroup canvasGroup;
        public Text idText;
        public Text duelWonText;
        public Text duelLostText;
        public Text winLossRatioText;
        public Text diamonstCapturedText;
        public Text diamonstEncounteredText;
        public Image[] trophiesOverlay;
        public Button[] trophiesHitbox;
        public ParticleSystem[] trophiesParticleEffect;
    }

    [System.Serializable]
    public class CustomizePanelClass
    {
        public CanvasGroup canvasGroup;
    }
    #endregion

    #region TEAM MODULE
    /// <summary>
    /// A team slot: its info panel and the yes/no panel that confirms a substitution.
    /// </summary>
    [System.Serializable]
    public class DiamonstOnTeam
    {
        [System.Serializable]
        public class InfoPanel
        {
            public CanvasGroup canvasGroup;
            public Text name;
            public Image lifeBar;
            public Image expBar;
            public Image icon;
            public Button hitbox;
        }

        [System.Serializable]
        public class ReplacePanel
        {
            public CanvasGroup canvasGroup;
            public Button yesHitbox;
            public Button noHitbox;
        }

        public CanvasGroup canvasGroup;
        public InfoPanel infoPanel = new InfoPanel();
        public ReplacePanel replacePanel = new ReplacePanel();
    }
    #endregion

    #region TEAM BUILDER TUTORIAL
    [System.Serializable]
    public class FirstDialoguePanel
    {
        public CanvasGroup canvRef;
        public Button hitbox;
        public Text sentence;
    }
    #endregion
}
