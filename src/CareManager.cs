/*
 * Swaps the monster model shown under the player object for the monster being cared for. In the
 * DiamonstCareVM scene, Awake shows the first team member at once, requests team and options
 * module setup, and listens for replacements. In other scenes, InitializeUi registers the
 * CareRequest and DiamonstReplacement listeners. Every swap runs through ReplaceDiamonstCO, and
 * newMonster remembers the last monster shown.
 */
using System.Collections;
using UnityEngine;
using System;

public class CareManager : GeneralUIManager {
	
	public GameObject player;
	GlobalRepo globalRepo;
	SensibleData playerData;
	public MonsterData newMonster;
	/// <summary>
	/// Stays true until the first care request, so only that request shows the first team member.
	/// </summary>
	bool firstTime=true;
	
	protected override void Awake() {
		playerData=GameObject.FindGameObjectWithTag(Convert.ToString(Tag.Player)).GetComponent<PlayerSensDatas>().localData;
		globalRepo=GameObject.FindGameObjectWithTag(Convert.ToString(Tag.GlobalRepo)).GetComponent<GlobalRepo>();
		if (gameObject.scene.name==SceneNames.DiamonstCareVM.ToString()) {
			// Here the first team member appears without waiting for a CareRequest.
			StartCoroutine(ReplaceDiamonstCO(playerData.currentTeam[0]));
			EventManager.instance.Invoke(TopicNames.TeamModuleInitializationRequest.ToString());
			EventManager.instance.Invoke(TopicNames.OptionsModuleInitializationRequest.ToString());			
			EventManager.instance.AddListener<MonsterData>(TopicNames.DiamonstReplacement.ToString(),(_newMonster) => {					
				StartCoroutine(ReplaceDiamonstCO(_newMonster));
			});
		}
		else {
			base.Awake();	
		}		
	}
	
	
	protected override void InitializeUi() {
		EventManager.instance.AddListener(TopicNames.CareRequest.ToString(),Initialize);		
		EventManager.instance.AddListener<MonsterData>(TopicNames.DiamonstReplacement.ToString(),(_newMonster) => {					
			StartCoroutine(ReplaceDiamonstCO(_newMonster));
		});	
		InitializationSoundButtons.InitializeButtons();
	}
	
	IEnumerator ReplaceDiamonstCO(MonsterData _newMonster) {
		TeamModuleRepo teamModuleRepo=GameObject.FindObjectOfType<TeamModuleRepo>();
		// The team panel ignores clicks until the swap and its one-second wait finish.
		if (teamModuleRepo.teamPanelCanvasGroup!=null) { teamModuleRepo.teamPanelCanvasGroup.blocksRaycasts=false; }	

		newMonster=_newMonster;
		int diamonstToSpawnID=_newMonster.generalData.info.baseId;
		
		if (gameObject.scene.name==SceneNames.DiamonstCare.ToString()) {	
			// Only DiamonstCare fetches the player through an event each time; other scenes use
			// the assigned field.
			player=EventManager.instance.InvokeFunc<GameObject>(TopicNames.PlayerTransformReferenceRequest.ToString());	
		}
		
		if (!player.activeSelf) { player.SetActive(true); }
		// The last child is taken to be the current model, and the new model becomes the last
		// child, so the next swap removes it.
		GameObject.Destroy(player.transform.GetChild(player.transform.childCount-1).gameObject);
		
		// baseId is used directly as an index into allMonster.
		Transform newModel=GameObject.Instantiate(globalRepo.allMonster[diamonstToSpawnID].myModel).transform;
		newModel.name=newModel.name.Replace("(Clone)",string.Empty);	
		newModel.SetParent(player.transform);
		newModel.localEulerAngles=newModel.localPosition=Vector3.zero;					
		if (gameObject.scene.name==SceneNames.DiamonstCare.ToString()) {
			newModel.localScale=Vector3.one;
		}
		newModel.gameObject.AddComponent<Carable>();
		BoxCollider coll=newModel.gameObject.AddComponent<BoxCollider>();
		coll.size=new Vector3(0.1f,0.1f,0.1f);
		// With size 0.1 and center y 0.05, the collider's bottom sits at the model's origin.
		coll.center=new Vector3(0f,0.05f,0f);
		if (gameObject.scene.name==SceneNames.DiamonstCareVM.ToString()) {
			newModel.gameObject.AddComponent<Rotatable>();
			newModel.gameObject.GetComponent<Rotatable>().space=Rotatable.MySpace.Local;
			newModel.gameObject.GetComponent<Rotatable>().rotation=Rotatable.RotationType.Smooth;
			newModel.gameObject.GetComponent<Rotatable>().speed=1f;
		}
			
		yield return new WaitForSeconds(1f);
		if (teamModuleRepo.teamPanelCanvasGroup!=null) { teamModuleRepo.teamPanelCanvasGroup.blocksRaycasts=true; }		
	}
	
	void Initialize() { StartCoroutine(PlayerSequenceCo()); }
	
	IEnumerator PlayerSequenceCo() {
		// Waits 0.4 seconds before swapping.
		yield return new WaitForSeconds(.4f);
		if (firstTime) {
			firstTime=false;
			yield return StartCoroutine(ReplaceDiamonstCO(playerData.currentTeam[0]));			
		}
		else {
			yield return StartCoroutine(ReplaceDiamonstCO(newMonster));			
		}
	}
	
	
	
	
}
