/*
 * Tells whether a logged-in Facebook session's current access token grants every listed
 * permission, both for an operation and for a write operation's read permissions.
 */
using System.Linq;
using Facebook.Unity;

internal abstract partial class FacebookOperation {
	// Whether the Facebook session already holds the operation's permissions.
	protected virtual bool isAuthorized() {
		// Logged out gives false without reading the token, and an empty permission list gives
		// true once logged in.
		return FB.IsLoggedIn && permissions.All(AccessToken.CurrentAccessToken.Permissions.Contains);
	}
}

internal abstract partial class FacebookWriteOperation {
	protected bool isReadAuthorized() {
		return FB.IsLoggedIn && readPermissions.All(AccessToken.CurrentAccessToken.Permissions.Contains);
	}
}
