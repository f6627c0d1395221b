using UnityEngine;
using Vuforia;

/// <summary>
/// The user-defined-target handler of the AR scenes. It registers with the scene's
/// UserDefinedTargetBuildingBehaviour, keeps a data set active on the object tracker, copies every
/// frame quality into the scene's TrainingDuelRepo.PhotoQuality, and turns each photo taken by
/// BuildNewTarget into a trackable cloned from ImageTargetTemplate. On ClearingArDataset the built
/// trackables are destroyed.
/// </summary>
public class UDTEventHandler : MonoBehaviour, IUserDefinedTargetEventHandler
{
    #region VARIABLES
    /// <summary>
    /// The scene's image target whose clone becomes each new trackable, with its content.
    /// </summary>
    public ImageTargetBehaviour ImageTargetTemplate;

    UserDefinedTargetBuildingBehaviour targetBuildingBehaviour;
    ObjectTracker objectTracker;
    DataSet udtDataSet;
    TrainingDuelRepo trainingDuelRepo;
    int targetCounter;
    #endregion

    #region AREA FUNCTION CONFIGURATION
    void Start()
    {
        trainingDuelRepo = FindSceneRepo();
        EventManager.instance.AddListener(TopicNames.ClearingArDataset.ToString(), ClearDataset);

        targetBuildingBehaviour = GetComponent<UserDefinedTargetBuildingBehaviour>();
        if (targetBuildingBehaviour == null)
            targetBuildingBehaviour = FindObjectOfType<UserDefinedTargetBuildingBehaviour>();
        if (targetBuildingBehaviour != null)
            targetBuildingBehaviour.RegisterEventHandler(this);
    }
    #endregion

    #region USER DEFINED TARGET EVENTS
    /// <summary>
    /// Makes the data set the built targets go into and activates it.
    /// </summary>
    public void OnInitialized()
    {
        objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
        if (objectTracker == null)
            return;
        udtDataSet = objectTracker.CreateDataSet();
        objectTracker.ActivateDataSet(udtDataSet);
        if (!objectTracker.IsActive)
            objectTracker.Start();
    }

    public void OnFrameQualityChanged(ImageTargetBuilder.FrameQuality frameQuality)
    {
        if (trainingDuelRepo != null)
            trainingDuelRepo.PhotoQuality = frameQuality;
    }

    /// <summary>
    /// Clones the template and makes the clone the trackable of the new photo. The data set is
    /// deactivated while it changes.
    /// </summary>
    public void OnNewTrackableSource(TrackableSource trackableSource)
    {
        if (objectTracker == null || udtDataSet == null)
            return;
        targetCounter++;
        objectTracker.DeactivateDataSet(udtDataSet);

        ImageTargetBehaviour imageTargetCopy = Instantiate(ImageTargetTemplate);
        imageTargetCopy.gameObject.name = "UserDefinedTarget-" + targetCounter;
        udtDataSet.CreateTrackable(trackableSource, imageTargetCopy.gameObject);

        objectTracker.ActivateDataSet(udtDataSet);
    }
    #endregion

    #region TARGETS
    /// <summary>
    /// Takes the current camera frame as a new target; OnNewTrackableSource follows.
    /// </summary>
    public void BuildNewTarget()
    {
        if (targetBuildingBehaviour == null)
            return;
        targetBuildingBehaviour.BuildNewTarget("UserTarget-" + targetCounter, ImageTargetTemplate.transform.localScale.x);
    }

    void ClearDataset()
    {
        if (udtDataSet != null)
            udtDataSet.DestroyAllTrackables(true);
    }

    /// <summary>
    /// The TrainingDuelRepo of this handler's scene, or any loaded one.
    /// </summary>
    TrainingDuelRepo FindSceneRepo()
    {
        foreach (TrainingDuelRepo repo in FindObjectsOfType<TrainingDuelRepo>())
            if (repo.gameObject.scene.name == gameObject.scene.name)
                return repo;
        return FindObjectOfType<TrainingDuelRepo>();
    }
    #endregion
}
