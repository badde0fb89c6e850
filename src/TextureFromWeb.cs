/*
 * Loads an image from a URL into a Texture2D and keeps each download on the device, so later loads
 * read the file instead. LoadTexture resets the flags and either decodes the cached file at once
 * or sends an HTTP request; ImageDownloaded saves and decodes the response, then reports through
 * the stored callback. Both paths share the texture, the flags and one callback, so a new load
 * replaces the callback of any load still in flight.
 */
using UnityEngine;

using System;
using System.IO.Compression;
using System.IO;

using Newtonsoft.Json;

using System.Security.Cryptography;
using System.Xml.Serialization;

public class TextureFromWeb
{

	public Texture2D texture;

	/// <summary>
	/// Receives the success flag and the texture field as it stands when loading ends.
	/// </summary>
	public delegate void OnCompleted(
		bool bOk,
		Texture2D tex
	);
	
	bool bError = false;
	bool bLoaded = false;
	OnCompleted completed;




	public bool IsTextureLoaded()
	{
		return bLoaded;
	}
	
	public void LoadTexture(string url, OnCompleted completed = null)
	{
		this.completed = completed;
		bError = false;
		bLoaded = false;

		if (url == null || url == string.Empty)
		{
			if (completed != null) completed(true, texture);
			
		}
		else
		{
			// The 16x16 size is only a starting point, since LoadImage resizes the texture to the
			// decoded image.
			texture = new Texture2D(16, 16, TextureFormat.ARGB32, false);
			Debug.Log("url " + url);
			// The url's hash goes before its file name, so two urls never share a cached file.
			string justFilename = BitConverter.ToString(MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(url))).Replace("-", "") + "_" + Path.GetFileName (url);
			Debug.Log("justFilename " + justFilename);
			// A url ending in a.png maps to 32 hex digits of its MD5, an underscore and a.png.
			string localName = Application.persistentDataPath + "/" + justFilename;
			Debug.Log("localName " + localName);
			if (System.IO.File.Exists(localName)) {
				Debug.Log("            It Exists");
			}
			else {
				Debug.Log("            -- does not exist yet");
			}
			if (System.IO.File.Exists(localName)) {
				byte[] data = System.IO.File.ReadAllBytes(localName);
				texture.LoadImage(data);
				Debug.Log("loaded from speedy local cache.");
				// The callback runs before bLoaded is set, so IsTextureLoaded still returns false
				// inside it.
				if (completed != null) completed(true, texture);
				bError = false;
				bLoaded = true;
				
				
			}
			else
			{
				BestHTTP.HTTPRequest reqTexture = new BestHTTP.HTTPRequest(new Uri(url), ImageDownloaded);
				
				// The tag carries the cache path through to ImageDownloaded, which writes the file
				// there.
				reqTexture.Tag = localName;
				reqTexture.Send();
			}
		}
	}

	void ImageDownloaded(BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp)
	{
		switch (req.State)
		{
			
			// The request finished without any problem.
		case BestHTTP.HTTPRequestStates.Finished:
			if (resp.IsSuccess)
			{
				
				
				// The file is saved only for a success response, so failed downloads leave nothing
				// in the cache.
				File.WriteAllBytes( req.Tag as string, resp.Data );
				Debug.Log("loaded from planetary cloud data system -  and saved to device");
				bError = false;
				bLoaded = true;
				texture.LoadImage(resp.Data);
			}
			else
			{
				Debug.LogWarning(String.Format("Request finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
				                               resp.StatusCode,
				                               resp.Message,
				                               resp.DataAsText));
				bError = true;
			}
			break;
			
			
			
			// The request finished with an unexpected error. The request's Exception property may contain more info about the error.
		case BestHTTP.HTTPRequestStates.Error:
			Debug.LogError("ImageDownloaded Request Finished with Error! " + (req.Exception != null ? (req.Exception.Message + "\n" + req.Exception.StackTrace) : "No Exception"));
			bError = true;
			break;
			
			// The request aborted, initiated by the user.
		case BestHTTP.HTTPRequestStates.Aborted:
			Debug.LogWarning("Request Aborted!");
			bError = true;
			break;
			
			// Connecting to the server is timed out.
		case BestHTTP.HTTPRequestStates.ConnectionTimedOut:
			Debug.LogError("Connection Timed Out!");
			bError = true;
			break;
			
			// The request didn't finish in the given time.
		case BestHTTP.HTTPRequestStates.TimedOut:
			Debug.LogError("Processing the request Timed Out!");
			bError = true;
			break;
		}
		
		// Runs after every branch of the switch, passing success as the inverse of bError.
		if (completed != null) completed(!bError, texture);
		
	}
}
