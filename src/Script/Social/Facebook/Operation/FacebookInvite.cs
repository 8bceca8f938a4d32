/*
 * Sends a Facebook mobile app invite with a link and a preview image, and needs the user_friends
 * permission. operation() marks the operation busy and fails early when not authorized; otherwise
 * callback reports success when the result has no error, then clears the flag.
 */
using System;
using Facebook.Unity;

internal class FacebookInvite : FacebookReadOperation
{
	private readonly string[] _filters = new string[0];
	private readonly string _link;
	private readonly string _image;
	private readonly Action<bool> _result;

	public FacebookInvite(string link, string image, Action<bool> result = null)
	{
		_link = link;
		_image = image;
		_result = result;
	}

	protected override string[] permissions
	{
		get { return new[] { "user_friends" }; }
	}

	protected void callback(IAppInviteResult result)
	{
		if (_result != null)
			_result(string.IsNullOrEmpty(result.Error));
		isDoingOperation = false;
	}

	protected override void operation()
	{
		isDoingOperation = true;
		if(!isAuthorized())
		{
			isDoingOperation = false;
			if(_result != null)
			{
				_result(false);
			}
			return;
		}
		// new Uri throws if _link or _image is null or not an absolute URI.
		FB.Mobile.AppInvite(
			new Uri(_link),
			new Uri(_image),
			callback
		);
	}
}
