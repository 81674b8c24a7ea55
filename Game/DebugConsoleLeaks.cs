/*
 * Diagnostic helpers that walk every loaded texture, atlas, audio clip or game object and write
 * name reports to the log. UnloadAtlas goes further, matching texture names against atlas names
 * and unloading atlas textures that no active sprite refers to.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

// DebugConsole for listing and unloading loaded resources
public class DebugConsoleLeaks : MonoBehaviour
{
	
#region Misc
	private void ListLoadedTextures()
    {
    	Texture[] textures = Resources.FindObjectsOfTypeAll(typeof(Texture)) as Texture[];
    	string report = string.Empty;
    	for( int i = 0; i < textures.Length; i ++)
    	{
    		if( textures[i].name == string.Empty)
    			continue;
    		// Only textures above 10000 pixels are listed, sized in thousands of pixels by integer
    		// division: 256x256 is 65536, shown as 65k.
    		if( textures[i].width * textures[i].height > 10000)
    			report += i + ". " + textures[i].name + " size " + (textures[i].width * textures[i].height / 1000) + "k \n";
    		// Flushes the report once at index 500 to keep a single log entry shorter; an empty
    		// name at that index skips the flush.
    		if( i == 500)
    		{
    			Debug.Log( report);
    			report = string.Empty;
    		}
    	}
    	Debug.Log( report);
    	report = string.Empty;
    	UISprite[] sprites = FindObjectsOfType(typeof(UISprite)) as UISprite[];
    	foreach(UISprite sprite in sprites)
    	{
    		report += sprite.name + " Atlas : " + sprite.atlas.name + "\n";
    	}
    	Debug.Log( report);
    }
	
	private void UnloadAtlas()
    {
    	UIAtlas[] tAtlasSet = Resources.FindObjectsOfTypeAll(typeof(UIAtlas)) as UIAtlas[];
		// Names of every UIAtlas object with a non-empty name, used below to decide which textures
		// belong to atlases.
		List< string> listAtlasObj = new List<string>();
    	string report = string.Empty;
    	for( int i = 0; i < tAtlasSet.Length; i ++)
    	{
    		if( tAtlasSet[i].name == string.Empty)
    			continue;
			listAtlasObj.Add( tAtlasSet[i].name);
    		report += i + ". " + tAtlasSet[i].name + " \n";
    		if( i == 500)
    		{
    			Debug.Log( report);
    			report = string.Empty;
    		}
    	}
		
    	Debug.Log( report);
		
    	report = string.Empty;
		
    	// FindObjectsOfType returns only active objects, so an atlas referenced solely by inactive
    	// sprites counts as unused.
    	UISprite[] sprites = FindObjectsOfType(typeof(UISprite)) as UISprite[];
		List<string> listUsedAtlas = new List<string>();
    	foreach(UISprite sprite in sprites)
    	{
    		report += sprite.name + " Atlas : " + sprite.atlas.name + "\n";
			if( !listUsedAtlas.Contains( sprite.atlas.name))
			{
				listUsedAtlas.Add( sprite.atlas.name);
				Debug.Log( "Atlas used : " + sprite.atlas.name);
			}
    	}
    	
		Debug.Log( report);
				
		Texture[] tTextures = Resources.FindObjectsOfTypeAll(typeof(Texture)) as Texture[];
    	for( int i = 0; i < tTextures.Length; i ++)
    	{
			// A texture is unloaded only when its name matches an atlas name and no active sprite
			// uses that atlas; with atlases A and B and sprites on A, a texture named B is
			// unloaded while A and C are kept.
			if( listUsedAtlas.Contains( tTextures[i].name))
				continue;
			if( !listAtlasObj.Contains( tTextures[i].name))
				continue;		
			Debug.Log( "Atlas removed : " + tTextures[i].name);
			Resources.UnloadAsset( tTextures[i]);
    	}
    }
	
	
	private void ListLoadedAudio()
    {
    	AudioClip[] clips = Resources.FindObjectsOfTypeAll(typeof(AudioClip)) as AudioClip[];
    	string report = string.Empty;
    	for( int i = 0; i < clips.Length; i ++)
    	{
    		if( clips[i].name == string.Empty)
    			continue;
    		// Clip length is in seconds.
    		report += i + ". " + clips[i].name + "length " + clips[i].length + "\n";
    	}
    	Debug.Log( report);
    }
	
	
	private void ListLoadedGameObjects()
    {
    	// FindObjectsOfTypeAll also returns prefabs and hidden objects, not just objects in the
    	// scene.
    	UnityEngine.Object[] gameObjects = Resources.FindObjectsOfTypeAll(typeof(GameObject));
    	string report = string.Empty;
    	for( int i = 0; i < gameObjects.Length; i ++)
    	{
    		if( gameObjects[i].name == string.Empty)
    			continue;
    		report += i + ". " + gameObjects[i].name + "\n";
    	}
    	
    	Debug.Log( report);
    }
#endregion
	
}
