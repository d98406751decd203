/*
 * Connects game code to static methods of Android Java classes whose names come from the native
 * "androidcore" library. Each public method gets a class name as a native ANSI string, converts it
 * with Marshal.PtrToStringAnsi, wraps it in an AndroidJavaClass and calls one static Java method
 * by name. Many calls also pass the int stored under the "Language" PlayerPrefs key. There are two
 * class names: the one from UnityOS_GetPackageGame is cached in tempPackageGame, while the one
 * from UnityOS_GetPackageUnityGame is fetched again on every call. Every call sits in a catch-all
 * block, so when it fails the getters return string.Empty, false or 0 instead of throwing.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class Plugin_addServer : MonoBehaviour {

    /// <summary>
    /// Holds the class name from UnityOS_GetPackageGame for all methods that use it. It is filled
    /// lazily on first use and stays null if that native call throws, so the next caller tries
    /// again.
    /// </summary>
    private static string tempPackageGame;

    /// <summary>
    /// Each native entry point returns a pointer to an ANSI string. This class only reads that
    /// string through PtrToStringAnsi and never frees the pointer.
    /// </summary>
    [DllImport("androidcore")]
    private static extern System.IntPtr UnityOS_GetPackageGame();

    [DllImport("androidcore")]
    private static extern System.IntPtr UnityOS_GetPackageUnityGame();

    [DllImport("androidcore")]
    private static extern System.IntPtr UnityOS_GetDemoCode();

    [DllImport("androidcore")]
    private static extern System.IntPtr UnityOS_GetOperatorCode();

    [DllImport("androidcore")]
    private static extern System.IntPtr UnityOS_GetGameVersionName();

    public static bool permit;
    public static int key;
    public static bool tr = true;

    void Start() {

    }

    /// <summary>
    /// Passes the stored language value to showAds. If the class name can't be read or the Java
    /// call fails, the exception is dropped and nothing is shown.
    /// </summary>
    public static void callShow() {
        try {
            // This lazy-fill block is repeated in every method that uses the cached class name, so
            // the call order between these methods doesn't matter.
            if (tempPackageGame == null) {
                System.IntPtr pck = Plugin_addServer.UnityOS_GetPackageGame();
                tempPackageGame = Marshal.PtrToStringAnsi(pck);
            }

            var ajc = new AndroidJavaClass(tempPackageGame);
            ajc.CallStatic("showAds", PlayerPrefs.GetInt("Language"));
        } catch {
        }
    }

    public static void callHide() {
        try {
            if (tempPackageGame == null) {
                System.IntPtr pck = Plugin_addServer.UnityOS_GetPackageGame();
                tempPackageGame = Marshal.PtrToStringAnsi(pck);
            }

            var ajc = new AndroidJavaClass(tempPackageGame);
            ajc.CallStatic("hideAds");
        } catch {
        }
    }

    public void JavaMessage(string message) {

    }

    public static void JavaMessage_2(string message) {

    }

    /// <summary>
    /// Unlike callShow, this uses the class name from UnityOS_GetPackageUnityGame, read fresh on
    /// each call, and passes the language plus a fixed true to StartIGP.
    /// </summary>
    public static void open_IGP_Freemium() {
        try {
            System.IntPtr pck = Plugin_addServer.UnityOS_GetPackageUnityGame();
            string package = Marshal.PtrToStringAnsi(pck);
            var ajc = new AndroidJavaClass(package);
            ajc.CallStatic("StartIGP", PlayerPrefs.GetInt("Language"), true);
        } catch {
        }
    }

    /// <summary>
    /// pass keeps string.Empty unless getPass returns, so a failed call gives the same result as an
    /// empty password.
    /// </summary>
    public static string getGLLlivePass() {
        string pass = string.Empty;
        try {
            System.IntPtr pck = Plugin_addServer.UnityOS_GetPackageUnityGame();
            string package = Marshal.PtrToStringAnsi(pck);
            var ajc = new AndroidJavaClass(package);
            pass = ajc.CallStatic<string>("getPass");
        } catch {
        }

        return pass;
    }

    /// <summary>
    /// Works like getGLLlivePass, but reads the Java getUser result.
    /// </summary>
    public static string getGLLliveUser() {
        string user = string.Empty;
        try {
            System.IntPtr pck = Plugin_addServer.UnityOS_GetPackageUnityGame();
            string package = Marshal.PtrToStringAnsi(pck);
            var ajc = new AndroidJavaClass(package);
            user = ajc.CallStatic<string>("getUser");
        } catch {
        }

        return user;
    }

    /// <summary>
    /// Opens the Java side through openGLive, passing the stored language value.
    /// </summary>
    public static void openGLive() {
        try {
            System.IntPtr pck = Plugin_addServer.UnityOS_GetPackageUnityGame();
            string package = Marshal.PtrToStringAnsi(pck);
            var ajc = new AndroidJavaClass(package);
            ajc.CallStatic("openGLive", PlayerPrefs.GetInt("Language"));
        } catch {
        }
    }

    /// <summary>
    /// Forwards the language value to the Java method with the same name.
    /// </summary>
    public static void openLanvoNoCreateAccount() {
        try {
            System.IntPtr pck = Plugin_addServer.UnityOS_GetPackageUnityGame();
            string package = Marshal.PtrToStringAnsi(pck);
            var ajc = new AndroidJavaClass(package);
            ajc.CallStatic("openLanvoNoCreateAccount", PlayerPrefs.GetInt("Language"));
        } catch {
        }
    }

    /// <summary>
    /// Uses the cached class name and calls showWelcomeMessage with no arguments.
    /// </summary>
    public static void showLanvoNoWelcomeBanner() {
        try {
            if (tempPackageGame == null) {
                System.IntPtr pck = Plugin_addServer.UnityOS_GetPackageGame();
                tempPackageGame = Marshal.PtrToStringAnsi(pck);
            }

            var ajc = new AndroidJavaClass(tempPackageGame);
            ajc.CallStatic("showWelcomeMessage");
        } catch {
        }
    }

    /// <summary>
    /// Forwards the language value to openLanvoNoRecoverPassword on the class that is read fresh
    /// each call.
    /// </summary>
    public static void openLanvoNoRecoverPassword() {
        try {
            System.IntPtr pck = Plugin_addServer.UnityOS_GetPackageUnityGame();
            string package = Marshal.PtrToStringAnsi(pck);
            var ajc = new AndroidJavaClass(package);
            ajc.CallStatic("openLanvoNoRecoverPassword", PlayerPrefs.GetInt("Language"));
        } catch {
        }
    }

    public static void setUserInfo(string user, string pass) {
        // If either argument is null, no Java call is made at all. Empty strings are still passed
        // on.
        if (user != null && pass != null) {
            try {
                System.IntPtr pck = Plugin_addServer.UnityOS_GetPackageUnityGame();
                string package = Marshal.PtrToStringAnsi(pck);
                var ajc = new AndroidJavaClass(package);
                ajc.CallStatic("setUserInfo", user, pass);
            } catch {
            }
        }
    }

    /// <summary>
    /// Asks the Java side to close the application. Any exception is dropped, so the caller goes on
    /// running when this fails.
    /// </summary>
    public static void closeApplication() {
        try {
            if (tempPackageGame == null) {
                System.IntPtr pck = Plugin_addServer.UnityOS_GetPackageGame();
                tempPackageGame = Marshal.PtrToStringAnsi(pck);
            }

            var ajc = new AndroidJavaClass(tempPackageGame);
            ajc.CallStatic("closeApplication");
        } catch {
        }
    }

    /// <summary>
    /// Reads straight from the native library with no Java call, so this works without looking up
    /// any class name.
    /// </summary>
    public static string getVersionName() {
        string versionName = string.Empty;
        try {
            System.IntPtr pck = Plugin_addServer.UnityOS_GetGameVersionName();
            versionName = Marshal.PtrToStringAnsi(pck);
        } catch {

        }

        return versionName;
    }


    /// <summary>
    /// Like getVersionName, this is a direct native read that returns string.Empty on failure.
    /// </summary>
    public static string getDemoCode() {
        string demoCode = string.Empty;
        try {
            System.IntPtr pck = Plugin_addServer.UnityOS_GetDemoCode();
            demoCode = Marshal.PtrToStringAnsi(pck);
        } catch {

        }

        return demoCode;
    }

    /// <summary>
    /// Another direct native read, from UnityOS_GetOperatorCode.
    /// </summary>
    public static string getOperatorCode() {
        string demoCode = string.Empty;
        try {
            System.IntPtr pck = Plugin_addServer.UnityOS_GetOperatorCode();
            demoCode = Marshal.PtrToStringAnsi(pck);
        } catch {

        }

        return demoCode;
    }

    /// <summary>
    /// Returns the review URL string from Java, or string.Empty if the lookup or the call throws.
    /// </summary>
    public static string getReviewURL() {
        string output = string.Empty;
        try {
            if (tempPackageGame == null) {
                System.IntPtr pck = Plugin_addServer.UnityOS_GetPackageGame();
                tempPackageGame = Marshal.PtrToStringAnsi(pck);
            }

            var ajc = new AndroidJavaClass(tempPackageGame);
            output = ajc.CallStatic<string>("getReviewURL");
        } catch {

        }

        return output;
    }

    public static void OpenFreeCash() {
        // Starts as false, so both a Java result of false and an exception before the call returns
        // lead to the warning popup below.
        var available = false;
        try {
            if (tempPackageGame == null) {
                System.IntPtr pck = Plugin_addServer.UnityOS_GetPackageGame();
                tempPackageGame = Marshal.PtrToStringAnsi(pck);
            }

            var ajc = new AndroidJavaClass(tempPackageGame);
            available = ajc.CallStatic<bool>("OpenFreeCash");
        } catch {
        }

        // For example, if OpenFreeCash returns false, or if tempPackageGame can't be read,
        // available stays false and a one-button popup shows the EXTRA_TEXT_041 and EXTRA_TEXT_035
        // texts with a GLOBAL_OK button.
        if(!available) {
            WarningPopUp.ShowOneButton(LocalizationText.GetText("EXTRA_TEXT_041"), LocalizationText.GetText("EXTRA_TEXT_035"), LocalizationText.GetText("GLOBAL_OK"));
        }
    }

    public static void tapRequestAsync(string action, string calledFrom) {
        try {
            if (tempPackageGame == null) {
                System.IntPtr pck = Plugin_addServer.UnityOS_GetPackageGame();
                tempPackageGame = Marshal.PtrToStringAnsi(pck);
            }

            var ajc = new AndroidJavaClass(tempPackageGame);
            // Only action is sent to the Java tapRequestAsync method.
            ajc.CallStatic("tapRequestAsync", action);
        } catch {
        }
    }

    /// <summary>
    /// status stays false on any failure, so a false result can mean either "not available" or "the
    /// call failed".
    /// </summary>
    public static bool isFreeCashAvailable() {
        bool status = false;
        try {
            if (tempPackageGame == null) {
                System.IntPtr pck = Plugin_addServer.UnityOS_GetPackageGame();
                tempPackageGame = Marshal.PtrToStringAnsi(pck);
            }

            var ajc = new AndroidJavaClass(tempPackageGame);
            status = ajc.CallStatic<bool>("isFreeCashAvailable");
        } catch {
        }

        return status;
    }

    /// <summary>
    /// amount stays 0 on any failure, so 0 can mean either a real zero from Java or a failed call.
    /// </summary>
    public static int retrieveFreeCashAmount() {
        int amount = 0;
        try {
            if (tempPackageGame == null) {
                System.IntPtr pck = Plugin_addServer.UnityOS_GetPackageGame();
                tempPackageGame = Marshal.PtrToStringAnsi(pck);
            }

            var ajc = new AndroidJavaClass(tempPackageGame);
            amount = ajc.CallStatic<int>("retrieveFreeCashAmount");
        } catch {
        }

        return amount;
    }

    /// <summary>
    /// Passes the message unchanged to the Java showToastNotification method on the cached class.
    /// </summary>
    public static void showToastNotification(string message) {
        try {
            if (tempPackageGame == null) {
                System.IntPtr pck = Plugin_addServer.UnityOS_GetPackageGame();
                tempPackageGame = Marshal.PtrToStringAnsi(pck);
            }

            var ajc = new AndroidJavaClass(tempPackageGame);
            ajc.CallStatic("showToastNotification", message);
        } catch {
        }
    }
}
