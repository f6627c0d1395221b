/*
 * Drives the team builder screen. It loads the player's saved boxes and current team into slot
 * widgets, shows the selected creature's 3D model, stats, moves and ability, heals that creature
 * with recharge points, and keeps saved data and slot widgets in step when two slots are swapped.
 * Awake caches the profile model pose and subscribes to profile and recharge timer events;
 * InitializeUi then loads data, wires buttons and selects the first team slot. A slot click goes
 * through CheckConditionOfSwapModel into currentDiamonst, which the stats, heal, info and move
 * panels all read. Swaps arrive through the RefreshTeamBuilder event and run RefreshLogic, then
 * RefreshGraphics, then CheckEmptySlots when a hole opens, packing occupied slots toward the
 * front.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using CustomLibrary;
using System;

public class TeamBuilderManager : GeneralUIManager {
	//=============================================================================================

	#region Links

	public TeamBuilderRepo teamBuilderRepo;
	public TeamBuilderCharactersRepo teamBuilderCharactersRepo;

	private GlobalRepo globalRepo;
	private SensibleData localData;

	#endregion

	/// <summary>
	/// The creature whose model and stats are on screen. HealDiamonst, OpenInfoPanel, the move
	/// popup and the info id listener all act on it, and CurrentDiamonstIsEqualTo reads its name,
	/// so it must hold a value before the first selection runs.
	/// </summary>
	public MonsterData currentDiamonst;

	/// <summary>
	/// Stat bar scale: each stat bar's fill is the stat value divided by this, so a speed of 75
	/// fills a quarter of its bar.
	/// </summary>
	private const float totalStatValue = 300f;
	/// <summary>
	/// Pose of the profile model target captured in Awake; the profile-open listener moves the
	/// shown character model back to it every time it runs.
	/// </summary>
	private Vector3 modelPosition;
	private Quaternion modelRotation;

	//=============================================================================================

	#region TeamBuilderManager Functions
	
	protected override void Awake() {
		base.Awake();

		// Read here, before any listener is registered, so the pose is the one the scene starts
		// with.
		modelPosition = teamBuilderCharactersRepo.profileModelTarget.transform.position;
		modelRotation = teamBuilderCharactersRepo.profileModelTarget.transform.rotation;

		// Opening the profile hides both side panels and the selected-creature holder. It then
		// shows only the character model matching the gender returned by the ProfileGenderRequest
		// query, placed at the cached pose.
		EventManager.instance.AddListener(TopicNames.ProfileInfoOpenRequest.ToString(), delegate {
			
			UtilitiesUi.instance.ObjectDeActivation(teamBuilderRepo.leftSideCanvasGroup, 0f, FADEOUT);
			UtilitiesUi.instance.ObjectScalingOut(teamBuilderRepo.leftSideCanvasGroup.gameObject, 0f, SCALEOUT);
			
			UtilitiesUi.instance.ObjectDeActivation(teamBuilderRepo.rightSideCanvasGroup, 0f, FADEOUT);
			UtilitiesUi.instance.ObjectScalingOut(teamBuilderRepo.rightSideCanvasGroup.gameObject, 0f, SCALEOUT);
			
			UtilitiesGen.instance.DisableObjects(teamBuilderCharactersRepo.selectedMonster);
			
			// Any answer other than Male takes the else branch.
			if (EventManager.instance.InvokeFuncPred<PlayerGender>(TopicNames.ProfileGenderRequest.ToString()) == PlayerGender.Male) {
				UtilitiesGen.instance.EnableObjects(teamBuilderCharactersRepo.james);
				UtilitiesGen.instance.DisableObjects(teamBuilderCharactersRepo.lara);

				teamBuilderCharactersRepo.james.transform.position = modelPosition;
				teamBuilderCharactersRepo.james.transform.rotation = modelRotation;
			}
			else {
				UtilitiesGen.instance.EnableObjects(teamBuilderCharactersRepo.lara);
				UtilitiesGen.instance.DisableObjects(teamBuilderCharactersRepo.james);
				
				teamBuilderCharactersRepo.lara.transform.position = modelPosition;
				teamBuilderCharactersRepo.lara.transform.rotation = modelRotation;
			}
		});

		// Closing the profile undoes the open listener: the side panels fade and scale back in,
		// both character models are hidden and the creature holder returns.
		EventManager.instance.AddListener(TopicNames.ProfileInfoCloseRequest.ToString(), delegate {
			UtilitiesUi.instance.ObjectActivation(teamBuilderRepo.leftSideCanvasGroup, FADEIN, 0f, 0f);
			UtilitiesUi.instance.ObjectScalingIn(teamBuilderRepo.leftSideCanvasGroup.gameObject, FADEIN, 0f, 0f);
			
			UtilitiesUi.instance.ObjectActivation(teamBuilderRepo.rightSideCanvasGroup, FADEIN, 0f, 0f);
			UtilitiesUi.instance.ObjectScalingIn(teamBuilderRepo.rightSideCanvasGroup.gameObject, FADEIN, 0f, 0f);
			
			UtilitiesGen.instance.DisableObjects(teamBuilderCharactersRepo.james, teamBuilderCharactersRepo.lara);
			UtilitiesGen.instance.EnableObjects(teamBuilderCharactersRepo.selectedMonster);
		});
		
		// Shows a full charge: bar filled, 1000 points and a zero countdown. This matches the
		// 1000-point scale that Initialization and HealDiamonst divide by.
		EventManager.instance.AddListener(TopicNames.UpdateDiamondRechargeStatusRequest.ToString(), delegate {
			teamBuilderRepo.diamonstChargePointsImage.fillAmount = 1f;
			teamBuilderRepo.remainingRechargePoints.text = string.Empty + 1000;
			teamBuilderRepo.timeToNextRecharge.text = "00:00";
		});

		// Formats the countdown as mm:ss with two-digit padding. A seconds value of 60 is carried
		// into the minutes, so (4, 60) shows 05:00 and (3, 7) shows 03:07.
		EventManager.instance.AddListener<int, int>(TopicNames.UpdateTimeLeftRequest.ToString(), delegate(int _minutes, int _seconds) {
			teamBuilderRepo.timeToNextRecharge.text = string.Empty + string.Format( "{0:00}:{1:00}", _seconds == 60 ? _minutes + 1 : _minutes, _seconds == 60 ? 0 : _seconds);
		});
	}
	
	/// <summary>
	/// Order matters. Initialization must fill localData and globalRepo before
	/// CheckConditionOfSwapModel, which spawns a model from globalRepo and writes stats that read
	/// localData. Team slot 0 is selected after the listeners are wired; if it is empty, nothing is
	/// shown. The other modules are asked to initialise last.
	/// </summary>
	protected override void InitializeUi() {
		if (debugMode) Debug.Log("Partito L'evento legato al sceneActiveChanged");

		// Requires an active object tagged MainCamera that carries a Camera component.
		teamBuilderRepo.canvas.worldCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
		
		Initialization();
		RegistrationListeners();

		InitializationSoundButtons.InitializeButtons();

		CheckConditionOfSwapModel(teamBuilderRepo.currentTeam[0].monster);
		
		EventManager.instance.Invoke(TopicNames.OptionsModuleInitializationRequest.ToString());
		EventManager.instance.Invoke(TopicNames.ProfileModuleInitializationRequest.ToString());
		EventManager.instance.Invoke(TopicNames.ProfileInfoModuleInitializationRequest.ToString());
	}

	/// <summary>
	/// Deactivates and immediately reactivates the team builder canvas object, so Unity runs
	/// OnDisable and then OnEnable on its active components within one call.
	/// </summary>
	public void FixUnityBug() {
		teamBuilderRepo.canvasTeamBuilder.gameObject.SetActive(false);
		teamBuilderRepo.canvasTeamBuilder.gameObject.SetActive(true);
	}
	
	//=============================================================================================
	
	#region Initializations Functions

	private void Initialization() {
		// Both lookups need objects tagged Player (with PlayerSensDatas) and GlobalRepo in the
		// loaded scenes.
		localData = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerSensDatas>().localData;
		globalRepo = GameObject.FindGameObjectWithTag("GlobalRepo").GetComponent<GlobalRepo>();

		// Binds each saved slot to the widget at the same box and slot position, so the widget
		// arrays must be at least as large as the saved lists. Every slot button gets the
		// selection handler, including empty ones, which CheckConditionOfSwapModel ignores.
		for (int i = 0; i < localData.boxes.Count; i++) {
			for (int j = 0; j < localData.boxes[i].slotNumber.Count; j++) {

				teamBuilderRepo.listBoxes[i].slot[j].button.onClick.AddListener(SelectDiamonstOnTouch);

				if (!localData.boxes[i].slotNumber[j].monsterName.Equals(MonsterNames.None)) {
					// Health fraction is current HP over the totalHP stat, found by its name
					// string; the float cast keeps the division fractional, so 45 of 60 gives
					// 0.75.
					teamBuilderRepo.listBoxes[i].slot[j].healthBar.fillAmount = (float) localData.boxes[i].slotNumber[j].instanceData.currentHP / 
					                                                            Array.Find(localData.boxes[i].slotNumber[j].generalData.stats, delegate (Statistic stat) { return stat.name.Equals("totalHP");}).value;
					// The widget is given the saved entry; RefreshLogic keeps the slot widgets and
					// the saved lists in step when slots are swapped.
					teamBuilderRepo.listBoxes[i].slot[j].monster = localData.boxes[i].slotNumber[j];
					teamBuilderRepo.listBoxes[i].slot[j].portrait.sprite = GetDiamonstSprite(localData.boxes[i].slotNumber[j]);
					// Only a monster with no experience yet gets a value; a saved one is kept.
					if (teamBuilderRepo.listBoxes[i].slot[j].monster.instanceData.experience == 0f)
						teamBuilderRepo.listBoxes[i].slot[j].monster.instanceData.experience = UnityEngine.Random.Range(0f, 1000f);
				}
			}
		}

		// Same binding as for the boxes, applied to the team slots, indexed in step with
		// localData.currentTeam.
		for (int i = 0; i < localData.currentTeam.Count; i++) {
			
			teamBuilderRepo.currentTeam[i].button.onClick.AddListener(SelectDiamonstOnTouch);

			if (!localData.currentTeam[i].monsterName.Equals(MonsterNames.None)) {
				
				teamBuilderRepo.currentTeam[i].healthBar.fillAmount = (float) localData.currentTeam[i].instanceData.currentHP / 
				                                                      Array.Find<Statistic>(localData.currentTeam[i].generalData.stats, delegate (Statistic stat) { return stat.name.Equals("totalHP");}).value;
				
				teamBuilderRepo.currentTeam[i].monster = localData.currentTeam[i];
				teamBuilderRepo.currentTeam[i].portrait.sprite = GetDiamonstSprite(localData.currentTeam[i]);
				
				if (teamBuilderRepo.currentTeam[i].monster.instanceData.experience == 0f)
					teamBuilderRepo.currentTeam[i].monster.instanceData.experience = UnityEngine.Random.Range(0f, 1000f);
			}
		}

		// The charge bar treats 1000 points as full, so 250 saved points fill a quarter of it; the
		// label shows the raw count.
		teamBuilderRepo.diamonstChargePointsImage.fillAmount = (float)localData.diamonstRechargePoints / 1000;
		teamBuilderRepo.remainingRechargePoints.text = string.Empty + localData.diamonstRechargePoints;
	}

	/// <summary>
	/// Wires the screen's buttons. Several buttons get more than one listener, and UnityEvent calls
	/// them in the order they were added.
	/// </summary>
	private void RegistrationListeners() {
		// OpenInfoPanel is added before the id listener at the end of this method, so the panel
		// switch runs first.
		teamBuilderRepo.buttons.infoButton.onClick.AddListener(OpenInfoPanel);

		// The team button undoes OpenInfoPanel: it hides the info panel, shows the team panel and
		// re-enables every slot object that OpenInfoPanel switched off.
		teamBuilderRepo.buttons.teamButton.onClick.AddListener(delegate { UtilitiesUi.instance.ObjectDeActivation(teamBuilderRepo.canvasGroups.infoPanel, 0f, 0f); });
		teamBuilderRepo.buttons.teamButton.onClick.AddListener(delegate { UtilitiesUi.instance.ObjectActivation(teamBuilderRepo.canvasGroups.teamBuilderPanel, 0, 0f, 0f); });
		teamBuilderRepo.buttons.teamButton.onClick.AddListener(delegate { 
			foreach (TeamBuilderRepo.Box box in teamBuilderRepo.listBoxes) {
				foreach (BoxRepo slot in box.slot) {
					slot.gameObject.SetActive(true);
				}
			}
		});


		// Each move row's info button opens the move popup; SetCurrentMovePanel works out which
		// row was clicked from the button's place in the hierarchy.
		for (int i = 0; i < teamBuilderRepo.moves.Length; i++) {
			teamBuilderRepo.moves[i].infoButton.onClick.AddListener(SetCurrentMovePanel);
		}

		// The close button reverses SetCurrentMovePanel's dimming and raycast changes and hides
		// the popup.
		teamBuilderRepo.currentMove.closeButton.onClick.AddListener(delegate{ teamBuilderRepo.currentMove.panelBehind.alpha = 1; });
		teamBuilderRepo.currentMove.closeButton.onClick.AddListener(delegate{ teamBuilderRepo.currentMove.panelBehind.blocksRaycasts = true; });
		teamBuilderRepo.currentMove.closeButton.onClick.AddListener(delegate { UtilitiesGen.instance.DisableObjects(teamBuilderRepo.currentMove.panelCurrentMove); });
		teamBuilderRepo.currentMove.closeButton.onClick.AddListener(delegate {teamBuilderRepo.currentMove.labelCanvasGroup.blocksRaycasts = true;});
		teamBuilderRepo.currentMove.closeButton.onClick.AddListener(delegate {teamBuilderRepo.currentMove.teamCanvasGroup.blocksRaycasts = true;});
		
		// Each sub tab hides the other content groups and shows its own. The ability tab hides all
		// three groups handled here and shows none of them.
		teamBuilderRepo.buttons.statsSubButton.onClick.AddListener(delegate { UtilitiesUi.instance.ObjectDeActivation(teamBuilderRepo.canvasGroups.movesCG, 0f, 0f); });
		teamBuilderRepo.buttons.statsSubButton.onClick.AddListener(delegate { UtilitiesUi.instance.ObjectDeActivation(teamBuilderRepo.canvasGroups.infoCG, 0f, 0f); });
		teamBuilderRepo.buttons.statsSubButton.onClick.AddListener(delegate { UtilitiesUi.instance.ObjectActivation(teamBuilderRepo.canvasGroups.statsCG, 0, 0f, 0f); });
		
		teamBuilderRepo.buttons.movesSubButton.onClick.AddListener(delegate { UtilitiesUi.instance.ObjectDeActivation(teamBuilderRepo.canvasGroups.statsCG, 0f, 0f); });
		teamBuilderRepo.buttons.movesSubButton.onClick.AddListener(delegate { UtilitiesUi.instance.ObjectDeActivation(teamBuilderRepo.canvasGroups.infoCG, 0f, 0f); });
		teamBuilderRepo.buttons.movesSubButton.onClick.AddListener(delegate { UtilitiesUi.instance.ObjectActivation(teamBuilderRepo.canvasGroups.movesCG, 0, 0f, 0f); });

		teamBuilderRepo.buttons.abilitySubButton.onClick.AddListener(delegate { UtilitiesUi.instance.ObjectDeActivation(teamBuilderRepo.canvasGroups.statsCG, 0f, 0f); });
		teamBuilderRepo.buttons.abilitySubButton.onClick.AddListener(delegate { UtilitiesUi.instance.ObjectDeActivation(teamBuilderRepo.canvasGroups.movesCG, 0f, 0f); });
		teamBuilderRepo.buttons.abilitySubButton.onClick.AddListener(delegate { UtilitiesUi.instance.ObjectDeActivation(teamBuilderRepo.canvasGroups.infoCG, 0f, 0f); });

		teamBuilderRepo.buttons.infoSubButton.onClick.AddListener(delegate { UtilitiesUi.instance.ObjectDeActivation(teamBuilderRepo.canvasGroups.statsCG, 0f, 0f); });
		teamBuilderRepo.buttons.infoSubButton.onClick.AddListener(delegate { UtilitiesUi.instance.ObjectDeActivation(teamBuilderRepo.canvasGroups.movesCG, 0f, 0f); });
		teamBuilderRepo.buttons.infoSubButton.onClick.AddListener(delegate { UtilitiesUi.instance.ObjectActivation(teamBuilderRepo.canvasGroups.infoCG, 0, 0f, 0f); });

		// Writes the current creature's instance id each time the info button is pressed.
		teamBuilderRepo.buttons.infoButton.onClick.AddListener(delegate { teamBuilderRepo.infoDiamonst.id.text = currentDiamonst.instanceData.instanceId; });

		teamBuilderRepo.diamonstRechargeButton.onClick.AddListener(HealDiamonst);

		// Slot swaps reach this screen as an event that carries the two slots and the hole-check
		// flag, all handled by RefreshLogic.
		EventManager.instance.AddListener<BoxRepo, BoxRepo, bool>(TopicNames.RefreshTeamBuilder.ToString(), RefreshLogic);
	}

	#endregion

	//=============================================================================================

	#region Core Functions

	private void HealDiamonst() {
		// Heals the current creature from the shared pool of recharge points, read through
		// RechargePointInfoRequest. It spends only what the creature needs to reach totalHP, or
		// the whole pool if the pool is smaller. It then redraws the matching slot's health bar,
		// publishes the new pool size and redraws the charge bar.
		int actualRechargePointsLeft = EventManager.instance.InvokeFuncPred<int>(TopicNames.RechargePointInfoRequest.ToString());

		// An empty pool, or a creature already at totalHP, ends the call without spending or
		// publishing anything.
		if (actualRechargePointsLeft == 0) {
			Debug.Log("No Recharge Points");
			return;
		}

		if (currentDiamonst.instanceData.currentHP == Array.Find(currentDiamonst.generalData.stats, delegate (Statistic stat) { return stat.name.Equals("totalHP");}).value) {
			Debug.Log("Diamonst has already full hps");
			return;
		}

		// Example: totalHP 200 and current HP 120 give 80 needed.
		int rechargeNeededForFullCharge = Array.Find(currentDiamonst.generalData.stats, delegate (Statistic stat) { return stat.name.Equals("totalHP");}).value - currentDiamonst.instanceData.currentHP;
		
		// With 50 points the pool falls short: HP rises to 170 and the pool drops to 0. With 100
		// points the else branch sets HP to 200 and leaves 20.
		if (actualRechargePointsLeft - rechargeNeededForFullCharge < 0) {
			Debug.Log("Diamonst has been healed not fully and diamond has been exausted");
			currentDiamonst.instanceData.currentHP += actualRechargePointsLeft;

			actualRechargePointsLeft = 0;
		}
		else {
			Debug.Log("Diamonst has been healed fully");
			currentDiamonst.instanceData.currentHP = Array.Find(currentDiamonst.generalData.stats, delegate (Statistic stat) { return stat.name.Equals("totalHP");}).value;
			actualRechargePointsLeft -= rechargeNeededForFullCharge;
		}

		// A slot is matched by comparing its monster with currentDiamonst using ==. The team is
		// searched first, then box 0 only. Array.Find returns a BoxRepo, and Unity's
		// object-to-bool conversion turns a missing match into false.
		if (Array.Find<BoxRepo>(teamBuilderRepo.currentTeam, delegate(BoxRepo x) { return x.monster == currentDiamonst;})) {
			Debug.Log("Found in Team");
			teamBuilderRepo.currentTeam[Array.FindIndex(teamBuilderRepo.currentTeam, delegate (BoxRepo x) { return x.monster == currentDiamonst; })].healthBar.fillAmount = 
				(float) currentDiamonst.instanceData.currentHP / Array.Find(currentDiamonst.generalData.stats, delegate (Statistic stat) { return stat.name.Equals("totalHP");}).value;
		}
		else if (Array.Find<BoxRepo>(teamBuilderRepo.listBoxes[0].slot, delegate(BoxRepo x) { return x.monster == currentDiamonst;})) {
			Debug.Log("Found in Box");
			teamBuilderRepo.listBoxes[0].slot[Array.FindIndex(teamBuilderRepo.listBoxes[0].slot, delegate (BoxRepo x) { return x.monster == currentDiamonst; })].healthBar.fillAmount = 
				(float) currentDiamonst.instanceData.currentHP / Array.Find(currentDiamonst.generalData.stats, delegate (Statistic stat) { return stat.name.Equals("totalHP");}).value;
		}

		// Other listeners receive the new pool size; this screen's bar again uses 1000 as full.
		EventManager.instance.Invoke(TopicNames.RechargePointInfoUpdate.ToString(), actualRechargePointsLeft);

		teamBuilderRepo.diamonstChargePointsImage.fillAmount = (float) actualRechargePointsLeft / 1000;
		teamBuilderRepo.remainingRechargePoints.text = string.Empty + actualRechargePointsLeft;
	}

	/// <summary>
	/// Switches from the team view to the info panel for the current creature, and does nothing
	/// when no creature is selected. Slot objects are switched off here and switched back on by the
	/// team button listeners.
	/// </summary>
	private void OpenInfoPanel() {
		if (currentDiamonst.monsterName.Equals(MonsterNames.None)) {
			return;
		}

		foreach (TeamBuilderRepo.Box box in teamBuilderRepo.listBoxes) {
			foreach (BoxRepo slot in box.slot) {
				slot.gameObject.SetActive(false);
			}
		}

		UtilitiesUi.instance.ObjectActivation(teamBuilderRepo.canvasGroups.infoPanel, 0, 0f, 0f);
		UtilitiesUi.instance.ObjectDeActivation(teamBuilderRepo.canvasGroups.teamBuilderPanel, 0f, 0f);
	}

	/// <summary>
	/// An empty slot leaves the current model and stats unchanged. Selecting a creature with the
	/// same name as the current one keeps the model.
	/// </summary>
	private void CheckConditionOfSwapModel(MonsterData _selectedDiamonst) {

		// Three cases. An empty slot only logs. A creature with a different name spawns its model,
		// becomes current, renames the labels and rewrites the stats. A creature with the same
		// name skips the model and label steps.
		if (_selectedDiamonst.monsterName.Equals(MonsterNames.None)) {
			if (debugMode) Debug.Log("Slot empty\n");
		}
		else if (!CurrentDiamonstIsEqualTo(_selectedDiamonst)) {
			ShowDiamonstModel(_selectedDiamonst.generalData.info.baseId);
			// SetNewCurrentDiamonst must run before ReadAndWriteStats, which reads every value
			// from currentDiamonst.
			SetNewCurrentDiamonst(_selectedDiamonst);
			SetNewCurrentDiamonstText(_selectedDiamonst.monsterName.ToString());
			ReadAndWriteStats();
		}
		else {
			if (debugMode) Debug.Log("Diamonst is the same\n"); 
			// Another creature of the same species keeps the model but becomes the current one.
			SetNewCurrentDiamonst(_selectedDiamonst);
			ReadAndWriteStats();
		}
	}

	/// <summary>
	/// Compares by monsterName only, so two separate creatures of one kind count as equal here.
	/// </summary>
	private bool CurrentDiamonstIsEqualTo(MonsterData _selectedMonster) {
		return _selectedMonster.monsterName.Equals(currentDiamonst.monsterName);
	}

	/// <summary>
	/// Destroys the first object tagged Diamonst, which Unity removes at the end of the frame. It
	/// then instantiates the model stored at the given base id in globalRepo.allMonster under the
	/// selected-creature holder, raised 1.6 units and with its local rotation reset.
	/// </summary>
	private void ShowDiamonstModel(int _selectedDiamonstID) {
		GameObject oldObj = GameObject.FindGameObjectWithTag("Diamonst");
		if (oldObj != null) {
			Destroy(oldObj);
		}
		
		Transform selectDiamonst = Instantiate(globalRepo.allMonster[_selectedDiamonstID].myModel).transform;

		selectDiamonst.SetParent(teamBuilderRepo.selectedDiamonst);
		selectDiamonst.localPosition = new Vector3(0, 1.6f, 0);
		selectDiamonst.localEulerAngles = Vector3.zero;
		// Multiplies the prefab's own scale rather than replacing it; a prefab scale of 1 with a
		// multiplier of 2 gives 2.
		selectDiamonst.localScale *= globalRepo.allMonster[_selectedDiamonstID].multiplierScale;
		// A Rotatable component is added and set to smooth local rotation at speed 4.
		selectDiamonst.gameObject.AddComponent<Rotatable>();
		selectDiamonst.gameObject.GetComponent<Rotatable>().space = Rotatable.MySpace.Local;
		selectDiamonst.gameObject.GetComponent<Rotatable>().rotation = Rotatable.RotationType.Smooth;
		selectDiamonst.gameObject.GetComponent<Rotatable>().speed = 4;
		
		// Only one helper child is hidden: orientamento if it exists, otherwise ombra. Only direct
		// children are searched. If neither exists, only a debug warning is logged.
		Transform child = selectDiamonst.FindChild("orientamento");
		if (child != null) {
			child.gameObject.SetActive(false);
		}
		else {
			child = selectDiamonst.FindChild("ombra");
			
			if (child != null) {
				child.gameObject.SetActive(false);
			}
			else if (debugMode) Debug.LogWarning("Child 'ombra' not found\n");
		}
	}

	private void SetNewCurrentDiamonst(MonsterData _newCurrentDiamonst) {
		currentDiamonst = _newCurrentDiamonst;
		if (debugMode) Debug.Log("Current diamonst is " + currentDiamonst.monsterName + "\n");
	}

	/// <summary>
	/// Writes the name into each label of the diamonstName array, skipping null entries.
	/// </summary>
	private void SetNewCurrentDiamonstText(string _name) {
		foreach (Text name in teamBuilderRepo.diamonstName) {
			if (name != null) {
				name.text = _name;
			}
		}
	}

	/// <summary>
	/// Swaps the creatures of two slots in both the saved data and the slot widgets. Each slot's
	/// saved entry receives the other slot's creature; removing and then inserting at one index
	/// replaces that entry without shifting the others. Box slots always write into saved box 0,
	/// and team slots into currentTeam.
	/// </summary>
	public void RefreshLogic(BoxRepo _firstSlot, BoxRepo _secondSlot, bool _checkingHoles = false) {

		if (_firstSlot.slotType.Equals(BoxRepo.SlotType.Box)) {
			localData.boxes[0].slotNumber.RemoveAt(_firstSlot.index);
			localData.boxes[0].slotNumber.Insert(_firstSlot.index, _secondSlot.monster);
		}
		else {
			localData.currentTeam.RemoveAt(_firstSlot.index);
			localData.currentTeam.Insert(_firstSlot.index, _secondSlot.monster);
		}
		
		
		if (_secondSlot.slotType.Equals(BoxRepo.SlotType.Box)) {
			localData.boxes[0].slotNumber.RemoveAt(_secondSlot.index);
			localData.boxes[0].slotNumber.Insert(_secondSlot.index, _firstSlot.monster);
		}
		else {
			localData.currentTeam.RemoveAt(_secondSlot.index);
			localData.currentTeam.Insert(_secondSlot.index, _firstSlot.monster);
		}

		// The widget swap comes after both saved writes because those writes read each slot's
		// original creature; swapping first would store one creature twice.
		MonsterData swap = _firstSlot.monster;

		_firstSlot.monster = _secondSlot.monster;
		_secondSlot.monster = swap;

		RefreshGraphics(_firstSlot, _secondSlot, _checkingHoles);
	}

	/// <summary>
	/// Exchanges the two slots' portraits and health fills to match the swapped creatures. Unless
	/// it is packing holes, it selects the creature now in the second slot, which is the one the
	/// first slot held before the swap. If the first slot is left empty, its list is packed, and so
	/// is the second slot's list when the two slots are of different types.
	/// </summary>
	public void RefreshGraphics(BoxRepo _firstSlot, BoxRepo _secondSlot, bool _checkingHoles) {

		Sprite firstSlotPortrait = _firstSlot.portrait.sprite;
		Sprite secondSlotPortrait = _secondSlot.portrait.sprite;

		_firstSlot.portrait.sprite = secondSlotPortrait;
		_secondSlot.portrait.sprite = firstSlotPortrait;

		float firstSlotHP = _firstSlot.healthBar.fillAmount;
		float secondSlotHP = _secondSlot.healthBar.fillAmount;

		_firstSlot.healthBar.fillAmount = secondSlotHP;
		_secondSlot.healthBar.fillAmount = firstSlotHP;

		if(!_checkingHoles) CheckConditionOfSwapModel(_secondSlot.monster);

		if (_firstSlot.monster.monsterName == MonsterNames.None) {
			if (debugMode) Debug.Log("Check Required");

			CheckEmptySlots(_firstSlot);

			if (_firstSlot.slotType != _secondSlot.slotType) {
				CheckEmptySlots(_secondSlot);
			}
		}
	}
	
	/// <summary>
	/// Packs the list the given slot belongs to: saved box 0 for Box slots, the team for Team
	/// slots. It moves the first occupied slot after a hole back by one through RefreshLogic with
	/// the hole flag set, so the shown model does not change. That call ends in RefreshGraphics,
	/// which finds the vacated slot empty and calls back here until no hole precedes an occupied
	/// slot. Example: team A, empty, empty, B becomes A, empty, B, empty, then A, B, empty, empty.
	/// </summary>
	private void CheckEmptySlots(BoxRepo _slotToMove) {
		BoxRepo source;

		if (_slotToMove.slotType == BoxRepo.SlotType.Box) {
			source = CheckBoxEmptySlots(0);
			
			if (source != null) {
				if (debugMode) Debug.Log("Box Type Slot to Move, Index: " + _slotToMove.index);

				// source.index - 1 is a hole, because every slot between the first hole and source
				// is empty: the scan returns the first occupied slot after that hole. This relies
				// on each slot's index matching its array position.
				RefreshLogic(source, teamBuilderRepo.listBoxes[0].slot[source.index - 1], true);
			}
		}
		else if (_slotToMove.slotType == BoxRepo.SlotType.Team) {
			source = CheckTeamEmptySlots();
			
			if (source != null) {
				if (debugMode) Debug.Log("Team Type Slot to Move, Index: " + _slotToMove.index);

				RefreshLogic(source, teamBuilderRepo.currentTeam[source.index - 1], true);
			}
		}
	}

	/// <summary>
	/// Returns the first occupied slot that follows the first empty one in the given box. It
	/// returns null when the box has no hole or only trailing holes; for example, empty, A, B
	/// returns A's slot.
	/// </summary>
	private BoxRepo CheckBoxEmptySlots(int _boxToCheck) {
		bool emptySlotFound = false;

		for (int j = 0; j < teamBuilderRepo.listBoxes[_boxToCheck].slot.Length; j++) {
			if (teamBuilderRepo.listBoxes[_boxToCheck].slot[j].monster.monsterName == MonsterNames.None && !emptySlotFound) {
				emptySlotFound = true;
			}
			else if (teamBuilderRepo.listBoxes[_boxToCheck].slot[j].monster.monsterName != MonsterNames.None && emptySlotFound) {
				return teamBuilderRepo.listBoxes[_boxToCheck].slot[j];
			}
		}
		return null;
	}

	/// <summary>
	/// Same scan as CheckBoxEmptySlots, run over the team slots.
	/// </summary>
	private BoxRepo CheckTeamEmptySlots() {
		bool emptySlotFound = false;

		for (int j = 0; j < teamBuilderRepo.currentTeam.Length; j++) {
			if (teamBuilderRepo.currentTeam[j].monster.monsterName == MonsterNames.None && !emptySlotFound) {
				emptySlotFound = true;
			}
			else if (teamBuilderRepo.currentTeam[j].monster.monsterName != MonsterNames.None && emptySlotFound) {
				return teamBuilderRepo.currentTeam[j];
			}
		}
		return null;
	}
	#endregion
	
	//=============================================================================================

	#region Events Functions

	private void SelectDiamonstOnTouch() {
		// The clicked button comes from the event system's current selection. Its BoxRepo sits on
		// the button itself or on its parent; otherwise the click is ignored after an optional
		// error log.
		Transform selectedButton = EventSystem.current.currentSelectedGameObject.transform;

		MonsterData selectedMonster;

		if (selectedButton.GetComponent<BoxRepo>()) {
			selectedMonster = selectedButton.GetComponent<BoxRepo>().monster;
		}
		else if (selectedButton.parent.GetComponent<BoxRepo>()) {
			selectedMonster = selectedButton.parent.GetComponent<BoxRepo>().monster;
		}
		else {
			if (debugMode) Debug.LogError("MonsterData on button clicked not found\n");

			return;
		}

		CheckConditionOfSwapModel(selectedMonster);
	}

	/// <summary>
	/// Fills the info screen from currentDiamonst. It writes one row per move, with name, damage
	/// text and mana cost looked up in globalRepo.allMoves by the move's enum value. It then writes
	/// the ten stat rows in a fixed order, the info texts and the ability texts.
	/// </summary>
	private void ReadAndWriteStats() {
		for (int i = 0; i < currentDiamonst.generalData.moves.Length; i++) {
			
			if (debugMode) Debug.Log("index is " + i + " and the move is " + globalRepo.allMoves[(int)currentDiamonst.generalData.moves[i].move].moveRepoData.moveName);

			teamBuilderRepo.moves[i].name.text = globalRepo.allMoves[(int)currentDiamonst.generalData.moves[i].move].moveRepoData.moveName;
			teamBuilderRepo.moves[i].damage.text = GetMoveDamage(globalRepo.allMoves[(int)currentDiamonst.generalData.moves[i].move]);
			teamBuilderRepo.moves[i].mana.text = globalRepo.allMoves[(int)currentDiamonst.generalData.moves[i].move].moveRepoData.manaCost.ToString();
		}
		// Rows past the creature's moves are cleared, so no previous creature's move stays shown.
		for (int i = currentDiamonst.generalData.moves.Length; i < teamBuilderRepo.moves.Length; i++)
			teamBuilderRepo.moves[i].name.text = teamBuilderRepo.moves[i].damage.text = teamBuilderRepo.moves[i].mana.text = string.Empty;

		teamBuilderRepo.type.text = currentDiamonst.generalData.info.firstType.ToString();
		
		// Row order here and in the bars below must match: row 0 is totalHP and row 9 is
		// manaPerTurn.
		teamBuilderRepo.stats[0].value.text = Array.Find(currentDiamonst.generalData.stats, delegate (Statistic stat) { return stat.name.Equals("totalHP");}).value.ToString();
		teamBuilderRepo.stats[1].value.text = Array.Find(currentDiamonst.generalData.stats, delegate (Statistic stat) { return stat.name.Equals("physicalAttack");}).value.ToString();
		teamBuilderRepo.stats[2].value.text = Array.Find(currentDiamonst.generalData.stats, delegate (Statistic stat) { return stat.name.Equals("physicalDefense");}).value.ToString();
		teamBuilderRepo.stats[3].value.text = Array.Find(currentDiamonst.generalData.stats, delegate (Statistic stat) { return stat.name.Equals("elementalAttack");}).value.ToString();
		teamBuilderRepo.stats[4].value.text = Array.Find(currentDiamonst.generalData.stats, delegate (Statistic stat) { return stat.name.Equals("elementalDefense");}).value.ToString();
		teamBuilderRepo.stats[5].value.text = Array.Find(currentDiamonst.generalData.stats, delegate (Statistic stat) { return stat.name.Equals("speed");}).value.ToString();
		teamBuilderRepo.stats[6].value.text = Array.Find(currentDiamonst.generalData.stats, delegate (Statistic stat) { return stat.name.Equals("accuracy");}).value.ToString();
		teamBuilderRepo.stats[7].value.text = Array.Find(currentDiamonst.generalData.stats, delegate (Statistic stat) { return stat.name.Equals("elusivity");}).value.ToString();
		teamBuilderRepo.stats[8].value.text = Array.Find(currentDiamonst.generalData.stats, delegate (Statistic stat) { return stat.name.Equals("totalMana");}).value.ToString();
		teamBuilderRepo.stats[9].value.text = Array.Find(currentDiamonst.generalData.stats, delegate (Statistic stat) { return stat.name.Equals("manaPerTurn");}).value.ToString();

		teamBuilderRepo.infoDiamonst.id.text = currentDiamonst.instanceData.instanceId;
		// Experience fills its bar against 1000, so 250 shows a quarter; Initialization gives
		// creatures with zero experience a random value from 0 to 1000.
		teamBuilderRepo.infoDiamonst.exp.fillAmount = currentDiamonst.instanceData.experience / 1000f;
		teamBuilderRepo.infoDiamonst.description.text = currentDiamonst.generalData.info.description;
		teamBuilderRepo.infoDiamonst.trainer.text = localData.playerName;
		

		// Each bar is the stat divided by totalStatValue; a totalHP of 150 fills half of it.
		teamBuilderRepo.stats[0].bar.fillAmount = Array.Find(currentDiamonst.generalData.stats, delegate (Statistic stat) { return stat.name.Equals("totalHP");}).value/ totalStatValue;
		teamBuilderRepo.stats[1].bar.fillAmount = Array.Find(currentDiamonst.generalData.stats, delegate (Statistic stat) { return stat.name.Equals("physicalAttack");}).value/ totalStatValue;
		teamBuilderRepo.stats[2].bar.fillAmount = Array.Find(currentDiamonst.generalData.stats, delegate (Statistic stat) { return stat.name.Equals("physicalDefense");}).value/ totalStatValue;
		teamBuilderRepo.stats[3].bar.fillAmount = Array.Find(currentDiamonst.generalData.stats, delegate (Statistic stat) { return stat.name.Equals("elementalAttack");}).value/ totalStatValue;
		teamBuilderRepo.stats[4].bar.fillAmount = Array.Find(currentDiamonst.generalData.stats, delegate (Statistic stat) { return stat.name.Equals("elementalDefense");}).value/ totalStatValue;
		teamBuilderRepo.stats[5].bar.fillAmount = Array.Find(currentDiamonst.generalData.stats, delegate (Statistic stat) { return stat.name.Equals("speed");}).value/ totalStatValue;
		teamBuilderRepo.stats[6].bar.fillAmount = Array.Find(currentDiamonst.generalData.stats, delegate (Statistic stat) { return stat.name.Equals("accuracy");}).value/ totalStatValue;
		teamBuilderRepo.stats[7].bar.fillAmount = Array.Find(currentDiamonst.generalData.stats, delegate (Statistic stat) { return stat.name.Equals("elusivity");}).value/ totalStatValue;
		teamBuilderRepo.stats[8].bar.fillAmount = Array.Find(currentDiamonst.generalData.stats, delegate (Statistic stat) { return stat.name.Equals("totalMana");}).value/ totalStatValue;
		teamBuilderRepo.stats[9].bar.fillAmount = Array.Find(currentDiamonst.generalData.stats, delegate (Statistic stat) { return stat.name.Equals("manaPerTurn");}).value/ totalStatValue;

		// The ability name and description come from whatever answers these queries, keyed by the
		// ability's int value.
		teamBuilderRepo.abilityTitle.text = EventManager.instance.InvokeFuncPred<string, int>(TopicNames.AbilityNameRequest.ToString(), (int)currentDiamonst.instanceData.ability);
		teamBuilderRepo.abilityDescription.text = EventManager.instance.InvokeFuncPred<string, int>(TopicNames.AbilityDescriptionRequest.ToString(), (int)currentDiamonst.instanceData.ability);
	}

	/// <summary>
	/// Damage text for a move row: the physical or elemental damage, whichever effect is active;
	/// '-' when neither is active, and '??' when both are.
	/// </summary>
	private string GetMoveDamage(MoveScriptable _move ) {
		if (_move.moveRepoData.effects.physical.active) {

			if (_move.moveRepoData.effects.elemental.active) {
				if (debugMode) Debug.LogError(_move.moveRepoData.moveName + " move cannot be physical and elemental, please fix\n");
				
				return "??";
			}
			else {
				return _move.moveRepoData.effects.physical.damage.ToString();
			}
		}
		else if (_move.moveRepoData.effects.elemental.active) {
			return _move.moveRepoData.effects.elemental.damage.ToString();
		}
		else {
			return "-";
		}
	}

	/// <summary>
	/// Opens the move popup for the clicked move row. The panel behind is dimmed to alpha 0.1, and
	/// three canvas groups stop blocking raycasts so clicks pass through them.
	/// </summary>
	private void SetCurrentMovePanel() {
		teamBuilderRepo.currentMove.panelBehind.alpha = 0.1f;
		teamBuilderRepo.currentMove.panelBehind.blocksRaycasts = false;
		teamBuilderRepo.currentMove.labelCanvasGroup.blocksRaycasts = false;
		teamBuilderRepo.currentMove.teamCanvasGroup.blocksRaycasts = false;
		
		UtilitiesGen.instance.EnableObjects(teamBuilderRepo.currentMove.panelCurrentMove);

		// The clicked button's parent is the row, and the row's position among its container's
		// children is the move index; a click in the third row reads moves[2].
		Transform statsPanelUI = EventSystem.current.currentSelectedGameObject.transform.parent;
		Transform statsPanelContainer = statsPanelUI.transform.parent;
		Transform[] statsPanelArray = new Transform[statsPanelContainer.childCount];
			
		for (int i = 0; i < statsPanelArray.Length; i++) {
			statsPanelArray[i] = statsPanelContainer.GetChild(i);
		}
			
		sbyte index = -1;
		for (sbyte i = 0; i < statsPanelArray.Length; i++) {
			if (statsPanelArray[i].Equals(statsPanelUI)) {
				index = i;
				break;
			}
		}


		// A row that is not found leaves index at -1, and the popup shows ERROR in both texts.
		if (index >= 0) {
			teamBuilderRepo.currentMove.currentMoveText.text = globalRepo.allMoves[(int)currentDiamonst.generalData.moves[index].move].moveRepoData.moveName;
			teamBuilderRepo.currentMove.descriptionMoveText.text = globalRepo.allMoves[(int)currentDiamonst.generalData.moves[index].move].moveRepoData.description;
		}
		else {
			if (debugMode) Debug.LogError("Current move not found, error\n");
			teamBuilderRepo.currentMove.currentMoveText.text = "ERROR";
			teamBuilderRepo.currentMove.descriptionMoveText.text = "ERROR";
		}
	}
	#endregion
	
	//=============================================================================================
	#endregion
}
