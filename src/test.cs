using UnityEngine;

using System.IO.Compression;
using System.IO;

using System.Xml.Serialization;

using SubtitlesParser.Classes;
using SubtitlesParser.Classes.Parsers;

public class test : MonoBehaviour {
	public string pathToSrtFile;
	// Use this for initialization
	void Start () {
		SubParser srt = new SubParser();
		// The using block closes the file after parsing, also when ParseStream throws.
		using(FileStream fileStream = File.OpenRead(pathToSrtFile))
		{
			var items = srt.ParseStream(fileStream);
			Debug.Log("Output "+items);
		}

	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
