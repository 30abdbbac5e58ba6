/*
 * Static entry point for login, user info, guest account binding, user center, payment and logout.
 * Every public member forwards to a private underscore-prefixed counterpart. In this build those
 * counterparts report failure immediately: each callback is called synchronously with an Error
 * from __Internal__CreateNotSupportedError, and the state and info properties return fixed values.
 * Login and logout handlers are only stored in static fields, and callers read them back through
 * GetOnLogin and GetOnLogout.
 */
using System;

public static class KameleonBridgeCS {
	public delegate void LoginCallback (Error error);
	public delegate void UserInfoCallback (Error error, string accountId, string nickname, string profileImgUrl);
	public delegate void BindGuestAccountCallback (Error error);
	public delegate void ShowUserCenterCallback (Error error);
	public delegate void OnLoginCallback (Error error);
	public delegate void OnLogoutCallback (Error error);
	public delegate void PaymentCallback (Error error, string orderId);
	public delegate void LogoutCallback (Error error);

	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
	private struct KABridgeError {
		public Int32 code;
		public Int32 reserved_0;
		public IntPtr domain;
		public IntPtr localizedDescription;
		public IntPtr debugDescription;
	};

	// comm. error codes
	public const int KameleonErrorNotInitializedSDK = -10000;
	public const int KameleonErrorConfigFileNotFound = -10001;
	public const int KameleonErrorConfigInvalidParams = -10002;
	public const int KameleonErrorParseServerResult = -10003;
	public const int KameleonErrorInvalidUserSession = -10004;
	public const int KameleonErrorProcessChannelAPI = -10005;
	public const int KameleonErrorGenerateReuqestParams = -10006;
	public const int KameleonErrorInvalidParams = -10007;
	public const int KameleonErrorNetworkConnection = -10008;
	public const int KameleonErrorExpiredTokens = -10009;
	public const int KameleonErrorUnknown = -10099;
	public const int KameleonErrorLoginUserCancel = -10100;
	public const int KameleonErrorGameServerUnavailable = -10400;
	public const int KameleonErrorPaymentFailed = -10401;
	public const int KameleonErrorPaymentCancel = -10402;
	/// <summary>
	/// Every not-supported Error carries this code.
	/// </summary>
	public const int KameleonErrorTestUnity = -1234567;

	/// <summary>
	/// The constructor and all setters are private, so instances come only from the static factory
	/// below.
	/// </summary>
	public class Error
	{
		private Error()
		{
		}

		public string FunctionName { get; private set; }

		public int Code { get; private set; }

		public string Domain { get; private set; }

		public string Description { get; private set; }

		public string DebugMessage { get; private set; }

		/// <summary>
		/// For example, functionName "Login" gives Code -1234567, Domain
		/// "KABridge_Error_NotSupported", and DebugMessage Domain=KABridge_Error_NotSupported
		/// Code=-1234567 "KameleonSDK not supported.".
		/// </summary>
		public static Error __Internal__CreateNotSupportedError (string functionName)
		{
			var error = new Error();
			error.FunctionName = functionName;
			error.Code = KameleonErrorTestUnity;
			error.Domain = "KABridge_Error_NotSupported";
			error.Description = "KameleonSDK not supported.";
			error.DebugMessage = string.Format("Domain={0} Code={1} \"{2}\"", error.Domain, error.Code, error.Description);
			return error;
		}

		public override string ToString ()
		{
			// Serializes all public properties, including FunctionName and DebugMessage, as
			// indented JSON.
			return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
		}
	}

	public static void Reset ()
	{
		// The target _Reset has an empty body here, so Reset changes no state.
		_Reset ();
	}

	// Initial Login
	public static bool IsInitialized {
		get {
			// Always false in this build, and likewise IsSandbox and IsAuthorized.
			return _IsInitialized;
		}
	}

	public static bool IsSandbox {
		get {
			return _IsSandbox;
		}
	}

	public static bool IsAuthorized {
		get {
			return _IsAuthorized;
		}
	}

	// login properties
	public static bool UseGuestLogin {
		get {
			// Reports guest login as enabled, although GuestLogin still answers with the
			// not-supported error.
			return _UseGuestLogin;
		}
	}

	public static bool UseUserCenter {
		get {
			return _UseUserCenter;
		}
	}

	// login APIs
	public static void Login (LoginCallback callback)
	{
		// The callback has already run with the not-supported error by the time Login returns; a
		// null callback is skipped without any error.
		_Login (callback);
	}

	public static void GuestLogin (LoginCallback callback)
	{
		_GuestLogin (callback);
	}

	// user APIs
	public static void UserInfo (UserInfoCallback callback)
	{
		// The callback receives the error plus empty strings for account id, nickname and profile
		// image URL.
		_UserInfo (callback);
	}

	public static void BindGuestAccount (BindGuestAccountCallback callback)
	{
		_BindGuestAccount (callback);
	}

	public static void ShowUserCenter (ShowUserCenterCallback callback)
	{
		_ShowUserCenter (callback);
	}

	// login handler
	private static OnLoginCallback _OnLoginCallback = null;
	/// <summary>
	/// Replaces any earlier handler; passing null clears it. No code in this class ever calls the
	/// stored handler.
	/// </summary>
	public static void RegistOnLogin (OnLoginCallback callback)
	{
		_OnLoginCallback = callback;
	}

	public static OnLoginCallback GetOnLogin ()
	{
		return _OnLoginCallback;
	}

	// logout handler
	private static OnLogoutCallback _OnLogoutCallback;
	/// <summary>
	/// Same rules as RegistOnLogin: the last registration wins, and null clears the handler.
	/// </summary>
	public static void RegistOnLogout (OnLogoutCallback callback)
	{
		_OnLogoutCallback = callback;
	}

	public static OnLogoutCallback GetOnLogout ()
	{
		return _OnLogoutCallback;
	}

	// payment API
	public static void Payment (string productName, string productId, float amount,
						string vipLevel, string userLevel, string charId, string charName, string guildName, string serverId, string serverName,
						string softCurrency, string hardCurrency, string developerPayload, PaymentCallback callback)
	{
		// All arguments are passed through unchanged, but in this build only the callback is used;
		// it receives the error and an empty order id.
		_Payment (productName, productId, amount,
						vipLevel, userLevel, charId, charName, guildName, serverId, serverName,
						softCurrency, hardCurrency, developerPayload, callback);
	}

	// logout
	public static void Logout (LogoutCallback callback)
	{
		_Logout(callback);
	}

	// extra API
	public static string SdkVersion {
		get {
			// Fixed at "0.0.0" in this build; ChannelName returns "empty" and AccessToken returns
			// "0".
			return _SdkVersion;
		}
	}

	public static string ChannelName {
		get {
			return _ChannelName;
		}
	}

	public static string AccessToken {
		get {
			return _AccessToken;
		}
	}
	/**********************************************************************
	 * Platform-dependent Interface
	 */
	// Set into Initial State
	private static void _Reset ()
	{	}
	
	// Initial Login
	private static bool _IsInitialized {
		get {
			return false;
		}
	}

	private static bool _IsSandbox	{
		get {
			return false;
		}
	}
	
	private static bool _IsAuthorized	{
		get {
			return false;
		}
	}
	
	// login properties
	private static bool _UseGuestLogin {
		get {
			return true;
		}
	}
	
	private static bool _UseUserCenter {
		get {
			return false;
		}
	}
	
	// login APIs
	private static void _Login (LoginCallback callback)
	{
		// Each private API skips a null callback, so a caller that passes none gets no signal at
		// all.
		if (callback != null) {
			callback(Error.__Internal__CreateNotSupportedError("Login"));
		}
	}
	
	private static void _GuestLogin (LoginCallback callback)
	{
		if (callback != null) {
			callback(Error.__Internal__CreateNotSupportedError("GuestLogin"));
		}
	}

	private static void _UserInfo (UserInfoCallback callback)
	{
		if (callback != null) {
			// Empty strings rather than null are passed, so handlers can read the fields without
			// null checks.
			callback(Error.__Internal__CreateNotSupportedError("UserInfo"), string.Empty, string.Empty, string.Empty);
		}
	}
	
	private static void _BindGuestAccount (BindGuestAccountCallback callback)
	{
		if (callback != null) {
			callback(Error.__Internal__CreateNotSupportedError("BindGuestAccount"));
		}
	}

	private static void _ShowUserCenter (ShowUserCenterCallback callback)
	{
		if (callback != null) {
			callback(Error.__Internal__CreateNotSupportedError("ShowUserCenter"));
		}
	}
	
	// payment API
	private static void _Payment(string productName, string productId, float amount,
								string vipLevel, string userLevel, string charId, string charName, string guildName, string serverId, string serverName,
								string softCurrency, string hardCurrency, string developerPayload, PaymentCallback callback)
	{
		if (callback != null) {
			// The order id is empty because no payment is made.
			callback(Error.__Internal__CreateNotSupportedError("Payment"), string.Empty);
		}
	}

	// logout
	private static void _Logout(LogoutCallback callback)
	{
		if (callback != null) {
			callback(Error.__Internal__CreateNotSupportedError("Logout"));
		}
	}
	
	// extra API
	private static string _SdkVersion {
		get {
			return "0.0.0";
		}
	}
	
	private static string _ChannelName {
		get {
			return "empty";
		}
	}
	
	private static string _AccessToken {
		get {
			return "0";
		}
	}
}
