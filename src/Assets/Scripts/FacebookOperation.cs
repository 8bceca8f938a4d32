/*
 * Runs a Facebook SDK operation behind a login step. act() is iterated as a coroutine: when
 * isAuthorized() is false it runs Login() and waits until OnAuth clears isAuthorizing, then calls
 * operation() and waits while isDoingOperation stays set. Read operations log in with read
 * permissions. Write operations first get read permissions when no user is logged in, then ask for
 * publish permissions. FacebookConnect asks for user_friends and reports whether the login came
 * back without an error.
 */
using UnityEngine;
using System.Collections;

using Facebook.Unity;
using System;

internal abstract partial class FacebookOperation {
	protected bool isAuthorizing=false;
	protected bool isDoingOperation=false;

	protected abstract string[] permissions {
		get;
	}

	protected virtual bool freezeGameOnIOS {
		get { return true; }
	}

	//Only called from authentication
	protected virtual void authCallback(ILoginResult result) {}

	protected void OnAuth(ILoginResult result) {
		isAuthorizing=false;
		authCallback(result);
	}

	protected abstract IEnumerable Login();

	public IEnumerable act() {
		if(!isAuthorized()) {
			isAuthorizing=true;
			foreach(object step in Login()) {
				yield return step;
			}
			while(isAuthorizing) {
				yield return null;
			}
		}
		operation();
		while(isDoingOperation) {
			yield return null;
		}
	}

	protected abstract void operation();
}

internal abstract class FacebookReadOperation: FacebookOperation {
	#region implemented abstract members of FacebookOperation
	protected override IEnumerable Login() {
		// Login can't start until the SDK has finished initializing, so this polls once per frame.
		while(!FB.IsInitialized) {
			yield return null;
		}
		FB.LogInWithReadPermissions(permissions, OnAuth);
	}
	#endregion
}

internal abstract partial class FacebookWriteOperation: FacebookOperation {
	protected virtual string[] readPermissions {
		get { return new string[0]; }
	}

	protected override bool isAuthorized() {
		return base.isAuthorized() && isReadAuthorized();
	}

	#region implemented abstract members of FacebookOperation
	protected override IEnumerable Login() {
		while(!FB.IsInitialized) {
			yield return null;
		}

		if(!FB.IsLoggedIn) {
			FB.LogInWithReadPermissions(readPermissions, OnAuth);
			while(isAuthorizing) {
				yield return null;
			}
			// The read-permission login's OnAuth cleared the flag, so it is set again to keep
			// act() waiting for the publish-permission login that follows.
			isAuthorizing=true;
		}

		FB.LogInWithPublishPermissions(permissions, OnAuth);
	}
	#endregion
}

internal class FacebookConnect: FacebookReadOperation {
	protected readonly Action<bool> _result;

	public FacebookConnect(Action<bool> result=null) : base() {
		_result=result;
	}

	protected override string[] permissions {
		get { return new string[] {"user_friends"}; }
	}

	#region implemented abstract members of FacebookOperation
	protected override void authCallback(ILoginResult result) {
		if(_result!=null)
			_result(string.IsNullOrEmpty(result.Error));
	}

	protected override void operation() {
		isDoingOperation=false;
	}
	#endregion
}
