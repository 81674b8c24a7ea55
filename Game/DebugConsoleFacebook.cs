/*
 * Debug-console commands that drive the Facebook singleton and log what comes back. Each public
 * method takes the console's object array, reads a command word from its first element and calls
 * one Facebook operation; an unrecognised word does nothing. Asynchronous calls report through
 * callbacks, most of which log the error or the response, and several share completionHandler,
 * which also lists dictionary results entry by entry. Posting a screenshot runs as a coroutine so
 * the capture can land on disk before the file is read and sent.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

// DebugConsole for Facebook plugin

public class DebugConsoleFacebook : MonoBehaviour {
	
	/// <summary>
	/// Ids handed to RequestLikes and then, once that request succeeds, checked one by one with
	/// IsLiked.
	/// </summary>
	private readonly string[] _likes = new string[] { "152415054821136", "141889963483", "81174647292", "35547436135" };
	
	/// <summary>
	/// Written by CaptureScreenshot and read back from persistentDataPath under the same name, so
	/// both places must agree.
	/// </summary>
	static public string screenshotFilename = "facebookScreenshot.png";
	
	/// <summary>
	/// Shared callback for requests that report an error string and a result object: an error stops
	/// it after logging, otherwise the result and its runtime type are logged.
	/// </summary>
	void completionHandler( string error, object result )
	{
		if( error != null )
		{
			Debug.LogError( error );
			return;
		}
		
		Debug.Log( "RESULT = " + result );
		Debug.Log( "RESULTTYPE = " + result.GetType() );
		
		// Only an exact Dictionary<string,object> is expanded; a derived type or any other
		// collection is logged only through the ToString above.
		if( result.GetType() == typeof( Dictionary<string,object> ) )
		{
			Dictionary<string,object> dict = result as Dictionary<string, object>;
			
			foreach( KeyValuePair<string, object> kv in dict )
			{
				Debug.Log( kv.Key + " = " + kv.Value );
			}
		}
	}
	
	public void FacebookInit( object[] args )
	{
		Facebook.Instance.IsSessionValid();
	}
	
	public void FacebookSession( object[] args )
	{
		// args[0] selects the action; the chain ends without an else, so any other word is
		// ignored.
		string command = args[ 0 ].ToString();
		
		if( command == "Login" )
		{
			Facebook.Instance.Login();
		}
		else if( command == "Logout" )
		{
			Facebook.Instance.Logout();
		}
		else if( command == "IsSessionValid" )
		{
			bool result = Facebook.Instance.IsSessionValid();
			Debug.Log( "Is session valid?: " + result );
		}
		else if( command == "GetSessionToken" )
		{
			string token = Facebook.Instance.GetAccessToken();
			Debug.Log( "session token: " + token );
		}
		else if( command == "GetSessionExpirationDate" )
		{
			int expirationDate = Facebook.Instance.GetExpirationDate();
			Debug.Log( "session expiration date : " + expirationDate );
		}
	}
	
	public void FacebookGraphRequest( object[] args )
	{
		// Separate ifs rather than an else chain, but since each compares the same string to a
		// different literal, at most one branch runs.
		string command = args[ 0 ].ToString();
		
		if( command == "Me" )
		{
			Facebook.Instance.UserInfos( "me", completionHandler );
		}
		if( command == "Likes" )
		{
			// The id list goes in as the last argument; IsLiked is only queried inside the
			// callback, after the request reports success.
			Facebook.Instance.RequestLikes
			(
				( bool success ) =>
				{
					if( success )
					{
						foreach( string id in _likes )
						{
							Debug.Log( id + " : " + Facebook.Instance.IsLiked( id ) );
						}
					}
					else
					{
						Debug.LogError( "Request likes failed." );
					}
				},
				_likes
			);
		}
		if( command == "GetFriendsInfos" )
		{
			Facebook.Instance.GetFriendsInfos(
				( bool success ) =>
				{
					if( success )
					{
						Debug.Log( "GetFriendsInfos SUCCESS" );
					}
					else
					{
						Debug.LogError( "GetFriendsInfos failed." );
					}
				}
			);
		}
		if ( command == "PostMessageWithLink" )
		{
			Facebook.Instance.PostMessageWithLink(
				"Post Message With Link",
				"http://www.demostudio.example/wordpress/", 
				"Demo Studio",
				( string error, object response ) =>
				{
					if( error != null)
					{
						Debug.Log( "PostMessageWithLink Error = " + error );
					}
					
					if( response != null)
					{
						Debug.Log( "PostMessageWithLink Response = " + response );		
					}
				}
			);
		}
		if ( command == "PostMessageWithALinkToAnImage" )
		{
			Facebook.Instance.PostMessageWithLinkAndLinkToImage(
				"Post Message With Link",
				"http://www.demostudio.example/wordpress/", 
				"Demo Studio",
				"http://www.demostudio.example/wordpress/wp-content/uploads/2011/06/Logo-Demo.jpg",  
				"Caption",
				( string error, object response ) =>
				{
					if( error != null)
					{
						Debug.Log( "PostMessageWithALinkToAnImage Error = " + error );
					}
					
					if( response != null)
					{
						Debug.Log( "PostMessageWithALinkToAnImage Response = " + response );		
					}
				}
			);
		}
		if ( command == "UnlockAchievement" )
		{
			Facebook.Instance.UnlockAchievement(
				"01",
				( string error, object response ) =>
				{
					if( error != null)
					{
						Debug.Log( "UnlockAchievement Error = " + error );
					}
					
					if( response != null)
					{
						Debug.Log( "UnlockAchievement Response = " + response );		
					}
				}
			);	
		}
		if ( command == "GetFriends" )
		{
			Facebook.Instance.GetFriends(
				( string error, object response ) =>
				{
					if( error != null)
					{
						Debug.Log( "GetFriends Error = " + error );
					}
					
					if( response != null)
					{
						Debug.Log( "GetFriends Response = " + response );		
					}
				}
			);
		}
		if( command == "GetAppAcessToken")
		{
			Facebook.Instance.GetAppAccessToken("YOUR_APP_ID", "YOUR_APP_SECRET",
				 ( string response ) =>
				{
					if( response != null)
					{
						Debug.Log( "GetAppAcessToken Response = " + response );		
					}
				});
		}
		if(command == "PostScore")
		{
			// Posts the fixed score 1337 for "me"; the callback receives only a success flag, so a
			// failure carries no message.
			Facebook.Instance.PostScore("me", 1337,
			 ( bool success ) =>
				{
				Debug.Log( "PostScore Response = " + success );
				});
		}
		if(command == "GetScores")
		{
			Facebook.Instance.GetScores("me",(string error, object response ) =>
				{
					if(error != null)
					{
						Debug.Log("GetScores Error = " + error);
					}
					
					if(response != null)
					{
						Debug.Log("GetScores Response = " + response);
					}
				});
		}
	}
	
	public void FacebookWebDialogFeed( object[] args )
	{
		string command = args[ 0 ].ToString();
		
		if( command == "Post" )
		{
			Debug.Log( "Facebook.instance.showPostMessageDialog" );
			Facebook.Instance.ShowPostMessageDialog();
		}
		else if( command == "Post++" )
		{
			Debug.Log( "Facebook.instance.showPostMessageDialog" );
			Facebook.Instance.ShowPostMessageDialogWithOptions("http://www.demostudio.example", "Demo Studio", "http://prime31.com/assets/images/banners/tweetsBannerLogo.png", "image caption here");
		}
		else if( command == "PostImage" )
		{
			StartCoroutine( PostScreenShot() );
		}
	}
	
	/// <summary>
	/// The capture is written to persistentDataPath at the end of the frame, so it is read back
	/// on the next frame.
	/// </summary>
	IEnumerator PostScreenShot()
	{
		Application.CaptureScreenshot( screenshotFilename );
		
		yield return null;
		
		string filePath = Application.persistentDataPath + "/" + screenshotFilename;
		
		// ReadAllBytes throws if the file is not there, which ends the coroutine before PostImage
		// runs.
		byte[] bytes = File.ReadAllBytes( filePath );
	
		Facebook.Instance.PostImage( bytes, "im an image posted", completionHandler );
	}
	
	public void FacebookWebDialogAppRequest( object[] args )
	{
		// The parameters for the apprequests dialog carry only the message text.
		Dictionary<string,object> dict = new Dictionary<string,object>();
		dict.Add( "message", "check out my cool app" );
		
		Facebook.Instance.ShowDialog( "apprequests", dict );
		
	}
	
	IEnumerator WebScreenShot()
	{
		// ReadPixels copies from the active render target, so waiting for the end of the frame
		// makes it read the finished frame.
		yield return new WaitForEndOfFrame();
		
		Debug.Log( "WebScreenShot Fired" );
		int width = Screen.width;
        int height = Screen.height;
        // Full-screen RGB24 texture without mipmaps; on a 1024x768 screen it holds 1024x768 pixels
        // at 3 bytes each before PNG encoding.
        Texture2D tex = new Texture2D( width, height, TextureFormat.RGB24, false );
        tex.ReadPixels( new Rect( 0, 0, width, height ), 0, 0 );
        // Apply commits the copied pixels; the PNG bytes are then posted with the shared
        // completionHandler.
        tex.Apply();
		
		byte[] bytes = tex.EncodeToPNG();
		
		Debug.Log( "WebScreenShot Post Image" );
		Facebook.Instance.PostImage( bytes, "im an image posted from WebPlayer", completionHandler );
	}
}
