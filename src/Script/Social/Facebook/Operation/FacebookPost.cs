/*
 * Shares a link post to the user's feed through FB.FeedShare and reports success to an optional
 * bool callback. operation() marks the operation busy and returns false at once when not
 * authorized. Otherwise it passes a callback that reports true when the share result carries no
 * error, then clears the busy flag.
 */
using System;
using Facebook.Unity;
using UnityEngine;

internal class FacebookPost : FacebookReadOperation
{
	private readonly string _linkCaption;
	private readonly string _linkDescription;
	private readonly string _linkName;
	private readonly string _image;
	private readonly string _link;
	private readonly Action<bool> _result;
	
	public FacebookPost(string linkCaption, string linkDescription, string linkName, string image, string link, Action<bool> result = null)
	{
		_linkCaption = linkCaption;
		_linkDescription = linkDescription;
		_linkName = linkName;
		_image = image;
		_link = link;
		_result = result;
	}

	protected override string[] permissions
	{
		get { return new string[0]; }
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

		FacebookDelegate<IShareResult> sharecallback = delegate(IShareResult result)
		{
			if(_result!=null) _result(string.IsNullOrEmpty(result.Error));
			isDoingOperation = false;
		};
		
		// The target id and the media source are passed as empty strings.
		FB.FeedShare(string.Empty,
		        new Uri(_link),
		        _linkName,
		        _linkCaption,
		        _linkDescription,
		        new Uri(_image),
		        string.Empty,
		        sharecallback
		        );
	}
}
