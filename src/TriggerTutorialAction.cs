public class TriggerTutorialAction : UnityEngine.MonoBehaviour {
    public TriggerTutorialAction() {
    }
    private void EmulatedOnMouseTap(UnityEngine.Vector2 screenPos) {
        UnityEngine.Debug.LogError("Click Click");
        // Acts only while the picture-taking tutorial is on its first stage; a missing manager
        // instance skips everything.
        if (TutorialManager.Instance && TutorialManager.Instance.ActiveTutorial == TutorialManager.FeatureTutorialType.TakingPictures && TutorialManager.Instance.stageIndex == 0) {
            LoadingScreen.Load("Closet");
            // Advance the stage before executing it, so the stage after the tap runs.
            TutorialManager.Instance.NextTutorialStage();
            TutorialManager.Instance.ExecuteTutorialStage();
        }
    }
}
