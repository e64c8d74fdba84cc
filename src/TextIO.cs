/*
 * Reads, writes and probes text files named relative to the Resources folder under
 * Application.dataPath.
 */
using System.IO;
using System.Text;
using UnityEngine;

class TextIO : MonoBehaviour
{
	public static void WriteText(string text, string filename)
	{
		string dir = Application.dataPath + "/Resources/" + filename;
		Debug.Log("Access: " + dir); 
		// Creates the file or replaces its whole contents.
		File.WriteAllText(dir, text);
	}

	public static string ReadText(string filename)
	{
		string dir = Application.dataPath + "/Resources/" + filename;
		Debug.Log("Access: " + dir);
		StreamReader reader = new StreamReader(dir, Encoding.UTF8);
		var text = reader.ReadToEnd();
		reader.Close();
		return text;
	}
	public static bool FileExists(string filename)
	{
		// Existence is tested by opening the file for reading, so any failure, missing or
		// unreadable alike, returns false.
		try
		{
			using (StreamReader reader = new StreamReader(Application.dataPath + "/Resources/" 
			                                       + filename, Encoding.UTF8))
			{
			}
		}
		catch(System.Exception)
		{
			return false;
		}
		return true;
	
	}



}
