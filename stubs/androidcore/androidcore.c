/* Stand-in for the game's native Android layer "androidcore" (libandroidcore.so): device, billing, sign-in, push, ads and game-server entry points.
 *
 * Built into libandroidcore.so next to the game's assemblies (see the target in src/Game.csproj), so
 * every [DllImport("androidcore")] in the game resolves here. One exported function per declared
 * entry point, with the declared signature as .NET marshals it: a C# string parameter arrives as a
 * UTF-8 char*, a C# bool as a 4-byte int (a bool field marked U1 in a struct is one byte), uint as
 * uint32_t, long as int64_t. A function the game declares as returning IntPtr returns a pointer to a
 * string this library keeps; a function declared as returning string, and every string written into
 * a struct passed by ref, is a fresh malloc'd copy, because the runtime frees those after reading.
 *
 * What it answers:
 * - device facts (name, id, firmware, GGI, GGI code, packages, store variant, language): fixed
 *   stand-in values; plain Android store, not the Korean, KT, Amazon or K store;
 * - billing: unpaid. No product info, a purchase request goes nowhere, nothing is pending, no
 *   transaction id, no receipt. Only androidcore_test_set_purchase_state (below) changes that;
 * - sign-in and social services (Facebook, LanvoNo): they start, but nobody is signed in; every request
 *   to them is answered later through SNS_ConsumeResult as failed with -2 (no connection);
 *   SNS_RequestServerTime succeeds and SNS_GetServerTime gives the machine's clock (UTC seconds);
 * - the federation game server (FederationPlugin): in memory, for this device's one account, while
 *   the program runs. Each request gets an id and its answer waits in a queue for
 *   Federation_ConsumeResult. GetServiceLocation locates a service; Authorize with the iPhone
 *   credential and a non-empty login (from Federation_CreateUniqueLogin) succeeds and makes
 *   IsAuthorized true for that account and service, other credentials fail with 401; PutData and
 *   GetData keep and return a string by key for the login the account was authorized with, so a
 *   new login (a new install) starts with no data (unknown key: 404); leaderboards keep one entry per
 *   entry name (or display name when the entry name is empty), honour the replace condition and
 *   answer GetLeaderboard with {"total_entries":n,"data":[{"rank","score","display_name","custom",
 *   "credential"}]} sorted by score, highest first, from offset (counted from the named entry when
 *   a name is given) for limit rows; an empty or unknown board or an unknown name answers 404;
 *   SendGift (from an account authorized for the Message service, else 401) puts a gift in the sender account's inbox, GetMessages(Secure) fetches that inbox (a
 *   gift with isExternal goes to the secure inbox) so that GetNumGifts/GetGift read it and
 *   DeleteGift/DeleteMessage remove it; GetFriendData, AddPermission and AuthorizeWithFriend find
 *   nobody (404 or 401); lottery, news feed and prize calls succeed with empty data; APNs endpoint,
 *   APNs message and e-mail calls succeed and keep nothing;
 * - ads, offer wall, reward video: unavailable. The game reaches them through Java classes, not
 *   this library; the GGI here is not the one that shows the free-cash (offer wall) button;
 * - keyboard, browser, alerts, volume, Facebook photo upload: do nothing;
 * - local notifications: PushNotification_ScheduleLocal keeps each one, PushNotification_CancelAllLocal
 *   cancels them all;
 * - everything else does nothing and returns zero.
 *
 * UnityOS_GetSaveFolder is left out on purpose: Serializer catches EntryPointNotFoundException for it
 * and then saves under Application.persistentDataPath, the engine's own data folder.
 *
 * Test-only exports (the game never calls them):
 * - void androidcore_test_set_purchase_state(const char *transactionID, const char *pendingTransaction,
 *   const char *receipt, int sktPurchasePending): sets what UnityOS_IAB_GetTransactionID,
 *   UnityOS_GetPendingTransaction, UnityOS_IAB_GetTransactionReceipt and
 *   UnityOS_IsSKTPurchasePending answer; NULL or "" and 0 put back the unpaid state.
 * - char *androidcore_test_list_local_notifications(void): the scheduled local notifications, one a
 *   line, fields separated by tabs: delay seconds, alert body, alert action, user info, badge
 *   number. A fresh malloc'd string: declare it in C# as returning string.
 */

#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define EXPORT __attribute__((visibility("default")))

/* ------------------------------------------------------------------------------------------------
 * Helpers
 * --------------------------------------------------------------------------------------------- */

static char *dup_str(const char *s)
{
	return strdup(s != NULL ? s : "");
}

static int str_eq(const char *a, const char *b)
{
	return strcmp(a != NULL ? a : "", b != NULL ? b : "") == 0;
}

/* Replaces a kept string with a copy of s. */
static void keep_str(char **slot, const char *s)
{
	free(*slot);
	*slot = dup_str(s);
}

static const char *kept(const char *s)
{
	return s != NULL ? s : "";
}

typedef struct {
	char *p;
	size_t len;
	size_t cap;
} Buffer;

static void buf_add(Buffer *b, const char *s, size_t n)
{
	if (b->len + n + 1 > b->cap) {
		size_t cap = b->cap > 0 ? b->cap : 64;
		while (b->len + n + 1 > cap) {
			cap *= 2;
		}
		b->p = realloc(b->p, cap);
		b->cap = cap;
	}
	memcpy(b->p + b->len, s, n);
	b->len += n;
	b->p[b->len] = '\0';
}

static void buf_str(Buffer *b, const char *s)
{
	buf_add(b, s, strlen(s));
}

static void buf_int(Buffer *b, long long v)
{
	char tmp[32];
	snprintf(tmp, sizeof tmp, "%lld", v);
	buf_str(b, tmp);
}

/* Appends s as a quoted JSON string. */
static void buf_json(Buffer *b, const char *s)
{
	buf_str(b, "\"");
	for (const unsigned char *c = (const unsigned char *) kept(s); *c != '\0'; c++) {
		char tmp[8];
		switch (*c) {
		case '"': buf_str(b, "\\\""); break;
		case '\\': buf_str(b, "\\\\"); break;
		case '\n': buf_str(b, "\\n"); break;
		case '\r': buf_str(b, "\\r"); break;
		case '\t': buf_str(b, "\\t"); break;
		default:
			if (*c < 0x20) {
				snprintf(tmp, sizeof tmp, "\\u%04x", *c);
				buf_str(b, tmp);
			} else {
				buf_add(b, (const char *) c, 1);
			}
		}
	}
	buf_str(b, "\"");
}

static char *buf_take(Buffer *b)
{
	return b->p != NULL ? b->p : strdup("");
}

static int sNextRequestID = 1;

/* ------------------------------------------------------------------------------------------------
 * Device facts
 * --------------------------------------------------------------------------------------------- */

static const char kDeviceName[] = "Stand-in device";
static const char kDeviceManufacturer[] = "Stand-in";
static const char kDeviceFirmware[] = "4.0.4";
static const char kDeviceID[] = "000000000000000";
static const char kGGI[] = "0";
static const char kGGICode[] = "STANDIN";
static const char kOperatorCode[] = "";
static const char kDemoCode[] = "";
static const char kGameVersionName[] = "1.0";
static const char kTrackerVersion[] = "1.0";
static const char kPackageGame[] = "androidcore.standin.Game";
static const char kPackageUnityGame[] = "androidcore.standin.UnityGame";
static const char kLanguage[] = "en";

EXPORT const char *UnityOS_GetDeviceName(void) { return kDeviceName; }
EXPORT const char *UnityOS_GetDeviceManufacturer(void) { return kDeviceManufacturer; }
EXPORT const char *UnityOS_GetDeviceFirmware(void) { return kDeviceFirmware; }
EXPORT const char *UnityOS_GetDeviceID(void) { return kDeviceID; }
EXPORT const char *UnityOS_GetGGI(void) { return kGGI; }
EXPORT const char *UnityOS_GetGGICode(void) { return kGGICode; }
EXPORT const char *UnityOS_GetOperatorCode(void) { return kOperatorCode; }
EXPORT const char *UnityOS_GetDemoCode(void) { return kDemoCode; }
EXPORT const char *UnityOS_GetGameVersionName(void) { return kGameVersionName; }
EXPORT const char *UnityOS_GetTrackerVersion(void) { return kTrackerVersion; }
EXPORT const char *UnityOS_GetPackageGame(void) { return kPackageGame; }
EXPORT const char *UnityOS_GetPackageUnityGame(void) { return kPackageUnityGame; }
EXPORT char *GetSystemLanguage(void) { return strdup(kLanguage); }

EXPORT int32_t UnityOS_isKoreanVersion(void) { return 0; }
EXPORT int32_t UnityOS_isKStore(void) { return 0; }
EXPORT int32_t UnityOS_isKtStore(void) { return 0; }
EXPORT int32_t UnityOS_isAmazonStore(void) { return 0; }

EXPORT int32_t GetInternetReachability(void) { return 0; }
EXPORT int32_t UnityOS_IsPaused(void) { return 0; }
EXPORT int32_t UnityOS_GetMasterVolume(void) { return 0; }
EXPORT void UnityOS_SetMasterVolume(int32_t volume) { (void) volume; }
EXPORT void UnityOS_FullScreenToggleShowBar(void) {}
EXPORT void UnityOS_FullScreenToggleHideBar(void) {}
EXPORT void SetInActionPhase(int32_t isInActionPhase) { (void) isInActionPhase; }

/* Declared once with a language and once without; the language is not read. */
EXPORT void UnityOS_OpenBrowser(const char *url, int32_t language) { (void) url; (void) language; }
EXPORT void UnityOS_launchWelcomeScreen(int32_t language) { (void) language; }
EXPORT void UnityOS_ShowAlert(const char *title, const char *body, const char *ok, const char *cancel)
{
	(void) title; (void) body; (void) ok; (void) cancel;
}
EXPORT void UnityOS_TestValue(const char *value) { (void) value; }
EXPORT void UnityOS_CheckPNTrackers(void) {}

/* Keyboard: never shown, so nothing is typed and no return key is pressed. */
EXPORT void UnityOS_showKeyboard(int32_t visible, const char *text, int32_t maxLength, int32_t x, int32_t y, int32_t w, int32_t h)
{
	(void) visible; (void) text; (void) maxLength; (void) x; (void) y; (void) w; (void) h;
}
EXPORT const char *UnityOS_getKeyboardText(void) { return ""; }
EXPORT int32_t UnityOS_isReturnKeyboard(void) { return 0; }
EXPORT int32_t UnityOS_isKeyboardRequired(void) { return 0; }

/* Facebook photo upload: never submitted. */
EXPORT void SubmitImageToFacebook(void *data, void *message) { (void) data; (void) message; }
EXPORT int32_t DidSubmissionSucceed(void) { return 0; }

/* ------------------------------------------------------------------------------------------------
 * Billing: unpaid
 * --------------------------------------------------------------------------------------------- */

static char *sTransactionID;
static char *sPendingTransaction;
static char *sReceipt;
static int32_t sSKTPurchasePending;

EXPORT void androidcore_test_set_purchase_state(const char *transactionID, const char *pendingTransaction, const char *receipt, int32_t sktPurchasePending)
{
	keep_str(&sTransactionID, transactionID);
	keep_str(&sPendingTransaction, pendingTransaction);
	keep_str(&sReceipt, receipt);
	sSKTPurchasePending = sktPurchasePending != 0;
}

EXPORT void UnityOS_RegisterUnityObject(const char *obj) { (void) obj; }
EXPORT void UnityOS_RequestProductInfo(const char *productID) { (void) productID; }
EXPORT void UnityOS_RequestPurchase(const char *productID) { (void) productID; }
EXPORT void UnityOS_SendConfirmTransaction(const char *confirmationID) { (void) confirmationID; }
EXPORT int32_t UnityOS_IAB_GetTotalItems(void) { return 0; }
EXPORT void UnityOS_IAB_ResetmTotalItems(void) {}
EXPORT const char *UnityOS_IAB_GetProductInfo(void) { return ""; }
EXPORT const char *UnityOS_IAB_GetPromoTimes(const char *type) { (void) type; return ""; }
EXPORT const char *UnityOS_getCurrency(void) { return ""; }
EXPORT const char *UnityOS_getCurrencySymbol(void) { return ""; }
EXPORT const char *UnityOS_IAB_GetTransactionID(void) { return kept(sTransactionID); }
EXPORT const char *UnityOS_GetPendingTransaction(void) { return kept(sPendingTransaction); }
EXPORT const char *UnityOS_IAB_GetTransactionReceipt(const char *obj) { (void) obj; return kept(sReceipt); }
EXPORT int32_t UnityOS_IsSKTPurchasePending(void) { return sSKTPurchasePending; }

/* ------------------------------------------------------------------------------------------------
 * Local and remote push notifications
 * --------------------------------------------------------------------------------------------- */

typedef struct LocalNotification {
	char *delay;
	char *alertBody;
	char *alertAction;
	char *userInfo;
	int32_t badge;
	struct LocalNotification *next;
} LocalNotification;

static LocalNotification *sLocalNotifications;

EXPORT void PushNotification_ScheduleLocal(const char *delay, const char *alertBody, const char *alertAction, const char *userInfo, int32_t applicationIconBadgeNumber)
{
	LocalNotification *n = calloc(1, sizeof *n);
	n->delay = dup_str(delay);
	n->alertBody = dup_str(alertBody);
	n->alertAction = dup_str(alertAction);
	n->userInfo = dup_str(userInfo);
	n->badge = applicationIconBadgeNumber;
	LocalNotification **tail = &sLocalNotifications;
	while (*tail != NULL) {
		tail = &(*tail)->next;
	}
	*tail = n;
}

EXPORT void PushNotification_CancelAllLocal(void)
{
	while (sLocalNotifications != NULL) {
		LocalNotification *n = sLocalNotifications;
		sLocalNotifications = n->next;
		free(n->delay);
		free(n->alertBody);
		free(n->alertAction);
		free(n->userInfo);
		free(n);
	}
}

EXPORT char *androidcore_test_list_local_notifications(void)
{
	Buffer b = {0};
	for (LocalNotification *n = sLocalNotifications; n != NULL; n = n->next) {
		buf_str(&b, n->delay);
		buf_str(&b, "\t");
		buf_str(&b, n->alertBody);
		buf_str(&b, "\t");
		buf_str(&b, n->alertAction);
		buf_str(&b, "\t");
		buf_str(&b, n->userInfo);
		buf_str(&b, "\t");
		buf_int(&b, n->badge);
		buf_str(&b, "\n");
	}
	return buf_take(&b);
}

EXPORT void PushNotification_RegisterRemote(void) {}
EXPORT void PushNotification_UnregisterRemote(void) {}
EXPORT void UnityOS_APN_SetUserCredential(const char *username, const char *password) { (void) username; (void) password; }
EXPORT void UnityOS_APN_SetOnlineUserCredential(const char *username, const char *password) { (void) username; (void) password; }

/* ------------------------------------------------------------------------------------------------
 * Sign-in and social services: not signed in
 * --------------------------------------------------------------------------------------------- */

#define SNS_ERROR_CONNECTION (-2)

/* Matches SocialPlugin.RequestResult: int, one-byte bool, int. */
typedef struct {
	int32_t id;
	uint8_t succeeded;
	int32_t errorCode;
} SnsResult;

typedef struct SnsResultNode {
	SnsResult result;
	struct SnsResultNode *next;
} SnsResultNode;

static SnsResultNode *sSnsResults;
static SnsResultNode **sSnsResultsTail = &sSnsResults;
static int sHasServerTime;

static void sns_answer(int32_t *requestID, int succeeded, int32_t errorCode)
{
	SnsResultNode *n = calloc(1, sizeof *n);
	n->result.id = sNextRequestID++;
	n->result.succeeded = succeeded != 0;
	n->result.errorCode = errorCode;
	*sSnsResultsTail = n;
	sSnsResultsTail = &n->next;
	*requestID = n->result.id;
}

static void sns_fail(int32_t *requestID)
{
	sns_answer(requestID, 0, SNS_ERROR_CONNECTION);
}

EXPORT int32_t SNS_ConsumeResult(SnsResult *result)
{
	SnsResultNode *n = sSnsResults;
	if (n == NULL) {
		return 0;
	}
	sSnsResults = n->next;
	if (sSnsResults == NULL) {
		sSnsResultsTail = &sSnsResults;
	}
	*result = n->result;
	free(n);
	return 1;
}

EXPORT int32_t SNS_Update(void) { return 0; }
EXPORT int32_t SNS_IsSnsInitialized(uint32_t SN) { (void) SN; return 0; }
EXPORT int32_t SNS_InitSns(uint32_t SN) { (void) SN; return 1; }
EXPORT int32_t SNS_IsLoggedIn(uint32_t SN) { (void) SN; return 0; }
EXPORT int32_t SNS_IsSnsSupported(uint32_t SN) { (void) SN; return 0; }
EXPORT void SNS_Login(int32_t *requestID, uint32_t SN) { (void) SN; sns_fail(requestID); }
EXPORT void SNS_Logout(int32_t *requestID, uint32_t SN) { (void) SN; sns_fail(requestID); }
EXPORT char *SNS_GetUID(uint32_t SN) { (void) SN; return strdup(""); }
EXPORT char *SNS_GetName(uint32_t SN) { (void) SN; return strdup(""); }
EXPORT uint32_t SNS_GetNumFriends(uint32_t SN, int32_t inGame) { (void) SN; (void) inGame; return 0; }
EXPORT char *SNS_GetFriendUID(uint32_t SN, uint32_t idx, int32_t inGame) { (void) SN; (void) idx; (void) inGame; return strdup(""); }
EXPORT char *SNS_GetUserName(uint32_t SN, const char *uid) { (void) SN; (void) uid; return strdup(""); }
EXPORT void SNS_RequestFriendAvatars(uint32_t SN) { (void) SN; }
EXPORT void SNS_RequestAvatar(int32_t *requestID, uint32_t SN, const char *uid) { (void) SN; (void) uid; sns_fail(requestID); }
EXPORT void SNS_RequestUID(int32_t *requestID, uint32_t SN) { (void) SN; sns_fail(requestID); }
EXPORT void SNS_RequestName(int32_t *requestID, uint32_t SN) { (void) SN; sns_fail(requestID); }
EXPORT void SNS_RequestFriends(int32_t *requestID, uint32_t SN) { (void) SN; sns_fail(requestID); }

EXPORT int32_t SNS_IsRequestFriendsComplete(uint32_t SN, int32_t *isSucceeded, int32_t *isInProgress)
{
	(void) SN;
	*isSucceeded = 0;
	*isInProgress = 0;
	return 0;
}

EXPORT int32_t SNS_HasUserDataAvatar(uint32_t SN, const char *uid, uint32_t *bufferSize, int32_t *hasUnsupportedAvatar)
{
	(void) SN; (void) uid;
	*bufferSize = 0;
	*hasUnsupportedAvatar = 0;
	return 0;
}

EXPORT void SNS_GetUserDataAvatar(uint32_t SN, const char *uid, uint8_t *buffer, uint32_t bufferSize)
{
	(void) SN; (void) uid; (void) buffer; (void) bufferSize;
}

EXPORT void SNS_FacebookLikeApplication(void) {}

EXPORT void SNS_PostMessageToWall(int32_t *requestID, uint32_t SN, const char *msg, const char *link, const char *title, const char *pictureUrl, const char *description, const char *actionLabel, const char *gameName)
{
	(void) SN; (void) msg; (void) link; (void) title; (void) pictureUrl; (void) description; (void) actionLabel; (void) gameName;
	sns_fail(requestID);
}

EXPORT void SNS_PostMessageToWallWithoutDialog(uint32_t SN, const char *msg, const char *link, const char *title, const char *pictureUrl, const char *description)
{
	(void) SN; (void) msg; (void) link; (void) title; (void) pictureUrl; (void) description;
}

EXPORT void SNS_PostMessageToFriendsWall(uint32_t SN, const char *uid, const char *msg, const char *link, const char *title, const char *pictureUrl, const char *description)
{
	(void) SN; (void) uid; (void) msg; (void) link; (void) title; (void) pictureUrl; (void) description;
}

EXPORT void SNS_PostObject(uint32_t sns, const char *fbapp_namespace, const char *actionId, const char *objectId, const char *object_url)
{
	(void) sns; (void) fbapp_namespace; (void) actionId; (void) objectId; (void) object_url;
}

EXPORT void SNS_SendGameRequestToFriend(int32_t *requestID, uint32_t SN, const char *uid, const char *msg)
{
	(void) SN; (void) uid; (void) msg;
	sns_fail(requestID);
}

EXPORT void SNS_SendMessageTo(int32_t *requestID, uint32_t SN, const char *msg, const char *uid, const char *subject, int32_t isHtml)
{
	(void) SN; (void) msg; (void) uid; (void) subject; (void) isHtml;
	sns_fail(requestID);
}

EXPORT void SNS_LanvoNo_PostOnMyWall(int32_t *requestID, const char *msg) { (void) msg; sns_fail(requestID); }
EXPORT void SNS_GotAchievement(int32_t *requestID, int32_t achievementIndex) { (void) achievementIndex; sns_fail(requestID); }
EXPORT void SNS_SendEmail(const char *subj, const char *msg) { (void) subj; (void) msg; }
EXPORT void SNS_SendSMS(const char *msg) { (void) msg; }

/* The LanvoNo user name and password the game saves are kept as given; no sign-in follows. */
static char *sLanvoNoUsername;
static char *sLanvoNoPassword;

EXPORT char *SNS_LanvoNo_GetUsername(void) { return dup_str(sLanvoNoUsername); }
EXPORT char *SNS_LanvoNo_GetPassword(void) { return dup_str(sLanvoNoPassword); }
EXPORT void SNS_LanvoNo_SetUsername(const char *str) { keep_str(&sLanvoNoUsername, str); }
EXPORT void SNS_LanvoNo_SetPassword(const char *str) { keep_str(&sLanvoNoPassword, str); }

EXPORT void SNS_LanvoNo_SaveUserInfo(int32_t autoLogin, const char *username, const char *password)
{
	(void) autoLogin;
	keep_str(&sLanvoNoUsername, username);
	keep_str(&sLanvoNoPassword, password);
}

EXPORT void SNS_RequestServerTime(int32_t *requestID)
{
	sHasServerTime = 1;
	sns_answer(requestID, 1, 0);
}

EXPORT int64_t SNS_GetServerTime(void)
{
	return sHasServerTime ? (int64_t) time(NULL) : 0;
}

/* ------------------------------------------------------------------------------------------------
 * Federation game server: in memory, one account
 * --------------------------------------------------------------------------------------------- */

#define FED_ACCOUNTS 4     /* FederationPlugin.Account: Shared, Facebook, LanvoNo, iPhone */
#define FED_SERVICES 12    /* FederationPlugin.Service: Pandora .. Lottery */
#define FED_CREDENTIAL_IPHONE 3
#define FED_SERVICE_MESSAGE 5
#define FED_NOT_AUTHORIZED 401
#define FED_BAD_REQUEST 400
#define FED_NOT_FOUND 404

/* Matches FederationPlugin.RequestResult: int, one-byte bool, int, string. */
typedef struct {
	int32_t id;
	uint8_t succeeded;
	int32_t errorCode;
	char *data;
} FedResult;

/* Matches FederationPlugin.Login. */
typedef struct {
	char *username;
	char *password;
} FedLogin;

/* Matches FederationPlugin.GiftStruct. */
typedef struct {
	char *id;
	char *from;
	char *fromUID;
	int32_t fromCredential;
	char *name;
	char *value;
	char *message;
	uint8_t isExternal;
} FedGiftStruct;

typedef struct FedResultNode {
	FedResult result;
	struct FedResultNode *next;
} FedResultNode;

typedef struct KeyValue {
	char *owner;   /* the login the account was authorized with when the value was put */
	char *key;
	char *value;
	struct KeyValue *next;
} KeyValue;

typedef struct LeaderboardEntry {
	char *key;
	char *displayName;
	char *customData;
	char *credential;
	int32_t score;
	long long order;   /* when the score was last set; earlier wins a tie */
	struct LeaderboardEntry *next;
} LeaderboardEntry;

typedef struct Leaderboard {
	char *name;
	LeaderboardEntry *entries;
	struct Leaderboard *next;
} Leaderboard;

typedef struct Gift {
	char *id;
	char *from;
	char *fromUID;
	int32_t fromCredential;
	char *name;
	char *value;
	char *message;
	int isExternal;
	struct Gift *next;
} Gift;

/* A gift waits on the server until GetMessages fetches it into the inbox the game reads. */
typedef struct {
	Gift *onServer;
	Gift *fetched;
} Inbox;

static FedResultNode *sFedResults;
static FedResultNode **sFedResultsTail = &sFedResults;
static int sLocated[FED_SERVICES];
static int sAuthorized[FED_ACCOUNTS][FED_SERVICES];
static KeyValue *sData;
static char *sLogin[FED_ACCOUNTS];   /* the login each account was last authorized with */
static Leaderboard *sLeaderboards;
static long long sLeaderboardOrder;
static Inbox sInbox[FED_ACCOUNTS][2];   /* [account][0 default, 1 secure] */
static int sNextGiftID = 1;
static int sNextLogin = 1;

/* Queues the answer to a new request; data is taken over (freed by the runtime once read). */
static void fed_answer_take(int32_t *requestID, int succeeded, int32_t errorCode, char *data)
{
	FedResultNode *n = calloc(1, sizeof *n);
	n->result.id = sNextRequestID++;
	n->result.succeeded = succeeded != 0;
	n->result.errorCode = errorCode;
	n->result.data = data;
	*sFedResultsTail = n;
	sFedResultsTail = &n->next;
	*requestID = n->result.id;
}

static void fed_succeed(int32_t *requestID, const char *data)
{
	fed_answer_take(requestID, 1, 0, dup_str(data));
}

static void fed_fail(int32_t *requestID, int32_t errorCode)
{
	fed_answer_take(requestID, 0, errorCode, NULL);
}

EXPORT int32_t Federation_ConsumeResult(FedResult *result)
{
	FedResultNode *n = sFedResults;
	if (n == NULL) {
		return 0;
	}
	sFedResults = n->next;
	if (sFedResults == NULL) {
		sFedResultsTail = &sFedResults;
	}
	*result = n->result;
	free(n);
	return 1;
}

EXPORT void Federation_CreateUniqueLogin(FedLogin *login)
{
	char username[64];
	char password[64];
	snprintf(username, sizeof username, "%s-%d", kDeviceID, sNextLogin);
	snprintf(password, sizeof password, "standin-%d", sNextLogin);
	sNextLogin++;
	login->username = strdup(username);
	login->password = strdup(password);
}

EXPORT void Federation_GetServiceLocation(int32_t *requestID, uint32_t service)
{
	if (service >= FED_SERVICES) {
		fed_fail(requestID, FED_NOT_FOUND);
		return;
	}
	sLocated[service] = 1;
	fed_succeed(requestID, "");
}

EXPORT int32_t Federation_IsLocated(uint32_t service)
{
	return service < FED_SERVICES && sLocated[service];
}

EXPORT int32_t Federation_IsAuthorized(uint32_t account, uint32_t service)
{
	return account < FED_ACCOUNTS && service < FED_SERVICES && sAuthorized[account][service];
}

EXPORT void Federation_Authorize(int32_t *requestID, uint32_t account, uint32_t credential, uint32_t service, const char *username, const char *password)
{
	if (account >= FED_ACCOUNTS || service >= FED_SERVICES) {
		fed_fail(requestID, FED_BAD_REQUEST);
	} else if (credential != FED_CREDENTIAL_IPHONE || str_eq(username, "") || str_eq(password, "")) {
		/* Facebook and LanvoNo are never signed in here, so only the device's own login works. */
		fed_fail(requestID, FED_NOT_AUTHORIZED);
	} else {
		sAuthorized[account][service] = 1;
		keep_str(&sLogin[account], username);
		fed_succeed(requestID, "");
	}
}

EXPORT void Federation_AuthorizeWithFriend(int32_t *requestID, uint32_t account, uint32_t credential, uint32_t service, const char *username, const char *password, const char *friendUsername, uint32_t friendCredential)
{
	(void) account; (void) credential; (void) service; (void) username; (void) password; (void) friendUsername; (void) friendCredential;
	fed_fail(requestID, FED_NOT_AUTHORIZED);
}

EXPORT void Federation_AddPermission(int32_t *requestID, uint32_t account, const char *username, uint32_t userCredential, uint32_t service)
{
	(void) account; (void) username; (void) userCredential; (void) service;
	fed_fail(requestID, FED_NOT_FOUND);
}

EXPORT void Federation_AddCredentials(int32_t *requestID, uint32_t account, const char *username, const char *password, uint32_t userCredential)
{
	(void) account; (void) username; (void) password; (void) userCredential;
	fed_fail(requestID, FED_NOT_AUTHORIZED);
}

/* --- Storage --- */

static KeyValue *find_data(uint32_t account, const char *key)
{
	const char *owner = account < FED_ACCOUNTS ? sLogin[account] : NULL;
	for (KeyValue *kv = sData; kv != NULL; kv = kv->next) {
		if (str_eq(kv->key, key) && str_eq(kv->owner, owner)) {
			return kv;
		}
	}
	return NULL;
}

EXPORT void Federation_PutData(int32_t *requestID, uint32_t account, const char *key, const char *data)
{
	KeyValue *kv = find_data(account, key);
	if (kv == NULL) {
		kv = calloc(1, sizeof *kv);
		kv->owner = dup_str(account < FED_ACCOUNTS ? sLogin[account] : NULL);
		kv->key = dup_str(key);
		kv->next = sData;
		sData = kv;
	}
	keep_str(&kv->value, data);
	fed_succeed(requestID, "");
}

EXPORT void Federation_GetData(int32_t *requestID, uint32_t account, const char *key)
{
	KeyValue *kv = find_data(account, key);
	if (kv == NULL) {
		fed_fail(requestID, FED_NOT_FOUND);
	} else {
		fed_succeed(requestID, kv->value);
	}
}

EXPORT void Federation_GetFriendData(int32_t *requestID, uint32_t account, const char *username, const char *key)
{
	(void) account; (void) username; (void) key;
	fed_fail(requestID, FED_NOT_FOUND);
}

/* --- Leaderboards --- */

static Leaderboard *find_board(const char *name)
{
	for (Leaderboard *lb = sLeaderboards; lb != NULL; lb = lb->next) {
		if (str_eq(lb->name, name)) {
			return lb;
		}
	}
	return NULL;
}

static int entry_before(const LeaderboardEntry *a, const LeaderboardEntry *b)
{
	return a->score > b->score || (a->score == b->score && a->order < b->order);
}

/* Moves e to its place in the board's list, which is kept highest score first. */
static void place_entry(Leaderboard *lb, LeaderboardEntry *e)
{
	LeaderboardEntry **p = &lb->entries;
	while (*p != NULL && *p != e) {
		p = &(*p)->next;
	}
	if (*p == e) {
		*p = e->next;
	}
	p = &lb->entries;
	while (*p != NULL && entry_before(*p, e)) {
		p = &(*p)->next;
	}
	e->next = *p;
	*p = e;
}

EXPORT void Federation_PutLeaderboard(int32_t *requestID, uint32_t account, const char *board, const char *displayName, int32_t score, int32_t replaceCondition, const char *customData, const char *entryName, const char *entryCredential)
{
	(void) account;
	if (str_eq(board, "")) {
		fed_fail(requestID, FED_BAD_REQUEST);
		return;
	}
	Leaderboard *lb = find_board(board);
	if (lb == NULL) {
		lb = calloc(1, sizeof *lb);
		lb->name = dup_str(board);
		lb->next = sLeaderboards;
		sLeaderboards = lb;
	}
	const char *key = !str_eq(entryName, "") ? entryName : kept(displayName);
	LeaderboardEntry *e = lb->entries;
	while (e != NULL && !str_eq(e->key, key)) {
		e = e->next;
	}
	if (e != NULL) {
		/* REPLACE_SCORE_IF_HIGHER = 1, REPLACE_SCORE_IF_LOWER = 2; a kept entry is left whole. */
		if ((replaceCondition == 1 && score <= e->score) || (replaceCondition == 2 && score >= e->score)) {
			fed_succeed(requestID, "");
			return;
		}
	} else {
		e = calloc(1, sizeof *e);
		e->key = dup_str(key);
	}
	keep_str(&e->displayName, displayName);
	keep_str(&e->customData, customData);
	keep_str(&e->credential, entryCredential);
	e->score = score;
	e->order = sLeaderboardOrder++;
	place_entry(lb, e);
	fed_succeed(requestID, "");
}

EXPORT void Federation_GetLeaderboard(int32_t *requestID, uint32_t account, const char *board, const char *displayName, int32_t offset, int32_t limit)
{
	(void) account;
	Leaderboard *lb = find_board(board);
	if (lb == NULL || lb->entries == NULL) {
		fed_fail(requestID, FED_NOT_FOUND);
		return;
	}
	int total = 0;
	int start = 0;
	int found = str_eq(displayName, "");
	for (LeaderboardEntry *e = lb->entries; e != NULL; e = e->next) {
		if (!found && str_eq(e->key, displayName)) {
			found = 1;
			start = total;
		}
		total++;
	}
	if (!found) {
		fed_fail(requestID, FED_NOT_FOUND);
		return;
	}
	start += offset > 0 ? offset : 0;
	int end = limit > 0 && start + limit < total ? start + limit : total;

	Buffer b = {0};
	buf_str(&b, "{\"total_entries\":");
	buf_int(&b, total);
	buf_str(&b, ",\"data\":[");
	int rank = 1;
	for (LeaderboardEntry *e = lb->entries; e != NULL; e = e->next, rank++) {
		if (rank - 1 < start || rank - 1 >= end) {
			continue;
		}
		if (rank - 1 > start) {
			buf_str(&b, ",");
		}
		buf_str(&b, "{\"rank\":");
		buf_int(&b, rank);
		buf_str(&b, ",\"score\":");
		buf_int(&b, e->score);
		buf_str(&b, ",\"display_name\":");
		buf_json(&b, e->displayName);
		buf_str(&b, ",\"custom\":");
		buf_json(&b, e->customData);
		buf_str(&b, ",\"credential\":");
		buf_json(&b, e->credential);
		buf_str(&b, "}");
	}
	buf_str(&b, "]}");
	fed_answer_take(requestID, 1, 0, buf_take(&b));
}

static void free_entry(LeaderboardEntry *e)
{
	free(e->key);
	free(e->displayName);
	free(e->customData);
	free(e->credential);
	free(e);
}

EXPORT void Federation_ClearLeaderboard(int32_t *requestID, uint32_t account, const char *board)
{
	(void) account;
	Leaderboard *lb = find_board(board);
	if (lb != NULL) {
		while (lb->entries != NULL) {
			LeaderboardEntry *e = lb->entries;
			lb->entries = e->next;
			free_entry(e);
		}
	}
	fed_succeed(requestID, "");
}

/* --- Messages and gifts --- */

static Inbox *inbox_of(uint32_t account, int secure)
{
	return account < FED_ACCOUNTS ? &sInbox[account][secure ? 1 : 0] : NULL;
}

static void free_gift(Gift *g)
{
	free(g->id);
	free(g->from);
	free(g->fromUID);
	free(g->name);
	free(g->value);
	free(g->message);
	free(g);
}

static void append_gift(Gift **list, Gift *g)
{
	while (*list != NULL) {
		list = &(*list)->next;
	}
	g->next = NULL;
	*list = g;
}

static Gift *gift_at(Inbox *inbox, uint32_t index)
{
	Gift *g = inbox != NULL ? inbox->fetched : NULL;
	while (g != NULL && index-- > 0) {
		g = g->next;
	}
	return g;
}

/* Unlinks g from list; returns whether it was there. */
static int remove_gift(Gift **list, Gift *g)
{
	while (*list != NULL && *list != g) {
		list = &(*list)->next;
	}
	if (*list == NULL) {
		return 0;
	}
	*list = g->next;
	free_gift(g);
	return 1;
}

EXPORT void Federation_SendGift(int32_t *requestID, uint32_t account, uint32_t fromCredential, uint32_t toCredential, const char *to, const char *from, const char *fromUID, const char *name, const char *value, const char *message, int32_t isExternal)
{
	(void) toCredential; (void) to;
	Inbox *inbox = inbox_of(account, isExternal != 0);
	if (inbox == NULL) {
		fed_fail(requestID, FED_BAD_REQUEST);
		return;
	}
	if (!sAuthorized[account][FED_SERVICE_MESSAGE]) {
		fed_fail(requestID, FED_NOT_AUTHORIZED);
		return;
	}
	char id[32];
	snprintf(id, sizeof id, "gift-%d", sNextGiftID++);
	Gift *g = calloc(1, sizeof *g);
	g->id = dup_str(id);
	g->from = dup_str(from);
	g->fromUID = dup_str(fromUID);
	g->fromCredential = (int32_t) fromCredential;
	g->name = dup_str(name);
	g->value = dup_str(value);
	g->message = dup_str(message);
	g->isExternal = isExternal != 0;
	append_gift(&inbox->onServer, g);
	fed_succeed(requestID, "");
}

/* Fetches what waits on the server and answers with the whole inbox as a JSON array. */
static void get_messages(int32_t *requestID, uint32_t account, int secure)
{
	Inbox *inbox = inbox_of(account, secure);
	if (inbox == NULL) {
		fed_fail(requestID, FED_BAD_REQUEST);
		return;
	}
	while (inbox->onServer != NULL) {
		Gift *g = inbox->onServer;
		inbox->onServer = g->next;
		append_gift(&inbox->fetched, g);
	}
	Buffer b = {0};
	buf_str(&b, "[");
	for (Gift *g = inbox->fetched; g != NULL; g = g->next) {
		if (g != inbox->fetched) {
			buf_str(&b, ",");
		}
		buf_str(&b, "{\"id\":");
		buf_json(&b, g->id);
		buf_str(&b, ",\"from\":");
		buf_json(&b, g->from);
		buf_str(&b, ",\"from_uid\":");
		buf_json(&b, g->fromUID);
		buf_str(&b, ",\"from_credential\":");
		buf_int(&b, g->fromCredential);
		buf_str(&b, ",\"name\":");
		buf_json(&b, g->name);
		buf_str(&b, ",\"value\":");
		buf_json(&b, g->value);
		buf_str(&b, ",\"message\":");
		buf_json(&b, g->message);
		buf_str(&b, g->isExternal ? ",\"is_external\":true}" : ",\"is_external\":false}");
	}
	buf_str(&b, "]");
	fed_answer_take(requestID, 1, 0, buf_take(&b));
}

EXPORT void Federation_GetMessages(int32_t *requestID, uint32_t account) { get_messages(requestID, account, 0); }
EXPORT void Federation_GetMessagesSecure(int32_t *requestID, uint32_t account) { get_messages(requestID, account, 1); }

static uint32_t num_gifts(uint32_t account, int secure)
{
	uint32_t count = 0;
	for (Gift *g = gift_at(inbox_of(account, secure), 0); g != NULL; g = g->next) {
		count++;
	}
	return count;
}

EXPORT uint32_t Federation_GetNumGifts(uint32_t account) { return num_gifts(account, 0); }
EXPORT uint32_t Federation_GetNumGiftsSecure(uint32_t account) { return num_gifts(account, 1); }

static int32_t get_gift(uint32_t account, uint32_t index, FedGiftStruct *gift, int secure)
{
	Gift *g = gift_at(inbox_of(account, secure), index);
	if (g == NULL) {
		return 0;
	}
	gift->id = dup_str(g->id);
	gift->from = dup_str(g->from);
	gift->fromUID = dup_str(g->fromUID);
	gift->fromCredential = g->fromCredential;
	gift->name = dup_str(g->name);
	gift->value = dup_str(g->value);
	gift->message = dup_str(g->message);
	gift->isExternal = (uint8_t) g->isExternal;
	return 1;
}

EXPORT int32_t Federation_GetGift(uint32_t account, uint32_t index, FedGiftStruct *gift) { return get_gift(account, index, gift, 0); }
EXPORT int32_t Federation_GetGiftSecure(uint32_t account, uint32_t index, FedGiftStruct *gift) { return get_gift(account, index, gift, 1); }

static void delete_gift(int32_t *requestID, uint32_t account, uint32_t index, int secure)
{
	Inbox *inbox = inbox_of(account, secure);
	Gift *g = gift_at(inbox, index);
	if (g == NULL) {
		fed_fail(requestID, FED_NOT_FOUND);
		return;
	}
	remove_gift(&inbox->fetched, g);
	fed_succeed(requestID, "");
}

EXPORT void Federation_DeleteGift(int32_t *requestID, uint32_t account, uint32_t index) { delete_gift(requestID, account, index, 0); }
EXPORT void Federation_DeleteGiftSecure(int32_t *requestID, uint32_t account, uint32_t index) { delete_gift(requestID, account, index, 1); }

static void delete_message(int32_t *requestID, uint32_t account, const char *msgID, int secure)
{
	Inbox *inbox = inbox_of(account, secure);
	if (inbox != NULL) {
		for (int i = 0; i < 2; i++) {
			Gift **list = i == 0 ? &inbox->fetched : &inbox->onServer;
			for (Gift *g = *list; g != NULL; g = g->next) {
				if (str_eq(g->id, msgID)) {
					remove_gift(list, g);
					fed_succeed(requestID, "");
					return;
				}
			}
		}
	}
	fed_fail(requestID, FED_NOT_FOUND);
}

EXPORT void Federation_DeleteMessage(int32_t *requestID, uint32_t account, const char *msgID) { delete_message(requestID, account, msgID, 0); }
EXPORT void Federation_DeleteMessageSecure(int32_t *requestID, uint32_t account, const char *msgID) { delete_message(requestID, account, msgID, 1); }

static void delete_all_messages(int32_t *requestID, uint32_t account, int secure)
{
	Inbox *inbox = inbox_of(account, secure);
	if (inbox == NULL) {
		fed_fail(requestID, FED_BAD_REQUEST);
		return;
	}
	while (inbox->fetched != NULL) {
		remove_gift(&inbox->fetched, inbox->fetched);
	}
	while (inbox->onServer != NULL) {
		remove_gift(&inbox->onServer, inbox->onServer);
	}
	fed_succeed(requestID, "");
}

EXPORT void Federation_DeleteAllMessages(int32_t *requestID, uint32_t account) { delete_all_messages(requestID, account, 0); }
EXPORT void Federation_DeleteAllMessagesSecure(int32_t *requestID, uint32_t account) { delete_all_messages(requestID, account, 1); }

/* --- Push endpoints, e-mail --- */

EXPORT void Federation_RegisterApnsEndpoint(int32_t *requestID, uint32_t account, const char *endpoint, const char *locale)
{
	(void) account; (void) endpoint; (void) locale;
	fed_succeed(requestID, "");
}

EXPORT void Federation_SendApnsMessage(int32_t *requestID, uint32_t account, uint32_t toCredential, const char *to, const char *from, const char *body, const char *sound, const char *action_loc_key, const char *loc_key, const char *loc_args, const char *badge)
{
	(void) account; (void) toCredential; (void) to; (void) from; (void) body; (void) sound; (void) action_loc_key; (void) loc_key; (void) loc_args; (void) badge;
	fed_succeed(requestID, "");
}

EXPORT void Federation_SaveEmailAddress(int32_t *requestID, uint32_t account, const char *email)
{
	(void) account; (void) email;
	fed_succeed(requestID, "");
}

/* --- Lottery, news, prizes: empty --- */

EXPORT void Federation_GetNewsFeed(int32_t *requestID, uint32_t account, const char *lang) { (void) account; (void) lang; fed_succeed(requestID, ""); }
EXPORT void Federation_GetLotteryInfo(int32_t *requestID, uint32_t account) { (void) account; fed_succeed(requestID, ""); }
EXPORT uint32_t Federation_CheckLotteryWinners(int32_t *requestID, uint32_t account) { (void) account; fed_succeed(requestID, ""); return 0; }
EXPORT uint32_t Federation_GrantLotteryTicket(int32_t *requestID, uint32_t account, int32_t duration) { (void) account; (void) duration; fed_succeed(requestID, ""); return 0; }
EXPORT void Federation_ViewLotteryTickets(int32_t *requestID, uint32_t account) { (void) account; fed_succeed(requestID, ""); }
EXPORT void Federation_GetPrizeInfo(int32_t *requestID, uint32_t account, const char *name) { (void) account; (void) name; fed_succeed(requestID, ""); }
EXPORT void Federation_GetPreviousWinners(int32_t *requestID, uint32_t account) { (void) account; fed_succeed(requestID, ""); }
