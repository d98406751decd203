/*
 * Each frame, decides whether to show the daily lottery popup. It waits until every game singleton
 * exists and no popup, loading stage or menu is active, then checks whether today has reached the
 * day after the stored last login date. That date counts only once the tutorial is completed, and
 * it is stored in the profile as dd/MM/yyyy text and parsed back with the same pattern.
 */
using System;
using System.Globalization;
using UnityEngine;

public class DailyLottoCheck : MonoBehaviour
{
    /// <summary>
    /// Set to true the first time the date comparison runs, whatever its outcome; nothing here
    /// resets it.
    /// </summary>
    public static bool finishedCheckingForLotto = false;
    public static bool sEnableCheck = true;

    private void Update()
    {
        CheckDailyLotto();
    }

    private void CheckDailyLotto()
    {
        // The conditions short-circuit left to right, so the date check runs only once the systems
        // are ready, and the IsPushed test keeps the popup from being displayed again while it is
        // already shown.
        if (sEnableCheck && IsSystemReady() && CheckAndAdvanceNextDailyLotto() && DailyLotto.Instance && !DailyLotto.Instance.IsPushed())
        {
            DailyLotto.Instance.Display();
        }
    }

    private bool IsSystemReady()
    {
        return
            Player.Instance != null &&
            SparkleManager.Instance != null &&
            HUDController.Instance != null &&
            Profile.Instance != null &&
            PopUpManager.Instance != null &&
            !PopUpManager.Instance.Active() &&
            GUICamera.Instance != null &&
            PlayerStats.Instance != null &&
            SceneRoot.instance != null &&
            SceneRoot.instance.HUDSet() &&
            LoadingScreen.Instance != null &&
            LoadingScreen.Instance.stage == 0 &&
            !MenuController.IsAnyMenuActive();
    }

    public static DateTime? GetNextDailyLottoDate()
    {
        if (IsDailyLottoAvailable())
        {
            DateTime? lastLoginDate = GetLastLoginDate();
            if (lastLoginDate.HasValue)
            {
                return lastLoginDate.Value.AddDays(1);
            }
        }
        return null;
    }

    private static bool CheckAndAdvanceNextDailyLotto()
    {
        DateTime? nextLotto = GetNextDailyLottoDate();
        if (nextLotto.HasValue)
        {
            DateTime currentTime = Tools.GetCurrentTime();
            // Only the calendar day of the current time is compared, and the stored date parses to
            // midnight, so a login stored for day D makes the lotto due at any hour of day D+1 or
            // later.
            if (DateTime.Compare(currentTime.Date, nextLotto.Value) >= 0)
            {
                Debug.Log(String.Format("Daily Lotto Active.  Current:{0} Trigger:{1}", currentTime.Date, nextLotto.Value));
                finishedCheckingForLotto = true;
                return true;
            }
        }
        finishedCheckingForLotto = true;
        return false;
    }

    private static bool IsDailyLottoAvailable()
    {
        bool bDailyLottoAvailable = false;

        if (Profile.Instance != null)
        {
            PlayerStats.TutorialStage tutorialStage = (PlayerStats.TutorialStage)Profile.Instance.GetInt("TutorialStage");
            bDailyLottoAvailable = tutorialStage == PlayerStats.TutorialStage.Completed;
        }

        return bDailyLottoAvailable;
    }

    public static void SetLastLoginDate(DateTime lastLoginDate)
    {
        Profile.Instance.Set("lastLoginDate", lastLoginDate.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture));
    }

    private static string GetLastLoginDateAsString()
    {
        return Profile.Instance.GetString("lastLoginDate");
    }

    public static DateTime? GetLastLoginDate()
    {
        try
        {
            return DateTime.ParseExact(GetLastLoginDateAsString(), "dd/MM/yyyy", CultureInfo.InvariantCulture);
        }
        catch
        {
            // A missing, empty or differently formatted stored value lands here, which leaves the
            // lotto unavailable.
            return null;
        }
    }

}
