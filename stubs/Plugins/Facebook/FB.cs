// Stand-in for the Facebook SDK (Facebook.Unity), a sign-in and sharing service that is not reachable here.
// Logged out until a test's own call (FB.testLogIn) logs in; every call answers through its callback.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
	/// <summary>
	/// Imitates the SDK's static FB calls. A static access token stands for the logged-in state.
	/// Each call answers at once through its callback, with a fixed error while logged out.
	/// </summary>
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;
	public enum HttpMethod { POST }

	public interface IResult { string Error { get; } }
	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult { }
	public interface IShareResult : IResult { }
	public interface IAppInviteResult : IResult { }
	public interface IAppRequestResult : IResult { string RequestID { get; } }

	class Result : ILoginResult, IGraphResult, IShareResult, IAppInviteResult, IAppRequestResult
	{
		public string Error { get; set; }
		public string RequestID { get; set; }
	}

	public class AccessToken
	{
		public IEnumerable<string> Permissions { get; internal set; }
		public static AccessToken CurrentAccessToken { get; internal set; }
	}

	public static class FB
	{
		const string notLoggedIn = "Not logged in to Facebook";
		static int requests;

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		// Only a test calls this: the user is logged in with these permissions.
		public static void testLogIn(params string[] permissions)
		{
			AccessToken.CurrentAccessToken = new AccessToken { Permissions = permissions.ToList() };
		}

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
		{
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		}
		public static void ActivateApp() { }
		public static void LogOut() { AccessToken.CurrentAccessToken = null; }

		// The log-in dialog cannot be shown here: a logged-out user stays logged out; a logged-in one grants what is asked.
		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) { logIn(permissions, callback); }
		public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) { logIn(permissions, callback); }
		static void logIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			if (IsLoggedIn) AccessToken.CurrentAccessToken.Permissions = AccessToken.CurrentAccessToken.Permissions.Union(permissions ?? new string[0]).ToList();
			answer(callback, new Result());
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData)
		{
			answer(callback, new Result());
		}
		public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
		{
			answer(callback, new Result());
		}
		public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
		{
			// Request IDs here are a running count starting at 1, not IDs issued by the service.
			answer(callback, new Result { RequestID = IsLoggedIn ? (++requests).ToString() : null });
		}

		static void answer<T>(FacebookDelegate<T> callback, Result result) where T : IResult
		{
			if (!IsLoggedIn) result.Error = notLoggedIn;
			if (callback != null) callback((T)(IResult)result);
		}

		public static class Mobile
		{
			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl, FacebookDelegate<IAppInviteResult> callback)
			{
				answer(callback, new Result());
			}
		}
	}
}
