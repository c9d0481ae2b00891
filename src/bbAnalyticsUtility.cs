using System;
using UnityEngine;

public class bbAnalyticsUtility
{
    public static bool enabled = true;
	public static string gameID;
	
	private static string _url;
	
	public static string url
	{
		get { return _url; }
		set 
		{ 
			_url = value;
			
			// The setter appends a trailing slash so the endpoint name can be joined directly.
			// Assigning null throws here.
			if (_url.EndsWith("/") == false)
				_url += "/";
		}
	}

	public static void Send (
		string argAction, 
		string argLabel, 
		string argValue)
	{
		// A url that was never set is null: that stops the request as an empty one does.
		if (string.IsNullOrEmpty(url))
			return;

		if (enabled == false)
            return;

		string requestString = 
												url 
											+ 	"action.php?" 			+ 	"g=" 				+ WWW.EscapeURL(gameID)
											+ 	"&a="													+ WWW.EscapeURL(argAction)
											+ 	"&l="													+ WWW.EscapeURL(argLabel)
											+ 	"&v="													+ WWW.EscapeURL(argValue);

		// Fire-and-forget: the request is started and no result is awaited or read.
		WWW w = new WWW(requestString);

		if (w.isDone)
		{
			return;
		}
	}
}
