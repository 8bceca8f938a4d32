/*
 * Sends a Facebook app request and reports success through an optional bool callback. The
 * constructor turns a single recipient id into a one-element array, or null when empty, and picks
 * an audience filter. operation() sets isDoingOperation, fails at once when not authorized, and
 * otherwise calls FB.AppRequest. callback then reports true only when a request id came back, and
 * clears the busy flag.
 */
using System;
using Facebook.Unity;
using UnityEngine;

internal class FacebookAppRequest : FacebookReadOperation
{
	private readonly string[] _filters = new string[0];
	private readonly string _title;
	private readonly string _message;
	private readonly string[] _ids;
	private readonly string _request;
	private readonly string _data;
	private readonly Action<bool> _result;

	public FacebookAppRequest(string title, string message,
	                          string id, string request, string data = null,
		Action<bool> result = null, bool onlyNonPlaying = true, bool onlyPlaying = false)
	{
		_title = title;
		_message = message;
		if (string.IsNullOrEmpty(id))
			_ids = null;
		else
			_ids = new string[] { id };
		_request = request;
		_data = data;
		_result = result;
		// onlyNonPlaying takes precedence over onlyPlaying; with both false the filter stays an
		// empty array.
		if (onlyNonPlaying)
			_filters = new string[] { "app_non_users" };
		else if (onlyPlaying)
			_filters = new string[] { "app_users" };
	}

	protected override string[] permissions
	{
		get { return new string[0]; }
	}

	protected void callback(IAppRequestResult result)
	{
		if (_result != null)
			_result(!string.IsNullOrEmpty(result.RequestID));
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
		FB.AppRequest(
			_message,
			_ids,
			_filters,
			null,
			null,
			_data,
			_title,
			callback
		);
	}
}
