/*
 * Guides the player through a fixed list of tutorial steps, each finished by reaching the step's
 * position or by its target being deactivated. Update advances steps only once the local player
 * exists. InitCurrentStep logs step timing, adds a numbered checklist row, places the arrow,
 * spawns the step's scene object and sets which inputs Game blocks. After the last step,
 * EndTutorial unblocks input, leaves the game, saves the completion flag and turns Photon's
 * offline mode off.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class GameTutorialStep
{
    public Vector3 Position;
    public bool DestroyTarget;
    public string SceneObject;
    public GameObject Target;
    public bool BlockFire;
    public TutorialAnim Anim;
    public string Name;
}

public class GameTutorial : MonoBehaviour
{
    public GameTutorialStep[] Steps;
    public Transform SpawnTransform;
    public GameObject TutorialPrefab;
    public GameObject Arrow;
    public GameObject TutorialEnv;

    /// <summary>
    /// Null means the next Update will start Steps[mCurrentStepIndex].
    /// </summary>
    private GameTutorialStep mCurrentStep;
    private int mCurrentStepIndex;
    private UITutorialStep[] mUISteps;
    /// <summary>
    /// Zero until the first step starts, which tells InitCurrentStep there is no earlier step to
    /// log.
    /// </summary>
    private float mStartStepTime;

    private void Start()
    {
        mCurrentStep = null;
        mUISteps = new UITutorialStep[Steps.Length];
    }

    void OnEnable()
    {
        TutorialEnv.SetActive(true);
        UIGameCamera.Get.PauseButton.SetActive(false);
    }

    void OnDisable()
    {
        TutorialEnv.SetActive(false);
        UIGameCamera.Get.PauseButton.SetActive(true);
    }

    void Update()
    {
        if (Game.Get.MyPlayer != null)
        {
            if (mCurrentStep != null)
            {
                // A step also completes when the player comes within √10 ≈ 3.16 units of its
                // position. The else branch applies even to DestroyTarget steps whose target is
                // still active.
                if (mCurrentStep.DestroyTarget && !mCurrentStep.Target.activeSelf)
                {
                    mCurrentStep = null;
                    mCurrentStepIndex++;
                }
                else if ((mCurrentStep.Position - Game.Get.MyPlayer.transform.position).sqrMagnitude < 10f)
                {
                    mCurrentStep = null;
                    mCurrentStepIndex++;
                }
            }


            if (mCurrentStep == null)
            {
                // All steps are done: the last step is logged with the completion flag set, the
                // checklist rows are destroyed and the hints are hidden.
                if (mCurrentStepIndex >= Steps.Length)
                {
                    AnalyticsManager.Get.LogCompleteStep(Time.realtimeSinceStartup - mStartStepTime, true);
                    for (int i = 0; i < mUISteps.Length; i++)
                    {
                        Destroy(mUISteps[i].gameObject);
                    }
                    mCurrentStepIndex = 0;
                    Game.Get.BlockFire = false;
                    Arrow.SetActive(false);
                    UIGameCamera.Get.TutoMove.SetActive(false);
                    UIGameCamera.Get.TutoShoot.SetActive(false);
                    UIGameCamera.Get.TutoDash.SetActive(false);
                    StartCoroutine(EndTutorial());
                    // Disabling the component stops Update, but the EndTutorial coroutine keeps
                    // running because only deactivating the GameObject halts coroutines.
                    enabled = false;
                    return;
                }

                mCurrentStep = Steps[mCurrentStepIndex];
                InitCurrentStep();
            }
        }
    }

    private IEnumerator EndTutorial()
    {
        Game.Get.MoveBlocked = false;
        Game.Get.DashBlocked = false;
        Game.Get.InputBlocked = false;
        yield return new WaitForSeconds(1.0f);
        Destroy(Game.Get.PlayerListener.gameObject);
        // LeaveGame runs before TutorialCompleted is set, so it skips the results screen.
        Game.Get.LeaveGame();
        PlayerData.Get.MyCookieData.TutorialCompleted = true;
        DataAccess.SaveCookie(PlayerData.Get.MyCookieData);

        PhotonNetwork.offlineMode = false;
        NotificationManager.Get.ShowTutorialCompleted();
        Destroy(LobbyRoom.Get.MyPlayer.gameObject);
    }

    private void InitCurrentStep()
    {

        if (mStartStepTime != 0)
        {
            // Logs the step that just finished, timed from its start, before this one begins.
            AnalyticsManager.Get.LogCompleteStep(Time.realtimeSinceStartup - mStartStepTime, false);
        }

        AnalyticsManager.Get.LogInitStep(mCurrentStep.Name);

        mStartStepTime = Time.realtimeSinceStartup;   

        // Ticks the rows of all earlier steps; the new row starts unticked.
        for (int i = 0; i < mCurrentStepIndex; i++)
        {
            mUISteps[i].CheckBox.enabled = true;
        }
        var instance = Instantiate(TutorialPrefab);
        var uiStep = instance.GetComponent<UITutorialStep>();
        uiStep.Number.text = (mCurrentStepIndex + 1).ToString();
        // Text keys are 1-based, so index 2 reads GAMEPLAY_TUTORIAL_3.
        uiStep.Description.text = TextManager.Get.RequestText("GAMEPLAY_TUTORIAL_" + (mCurrentStepIndex + 1));
        uiStep.CheckBox.enabled = false;
        instance.transform.SetParent(UIGameCamera.Get.TutorialPanel, false);
        mUISteps[mCurrentStepIndex] = uiStep;
        Arrow.SetActive(true);
        Arrow.transform.position = mCurrentStep.Position;

        if (!string.IsNullOrEmpty(mCurrentStep.SceneObject))
        {
            mCurrentStep.Target = PhotonNetwork.InstantiateSceneObject(mCurrentStep.SceneObject, mCurrentStep.Position, Quaternion.identity, 0, new object[] { -1, 4, Vector3.zero, float.MaxValue});
        }

        switch (mCurrentStep.Anim)
        {
            case TutorialAnim.Move:
                Game.Get.DashBlocked = true;
                UIGameCamera.Get.TutoMove.SetActive(true);
                UIGameCamera.Get.TutoShoot.SetActive(false);
                UIGameCamera.Get.TutoShoot2.SetActive(false);
                UIGameCamera.Get.TutoDash.SetActive(false);
                break;               
            case TutorialAnim.Shoot:
                // Moves the player to the previous step's target, so a Shoot step cannot be first
                // and the step before it needs a Target.
                Game.Get.MyPlayer.transform.position = Steps[mCurrentStepIndex - 1].Target.transform.position;
                Game.Get.MyPlayer.Stop();
                // Movement blocked here stays blocked through later Dash or None steps until
                // EndTutorial clears it.
                Game.Get.MoveBlocked = true;
                Game.Get.DashBlocked = true;
                UIGameCamera.Get.TutoMove.SetActive(false);
                UIGameCamera.Get.TutoShoot.SetActive(true);
                UIGameCamera.Get.TutoShoot2.SetActive(true);
                UIGameCamera.Get.TutoDash.SetActive(false);
                break;
            case TutorialAnim.Dash:
                Game.Get.DashBlocked = false;
                UIGameCamera.Get.TutoMove.SetActive(false);
                UIGameCamera.Get.TutoShoot.SetActive(false);
                UIGameCamera.Get.TutoShoot2.SetActive(false);
                UIGameCamera.Get.TutoDash.SetActive(true);
                break;
            case TutorialAnim.None:
                UIGameCamera.Get.TutoMove.SetActive(false);
                UIGameCamera.Get.TutoShoot.SetActive(false);
                UIGameCamera.Get.TutoShoot2.SetActive(false);
                UIGameCamera.Get.TutoDash.SetActive(false);
                break;
        }


        // Each step sets fire blocking from its own flag; the end of the tutorial clears it.
        Game.Get.BlockFire = mCurrentStep.BlockFire;
    }
}
