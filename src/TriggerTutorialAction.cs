public class TriggerTutorialAction : UnityEngine.MonoBehaviour {
    public TriggerTutorialAction() {
    }
    private void EmulatedOnMouseTap(UnityEngine.Vector2 screenPos) {
        UnityEngine.Debug.LogError("Click Click");
        // Acts only while the picture-taking tutorial is on its first stage; a missing manager
        // instance skips everything.
        if (TutorialManager.Instance && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.TakingPictures && TutorialManager.Instance.stageIndex == 0) {
            // The next stage runs once the closet is ready, so the level cleanup does not take its hint away.
            LoadingScreen.Load("Closet", new TutorialManager.ExecuteNextTutorialStageAfterLoadingScene());
        }
    }
}
